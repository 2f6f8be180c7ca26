/*
 * Two levels of POI groups, both numbered from 0. Communication appears in both, as 8 in the first
 * and 2 in the second, and the two are unrelated because they are separate types.
 */
namespace LanraVia.Portal
{
	public enum PoiGroupFirst
	{
		Gastronomy = 0,
		CultureEntertainmentArts = 1,
		Historical = 2,
		LeisureRecreationSports = 3,
		Outdoor = 4,
		Tourism = 5,
		Accommodation = 6,
		Finance = 7,
		Communication = 8,
		MiscellaneousPublicServices = 9,
		Transportation = 10,
		Nature = 11,
		GovernmentalInstitutions = 12,
		ReligiousPlace = 13,
		ShopsServices = 14
	}

	public enum PoiGroupSecond
	{
		Wastemanagement = 0,
		Electricity = 1,
		Communication = 2,
		RoadFeatures = 3,
		MiscellaneousHumanArtifacts = 4,
		Places = 5
	}
}
