// Stand-in for macOS's Foundation: NSErrorEventArgs, an event's error.
using System;

namespace Foundation
{
    public class NSErrorEventArgs : EventArgs
    {
        public NSErrorEventArgs(NSError error)
        {
            Error = error;
        }

        public NSError Error { get; }
    }
}
