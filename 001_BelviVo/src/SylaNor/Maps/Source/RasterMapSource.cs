/*
 * Places a raster map image onto the map view and lets the layer system query, hit-test and redraw
 * it. Init stores the map control and mark, builds the tile preparer, reads the bounding box, then
 * sets up the projection and zoom levels, so it has to run before any rendering or conversion. For
 * each tile, RenderAsync works out whether the bitmap overlaps it and records the shared per-tile
 * state: whether reprojection is needed, whether this is an overlay, and the source pixel
 * rectangle. RenderTile then samples a grid of geo points, turns them into texture coordinates,
 * reprojects the image, applies transparency and draws it. CoordinateToPixel and ProjectCoordinate
 * convert in each direction between geo and bitmap pixels through ProjectionMap and the
 * calibration point interpolator, while MarkChanged rebuilds the affected state when the mark is
 * edited.
 */
using Eto.Drawing;
using Imaging;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Maps.Projection;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ScreenProjector = kG.IMapRenderer;
using SceneImage = kG.RasterImage;

namespace SylaNor.Maps.Source {
    public class RasterMapSource : ScreenProjector, IDisposable, RepaintDelegate {

        // public properties
        public kG.ITilePreparer                        TilePreparer        { get; private set; }

        public IRenderObject            RenderObjectScreen  { get; set; }
        /// <summary>
        /// World-space render objects. createCalPointsRendererWorld disposes and refills this list,
        /// and Dispose releases everything in it.
        /// </summary>
        public List<IRenderObject>      RenderObjectsWorld 	{ get; set; } = new List<IRenderObject>();

        public string       MetaInfo            { get; internal set; }
        public string       Copyright           { get; internal set; }

        public List<string> ModuleIds           { get; set; }
        public LocationArea Boundingbox         { get; set; }
        public IMapProjection ProjectionMap      { get; set; }

        public Rectangle BitmapSizePixel { get; set; }

        /// <summary>
        /// Matches by comparing the given mark with the stored MarkEx through IsSame.
        /// </summary>
        public bool Contains(IMarkEx imark) {
            return MarkEx.IsSame(imark);
        }

        public bool Visible { get; set; }

        public int DrawOrder { get; set; }
        
        public int  MinLevel                { get; internal set; }
        public int  MaxLevel                { get; internal set; }

        /// <summary>
        /// Set by Init and replaced by MarkChanged; Init, InitProjection and RenderTile read its
        /// Mark as a MapItem.
        /// </summary>
        public IMarkEx          MarkEx { get; private set; }

        protected IMapControlQvx1 _mapControl;

        public virtual void Invalidate() { }
        public virtual void Clear() { }
        public virtual string RenderStatistic { get; internal set; }

        public Size OriginalTilePixelSize { get; protected set; }

        /// <summary>
        /// The last tile passed to RenderAsync that was not skipped as fully covering.
        /// </summary>
        protected LocationArea _tile;
        protected ReportProgressDelegate _reportProgress;

        protected CalibrationPointInterpolation _calPointInterpolator;
   
        /// <summary>
        /// _isOverlay and _needReproject are recomputed on every RenderAsync call that gets past
        /// the fully-covering check, so their values always belong to the most recent tile.
        /// </summary>
        protected bool _isOverlay;
        protected bool _needReproject;
        protected bool _notCalibrated;

        /// <summary>
        /// Bitmap pixel rectangle for the last tile, computed by GetSourceRect inside RenderAsync.
        /// </summary>
        protected Rectangle _sourceRect;

        /// <summary>
        /// The control's base map; getTexturCorners and getLocationAreaOfSource both go through it,
        /// so geo positions are always expressed in the base map's projection.
        /// </summary>
        protected ScreenProjector _mainLayer {
            get {
                return _mapControl.Layer.Basemap;
            }
        }
        
        protected LoopActionReprojectTexture _reprojector;

