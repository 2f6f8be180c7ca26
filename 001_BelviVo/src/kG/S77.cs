using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using SylaNor.Maps;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;

namespace kG
{
    /// <summary>
    /// A map layer held by the map control: one map source (raster, tile, vector, POI, drawing
    /// ...) with its mark, its projection between coordinates and map pixels, and its tiles.
    /// The files name it ScreenProjector, Layer, MapLayer, IMapControl, MarkLayerObject and the like;
    /// its ConvertToPixel comes from ScreenProjector.
    /// </summary>
    public interface S77 : ScreenProjector, IDisposable
    {
        IMarkEx MarkEx { get; }

        bool Visible { get; set; }

        /// <summary>
        /// Layers are drawn by DrawOrder, the highest first in the list.
        /// </summary>
        int DrawOrder { get; set; }

        int MinLevel { get; }

        int MaxLevel { get; }

        LocationArea Boundingbox { get; }

        IMapProjection ProjectionMap { get; }

        Rectangle BitmapSizePixel { get; }

        Size OriginalTilePixelSize { get; }

        ITilePreparer TilePreparer { get; }

        IRenderObject RenderObjectScreen { get; set; }

        List<IRenderObject> RenderObjectsWorld { get; set; }

        void Init(IMarkEx markEx, IMapControlQvx1 mapControl, ReportProgressDelegate reportProgress);

        /// <summary>
        /// True when the mark is this layer's mark or drawn by it.
        /// </summary>
        bool Contains(IMarkEx markEx);

        /// <summary>
        /// Pixel of the layer's map (rows counted from the bottom) to coordinate.
        /// </summary>
        Coordinate ConvertToLatLon(Coordinate pixel);

        List<LocationArea> GetGlobeTiles();

        /// <summary>
        /// Draws the tile into graphics; mainLayer is the layer the tile belongs to. False when the
        /// layer has nothing for the tile.
        /// </summary>
        Task<bool> RenderTileAsync(LocationArea tile, IGraphicsRendererImg32 graphics, S77 mainLayer, CancellationToken cancellationToken);

        /// <summary>
        /// Adds the marks of this layer found at parameter (a coordinate or an area) to hits.
        /// </summary>
        Task HitTestAsync(object parameter, List<IMarkEx> hits);

        void ApplyChanges(IMarkEx markEx, WhatsChanging reason);

        void GetDirtyState(out bool isStaticLayout);
    }
}
