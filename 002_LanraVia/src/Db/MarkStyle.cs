/*
 * Defines how a mark is drawn. A MarkStyle holds two colors, two sizes, a symbol and flag bits,
 * plus a MarkStyleEx with label placement, statistics options and separate substyles for arrows,
 * dots, label font and breaks. Each substyle is created with defaults the first time it is
 * requested, then stored. The two-argument lookup returns the parent style unless that substyle
 * overrides it. TestMarks builds small fixed selections of waypoints, a track and a route.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanraVia.Geo;

namespace LanraVia.Db
    {
    public class MarkStyleEx
    {
        /// <summary>
        /// Label is an alias of Font, so both have the value 2 and select the same FontStyle.
        /// </summary>
        public enum WhichExtra
        {
            Arrows = 0,
            Dots = 1,
            Font = 2,
            Breaks = 3,
            Label = Font
        }

        /// <summary>
        /// The bits of a mark's Flagstyle that switch its extras on and off.
        /// </summary>
        public static class MarkStyleFlags
        {
            /// <summary>
            /// Each constant is a bit taken from the style-flag enum, meant to be tested against a
            /// mark's Flagstyle.
            /// </summary>
            public const int HideLabel = (int)EnumsConsts.eFlagsStyle.HideName;
            public const int ShowArrows = (int)EnumsConsts.eFlagsStyle.DirectionArrows;
            public const int ShowDots = (int)EnumsConsts.eFlagsStyle.TrpDots;
            public const int ShowBreaks = (int)EnumsConsts.eFlagsStyle.Breaks;
        }

        public int LabelAnchor { get; set; }
        public int LabelOffsetX { get; set; }
        public int LabelOffsetY { get; set; }
        public bool HideColor1 { get; set; }
        public bool HideColor2 { get; set; }

        public EnumsConsts.eStatisticFlags LabelStatsFlags { get; set; }
        public bool LabelStatsShow { get; set; }

        public ExtraStyle ArrowsStyle { get; set; }
        public ExtraStyle DotsStyle { get; set; }
        public ExtraStyle FontStyle { get; set; }
        public BreaksStyle BreakStyle { get; set; }

        /// <summary>
        /// Each branch creates its substyle on first request with OverrideStyle on and a fresh
        /// default style, so later calls return the same stored object. Breaks default to the
        /// green/black style at size 200 with Duration 6 and Unit 1, which is 6 hours. Label is
        /// handled by the Font branch because the two values are equal. A value outside the four
        /// named members returns null.
        /// </summary>
        public ExtraStyle GetExtraStyle(WhichExtra whichextra)
        {
            if (whichextra == WhichExtra.Breaks)
            {
                if (BreakStyle == null)
                    BreakStyle = new BreaksStyle { OverrideStyle = true, MarkStyle = MarkStyle.DefaultBreaks, Duration = 6, Unit = 1 };
                return BreakStyle;
            }

            if (whichextra == WhichExtra.Arrows)
            {
                if (ArrowsStyle == null)
                    ArrowsStyle = new ExtraStyle { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return ArrowsStyle;
            }

            if (whichextra == WhichExtra.Dots)
            {
                if (DotsStyle == null)
                    DotsStyle = new ExtraStyle { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return DotsStyle;
            }

            if (whichextra == WhichExtra.Font)
            {
                if (FontStyle == null)
                    FontStyle = new ExtraStyle { OverrideStyle = true, MarkStyle = MarkStyle.Default };
                return FontStyle;
            }

            return null;
        }

        /// <summary>
        /// With OverrideStyle off, the caller's parent style is used unchanged. A substyle created
        /// here by default has the override on, so it returns its own default MarkStyle.
        /// </summary>
        public IMarkStyle GetExtraStyle(IMarkStyle parentstyle, WhichExtra whichextra)
        {
            var extra = GetExtraStyle(whichextra);
            if (!extra.OverrideStyle)
                return parentstyle;
            return extra.MarkStyle;
        }

        /// <summary>
        /// JsonIgnore keeps this property out of serialized output. MemberwiseClone is a shallow
        /// copy, so the clone shares its ExtraStyle and BreaksStyle objects with the original.
        /// </summary>
        [JsonIgnore]
        public MarkStyleEx Clone => MemberwiseClone() as MarkStyleEx;

        public class ExtraStyle
        {
            public bool OverrideStyle { get; set; }
            public MarkStyle MarkStyle { get; set; }
        }

        public class BreaksStyle : ExtraStyle
        {
            /// <summary>
            /// Unit 0 means minutes, 1 hours and 2 days. For example, Duration 6 with Unit 1 gives
            /// 6 * 60 = 360 minutes. Any other unit gives 0.
            /// </summary>
            public int DurationMinutesMin
            {
                get
                {
                    switch (Unit)
                    {
                        case 0: return Duration;
                        case 1: return Duration * 60;
                        case 2: return Duration * 60 * 24;
                        default: return 0;
                    }
                }
            }

            /// <summary>
            /// Converts DurationMax to minutes with the same unit rule, so a maximum of 2 days
            /// gives 2880.
            /// </summary>
            public int DurationMinutesMax
            {
                get
                {
                    switch (Unit)
                    {
                        case 0: return DurationMax;
                        case 1: return DurationMax * 60;
                        case 2: return DurationMax * 60 * 24;
                        default: return 0;
                    }
                }
            }

            public int Unit { get; set; }
            public int Duration { get; set; }
            public int DurationMax { get; set; }

            public override int GetHashCode()
            {
                // Addition binds tighter than XOR, so this is Unit ^ (Duration + DurationMax). For
                // example, Unit 1, Duration 6 and DurationMax 0 give 1 ^ 6 = 7. Only fields that
                // Equals compares are used, so equal objects always hash alike.
                return Unit ^ Duration + DurationMax;
            }

            public override bool Equals(object obj)
            {
                // Equal when the other object is a break style of the same type with the same
                // unit and durations; the override flag and style are not compared. A null
                // argument yields false.
                var other = obj as BreaksStyle;
                return other != null && other.GetType() == GetType() && Unit == other.Unit && Duration == other.Duration
                    && DurationMax == other.DurationMax;
            }

            public BreaksStyle Clone() => MemberwiseClone() as BreaksStyle;
        }
    }

    public class MarkStyle : IMarkStyle
    {
        public MarkStyle() { }

        public MarkStyle(string symbol)
        {
            Symbol = symbol;
        }

        /// <summary>
        /// The extension object is cloned, so label settings are independent of the source, but its
        /// substyles are still shared. A null MarkStyleEx stays null.
        /// </summary>
        public MarkStyle(IMarkStyle style)
        {
            Color1 = style.Color1;
            Color2 = style.Color2;
            Size1 = style.Size1;
            Size2 = style.Size2;
            Symbol = style.Symbol;
            Flagstyle = style.Flagstyle;
            MarkStyleEx = style.MarkStyleEx?.Clone;
        }

        public int Color1 { get; set; }
        public int Color2 { get; set; }
        /// <summary>
        /// Sizes start at 100, and each new style gets its own empty MarkStyleEx.
        /// </summary>
        public int Size1 { get; set; } = 100;
        public int Size2 { get; set; } = 100;

        public string Symbol { get; set; } = string.Empty;

        public int Flagstyle { get; set; }

        public MarkStyleEx MarkStyleEx { get; set; } = new MarkStyleEx();

        /// <summary>
        /// Unlike the copy constructor, this shallow copy shares the same MarkStyleEx instance with
        /// the original.
        /// </summary>
        public MarkStyle Clone() => MemberwiseClone() as MarkStyle;

        /// <summary>
        /// Each access builds a new instance, so callers can change the result without affecting
        /// other users.
        /// </summary>
        public static MarkStyle Default => new MarkStyle { Color1 = HelperX.ColorBlack, Color2 = HelperX.ColorWhite, Size1 = 100, Size2 = 100 };

        public static MarkStyle DefaultBreaks => new MarkStyle { Color1 = HelperX.ColorGreen, Color2 = HelperX.ColorBlack, Size1 = 200, Size2 = 100 };
    }

    public class TestMarks
    {
        /// <summary>
        /// Two waypoints in category 1 are wrapped as mark objects through DbHelper.NewMarkEx, with
        /// null for its other arguments.
        /// </summary>
        public static Selection SelectionWps()
        {
            return new Selection(new List<Waypoint>
            {
                new Waypoint { Name = "wWp 1-1", IdCat = 1, Info = "erster wp", Lat = -22, Lon = 18 },
                new Waypoint { Name = "wWp 1-2", IdCat = 1, Info = "zweiter wp", Lat = -22.1, Lon = 18.2 },
            }.Select<Waypoint, IMarkEx>(m => DbHelper.NewMarkEx(m, null, null, null)));
        }

        public static Selection SelectionTracks()
        {
            // The three trackpoints carry IdParent 1, matching the track's Id, and step south by
            // 0.1 degree each.
            var next = new Segments(new List<Trackpoint>
            {
                new Trackpoint { IdParent = 1, Lat = -22.1, Lon = 18 },
                new Trackpoint { IdParent = 1, Lat = -22.2, Lon = 18 },
                new Trackpoint { IdParent = 1, Lat = -22.3, Lon = 18 },
            });

            return new Selection(new TrackEx(new Track { Name = "track1", Id = 1 }) { Track = next });
        }

        public static Selection SelectionRoutes()
        {
            // The route points use IdParent 1 to match the route Id, and the route is given the
            // offroad profile.
            var next = new List<RouteWaypoint>
            {
                new RouteWaypoint { IdParent = 1, Name = "rwp1", Lat = -22.1, Lon = 18 },
                new RouteWaypoint { IdParent = 1, Name = "rwp2", Lat = -22.2, Lon = 18 },
                new RouteWaypoint { IdParent = 1, Name = "rwp3", Lat = -22.3, Lon = 18 },
            };

            return new Selection(new RouteEx(new Route { Name = "route1", Id = 1, Profile = Navi.Profiles.Profile.CreateOffroadProfile }) { RWPs = next });
        }
    }
}
