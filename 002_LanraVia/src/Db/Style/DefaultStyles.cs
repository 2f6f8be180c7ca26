using System.Collections.Generic;

namespace LanraVia.Db.Style
{
    /// <summary>
    /// The styles new marks get, by what they are for: the built-in ones, or the one the user set
    /// as default for that kind (kept until the user styles are reset).
    /// </summary>
    public class DefaultStyles
    {
        public enum StyleTypes
        {
            Waypoint,
            Route,
            Track,
            Photo,
            Line,
            Ways,
            WaypointStyle,
            RouteWpStyle,
            RouteStartWpStyle,
            RouteDestinationWpStyle,
            RouteWpStyleGarminShp,
            AlternativeRoute,
            MeasureRouteStyle,
            MeasureRouteWpStyle,
            SharedTracklogStyle,
            ER_Route,
            ER_RouteStartpoint,
            MyLocationStyle,
            Cursor,
            CursorStyle,
            HighlightStyle,
            DragButton,
            CalpointStyle,
        }

        /// <summary>
        /// The styles the user set as defaults, by kind; the settings hand on theirs when they are
        /// loaded, so that these are stored with them.
        /// </summary>
        public static Dictionary<StyleTypes, IMarkStyle> UserStyles { get; set; } = new Dictionary<StyleTypes, IMarkStyle>();

        private static MarkStyle Style(int color1, int color2, int size1, string symbol = "")
        {
            return new MarkStyle { Color1 = color1, Color2 = color2, Size1 = size1, Size2 = 100, Symbol = symbol };
        }

        /// <summary>
        /// The built-in style: waypoints red squares, route points red circles (start green,
        /// destination red flag), routes green, tracks blue, internal marks of the map in their own
        /// colours.
        /// </summary>
        private static MarkStyle BuiltIn(StyleTypes styletype)
        {
            int red = HelperX.Argb2Color(255, 255, 0, 0);
            int green = HelperX.Argb2Color(255, 0, 255, 0);
            int blue = HelperX.Argb2Color(255, 0, 0, 255);
            int orange = HelperX.Argb2Color(255, 255, 140, 0);
            int white = HelperX.Argb2Color(255, 255, 255, 255);
            int transparent = HelperX.Argb2Color(0, 0, 0, 0);
            switch (styletype)
            {
                case StyleTypes.Route:
                case StyleTypes.ER_Route:
                    return Style(green, white, 100);
                case StyleTypes.Track:
                    return Style(blue, white, 100);
                case StyleTypes.SharedTracklogStyle:
                    return Style(red, white, 100);
                case StyleTypes.AlternativeRoute:
                    return Style(HelperX.Argb2Color(128, 0, 160, 0), transparent, 100);
                case StyleTypes.MeasureRouteStyle:
                    return Style(orange, white, 100);
                case StyleTypes.Line:
                    return Style(HelperX.ColorBlack, white, 100);
                case StyleTypes.Ways:
                    return Style(HelperX.Argb2Color(255, 80, 80, 80), white, 100);
                case StyleTypes.RouteWpStyle:
                    return Style(red, transparent, 100, "g16a_circle");
                case StyleTypes.RouteStartWpStyle:
                case StyleTypes.ER_RouteStartpoint:
                    return Style(green, transparent, 100, "g16a_flag");
                case StyleTypes.RouteDestinationWpStyle:
                    return Style(red, transparent, 100, "g16a_flag");
                case StyleTypes.RouteWpStyleGarminShp:
                    return Style(red, 0, 100, "g22_Dot, White");
                case StyleTypes.MeasureRouteWpStyle:
                    return Style(orange, transparent, 100, "g16a_circle");
                case StyleTypes.Photo:
                    return Style(HelperX.Argb2Color(255, 100, 100, 255), white, 100, "g16a_square");
                case StyleTypes.MyLocationStyle:
                    return Style(blue, white, 150, "g16a_circle");
                case StyleTypes.Cursor:
                case StyleTypes.CursorStyle:
                    return Style(HelperX.ColorBlack, white, 150, "g16a_circle");
                case StyleTypes.HighlightStyle:
                    return Style(HelperX.Argb2Color(160, 255, 255, 0), transparent, 200, "g16a_circle");
                case StyleTypes.DragButton:
                    return Style(orange, white, 100, "g16a_square");
                case StyleTypes.CalpointStyle:
                    return Style(HelperX.Argb2Color(255, 255, 0, 255), white, 100, "g16a_circle");
                default:
                    return Style(red, white, 100, "g16a_square");
            }
        }

        /// <summary>
        /// A new instance: changing it changes no default.
        /// </summary>
        public static IMarkStyle GetDefaultStyle(StyleTypes styletype)
        {
            IMarkStyle user;
            if (UserStyles.TryGetValue(styletype, out user))
                return new MarkStyle(user);
            return BuiltIn(styletype);
        }

