// Stand-in for macOS's CoreServices: FSEventStream; volumes are not mounted under the watched paths on this host, so no events come.
using System;
using Foundation;

namespace CoreServices
{
    public class FSEventStream
    {
        public FSEventStream(string[] pathsToWatch, TimeSpan latency, FSEventStreamCreateFlags flags)
        {
            PathsToWatch = pathsToWatch;
            Latency = latency;
            Flags = flags;
        }

        internal string[] PathsToWatch { get; }

        internal TimeSpan Latency { get; }

        internal FSEventStreamCreateFlags Flags { get; }

        internal NSRunLoop RunLoop { get; private set; }

        internal bool Started { get; private set; }

        public event EventHandler<FSEventStreamEventsArgs> Events;

        public void ScheduleWithRunLoop(NSRunLoop runLoop)
        {
            RunLoop = runLoop;
        }

        public void Start()
        {
            Started = true;
        }
    }
}
