using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using Eto.Drawing;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// The base map of a view that shows no map: the whole world in latitude and longitude, with
    /// nothing drawn on it, so the marks still have a globe to sit on.
    /// </summary>
    public class EmptyWorld : VectorMapSource
    {
        public override void Init(IMarkEx mark, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgress)
        {
            base.Init(mark, mapcontrol, reportProgress);

            // The whole world; the levels come from the map item.
            var map = mark.Mark as MapItem;
            Boundingbox = LocationArea.World;
            MinLevel = map.MinZoomLevel;
            MaxLevel = map.MaxZoomLevel;
            DrawOrder = 0;
            ProjectionMap = new SimpleLatLon();
            OriginalTilePixelSize = new Size(256, 256);
        }
    }
}
