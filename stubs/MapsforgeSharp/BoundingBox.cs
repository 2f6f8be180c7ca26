// Stands in for MapsforgeSharp's BoundingBox (Mapsforge map reader and renderer, not served by a
// registry): the area a map file covers, in degrees. The plain MapFile never opens a file, so
// none is made.
namespace MapsforgeSharp.Core.Model
{
    public class BoundingBox
    {
        public double MinLatitude { get; }
        public double MinLongitude { get; }
        public double MaxLatitude { get; }
        public double MaxLongitude { get; }
    }
}
