/*
 * World and All are both 0, and RadiusAroundMapCursor is 1.
 */
namespace LanraVia.Portal
{
	public enum eSearchRegion
	{
		World,
		All = World,
		RadiusAroundMapCursor,
		RadiusAroundMyLocation,
		RadiusAroundMapCenter,
		CurrentMapDetail
	}
}
