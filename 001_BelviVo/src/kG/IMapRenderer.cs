/*
 * Declares a map layer renderer that extends ScreenProjector and IDisposable. It takes a mark, a
 * map control and a progress callback in Init, then renders areas asynchronously into a graphics
 * target. It projects coordinates and reports layer state: visibility, draw order, level range,
 * bounds and tile areas.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Db;
using Eto.Drawing;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using System.Threading;

namespace kG
{
    public interface IMapRenderer : System.IDisposable, ScreenProjector
    {
        /// <summary>
        /// Raised on disposal, so holders can drop their references to this renderer.
        /// </summary>
        event System.EventHandler Disposed;
        System.Threading.Tasks.Task UpdateMarksAsync(object sender, System.Collections.Generic.List<LanraVia.Db.IMarkEx> marks);
        ITilePreparer TilePreparer { get; }
        void Init(LanraVia.Db.IMarkEx markEx, SylaNor.Maps.IMapControlQvx1 mapControl, LanraVia.ReportProgressDelegate reportProgress);
        void Refresh();
        void MarkChanged(LanraVia.Db.IMarkEx markEx, LanraVia.Db.WhatsChanging change);
        void Clear();
        void Invalidate();
        /// <summary>
        /// Reports through the out flag whether the state changed.
        /// </summary>
        void CheckState(out bool changed);
        string RenderStatistic { get; }
        bool Contains(LanraVia.Db.IMarkEx markEx);
        SylaNor.Maps.World.IRenderObject RenderObjectScreen { get; set; }
        List<IRenderObject> RenderObjectsWorld { get; set; }
        /// <summary>
        /// Takes a second IMapRenderer as source and a CancellationToken, and yields a bool when
        /// the Task completes.
        /// </summary>
        Task<bool> RenderAsync(LanraVia.Geo.LocationArea area, SylaNor.Maps.Scene.IGraphicsRendererImg32 graphics, IMapRenderer source, System.Threading.CancellationToken token);
        string MetaInfo { get; }
        string Copyright { get; }
        List<string> ModuleIds { get; }
        /// <summary>
        /// Returns pixel coordinates through two out floats, while ProjectCoordinate returns a new
        /// Coordinate.
        /// </summary>
        void CoordinateToPixel(LanraVia.Geo.Coordinate coordinate, out float x, out float y);
        LanraVia.Geo.Coordinate ProjectCoordinate(LanraVia.Geo.Coordinate coordinate);
        IMapProjection ProjectionMap { get; set; }
        Rectangle BitmapSizePixel { get; set; }
        bool Visible { get; set; }
        int DrawOrder { get; set; }
        /// <summary>
        /// MinLevel and MaxLevel have getters only, unlike Visible, DrawOrder, ProjectionMap,
        /// BitmapSizePixel and Boundingbox, which can be set.
        /// </summary>
        System.Int32 MinLevel { get; }
        System.Int32 MaxLevel { get; }
        IMarkEx MarkEx { get; }
        LocationArea Boundingbox { get; set; }
        List<LocationArea> GetTileAreas();
        List<LocationArea> GetTileAreas(LanraVia.Geo.LocationArea area);
        Size OriginalTilePixelSize { get; }
    }
}
