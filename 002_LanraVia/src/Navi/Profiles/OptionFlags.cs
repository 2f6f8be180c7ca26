using System;

namespace LanraVia.Navi.Profiles
{
	/// <summary>
	/// Route options; Temp flags from 0x200000 are per-request, not profile settings.
	/// </summary>
	[Flags]
	public enum MoreOptionFlags
	{
		NoFlags = 0x0,
		OptionAvoidFerries = 0x2,
		OptionAvoidToll = 0x4,
		OptionAvoidHighway = 0x8,
		OptionAvoidSameRoadTwice = 0x10,
		OptionAvoidNarrowRoads = 0x20,
		OptionLoadRouterDbInMemory = 0x40,
		OptionOptimize = 0x80,
		OptionAvoidTraffic = 0x100,
		OptionAvoidCities = 0x200,
		OptionAvoidUTurns = 0x400,
		AlternativeRoutes = 0x800,
		OptionPrefereUnpaved = 0x1000,
		OptionAvoidUnpaved = 0x2000,
		OptionAvoidBorderCrossing = 0x4000,
		OptionAvoidTunnels = 0x8000,
		OptionAvoidLowEmmisionZones = 0x10000,
		SemanticMatching = 0x20000,
		Offroad = 0x40000,

		TempIsDestination = 0x200000,
		TempFollowTrack = 0x400000,
		TempRouteDontRenderRwps = 0x800000,
		TempTrackbackRoute = 0x1000000
	}

	/// <summary>
	/// Engine and vehicle bits share one int and never overlap.
	/// </summary>
	[Flags]
	public enum OptionFlags
	{
		NoFlags = 0x0,

		EngineNone = 0x1,
		EngineGraphhopper = 0x2,
		EngineOnroadTelogis = 0x4,
		EngineOffroad = 0x10,
		EngineOnroadGoogle = 0x20,
		EngineRoadbook = 0x1000,
		EngineOnroadQMR = 0x200000,
		EngineOnroadBing = 0x400000,
		EngineOnroadMicrosoft = 0x4000000,
		EngineOSRM = 0x800000,
		EngineTomTom = 0x4000,

		/// <summary>
		/// The engines under the names of the routing kinds whose licences the account checks:
		/// Graphhopper for bicycle and the route optimisation (closest street), the offline
		/// router for trucks, offroad for footways and the roadbook for parallel tracks.
		/// </summary>
		BicycleRouting = EngineGraphhopper,
		ClosestStreet = EngineGraphhopper,
		TruckRouting = EngineOnroadQMR,
		FootwayRouting = EngineOffroad,
		ParallelismRouting = EngineRoadbook,

		VehicleWalking = 0x40,
		VehicleCar = 0x80,
		VehicleFastest = 0x100,
		VehicleShortest = 0x200,
		VehicleBicycle = 0x400,
		Vehicle4x4 = 0x1000000,
		VehiclePublic = 0x2000,
		VehicleMotorcycle = 0x8000,
		VehicleScooter = 0x80000,
		VehicleHiking = 0x100000,
		VehicleMotorcycleCurvy = 0x8000000,
		VehicleSmallTruck = 0x10000000,
		VehicleTruck = 0x20000000,
		VehicleMoutainbike = 0x40000000,
		/// <summary>
		/// unchecked is needed because bit 31 does not fit a positive int.
		/// </summary>
		VehicleRacebike = unchecked((int)0x80000000),

		/// <summary>
		/// OR of all Vehicle values; a new vehicle bit must be added here too.
		/// </summary>
		VehicleMask = unchecked((int)0xF918A7C0),
		/// <summary>
		/// OR of all Engine values, 0x4E05037; keep it in step when adding an engine.
		/// </summary>
		EngineMask = 0x4E05037,

		/// <summary>
		/// Choices of the edition's profiles on bits that are not engines or vehicles: a car with
		/// trailer, scenic routes in two grades, and preferred roads added.
		/// </summary>
		Trailer = 0x08,
		ScenicRoutes = 0x10000,
		ScenicRoutes2 = 0x20000,
		AddPreferredRoads = 0x40000,

		/// <summary>
		/// Reserved bits that are not engines or vehicles.
		/// </summary>
		unused_2 = 0x08,
		unused_d = 0x40000,
		unused_e = 0x10000,
		unused_f = 0x20000
	}
}