        /// <summary>
        /// Keeps a single reprojector for the whole instance and only resizes it on each call;
        /// Dispose releases it.
        /// </summary>
        protected LoopActionReprojectTexture GetReprojector(int width, int height, int segments) {
            
            if (_reprojector == null) {
                _reprojector = new LoopActionReprojectTexture();
            }
            _reprojector.SetSize(width, height, segments);

            return _reprojector;
        }

        /// <summary>
        /// Builds a (segments+1) by (segments+1) grid of texture coordinates, row by row from the
        /// north-west corner. Each grid point is a geo position inside coords, converted by the
        /// main layer's ProjectCoordinate and then by CoordinateToPixel into a bitmap pixel. That
        /// pixel is expressed as a fraction of dstCutRect. Example: with Left 100, Width 200 and
        /// xOnBmp 150, percX is 0.25. Row 0 of the result holds U and row 1 holds V.
        /// </summary>
        private float[,] getTexturCorners(LocationArea coords, RectangleF dstCutRect, IGraphicsRendererImg32 graphics) {
           
            int segments = graphics.Segments;
            int vertices = (segments + 1) * (segments + 1);
            var uvs = new float[2, vertices];

            double segmentWidth = coords.Width / segments;
            double segmegntHeight = coords.Height / segments;

            // Reset so that the same variable serves as the running vertex index; it ends at
            // (segments+1)^2.
            vertices = 0;
            for (int yNorth = 0; yNorth <= segments; yNorth++) {
                // Rows step southwards from the north edge, and columns step eastwards from the
                // west edge.
                double geoLatNorth = coords.North - yNorth * segmegntHeight;
                
                for (int xWest = 0; xWest <= segments; xWest++) {
                    double geoLonWest = coords.West + xWest * segmentWidth;
                    var source = new Coordinate(geoLatNorth, geoLonWest) { Unit = coords.Unit };
                    Coordinate target = _mainLayer.ProjectCoordinate(source);
                    float xOnBmp, yOnBmp;

                    CoordinateToPixel(target, out xOnBmp, out yOnBmp);
                    
                    var percX = (xOnBmp - dstCutRect.Left) / dstCutRect.Width;
                    var percY = (yOnBmp - dstCutRect.Top) / dstCutRect.Height;
                    
                    // Grid points outside the cut rectangle are pinned to the texture edge, which
                    // keeps UVs in the range 0 to 1.
                    HelperX.Clip(ref percX, 0, 1);
                    HelperX.Clip(ref percY, 0, 1);

                    uvs[0, vertices] = (percX);
                    uvs[1, vertices] = (percY);
                    vertices++;
                }
            }
            return uvs;

        }

        /// <summary>
        /// When both projections match, the tile is used as it is; otherwise it is converted
        /// through the main layer's ToGeoArea.
        /// </summary>
        private LocationArea getLocationAreaOfSource(LocationArea targetLocation) {
            if (!_needReproject)
                return targetLocation;

            return  _mainLayer.ToGeoArea(targetLocation);
        }

        /// <summary>
        /// Pixel locations count North upward from the bottom, so Top is flipped. Example: with a
        /// bitmap height of 1000, North 800 and Height 200, Top becomes 200. While reprojection is
        /// active, a pixel-unit location returns Rectangle.Empty. Any other unit goes through
        /// ToPixelRectangle.
        /// </summary>
        protected Rectangle GetSourceRect(LocationArea location) {
            Rectangle source = Rectangle.Empty;

            // normal rasterbild oder karte
            if (location.Unit == Units.eUnits.Pixel) {
                if (!_needReproject)
                    source = new Rectangle((int)location.West, BitmapSizePixel.Height - (int)location.North, (int)location.Width, (int)location.Height);
            } else source = this.ToPixelRectangle(location);

            return source;
        }

