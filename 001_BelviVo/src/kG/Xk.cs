/*
 * x7T is a do-nothing tile preparer. C7k holds the state of one tile job: the geographic area to
 * render, the resulting image, whether the tile counts as covered, whether a render is running,
 * and the cancellation source. m7d creates and updates these jobs, and n7C picks the uncovered
 * ones to run.
 */
using LanraVia;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Vi = kG.RasterImage;

namespace kG
{
    /// <summary>
    /// Inert implementation of ITilePreparer: every count stays zero, the job collection stays null and the
    /// job and image calls do nothing.
    /// </summary>
    public class x7T : ITilePreparer, IDisposable
    {
        /// <summary>
        /// These readonly fields are never assigned, so the counts always return 0.
        /// </summary>
        private readonly int tileCount;
        private readonly int pendingCount;
        private readonly int busyCount;
        private readonly ICollection<C7k> jobs;
        /// <summary>
        /// This is the only field the class changes, and only through tB4m.
        /// </summary>
        private bool coveringFlag;

        public x7T()
        {
        }

        public int WB4s() { return tileCount; }
        public int dB4S() { return pendingCount; }
        public int gB40() { return busyCount; }

        public ICollection<C7k> XB4J() { return jobs; }
        
        public bool VB44() { return coveringFlag; }
        public void tB4m(bool value) { coveringFlag = value; }

        public void Dispose() { }

        /// <summary>
        /// With no await inside, the returned task is already complete.
        /// </summary>
        public async Task DoJob(C7k job) { }

        public Vi EB47(string key) { return null; }

        public void yB4P()
        {
            
        }

        public void QB4Z()
        {
            
        }

        public void yB4E(Dictionary<string, LanraVia.Geo.LocationArea> newtiles)
        {
            
        }
    }

    // TileLoadingInfo
    public class C7k
    {
        public LanraVia.Geo.LocationArea pcI() { return area; }
        public void Ycw(LanraVia.Geo.LocationArea value) { area = value; } 
        public Vi Image { get => image; set => image = value; }
        /// <summary>
        /// When true, the job has been handled and the loop skips it until the flag is cleared
        /// again.
        /// </summary>
        public bool ncc() { return covered; } // Covered
        public void Lci(bool v) { covered = v; }
        public bool Busy { get => busy; set => busy = value; }
        /// <summary>
        /// Cancelling this source stops a render in progress and makes later DoJob calls return at
        /// once.
        /// </summary>
        public CancellationTokenSource pcm() {return cancellation;}
        public void Hc6(CancellationTokenSource v) {cancellation = v;}

        private LanraVia.Geo.LocationArea area;
        private Vi image;
        private bool covered;
        private bool busy;
        private CancellationTokenSource cancellation;
    }
}
