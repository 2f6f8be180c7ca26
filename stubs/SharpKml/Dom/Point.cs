// Replacement for SharpKml: the <Point> geometry.
using SharpKml.Base;

namespace SharpKml.Dom
{
    public class Point : Geometry
    {
        public Vector Coordinate { get; set; }
    }
}