        /// <summary>
        /// Reprojects the scene image to the size of the graphics target, using the UV grid built
        /// for this tile. Transparency is applied and the result is overlaid on the target image.
        /// Nothing is drawn if DoJob returns null.
        /// </summary>
        protected void RenderTile(LocationArea location, IGraphicsRendererImg32 graphics, RectangleF targetCutRect, SceneImage vi) {

            SceneImage src = vi;
            var uvs = getTexturCorners(location, targetCutRect, graphics);

            SceneImage dst = GetReprojector(graphics.Width, graphics.Height, graphics.Segments).
                DoJob(uvs, src);

            if (dst != null) {

                // The list is built once and cached until MarkChanged clears it. The first entry
                // is always Pixel(0,0,0,255); the configured replacement colour is added only when
                // enabled and nonzero.
                if (_transparentColors == null) {
                    _transparentColors = new List<kG.Pixel<byte>>() { new kG.Pixel<byte>(0, 0, 0, 255) };
                    var mc = (MarkEx.Mark as MapItem).Vecmapsettings;
                    if (mc.DoReplaceColorTransparent &&
                        mc.ReplaceColorTransparent != 0)
                    {
                        var vgp = kG.Pixel<byte>.y7v(mc.ReplaceColorTransparent);
                        _transparentColors.Add(vgp);
                    }
                }

                // Transparency is applied to the reprojected output, not to the source, so it acts
                // on the pixels that are actually drawn.
                dst.MakeTransparent(_transparentColors);
                graphics.Image.DrawOverlay(dst);
            }

        }

        /// <summary>
        /// A cache built lazily in RenderTile; MarkChanged sets it to null so that the next render
        /// picks up changed colour settings.
        /// </summary>
        protected List<kG.Pixel<byte>> _transparentColors;

        /// <summary>
        /// MarkEx has to be assigned before the tile preparer and visibility are set. Boundingbox
        /// is assigned before InitProjection, which may replace it for an uncalibrated map.
        /// initZoomLevels runs last and reads the final box, together with the BitmapSizePixel and
        /// OriginalTilePixelSize values already set.
        /// </summary>
        public virtual void Init(IMarkEx imark, IMapControlQvx1 mapControlQvx, ReportProgressDelegate reportProgress) {
            DebugInfoLayer.DebugShowDot(null, null);
            _mapControl     = mapControlQvx;
            
            _reportProgress = reportProgress;
            
            MarkEx          = imark;
            TilePreparer   = new kG.m7d(this, _mapControl);
            Visible = !MarkEx.Hidden;
            

            Boundingbox     = (imark.Mark as MapItem).Area();

            InitProjection();
            initZoomLevels();
        }

        /// <summary>
        /// MinLevel comes from the longer side of the bounding box. MaxLevel starts one level
        /// higher and gains one level for each doubling of the tile width that is still smaller
        /// than the bitmap width. Example: with a tile width of 256 and a bitmap width of 2000, the
        /// width goes 256, 512, 1024, 2048, adding three levels, so MaxLevel is MinLevel+4.
        /// </summary>
        private void initZoomLevels() {

            MinLevel = TileLevel.GetTileLevel(Math.Max(Boundingbox.Width, Boundingbox.Height));
            MaxLevel = MinLevel + 1;

            int scale = OriginalTilePixelSize.Width;
            while (scale < BitmapSizePixel.Width) {
                MaxLevel++; scale *= 2;
            }
        }


        public void Refresh() {

        }

