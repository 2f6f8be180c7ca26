// Stand-in for macOS's CoreLocation: CLLocationCoordinate2D, a latitude and longitude in degrees.
namespace CoreLocation
{
    public struct CLLocationCoordinate2D
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
