// Stand-in for macOS's CoreLocation: CLAuthorizationChangedEventArgs, the new authorization status.
using System;

namespace CoreLocation
{
    public class CLAuthorizationChangedEventArgs : EventArgs
    {
        public CLAuthorizationChangedEventArgs(CLAuthorizationStatus status)
        {
            Status = status;
        }

        public CLAuthorizationStatus Status { get; }
    }
}
