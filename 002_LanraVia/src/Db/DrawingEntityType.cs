namespace LanraVia.Db
{
    /// <summary>
    /// The kind of an entity of a drawing (kept in its EntityType column).
    /// </summary>
    public enum DrawingEntityType
    {
        None = 0,
        Point,
        Symbol,
        GeoText,
        Photo,
        Trackpoint,
        Line,
        Polyline,
        FreeLine,
        Arrow,
        Polygon,
        GeoPolygon,
        Rectangle,
        Circle,
        Ellipse,
        Corridor,
        Hatch,
        Way = Line,
    }
}
