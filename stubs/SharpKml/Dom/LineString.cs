// Replacement for SharpKml: the <LineString> geometry.
namespace SharpKml.Dom
{
    public class LineString : Geometry
    {
        public bool? Tessellate { get; set; }
        public CoordinateCollection Coordinates { get; set; }
    }
}
