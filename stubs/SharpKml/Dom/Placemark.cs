// Replacement for SharpKml: the <Placemark> feature and its geometry.
namespace SharpKml.Dom
{
    public class Placemark : Feature
    {
        public Geometry Geometry { get; set; }
    }
}
