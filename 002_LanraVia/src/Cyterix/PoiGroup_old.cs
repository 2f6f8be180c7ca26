/*
 * Older POI group set as a [Flags] enum, where a set of groups is the OR of single bits; for
 * example, Camping | Health is 0x24. All and AllOthers use the two top bits. 0x80000000 does not
 * fit in an int, so the unchecked cast stores it as int.MinValue. None is zero, and HasFlag(None)
 * is true for every value.
 */
using System;

namespace LanraVia.Cyterix
{
	[Flags]
	public enum PoiGroup_old
	{
		None = 0x00,
		All = 0x40000000,
		AllOthers = unchecked((int)0x80000000),
		Camping = 0x04,
		Accommodation = 0x08,
		EatingDrinking = 0x10,
		Health = 0x20,
		Money = 0x40,
		PublicTransport = 0x80,
		Shopping = 0x100,
		Toilet = 0x200,
		Parking = 0x400,
		Police = 0x800,
		E_Charging = 0x1000,
		Natural = 0x2000,
		Amenity = 0x4000,
		Leisure = 0x8000,
		Tourism = 0x10000,
		Historic = 0x20000,
		Religion = 0x40000,
		Military = 0x100000,
		Petrol = 0x200000,
		Places = 0x400000,
		Activity = 0x800000,
		CivilInfrastructure = 0x1000000,
		CommercialIndustrial = 0x2000000,
		RoadMarker = 0x4000000,
		ScenicRoutes = 0x8000000,
		FoodDrink = 0x10000000,
		AutoServices = 0x10000000,
		EmergencyServices = 0x10000000,
		Entertainment = unchecked((int)0x80000000),
		Lodging = 0x0000000,
		LandMark = 0x02,
		TouristInformation = 0x04,
		LodgingInfrastructure = 0x08
	}
}
