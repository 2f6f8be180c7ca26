/*
 * Lists POI groups as a plain enum with no explicit numbers, so each value is its position: None
 * is 0, All is 1 and AllOthers is 2. Inserting or reordering members changes the numbers of all
 * later members wherever a value is stored as an int.
 */
namespace LanraVia.Cyterix
{
	public enum PoiGroup
	{
		None,
		All,
		AllOthers,
		QVWP,
		Road_Surface,
		Camping,
		Accommodation,
		Restaurant,
		Health,
		Bank,
		ATM,
		PublicTransport,
		Shopping,
		Supermarket,
		Toilet,
		Parking,
		Police,
		E_Charging,
		Natural,
		Amenity,
		Leisure,
		Tourism,
		Historic,
		Religion,
		Military,
		Petrol,
		Places,
		Laundry,
		Fastfood,
		Activity,
		Attraction,
		CivilInfrastructure,
		CommercialIndustrial,
		RoadMarker,
		ScenicRoutes,
		FoodDrink,
		AutoServices,
		EmergencyServices,
		Entertainment,
		Lodging,
		LandMark,
		TouristInformation,
		LodgingInfrastructure,
		ProtectedAreas,
		Services,
		SpecialistServices,
		Caravan,
		articles,
		hotels,
		json,
		enduro,
		museum,
		paesse,
		rennstrecke,
		bikertreff,
		SpeedCamera
	}
}
