/*
 * Draw order keys from BasemapFirst 0 to Last int.MaxValue. The derived values are TrRtDelta
 * 15000, ActiveRoute and MeasureRoute both 41000, and Pois 70000.
 */
namespace LanraVia.Maps
{
	public enum DrawOrderRender
	{
		BasemapFirst = 0,
		FirstOverlay = 1,

		InfoOverlay = 1000,

		Dems = 11000,
		Drawing = 12000,

		Routes = 30000,
		Tracks = 40000,
		TrRtDelta = Tracks - 25000,
		ActiveRoute = Tracks + 1000,
		MeasureRoute = Tracks + 1000,
		Pois = ActiveRoute + 29000,

		Photos = 140000,
		Waypoints = 150000,

		Labels = 200000,
		Last = int.MaxValue,
	}
}
