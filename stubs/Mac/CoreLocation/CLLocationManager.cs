// Stand-in for macOS's CoreLocation: CLLocationManager; the system's location service is not on this host, so it reports itself unavailable.
using System;
using Foundation;

namespace CoreLocation
{
    public class CLLocationManager : NSObject
    {
        public static bool LocationServicesEnabled
        {
            get { return false; }
        }

        public double DesiredAccuracy { get; set; }

        public double DistanceFilter { get; set; }

        public event EventHandler<CLAuthorizationChangedEventArgs> AuthorizationChanged;

        public event EventHandler<CLLocationsUpdatedEventArgs> LocationsUpdated;

        public event EventHandler LocationUpdatesPaused;

        public event EventHandler LocationUpdatesResumed;

        public event EventHandler<NSErrorEventArgs> Failed;

        /// <summary>
        /// No fix can come: the Failed event says that location services are unavailable.
        /// </summary>
        public void StartUpdatingLocation()
        {
            Failed?.Invoke(this, new NSErrorEventArgs(new NSError("kCLErrorDomain", 0, "Location services are unavailable")));
        }

        public void StopUpdatingLocation()
        {
        }
    }
}