        /// <summary>
        /// Draws a green outline of the area covered by all tile areas. The four corners are
        /// projected from pixels to geo, and the path runs NW, NE, SE, SW and back to NW to close
        /// it. Nothing is drawn for a global box or when there are no tile areas.
        /// </summary>
        private void createVectorDebugBoundingbox() {

            if (Boundingbox.IsGlobal) return;

            var vectors = GetTileAreas();
            if (vectors == null) return;

            var renderer = new WaysRenderer(_mapControl);
            RenderObjectTools.AddUnique(RenderObjectsWorld, renderer);

            LocationArea abb = new LocationArea(vectors);
            Coordinate c = ProjectCoordinate(abb.Northwest);
            Coordinate d = ProjectCoordinate(abb.Southwest);
            Coordinate a = ProjectCoordinate(abb.Northeast);
            Coordinate b = ProjectCoordinate(abb.Southeast);
            
            ListLatLon lle = new ListLatLon() {
                new LatLon(){Lat = (float)c.Latitude, Lon = (float)c.Longitude},
                new LatLon(){Lat =  (float)a.Latitude, Lon = (float)a.Longitude},
                new LatLon(){Lat = (float)b.Latitude, Lon = (float)b.Longitude},
                new LatLon(){Lat = (float)d.Latitude, Lon = (float)d.Longitude},
                new LatLon(){Lat = (float)c.Latitude, Lon = (float)c.Longitude},
            };

            var ss = new SingleStyle() { Color = LanraVia.HelperX.Rgb2Color(0, 150, 0), Size = 2f, Flagstyle = 0 };

            renderer.AddPolyline(lle, ss, 1f);

        }

        /// <summary>
        /// A calibrated map gets Proj4 or SimpleLatLon according to its mode, and any other mode
        /// leaves ProjectionMap unchanged. An uncalibrated map gets Trivial. The bitmap size is
        /// written into its calibration, and Area is read again afterwards. The interpolator is
        /// rebuilt on every call, so it always follows the current calibration and projection.
        /// </summary>
        protected virtual void InitProjection() {

            var cal = (MarkEx.Mark as MapItem).Calibration;
            if (cal.IsCalibrated) {

                if (cal.CalMode == CalMode.Proj4)
                    ProjectionMap = new Proj4(cal, 0);
                else if (cal.CalMode == CalMode.SimpleLatLon)
                    ProjectionMap = new SimpleLatLon();
                
            } else { // not calibrated anymore !!!
                ProjectionMap = new Trivial();
                cal.PixelWidth = BitmapSizePixel.Width;
                cal.PixelHeight = BitmapSizePixel.Height;

                Boundingbox = (MarkEx.Mark as MapItem).Area();
            }
            _calPointInterpolator = new CalibrationPointInterpolation(cal, ProjectionMap, MarkEx.Mark.Name);

            // Appends the mark name to the projection Id.
            ProjectionMap.Id = ProjectionMap.Id + "|" + MarkEx.Mark.Name;
        }

        /// <summary>
        /// Always disposes the whole world list first, so any other world renderers are removed
        /// too. When calibration points are shown, each valid point gets a waypoint at its pixel
        /// position converted to geo. Numbering counts only valid points: with points that are
        /// valid, invalid, valid, the numbers are 0 and 1.
        /// </summary>
        private void createCalPointsRendererWorld() {
            
            RenderObjectTools.DisposeList(RenderObjectsWorld);

            if ((MarkEx as MapEx).ShowCalpoints) {

                _calpointsRenderer = new MapmarksRendererWorld(_mapControl, MarkEx.Mark.Name);
                RenderObjectTools.AddUnique(RenderObjectsWorld, _calpointsRenderer);

                int number = 0;
                foreach (var cal in (MarkEx.Mark as MapItem).Calibration.CalibrationPoints) {
                    
                    if (cal.MapPoint.IsOk) {
                        var wv = cal.CreateCalWaypoint(number++);
                        wv.Coordinate = this.PixelToCoordinate(cal.MapPoint);
                        var calx = new CalpointEx(wv, MarkEx);
                        _calpointsRenderer.AddMark(calx, false, true);
                    }
                }
                _mapControl.RenderLoopController(eRenderLoopFlags.TileMeshCreated);
            }
        }
        

        MapmarksRendererWorld _calpointsRenderer;

