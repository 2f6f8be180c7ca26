using System;
using Vi = kG.RasterImage;
using System.Collections.Generic;

namespace kG
{
    /// <summary>
    /// Prepares tiles in the background between Start and Stop. It reports queued, running and
    /// finished counts.
    /// </summary>
    public interface ITilePreparer : System.IDisposable
    {
        void Start();
        void Stop();

        int QueuedCount { get; }
        int RunningCount { get; }

        int FinishedCount { get; }

        Vi GetTile(string key);
        /// <summary>
        /// The areas are keyed by string.
        /// </summary>
        void SetAreas(System.Collections.Generic.Dictionary<string, LanraVia.Geo.LocationArea> areas);
        System.Threading.Tasks.Task DoJob(C7k job);
        System.Collections.Generic.ICollection<C7k> Jobs { get; }
        bool Enabled { get; set; }
    }
}
