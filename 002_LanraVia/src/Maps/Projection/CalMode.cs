/*
 * Two modes: SimpleLatLon, which is 0 and the default, and Proj4.
 */
namespace LanraVia.Maps.Projection
{
	public enum CalMode
	{
		SimpleLatLon,
		Proj4
	}
}