        /// <summary>
        /// Hit testing. For an area query with calibration points shown, the calibration point
        /// renderer collects the hits. Otherwise the whole map counts as a hit if its bounding box
        /// intersects the area. Any other parameter is a hit when IsChildOfMark accepts it. The
        /// method contains no await.
        /// </summary>
        public async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits) {

            if (parameter is LocationArea) {

                if ((MarkEx as MapEx).ShowCalpoints) {

                    if (_calpointsRenderer != null) 
                        _calpointsRenderer.CollectMarksInArea(parameter, hits);

                } else {

                    if (Boundingbox.IsIntersecting(parameter as LocationArea))
                        hits.Add(MarkEx);
                }


            } else if (this.IsChildOfMark(parameter))
                hits.Add(MarkEx);

        }

        /// <summary>
        /// Clears the transparency cache on every change. A calibration change rebuilds the
        /// projection and calibration points and signals the render loop, while a ShowCalPoints
        /// change only rebuilds the points. DrawOrder is synced to the mark's layer only when the
        /// change is neither of these. TilePreparer.yB4P runs in every case.
        /// </summary>
        public virtual void MarkChanged(IMarkEx imark, WhatsChanging reason) {
            
            MarkEx = imark;
            Visible = !MarkEx.Hidden;
            _transparentColors = null;
            

            if (reason == WhatsChanging.Calibration) {
                InitProjection();
                createCalPointsRendererWorld();
                _mapControl.RenderLoopController(eRenderLoopFlags.CaliOrShapeChanged);

            } else if (reason == WhatsChanging.ShowCalPoints) {
                createCalPointsRendererWorld();
            } else if (DrawOrder != MarkEx.Mark.Layer) {
                DrawOrder = MarkEx.Mark.Layer;
            } 

            TilePreparer.yB4P();
        }

        /// <summary>
        /// Releases the reprojector, tile preparer and render objects, then raises Disposed with
        /// this instance as sender and null arguments.
        /// </summary>
        public virtual void Dispose() {
            _reprojector?.Dispose();
            TilePreparer?.Dispose();
            RenderObjectScreen?.Dispose();
            RenderObjectTools.DisposeList(RenderObjectsWorld);
            Disposed?.Invoke(this, null);
        }

        public virtual void CoordinateToPixel(Coordinate source, out float xOnBmp, out float yOnBmp) {
            double x, y;

            // hier musst du ggf.  'Calibration.MapPixelOffsetInverted = true' im projection objekt setzen
            // falls das bild oben links (NW) startet .. und sonst auf 'false' setzten als default ..

            if (source.Unit == Units.eUnits.Pixel) {
                // Pixel coordinates pass straight through, with Longitude as x and Latitude as y.
                x = source.Longitude;
                y = source.Latitude;
            } else {
                double preprojectedX, preprojectedY;
                ProjectionMap.LatLon2XY(source.Latitude, source.Longitude, out preprojectedX, out preprojectedY);

                // The projected pair is passed Y first here and in ProjectCoordinate; both
                // directions must keep the same order.
                _calPointInterpolator.ProjectionXY2MappixelXY(preprojectedY, preprojectedX, out x, out y);
            }

            xOnBmp = (float)x;
            yOnBmp = (float)y;

        }
        
        /// <summary>
        /// The inverse of CoordinateToPixel for pixel input: Latitude counts up from the bottom and
        /// is flipped. Example: with a bitmap height of 1000, Latitude 100 gives y 900. The result
        /// goes through the interpolator into projection XY and then into geo, passing Y first.
        /// </summary>
        public virtual Coordinate ProjectCoordinate(Coordinate source) {

            double x =  source.Longitude;
            double y = BitmapSizePixel.Height - source.Latitude;

            _calPointInterpolator.MappixelXY2ProjectionXY(x, y, out double pX, out double pY);

            return ProjectionMap.XY2LatLon(pY, pX);
        }


        /// <summary>
        /// Outside flat mode, the first map is the layer at index 1, which needs at least two
        /// layers. In flat mode it is the base layer.
        /// </summary>
        virtual protected bool IsFirstMap {
            get {
                if (_mapControl.Worldmode != Worldmodes.Flat) // globe or map overlay
                    return _mapControl.Layer.Count > 1 && this == _mapControl.Layer.ElementAt(1);

                return this.IsBaseLayer(); // first element, global or not doesnt matter
            }
        }