        /// <summary>
        /// The entities of drawings: points like waypoints, all others like lines.
        /// </summary>
        private static StyleTypes StyleType(DrawingEntityType entitytype)
        {
            switch (entitytype)
            {
                case DrawingEntityType.Point:
                case DrawingEntityType.Symbol:
                case DrawingEntityType.GeoText:
                case DrawingEntityType.Trackpoint:
                    return StyleTypes.Waypoint;
                case DrawingEntityType.Photo:
                    return StyleTypes.Photo;
                default:
                    return StyleTypes.Line;
            }
        }

        public static IMarkStyle GetDefaultStyle(DrawingEntityType entitytype)
        {
            return GetDefaultStyle(StyleType(entitytype));
        }

        public static void SetDefaultStyle(DrawingEntityType entitytype, IMarkStyle style)
        {
            if (style != null)
                UserStyles[StyleType(entitytype)] = new MarkStyle(style);
        }

        /// <summary>
        /// The style of the mark becomes the default for the kind.
        /// </summary>
        public static void ChangeDefaultStyle(StyleTypes styletype, IMark mark)
        {
            if (mark is IMarkStyle style)
                UserStyles[styletype] = new MarkStyle(style);
        }

        public static void ResetUserStyles()
        {
            UserStyles.Clear();
        }

        private static StyleTypes StyleType(IMark mark)
        {
            if (mark is RouteWaypoint) return StyleTypes.RouteWpStyle;
            if (mark is Waypoint) return StyleTypes.Waypoint;
            if (mark is Route) return StyleTypes.Route;
            if (mark is Track) return StyleTypes.Track;
            if (mark is Photo) return StyleTypes.Photo;
            if (mark is DrawingEntity entity) return StyleType(entity.EntityType);
            if (mark is Drawing) return StyleTypes.Line;
            return StyleTypes.Waypoint;
        }

        public static void ApplyDefaultStyle(StyleTypes styletype, IMark mark)
        {
            GetDefaultStyle(styletype).CopyStyleToStyle(mark as IMarkStyle);
        }

        /// <summary>
        /// The default style of the mark's own kind.
        /// </summary>
        public static void ApplyDefaultStyle(IMark mark)
        {
            ApplyDefaultStyle(StyleType(mark), mark);
        }

        /// <summary>
        /// Fills only what the style lacks (no colour, size or symbol) from the default of its
        /// kind; a style with Flagstyle bit 1 is kept as it is.
        /// </summary>
        public static void ApplyDefaultStyleIfMissing(IMarkStyle style)
        {
            if (style == null || HelperX.IsFlagSet(style.Flagstyle, 1))
                return;
            var defaultstyle = GetDefaultStyle(StyleType(style as IMark));
            if (style.Color1 == 0)
                style.Color1 = defaultstyle.Color1;
            if (style.Color2 == 0)
                style.Color2 = defaultstyle.Color2;
            if (style.Size1 == 0)
                style.Size1 = defaultstyle.Size1;
            if (style.Size2 == 0)
                style.Size2 = defaultstyle.Size2;
            if (string.IsNullOrEmpty(style.Symbol))
                style.Symbol = defaultstyle.Symbol;
        }

        /// <summary>
        /// A new mark of the kind the style is for, with the style, to edit the default on; null
        /// for the internal marks of the map.
        /// </summary>
        public static IMark CreateMark(StyleTypes styletype)
        {
            IMark mark;
            switch (styletype)
            {
                case StyleTypes.Waypoint:
                case StyleTypes.WaypointStyle:
                    mark = new Waypoint();
                    break;
                case StyleTypes.RouteWpStyle:
                case StyleTypes.RouteStartWpStyle:
                case StyleTypes.RouteDestinationWpStyle:
                case StyleTypes.RouteWpStyleGarminShp:
                case StyleTypes.MeasureRouteWpStyle:
                case StyleTypes.ER_RouteStartpoint:
                    mark = new RouteWaypoint();
                    break;
                case StyleTypes.Route:
                case StyleTypes.AlternativeRoute:
                case StyleTypes.MeasureRouteStyle:
                case StyleTypes.ER_Route:
                    mark = new Route();
                    break;
                case StyleTypes.Track:
                case StyleTypes.SharedTracklogStyle:
                case StyleTypes.Line:
                case StyleTypes.Ways:
                    mark = new Track();
                    break;
                case StyleTypes.Photo:
                    mark = new Photo();
                    break;
                default:
                    return null;
            }
            mark.Name = styletype.ToString();
            ApplyDefaultStyle(styletype, mark);
            return mark;
        }
    }
}
