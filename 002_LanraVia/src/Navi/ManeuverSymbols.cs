/*
 * Maps a maneuver type to the name of the symbol drawn for it. A single switch returns a fixed
 * name for most types and reads the default route waypoint styles for start, destination and
 * intermediate destination. Any value the switch does not list gets the grey compass name.
 */
using LanraVia.Db.Style;

namespace LanraVia.Navi
{
    public class ManeuverSymbols
    {
        /// <summary>
        /// Several maneuver types share one symbol name, so the mapping cannot be reversed to
        /// recover the exact maneuver.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetSymbol(eManeuver maneuver)
        {
            switch (maneuver)
            {
                case eManeuver.Straight: return "navdir_straight";

                // Via points show the same arrow as straight driving.
                case eManeuver.ViaPoint: return "navdir_straight";
                // These three names come from the configured default waypoint styles, so they
                // change whenever those styles change.
                case eManeuver.Start: return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteStartWpStyle).Symbol;
                case eManeuver.Destination: return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteDestinationWpStyle).Symbol;
                case eManeuver.IntermidiateDest: return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyle).Symbol;

                case eManeuver.Left: return "navdir_left";
                // Sharp turns reuse the plain turn arrow, while keep and fork share the half-turn
                // arrow.
                case eManeuver.SharpLeft: return "navdir_left";
                case eManeuver.HalfLeft: return "navdir_halfleft";
                case eManeuver.KeepLeft: return "navdir_halfleft";
                case eManeuver.ForkLeft: return "navdir_halfleft";

                case eManeuver.Right: return "navdir_right";
                case eManeuver.SharpRight: return "navdir_right";
                case eManeuver.HalfRight: return "navdir_halfright";
                case eManeuver.KeepRight: return "navdir_halfright";
                case eManeuver.ForkRight: return "navdir_halfright";

                case eManeuver.UTurnRight: return "navdir_uturn_r";
                case eManeuver.UTurnLeft: return "navdir_uturn_l";

                case eManeuver.RoundAbout: return "navdir_round";

                // Numbered roundabout symbols exist for exits 1 to 5 in each direction.
                case eManeuver.RoundAboutLeft1: return "navdir_round1_l";
                case eManeuver.RoundAboutLeft2: return "navdir_round2_l";
                case eManeuver.RoundAboutLeft3: return "navdir_round3_l";
                case eManeuver.RoundAboutLeft4: return "navdir_round4_l";
                case eManeuver.RoundAboutLeft5: return "navdir_round5_l";

                case eManeuver.RoundAboutRight1: return "navdir_round1_r";
                case eManeuver.RoundAboutRight2: return "navdir_round2_r";
                case eManeuver.RoundAboutRight3: return "navdir_round3_r";
                case eManeuver.RoundAboutRight4: return "navdir_round4_r";
                case eManeuver.RoundAboutRight5: return "navdir_round5_r";

                // Clock-position roundabout symbols, named by exit angle from 0130 to 1200, with
                // separate left and right sets.
                case eManeuver.RoundAboutRight0130: return "rb_r_0130";
                case eManeuver.RoundAboutRight0300: return "rb_r_0300";
                case eManeuver.RoundAboutRight0430: return "rb_r_0430";
                case eManeuver.RoundAboutRight0730: return "rb_r_0730";
                case eManeuver.RoundAboutRight0900: return "rb_r_0900";
                case eManeuver.RoundAboutRight1030: return "rb_r_1030";
                case eManeuver.RoundAboutRight1200: return "rb_r_1200";

                case eManeuver.RoundAboutLeft0130: return "rb_l_0130";
                case eManeuver.RoundAboutLeft0300: return "rb_l_0300";
                case eManeuver.RoundAboutLeft0430: return "rb_l_0430";
                case eManeuver.RoundAboutLeft0730: return "rb_l_0730";
                case eManeuver.RoundAboutLeft0900: return "rb_l_0900";
                case eManeuver.RoundAboutLeft1030: return "rb_l_1030";
                case eManeuver.RoundAboutLeft1200: return "rb_l_1200";

                // Ramps and splits have their own left and right symbols.
                case eManeuver.RampLeft: return "navdir_exit_l";
                case eManeuver.RampRight: return "navdir_exit_r";
                case eManeuver.SplitLeft: return "navdir_split_l";
                case eManeuver.SplitRight: return "navdir_split_r";

                // Compass colours; NewLocation uses the grey one before the first maneuver.
                case eManeuver.CompassGrey: return "navdir_grey";
                case eManeuver.CompassRed: return "navdir_red";
                case eManeuver.CompassYellow: return "navdir_yellow";
                case eManeuver.CompassGreen: return "navdir_green";
            }

            // Fallback for any maneuver value the switch does not list.
            return "navdir_grey";
        }
    }
}
