// Stands in for MapsforgeSharp's LatLong (Mapsforge map reader and renderer, not served by a
// registry): a position in degrees.
namespace MapsforgeSharp.Core.Model
{
    public class LatLong
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public LatLong(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public override bool Equals(object obj)
        {
            return obj is LatLong other && other.Latitude == Latitude && other.Longitude == Longitude;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(Latitude, Longitude);
        }
    }
}