        /// <summary>
        /// Returns false straight away for fully covering tiles, without touching the per-tile
        /// state. Otherwise it stores that state for RenderTile and tests for overlap. For pixel
        /// units, overlays always pass, and other maps pass only if the source rectangle meets the
        /// bitmap. For coordinate units, the bounding box is scaled by 1.2 before the test. Any
        /// other unit returns false. On a hit it turns off the background and draws nothing itself.
        /// </summary>
        public virtual async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics, ScreenProjector reprojectLayer, CancellationToken cancellationToken) {

            if (tile.FullyCovering)
                return false;

            _needReproject = !(ProjectionMap.IsSame(_mainLayer.ProjectionMap));

            _isOverlay = !IsFirstMap;
            _tile = tile;

            var sourceTile = getLocationAreaOfSource(tile);

            _sourceRect = GetSourceRect(sourceTile);

            bool isIntersecting = false;
            if (sourceTile.Unit == Units.eUnits.Pixel)
                isIntersecting = _isOverlay || _sourceRect.Intersects(BitmapSizePixel);
            
            else if (sourceTile.Unit == Units.eUnits.Coord) {
                isIntersecting = Boundingbox.Scale(1.2).IsIntersecting(sourceTile);
            }

            if (isIntersecting) {
                graphics.NeedBackground = false;

                return true;
            }
            return false;
        }

        public virtual void CheckState(out bool IsStaticLayout) {
            IsStaticLayout = false;
        }

        /// <summary>
        /// Built on the first call to GetTileAreas; nothing in this class resets it.
        /// </summary>
        List<LocationArea> _globeTiles;
        /// <summary>
        /// Splits the whole bitmap into strips along its longer side, using whole-number ratios.
        /// Example: 3000x1000 gives three strips each 1000 wide, and 1000x2500 gives two strips
        /// each 1250 high. When neither ratio reaches 2, the single full-bitmap area is used. Every
        /// area is in pixel units at MinLevel.
        /// </summary>
        public virtual List<LocationArea> GetTileAreas() {

            if (_globeTiles == null) {
                _globeTiles = new List<LocationArea>();
                var global = new LocationArea(BitmapSizePixel.Height, 0, 0, BitmapSizePixel.Width) { Level = MinLevel, Unit = Units.eUnits.Pixel };

                int horCount = (int)(global.Width / global.Height);
                int vertCount = (int)(global.Height / global.Width);

                if (horCount > 1) {
                    double lon = global.Width / horCount;
                    for (int t = 0; t < horCount; t++)
                        _globeTiles.Add(new LocationArea(global.North, global.West + t * lon, global.South, global.West + (t + 1) * lon) { Unit = global.Unit, Level = global.Level });

                } else if (vertCount > 1) {
                    double lat = global.Height / vertCount;
                    for (int t = 0; t < vertCount; t++)
                        _globeTiles.Add(new LocationArea(global.South + (t + 1) * lat, global.West, global.South + t * lat, global.East) { Unit = global.Unit, Level = global.Level });
                }
                else _globeTiles.Add(global);
                

            }
            return _globeTiles;
        }

        /// <summary>
        /// Returns the four quadrants of the tile in the order NE, NW, SE, SW.
        /// </summary>
        public List<LocationArea> GetTileAreas(LocationArea tile) {
            List<LocationArea> tiles = new List<LocationArea>();
            tiles.Add(tile.QuadNorthEast);
            tiles.Add(tile.QuadNorthWest);
            tiles.Add(tile.QuadSouthEast);
            tiles.Add(tile.QuadSouthWest);
            return tiles;
        }

            LocationArea _lastbb;
        private bool isOtherMap(ScreenProjector skData) {
            return skData != this && skData.MarkEx is MapEx;

        }

        public event EventHandler Disposed;
    }
}
