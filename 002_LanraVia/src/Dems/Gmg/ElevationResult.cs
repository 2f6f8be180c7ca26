/*
 * Outcome of an elevation lookup: Ok is 0 and each failure kind is negative.
 */
namespace LanraVia.Dems.Gmg
{
	public enum ElevationResult
	{
		Ok = 0,
		NoValue = -1,
		OutOfBounds = -2,
		Error = -3
	}
}
