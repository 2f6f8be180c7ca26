// Stand-in for macOS's CoreLocation: CLLocation, one position fix as the location service reports it.
using Foundation;

namespace CoreLocation
{
    /// <summary>
    /// Speed in m/s and course in degrees, each negative when unknown; accuracies in metres.
    /// </summary>
    public class CLLocation : NSObject
    {
        public CLLocationCoordinate2D Coordinate { get; internal set; }

        public double Altitude { get; internal set; }

        public double HorizontalAccuracy { get; internal set; }

        public double VerticalAccuracy { get; internal set; }

        public double Course { get; internal set; }

        public double Speed { get; internal set; }

        public NSDate Timestamp { get; internal set; }
    }
}
