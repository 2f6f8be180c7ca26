using LanraVia.Geo;
using static LanraVia.Geo.Units;

namespace LanraVia.Maps.Projection
{
	/// <summary>
	/// Converts between lat/lon and map x/y in both directions, with a valid geo area, an id and a
	/// unit.
	/// </summary>
	public interface IMapProjection
	{
		void LatLon2XY(double lat, double lon, out double x, out double y);
		Coordinate XY2LatLon(double x, double y);
		LocationArea ValidGeoArea { get; set; }
		string Id { get; set; }
		eUnits Unit { get; set; }
	}
}
