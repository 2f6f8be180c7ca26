/*
 * Search back ends numbered by position; None is 15, so the default value is Nominatim.
 */
namespace LanraVia.Portal
{
	public enum eSearchWhere
	{
		Nominatim,
		NominatimReverse,
		OsmOverpass,
		Database,
		GPSies,
		easyROUTES,
		HERE,
		GeoNamesOrg,
		Cyterix,
		What3WordsForward,
		What3WordsReverse,
		GoogleGeocode,
		BratetoDB,
		OpenWeatherMapOrg,
		YrNoWeather,
		None,
		GooglePlaces,
		Wikidata
	};
}
