// Stand-in for macOS's CoreLocation: CLLocationsUpdatedEventArgs, the fixes of one update, oldest first.
using System;

namespace CoreLocation
{
    public class CLLocationsUpdatedEventArgs : EventArgs
    {
        public CLLocationsUpdatedEventArgs(CLLocation[] locations)
        {
            Locations = locations;
        }

        public CLLocation[] Locations { get; }
    }
}
