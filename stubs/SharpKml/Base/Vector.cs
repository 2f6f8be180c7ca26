// Replacement for SharpKml: a KML coordinate (longitude, latitude, optional altitude) as KmlManager
// reads and writes it.
namespace SharpKml.Base
{
    public class Vector
    {
        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }

        public Vector(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }
    }
}
