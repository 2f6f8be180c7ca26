/*
 * Maneuver and icon codes with explicit numbers from 0 to 57. Roundabouts have a numbered series
 * from 17 to 26 and a clock-named series from 39 to 52.
 */
namespace LanraVia.Navi
{
	public enum eManeuver
	{
		Straight = 0,
		Start = 1,
		IntermidiateDest = 2,
		Destination = 3,
		Left = 4,
		SharpLeft = 5,
		HalfLeft = 6,
		KeepLeft = 7,
		ForkLeft = 8,
		Right = 9,
		SharpRight = 10,
		HalfRight = 11,
		KeepRight = 12,
		ForkRight = 13,
		UTurnRight = 14,
		UTurnLeft = 15,
		RoundAbout = 16,
		RoundAboutLeft1 = 17,
		RoundAboutLeft2 = 18,
		RoundAboutLeft3 = 19,
		RoundAboutLeft4 = 20,
		RoundAboutLeft5 = 21,
		RoundAboutRight1 = 22,
		RoundAboutRight2 = 23,
		RoundAboutRight3 = 24,
		RoundAboutRight4 = 25,
		RoundAboutRight5 = 26,
		RampLeft = 27,
		RampRight = 28,
		Merge = 29,
		FerryTrain = 30,
		Ferry = 31,
		CompassGrey = 32,
		CompassRed = 33,
		CompassYellow = 34,
		CompassGreen = 35,
		ViaPoint = 36,
		SplitLeft = 37,
		SplitRight = 38,
		// new extended icons:
		RoundAboutRight0130 = 39,
		RoundAboutRight0300 = 40,
		RoundAboutRight0430 = 41,
		RoundAboutRight0730 = 42,
		RoundAboutRight0900 = 43,
		RoundAboutRight1030 = 44,
		RoundAboutRight1200 = 45,
		// negative ccw
		RoundAboutLeft0130 = 46,
		RoundAboutLeft0300 = 47,
		RoundAboutLeft0430 = 48,
		RoundAboutLeft0730 = 49,
		RoundAboutLeft0900 = 50,
		RoundAboutLeft1030 = 51,
		RoundAboutLeft1200 = 52,

		// lost route: the way back to the route, shown by the compass
		LostRouteStraight = 54,
		LostRouteRelativeLeft = 55,
		LostRouteRelativeRight = 56,
		LostRouteBack = 57,

		/// <summary>
		/// Listed last but numbered 53, between RoundAboutLeft1200 (52) and LostRouteStraight (54);
		/// the explicit numbers, not the order of the members, set the values.
		/// </summary>
		Skip = 53
	}
}
