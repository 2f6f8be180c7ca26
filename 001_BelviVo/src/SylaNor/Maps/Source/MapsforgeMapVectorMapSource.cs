using System.IO;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using MapsforgeSharp.Reader;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// A Mapsforge vector map (.map): the map file is opened through MapsforgeSharp when the layer
    /// starts and closed with it; its bounding box is the layer's. (The MapsforgeSharp stand-in
    /// has no reader: opening fails with NotSupportedException, which the map factory reports.)
    /// </summary>
    public class MapsforgeMapVectorMapSource : VectorMapSource
    {
        private Stream _stream;
        private MapFile _mapFile;

        public override void Init(IMarkEx mark, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgress)
        {
            var map = (MapItem)mark.Mark;
            _stream = File.OpenRead(string.IsNullOrEmpty(map.UrlLocal) ? map.Url : map.UrlLocal);
            try
            {
                _mapFile = new MapFile(_stream);
            }
            catch
            {
                _stream.Dispose();
                _stream = null;
                throw;
            }
            base.Init(mark, mapcontrol, reportProgress);
            var box = _mapFile.BoundingBox;
            if (box != null)
                Boundingbox = new LocationArea(box.MaxLatitude, box.MinLongitude, box.MinLatitude, box.MaxLongitude);
        }

        public override void Dispose()
        {
            _mapFile?.Close();
            _stream?.Dispose();
            base.Dispose();
        }
    }
}
