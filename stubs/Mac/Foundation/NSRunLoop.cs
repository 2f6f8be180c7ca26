// Stand-in for macOS's Foundation: NSRunLoop, a thread's run loop; no system events arrive here, so it only waits.
using System;
using System.Threading;

namespace Foundation
{
    public class NSRunLoop : NSObject
    {
        [ThreadStatic]
        static NSRunLoop current;

        public static NSRunLoop Current
        {
            get { return current ?? (current = new NSRunLoop()); }
        }

        /// <summary>
        /// Waits until the given moment.
        /// </summary>
        public void RunUntil(NSRunLoopMode mode, NSDate date)
        {
            double wait = date.SecondsSinceReferenceDate - NSDate.Now.SecondsSinceReferenceDate;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }
}
