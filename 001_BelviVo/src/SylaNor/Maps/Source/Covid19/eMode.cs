/*
 * Three selectable counts: Cases is 0, Recovered 1, Deaths 2.
 */
namespace SylaNor.Maps.Source.Covid19
{
	public enum eMode
	{
		Cases,
		Recovered,
		Deaths,
	}
}
