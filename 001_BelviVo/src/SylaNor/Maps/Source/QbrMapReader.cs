using LanraVia;
using LanraVia.Db;
using System;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Reader of Qbr raster maps. Nothing in the sources tells how a Qbr map stores its image, so
    /// no Qbr map can be read here: importing one and opening one as a layer end in a
    /// NotSupportedException, which ImportMap passes on to its caller and CreateMapControl logs
    /// and answers with no layer.
    /// </summary>
    public class QbrMapReader : RasterMapSource
    {
        /// <summary>
        /// Completes a map item imported from a Qbr file.
        /// </summary>
        public void CreateMapItem(string mapfile, MapItem mapItem)
        {
            throw Unreadable(mapfile);
        }

        public override void Init(IMarkEx markEx, IMapControlQvx1 mapControl, ReportProgressDelegate reportProgress)
        {
            throw Unreadable((markEx.Mark as MapItem).Url);
        }

        private static NotSupportedException Unreadable(string mapfile)
        {
            return new NotSupportedException("Qbr raster maps cannot be read: " + mapfile);
        }
    }
}
