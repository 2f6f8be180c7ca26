using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Cyterix;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// One layer that draws all opened CYTERIX maps of a view together, each map a
    /// CyterixReaderChild, in the order of their map layers, through the Skia scene of the
    /// VectorMapSource. The first map opened is the one the layer stands for (its MarkEx and
    /// projection).
    /// </summary>
    public class CyterixReaderMultiSkia : VectorMapSource, ICyterixReader
    {
        private readonly List<CyterixReaderChild> _children = new List<CyterixReaderChild>();

        public override IMarkEx MarkEx => _children.FirstOrDefault()?.MarkEx;

        public override LocationArea Boundingbox
        {
            get
            {
                lock (_children)
                {
                    if (_children.Count == 0)
                        return null;
                    return new LocationArea(_children.Select(c => c.Boundingbox).ToList());
                }
            }
        }

        public List<IMarkEx> AllCyterixAsMarkEx
        {
            get
            {
                lock (_children)
                    return _children.Select(c => c.MarkEx).ToList();
            }
        }

        /// <summary>
        /// Called with no mark: the maps, and with the first the tile preparer, come through
        /// OpenMapIfRequired.
        /// </summary>
        public override void Init(IMarkEx mark, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgress)
        {
            _mapControl = mapcontrol;
            _reportProgress = reportProgress;
            ModuleIds = new List<string>();
            OriginalTilePixelSize = new Eto.Drawing.Size(256, 256);
        }

        public void OpenMapIfRequired(CyterixReaderChild config)
        {
            bool first;
            lock (_children)
            {
                if (_children.Any(c => c.Contains(config.MarkEx)))
                    return;
                config.CreateMapItem();
                _children.Add(config);
                // The vector map search reads the opened map from the map's mark.
                ((MapEx)config.MarkEx).VectorMap = config.VecMap;
                // Lower map layers are drawn first, so higher ones lie on top.
                _children.Sort((a, b) => (a.MarkEx.Mark as MapItem).Layer.CompareTo((b.MarkEx.Mark as MapItem).Layer));
                first = _children.Count == 1;
            }

            RenderObjectTools.AddUnique(RenderObjectsWorld, config.RenderObject);

            if (first)
            {
                var map = config.MarkEx.Mark as MapItem;
                Visible = !config.MarkEx.Hidden;
                MinLevel = map.MinZoomLevel;
                MaxLevel = map.MaxZoomLevel;
                _vmapSettings = map.Vecmapsettings;
                _isOverlay = !this.IsBaseLayer();
                InitProjection();
                // The tile preparer names its cache after the layer's map, so it comes with the
                // first map.
                TilePreparer = new kG.m7d(this, _mapControl);
            }
        }

        /// <summary>
        /// Opens the CYTERIX map of a map mark and adds it like a child from MapSourceFactory.
        /// </summary>
        public void AppendMarkWithoutResultSemaphore(IMarkEx mark)
        {
            var mapItem = mark.Mark as MapItem;
            var vectorMap = new VectorMap(new SQLiteConnectionEx(mapItem.Url, true, false));
            vectorMap.OpenForRead(mapItem, _reportProgress);
            var child = new CyterixReaderChild(vectorMap, mark, _mapControl);
            child.Init(mark, _mapControl, _reportProgress);
            OpenMapIfRequired(child);
        }

        public override bool Contains(IMarkEx mark)
        {
            lock (_children)
                return _children.Any(c => c.Contains(mark));
        }

        public override void MarkChanged(IMarkEx mark, WhatsChanging e)
        {
            CyterixReaderChild child;
            lock (_children)
                child = _children.FirstOrDefault(c => c.Contains(mark));
            if (child == null)
                return;
            child.MarkChanged(mark, e);
            TilePreparer?.yB4P();
        }

        public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            foreach (var child in ChildrenCopy())
                await child.UpdateMarksAsync(parameter, hits);
        }

        public override void Dispose()
        {
            foreach (var child in ChildrenCopy())
                child.Dispose();
            lock (_children)
                _children.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Puts the lines and areas of every visible map in the tile into the scene, styled by the
        /// map's render theme, each map at the tile level shifted by its zoom offset.
        /// </summary>
        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);

            foreach (var child in ChildrenCopy())
            {
                if (!child.Visible || child.MarkEx.Hidden)
                    continue;
                if (!child.Boundingbox.IsIntersecting(_tile))
                    continue;

                var level = _tile.Level + child.VecmapSettings.ZoomOffset;
                var lines = child.VecMap.GetLinesInArea(_tile.North, _tile.South, _tile.East, _tile.West, level, false);
                foreach (var line in lines)
                {
                    if (cancellationtoken.IsCancellationRequested)
                        return;

                    var render = child.RenderThemeEx.GetStyleRender(line);
                    if (render.Unknown || render.Styles == null)
                        continue;

                    ConvertPointsToPixels(line.LatLons, out var xs, out var ys);
                    foreach (var style in render.Styles)
                    {
                        if (style.IsArea)
                        {
                            _scene.DrawPolygon(_tile.Level, xs, ys, style, null, null, style.IsFilledArea);
                        }
                        else if (style.IsLabel || style.IsPolylineText)
                        {
                            var text = line.GetLabelK(style.K);
                            if (!string.IsNullOrEmpty(text))
                                _scene.DrawPolygon(_tile.Level, xs, ys, style, text);
                        }
                        else if (style.IsLine)
                        {
                            _scene.DrawPolygon(_tile.Level, xs, ys, style);
                        }
                    }
                }
            }
        }

        private List<CyterixReaderChild> ChildrenCopy()
        {
            lock (_children)
                return _children.ToList();
        }
    }
}
