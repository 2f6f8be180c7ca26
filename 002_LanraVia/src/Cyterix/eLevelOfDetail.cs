/*
 * Manual is 0, and Low to Full rise from 1 to 4.
 */
namespace LanraVia.Cyterix
{
	public enum eLevelOfDetail
	{
		Manual = 0,
		Low = 1,
		Medium = 2,
		High = 3,
		Full = 4
	}
}
