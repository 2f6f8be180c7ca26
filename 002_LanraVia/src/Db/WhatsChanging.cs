using System;

namespace LanraVia.Db
{
    /// <summary>
    /// What changed in marks, maps or the view, passed to the views that update after a change.
    /// Flags: a change can name several things (Coordinate | Mark).
    /// </summary>
    [Flags]
    public enum WhatsChanging : long
    {
        Nothing = 0,
        Add = 1L << 0,
        Address = 1L << 1,
        Calibration = 1L << 2,
        Categories = 1L << 3,
        Center = 1L << 4,
        Changed = 1L << 5,
        Changing = 1L << 6,
        Content = GeometryEdit,
        ContentSimple = 1L << 8,
        Coordinate = 1L << 9,
        Coordinates = 1L << 10,
        CoordinateSystem = 1L << 11,
        Created = 1L << 12,
        DefaultStyle = 1L << 13,
        Deleted = 1L << 14,
        DrawOrder = 1L << 15,
        Features = All,
        Flags = 1L << 17,
        Geometry = 1L << 18,
        GeometryEdit = 1L << 19,
        Hidden = 1L << 20,
        Info = 1L << 21,
        /// <summary>
        /// A new geometry: a drawing's layer loads all its entities again (the grid's new lines,
        /// moved points).
        /// </summary>
        ItemsInvalidatedLoadEveryThingAgain = Geometry,
        JoinLine = 1L << 23,
        Links = 1L << 24,
        /// <summary>
        /// The project manager's highlight of its selection in the map, which the track and route
        /// layers draw as the mouse over them.
        /// </summary>
        Location = MouseEnter,
        Mark = 1L << 26,
        MarkDelete = 1L << 27,
        MarkedProperty = 1L << 28,
        MarkFlagsAndCalibration = 1L << 29,
        Markup = 1L << 30,
        MouseEnter = 1L << 31,
        MouseLeave = 1L << 32,
        Moving = 1L << 33,
        Name = 1L << 34,
        Navigation = 1L << 35,
        New = Add,
        PhotoCache = 1L << 37,
        /// <summary>
        /// Points added to a mark (as Content and UnsertMark): its undo point keeps its earlier points.
        /// </summary>
        Points = GeometryEdit,
        Pois = 1L << 39,
        Properties = 1L << 40,
        Recalc = Geometry,
        ReimportBase = 1L << 42,
        Rename = 1L << 43,
        Render = 1L << 44,
        Resorted = 1L << 45,
        RouteChanged = 1L << 46,
        Selected = 1L << 47,
        SelectionCleared = 1L << 48,
        ShowCalPoints = 1L << 49,
        Style = 1L << 50,
        /// <summary>
        /// The project manager's highlight taken off again.
        /// </summary>
        StyleModified = MouseLeave,
        StyleWithSelectedchanged = 1L << 52,
        SURFACIALTIES = 1L << 53,
        TabData = 1L << 54,
        Text = 1L << 55,
        Theme = 1L << 56,
        Undo = 1L << 57,
        UnsertMark = GeometryEdit,
        Visibility = 1L << 59,
        XplorerMove = 1L << 60,
        Zoom = 1L << 61,
        Zoompix = 1L << 62,
        coordinate = Coordinate,
        VISIBILITY = Visibility,
        Coords = Coordinates,
        MouseLeft = MouseLeave,
        /// <summary>
        /// Every way a map or mark is drawn.
        /// </summary>
        AllFormat = Style | StyleModified | StyleWithSelectedchanged | DefaultStyle | Theme | Markup | Render | Calibration | ShowCalPoints | MarkFlagsAndCalibration,
        /// <summary>
        /// Any change: every flag set.
        /// </summary>
        All = long.MaxValue,
        Any = All,
    }
}
