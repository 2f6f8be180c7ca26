// Stand-in for macOS's CoreServices: FSEventStreamEventsArgs, the events one delivery brings.
using System;

namespace CoreServices
{
    public class FSEventStreamEventsArgs : EventArgs
    {
        internal FSEventStreamEventsArgs(FSEvent[] events)
        {
            Events = events;
        }

        public FSEvent[] Events { get; }
    }
}
