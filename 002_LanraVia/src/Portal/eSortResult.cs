/*
 * Sort orders for results; None is 0 and the default.
 */
namespace LanraVia.Portal
{
	public enum eSortResult
	{
		None,
		Distance,
		LastUsed,
		Rating,
		Name,
		Source,
		Scale
	}
}
