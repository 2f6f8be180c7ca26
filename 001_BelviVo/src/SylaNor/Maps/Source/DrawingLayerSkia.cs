/*
 * Turns a drawing mark's entities into map output and builds a coordinate grid as drawing
 * entities. DrawingLayerSkia tests a hit rectangle against each entity's points and lines and,
 * when zooming, renders all entities of its DrawingEx into one image tile that goes into the
 * scene. MapGrid builds latitude/longitude or projected grid lines over the current map detail
 * scaled by 3, stores them as the DREs of its DrawingEx and reports a Geometry change. It keeps
 * that enlarged area and the tile level so that later zoom preparations inside the same area and
 * level reuse the existing lines.
 */
using OpenTK;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Maps.Projection;
using LanraVia.Cyterix;
using BelviVo;
using SylaNor.Maps.Scene;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Map layer for drawings
    /// Creates the actual map layer view for drawings
    /// </summary>
    public class DrawingLayerSkia : VectorMapSource
    {
        /// <summary>
        /// The box comes from whatever MarkEx currently holds, so it follows the replacement made
        /// in MarkChanged.
        /// </summary>
        public override LocationArea Boundingbox { get => MarkEx.BoundingBox; }
        public override bool Visible { get; set; } // Content of map

        /// <summary>
        /// The control, progress callback and mark are stored before base.Init is called.
        /// </summary>
        public override void Init(IMarkEx markex, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportprogress)
        {
            _mapControl = mapcontrol;
            _reportProgress = reportprogress;
            MarkEx = markex;
            TilePreparer = new kG.m7d(this, mapcontrol); // This will create webtiles
            // The layer starts visible exactly when the mark is not hidden.
            Visible = MarkEx.Hidden ? false : true;
            DrawOrder = 12000; // Shortly before symbol
            base.Init(markex, mapcontrol, reportprogress);
        }

        /// <summary>
        /// MarkEx is reassigned before the base call, so Boundingbox and later rendering of
        /// entities work on the new version of the mark.
        /// </summary>
        public override void MarkChanged(IMarkEx g, WhatsChanging whatsnew)
        {
            MarkEx = g; // MarkEx is in now new version
            base.MarkChanged(g, whatsnew);
        }

        /// <summary>
        /// Check whether a location is "hit"
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="hits"></param>
        /// <returns></returns>
        public async override Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
        {
            // A LocationArea is treated as a hit rectangle around the pointer. Any other parameter
            // only adds the whole drawing, and only when IsChildOfMark accepts it.
            if (parameter is LocationArea)
            {
                LocationArea graphictarget = parameter as LocationArea;
                // If the rectangle misses the drawing's bounding box, no entity is tested and
                // nothing is added.
                if (graphictarget.IsIntersecting(Boundingbox))
                {
                    DrawingEx drawingex = MarkEx as DrawingEx;
                    foreach (DrawingEntity de in drawingex.DREs)
                    {
                        // Points are tested with half the rectangle width as tolerance and lines
                        // with a fifth of it. For a width of 10 this gives 5 for points and 2 for
                        // lines, in the rectangle's own units. A negative index means no hit.
                        int idx = de.Segment.HitPoint(graphictarget.Center, graphictarget.Width / 2);
                        if (idx >= 0)
                        {
                            DrawingEntityEx dex = new DrawingEntityEx(de, drawingex);
                            // IdxLast holds the last point index of the wrapped entity.
                            dex.MouseHit = new MouseHit() { PointIdx = idx, IdxLast = dex.CountPoints() - 1 };
                            hits.Add(dex);
                            // The loop stops at the first hit, so at most one entity is added per
                            // call. Entities earlier in DREs win, and for each entity a point hit
                            // is checked before a line hit.
                            break;
                        }
                        else // Check also lines
                        {
                            int line = de.Segment.HitLine(graphictarget.Center, graphictarget.Width / 5, true);
                            if (line >= 0)
                            {
                                DrawingEntityEx dex = new DrawingEntityEx(de, drawingex);
                                dex.MouseHit = new MouseHit() { LineIdx = line };
                                hits.Add(dex);
                                break;
                            }
                        }
                    }
                }
            }
            else if (this.IsChildOfMark(parameter))
                hits.Add(MarkEx);

        }

        /// <summary>
        /// A wrapped single entity counts as contained when its parent is the same drawing as this
        /// layer's mark.
        /// </summary>
        public override bool Contains(IMarkEx markex)
        {
            if (markex is DrawingEntityEx)
                return MarkEx.IsSame((markex as DrawingEntityEx).Parent);
            return base.Contains(markex);
        }

        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);
            // After cancellation the base preparation still runs, but no tile image is rendered or
            // drawn.
            if (!cancellationtoken.IsCancellationRequested)
            {
                var quadrat = await GetImageTileNoCollapse(_tile, _tile.Level, graphics.Width, graphics.Height, cancellationtoken);
                _scene.DrawBitmapSymbol(1, 0, 0, quadrat.Image.Height, quadrat.Image.Width, quadrat.Image, true);
            }
        }

        /// <summary>
        /// The corners of the web tile are mapped to global pixel coordinates. A SkiaRenderer maps
        /// that pixel span onto a bitmap of width by height, and every entity's segment is
        /// converted to pixel arrays and drawn with its line and area styles.
        /// </summary>
        private async Task<CyterixImageTile> GetImageTileNoCollapse(LocationArea webtile, int rastertilelevel, int width, int height, CancellationToken cancellationtoken)
        {

            // 7.2. Finde die globalen Bildschirmkoordinaten des auszugebenden Kartenbereiches 
            CoordinateToPixel(new Coordinate(webtile.North, webtile.West), out float left, out float top);
            // North-west gives left/top and south-east gives right/bottom, so right - left and
            // bottom - top are the renderer's source extent.
            CoordinateToPixel(new Coordinate(webtile.South, webtile.East), out float right, out float bottom);

            // 7.3. Erstelle einen Rendere, der auf dem Bitmap zeichnet
            SkiaRenderer renderer = new SkiaRenderer(left, top, right - left, bottom - top, width, height);

            // Apply Settings to manipulate rendering
            VecmapSettings settings = new VecmapSettings();
            renderer.UpdateVectorSettings(_tile.Level, settings);

            // 7.4. Setze alle Formen, die innerhalb des Bereiches liegen, auf die Zeichenfläche
            foreach (var item in (MarkEx as DrawingEx).DREs)
            {
                item.GetStyles(out SingleStyle linestyle, out SingleStyle areastyle);
                ConvertSegmentToPixels(item.Segment, out float[] lonpx, out float[] latpy);
                renderer.DrawGeometryType(1, lonpx, latpy, linestyle, areastyle, item.EntityType);
            }

            // 7.5. Rendern nach Bitmap 
            GraphicsRendererImg32OpenCv graphicsHitTestTarget = new GraphicsRendererImg32OpenCv(width, height, 8, true);
            // A background is only requested when this layer is the base layer.
            graphicsHitTestTarget.NeedBackground = this.IsBaseLayer();
            // The caller's token is not passed on, so once rendering has started it runs to
            // completion.
            await renderer.RenderAsync(graphicsHitTestTarget, CancellationToken.None);
            return new CyterixImageTile() { Left = left, Top = top, Right = right, Bottom = bottom, Image = graphicsHitTestTarget.Image };

        }

    }


    /// <summary>
    /// Map layer for the coordinate grid
    /// </summary>
    public class MapGrid : DrawingLayerVbo
    {
        /// <summary>
        /// Null means no grid has been built yet or the cached one was invalidated. Boundingbox
        /// then falls back to the main layer's box.
        /// </summary>
        LocationArea _currentMapDetailBig = null; // We grab a bit of a larger area than currently covered in the map, to avoid change, each time one moves the mouse a bit;
        public override LocationArea Boundingbox
        {
            get
            {
                if (_currentMapDetailBig == null)
                    return _mainLayer.Boundingbox;
                else
                    return _currentMapDetailBig;
            }
        }
        /// <summary>
        /// Tile level at which the current grid lines were built.
        /// </summary>
        int _level = 0;

        protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);

            // Both the cached area and the level must match. Zooming in or out rebuilds the grid
            // even when the tile still lies inside the cached area.
            if (_currentMapDetailBig != null && _tile.IsFullyIn(_currentMapDetailBig) && _tile.Level == _level) return; // Reuse data if same area and zoom level is still the same

            // Only meter and degree units produce a grid. For any other unit the existing entities
            // stay unchanged.
            if (Coordinatesystems.Current.Unit == Coordinatesystems.eUnit.Meter)
                await MakeMeterGrid(cancellationtoken, QvxApp.Settings.Units.MeterGrid);
            else if (Coordinatesystems.Current.Unit == Coordinatesystems.eUnit.Degree)
                await MakeDegreeGrid(cancellationtoken, QvxApp.Settings.Units.DegreeGrid);
        }

        public override void MarkChanged(IMarkEx g, WhatsChanging whatsnew)
        {
            // Clearing the cached area makes the next PrepareZoomAsync rebuild the grid for the
            // new coordinate system.
            if (whatsnew == WhatsChanging.CoordinateSystem)
                _currentMapDetailBig = null; // Force recreation of the grid
            base.MarkChanged(g, whatsnew);
        }

        private DrawingEntity GetClassicGridDrawingEntity(string name, Segment grid, double latitude, GridSettings settings)
        {
            // The multiplier is 3 for value 0 and 2 for values below 400 that are whole to five
            // decimals. Values above 1400 that are multiples of 500000 also get 2, and all others
            // get 1. So 45.0 gets Size1 20, 45.25 gets 10, 1000000 gets 20 and 0 gets 30.
            int sizemultiplier = latitude == 0 ? 3 : latitude < 400 && Math.Round(latitude, 0) == Math.Round(latitude, 5) ? 2 : latitude > 1400 && latitude % 500000 == 0 ? 2 : 1;
            return new DrawingEntity()
            {
                Name = name,
                Segment = grid,
                Color1 = settings.Color,
                Size1 = 10 * sizemultiplier,
                Flags = 3
            };
        }

        /// <summary>
        /// With a projection, x is the northing and y the easting, handed to XY2LatLon as (y, x).
        /// Without one, x is used directly as latitude and y as longitude.
        /// </summary>
        private Trackpoint GetTrackpoint(double x, double y, Proj4 proj)
        {
            if (proj != null)
            {
                Coordinate coordinate = proj.XY2LatLon(y, x);
                return new Trackpoint()
                {
                    Lat = coordinate.Latitude,
                    Lon = coordinate.Longitude
                };
            }
            return new Trackpoint()
            {
                Lat = x,
                Lon = y
            };
        }
        private async Task MakeDegreeGrid(CancellationToken cancellationtoken, GridSettings settings)
        {
            _level = _tile.Level;
            // Level and enlarged area are recorded first, because PrepareZoomAsync compares them
            // to decide whether the lines can be reused.
            _currentMapDetailBig = _mapControl.CurrentMapDetail.Scale(3, false); _currentMapDetailBig.Clip(); // This is for a bit larger than current image to aviod flipping when moving mouse
            DrawingEx drawingex = MarkEx as DrawingEx;
            List<DrawingEntity> gridlist = new List<DrawingEntity>();
            // A zero LineScaleFactor is treated as 1 and also written back into the settings.
            float factor = settings.LineScaleFactor; if (settings.LineScaleFactor == 0) settings.LineScaleFactor = factor = 1; // Typically 1, but may be more with increased resolution
            // An explicit Width wins. Otherwise the entry of GridSíze closest to the tile width
            // divided by the factor is used.
            double gridstep = settings.Width > 0 ? settings.Width : Coordinatesystems.Current.GridSíze.ArrayGetClosest(_tile.Width / factor);  // Has usually only one value
            // 14 intervals give 15 points per grid line, so lines can bend when they are
            // projected.
            int xygridchange = 14;
            double xstep = (_currentMapDetailBig.East - _currentMapDetailBig.West) / xygridchange;
            double ystep = (_currentMapDetailBig.North - _currentMapDetailBig.South) / xygridchange;
            {
                // The cast truncates toward zero, which rounds negative values up, so one step is
                // subtracted for a negative South. With South -7.3 and step 5, -5 becomes -10.
                // With South 7.3 the start is 5.
                double south = ((int)(_currentMapDetailBig.South / gridstep)) * gridstep;
                double minValue = _currentMapDetailBig.South < 0 ? south - gridstep : south;
                double maxValue = _currentMapDetailBig.North;
                // The range is pulled in by one step wherever it leaves the projection's valid
                // area.
                if (minValue < _mainLayer.ProjectionMap.ValidGeoArea.South) minValue = minValue + gridstep;
                if (maxValue > _mainLayer.ProjectionMap.ValidGeoArea.North) maxValue = maxValue - gridstep;
                for (double coordinate = minValue; coordinate <= maxValue; coordinate += gridstep)
                {
                    Segment grid = new Segment();
                    for (int i = 0; i <= xygridchange; ++i)
                    {
                        grid.Add(GetTrackpoint(coordinate, _currentMapDetailBig.West + i * xstep, null));
                    }
                    string name = LanraVia.Geo.Coordinatesystems.ToStringLat(coordinate);
                    DrawingEntity drawingentity = GetClassicGridDrawingEntity(name, grid, coordinate, settings);
                    gridlist.Add(drawingentity);
                    // Cancelling drops the partial list and clears the cached area, so the next
                    // call rebuilds the whole grid.
                    if (cancellationtoken.IsCancellationRequested) { _currentMapDetailBig = null; return; }
                }
            }

            {
                double west = ((int)(_currentMapDetailBig.West / gridstep)) * gridstep;
                double minValue = _currentMapDetailBig.West < 0 ? west - gridstep : west;

                // Meridians start on a step multiple at or west of West and stop before East.
                for (double coordinate = minValue; coordinate < _currentMapDetailBig.East; coordinate += gridstep)
                {
                    Segment grid = new Segment();
                    for (int i = 0; i <= xygridchange; ++i)
                    {
                        grid.Add(GetTrackpoint(_currentMapDetailBig.South + i * ystep, coordinate, null));
                    }
                    string name = LanraVia.Geo.Coordinatesystems.ToStringLon(coordinate);
                    DrawingEntity drawingentity = GetClassicGridDrawingEntity(name, grid, coordinate, settings);
                    gridlist.Add(drawingentity);
                    if (cancellationtoken.IsCancellationRequested) { _currentMapDetailBig = null; return; }
                }

            }
            // Replacing DREs and reporting a Geometry change passes the new lines to the base
            // layer. The CoordinateSystem check is not hit, so the cache is kept.
            drawingex.DREs = gridlist;
            MarkChanged(drawingex, WhatsChanging.Geometry);
        }

        /// <summary>
        /// Creates the grid for projected coordinate systems
        /// </summary>
        /// <param name="cancellationtoken"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private async Task MakeMeterGrid(CancellationToken cancellationtoken, GridSettings settings)
        {
            _level = _tile.Level;
            _currentMapDetailBig = _mapControl.CurrentMapDetail.Scale(3, false);
            _currentMapDetailBig.Clip();

            Proj4 proj = Coordinatesystems.Current.Proj4;
            // The enlarged area is converted into projected units for drawing the lines. The
            // tile's projected area only serves to pick the step.
            LocationArea area = proj.ProjectedArea(_currentMapDetailBig);
            LocationArea requiredarea = proj.ProjectedArea(_tile);
            DrawingEx drawingex = MarkEx as DrawingEx;
            List<DrawingEntity> gridlist = new List<DrawingEntity>();
            float factor = settings.LineScaleFactor; if (settings.LineScaleFactor == 0) settings.LineScaleFactor = factor = 1; // Typically 1, but may be more with increased resolution
            double gridstep = settings.Width > 0 ? settings.Width : Coordinatesystems.Current.GridSíze.ArrayGetClosest(requiredarea.Width / factor);  // Has usually only one value
            int xygridchange = 14; // Approx number of line (in lon and lat direction
            double xstep = (area.East - area.West) / xygridchange;
            double ystep = (area.North - area.South) / xygridchange;

            double south = ((int)(area.South / gridstep)) * gridstep;

            double minValue = area.South < 0 ? south - gridstep : south;
            double maxValue = area.North;
            // The check covers only the north-south extent. With 100000 m height and a 1000 m step
            // the ratio is 100, so no lines are built and DREs becomes an empty list.
            if (((maxValue - minValue) / gridstep) < 50) // Prevent too many steps
            {
                for (double coordinate = minValue; coordinate <= maxValue; coordinate += gridstep)
                {
                    Segment grid = new Segment();
                    for (int i = 0; i <= xygridchange; ++i)
                    {
                        grid.Add(GetTrackpoint(coordinate, area.West + i * xstep, proj));
                    }
                    // Projected values are labelled as plain numbers with six decimals.
                    string name = coordinate.ToString("N6");
                    DrawingEntity drawingentity = GetClassicGridDrawingEntity(name, grid, coordinate, settings);
                    gridlist.Add(drawingentity);
                    if (cancellationtoken.IsCancellationRequested) { _currentMapDetailBig = null; return; }
                }

                double west = ((int)(area.West / gridstep)) * gridstep;
                double minValue2 = area.West < 0 ? west - gridstep : west;
                double maxValue2 = area.East;

                for (double coordinate = minValue2; coordinate < maxValue2; coordinate += gridstep)
                {
                    Segment grid = new Segment();
                    for (int i = 0; i <= xygridchange; ++i)
                    {
                        // The first argument is again the northing, so XY2LatLon gets this easting
                        // coordinate together with the interpolated northing.
                        grid.Add(GetTrackpoint(area.South + i * ystep, coordinate, proj));
                    }
                    string name = coordinate.ToString("N6");
                    DrawingEntity drawingentity = GetClassicGridDrawingEntity(name, grid, coordinate, settings);
                    gridlist.Add(drawingentity);
                    if (cancellationtoken.IsCancellationRequested) { _currentMapDetailBig = null; return; }
                }
            }
            drawingex.DREs = gridlist;
            MarkChanged(drawingex, WhatsChanging.Geometry);
        }
    }
}
