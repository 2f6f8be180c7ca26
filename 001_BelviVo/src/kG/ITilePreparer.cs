using System;
using Vi = kG.RasterImage;
using System.Collections.Generic;

namespace kG
{
    /// <summary>
    /// Prepares the tiles of a map layer in the background, a job per tile: yB4P starts them
    /// anew, QB4Z drops the kept images; dB4S counts the tiles still to do, gB40 the jobs running,
    /// WB4s all tiles. EB47 gives a tile's image, yB4E sets the tiles' areas, VB44/tB4m hold
    /// whether a layer above covers them. m7d and x7T implement it.
    /// </summary>
    public interface ITilePreparer : System.IDisposable
    {
        void yB4P();
        void QB4Z();

        int dB4S();
        int gB40();

        int WB4s();

        Vi EB47(string key);
        /// <summary>
        /// The areas are keyed by string.
        /// </summary>
        void yB4E(System.Collections.Generic.Dictionary<string, LanraVia.Geo.LocationArea> areas);
        System.Threading.Tasks.Task DoJob(C7k job);
        System.Collections.Generic.ICollection<C7k> XB4J();
        bool VB44();
        void tB4m(bool value);
    }
}
