using Imaging;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using static LanraVia.Geo.Units;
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
using Eto.Drawing;
using ScreenProjector = kG.IMapRenderer;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Base class of a cyterix map source
    /// used for all cyterix sources
    /// </summary>
    public class VectorMapSource : ScreenProjector, IDisposable
    {
        /// <summary>
        /// encaptulates the map control
        /// </summary>
        protected IMapControlQvx1 _mapControl;
        
        /// <summary>
        /// scaled
        /// </summary>
        protected LocationArea _tile;
        
        /// <summary>
        /// copyright information if any
        /// </summary>
        public string Copyright
        {
            get;
            internal set;
        }

        /// <summary>
        /// original tile
        /// </summary>
        protected LocationArea _tile0;

        /// <summary>
        /// all layers of this source
        /// </summary>
        public List<string> ModuleIds { get; internal set; }

        protected VecmapSettings _vmapSettings;

        protected IRenderScene _scene;

        /// <summary>
        /// the screen rendered image used by the map control
        /// </summary>
        public IRenderObject RenderObjectScreen
        {
            get; set;
        }

        /// <summary>
        /// the world rendered image used by the map control
        /// </summary>
        public List<IRenderObject> RenderObjectsWorld
        {
            get; set;
        } = new List<IRenderObject>();

        /// <summary>
        /// call back to report progress 
        /// to the class displaying this map source
        /// </summary>
        protected ReportProgressDelegate _reportProgress;

        /// <summary>
        /// the bounding box of the map content
        /// </summary>
        public virtual LocationArea Boundingbox
        {
            get; set;
        }

        /// <summary>
        /// the base map projection
        /// </summary>
        public IMapProjection ProjectionMap
        {
            get; set;
        }
        
        /// <summary>
        /// the bitmap size of the map in pixels
        /// </summary>
        public Rectangle BitmapSizePixel
        {
            get; set;
        }

        /// <summary>
        /// user vependent segment types 
        /// </summary>
        protected ISegmentColors _segmentColors;
        
        /// <summary>
        /// visiblility is ORed with the visiblity of the mark
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return !RenderObjectTools.GetListVisibility(RenderObjectsWorld);
            }

            set
            {
                RenderObjectTools.SetListVisibility(RenderObjectsWorld, !value);
            }
        }

        /// <summary>
        /// the draworder is overrident by the draworder of the mark
        /// </summary>
        public virtual int DrawOrder
        {
            get; set;
        }

        public virtual int MinLevel
        {
            get; internal set;
        }

        public virtual int MaxLevel
        {
            get; internal set;
        }

        public virtual IMarkEx MarkEx
        {
            get; internal set;
        }

        /// <summary>
        /// object containing all meta info like
        /// tile times, print mode times, theme time and size
        /// </summary>
        public String MetaInfo
        {
            get; private set;
        }

        protected float _currentZoom;

        /// <summary>
        /// the longitudinal degrees per screen pixel, calculated in view size event handler
        /// </summary>
        protected double _degPerPixel;

        /// <summary>
        /// the object doing the rendering and displaying
        /// </summary>
        public kG.ITilePreparer TilePreparer
        {
            get; set;
        }

        protected List<LocationArea> _globeTiles;
        public virtual Size OriginalTilePixelSize { get; protected set; }
        private bool _noproj = true;
        protected ScreenProjector _mainLayer => _mapControl.Layer.Basemap;
        protected bool _isOverlay;
        protected bool _needReproject;
        private CalibrationPointInterpolation _calPointInterpolator;

        public virtual void Init(IMarkEx mark, IMapControlQvx1 mapcontrol, ReportProgressDelegate reportProgress)
        {
            _mapControl = mapcontrol;
            _reportProgress = reportProgress;
            MarkEx = mark;
            TilePreparer = new kG.m7d(this, _mapControl);
            _isOverlay = !this.IsBaseLayer();

            if (mark != null)
            {
                Visible = !MarkEx.Hidden;
                Boundingbox = mark.BoundingBox?.Clone();

                if (mark.Datatype == EnumsConsts.eDatatypes.MapItem)
                {
                    MapItem map = MarkEx.Mark as MapItem;
                    // For a MapItem mark, Boundingbox must be non-null, since MinLevel is taken
                    // from its larger side.
                    MinLevel = TileLevel.GetTileLevel(Math.Max(Boundingbox.Width, Boundingbox.Height));
                    MaxLevel = map.MaxZoomLevel;
                }
            }
        }

        public void Clear()
        {
        }

        /// <summary>
        /// to be overriden by the actual source
        /// </summary>
        public virtual void CheckState(out bool needRerender)
        {
            needRerender = false;
        }

        public virtual void Refresh()
        {
        }

        public virtual void Invalidate()
        {
        }

        /// <summary>
        /// the metainfo tree may be
        /// </summary>
        public virtual string RenderStatistic
        {
            get; internal set;
        }

        /// <summary>
        /// called from the mewreader and probably also after
        /// different mark actions in the maps datatreeview
        /// </summary>
        public virtual async Task UpdateMarksAsync(object caller, List<IMarkEx> marks)
        {
        }

        public virtual bool Contains(IMarkEx mark)
        {
            return mark.IsSame(MarkEx);
        }

        public virtual void MarkChanged(IMarkEx mark, WhatsChanging e)
        {
            // A coordinate change swaps only the Mark inside the existing MarkEx; any other change
            // replaces MarkEx itself.
            if (e == WhatsChanging.Coords)
                MarkEx.Mark = mark.Mark;
            else
                MarkEx = mark;
            Visible = !mark.Hidden;
            // Cleared so segment colors from the previous mark state are not kept.
            _segmentColors = null;
            TilePreparer?.yB4P();
        }

        public virtual void Dispose()
        {
            // TilePreparer has no null check, so Init must have run first. Disposed is raised
            // last, after the render objects are released.
            TilePreparer.Dispose();
            RenderObjectScreen?.Dispose();
            RenderObjectTools.DisposeList(RenderObjectsWorld);
            Disposed?.Invoke(this, null);
        }

        public event EventHandler Disposed;

        /// <summary>
        /// restores from the cache or renders if cache is empty
        /// cache is not yet supported
        /// </summary>
        public async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics, ScreenProjector renderer, CancellationToken cancellationtoken)
        {
            // A hidden source returns false without touching the tile.
            if (!Visible)
                return false;
            // tile is the caller's object, and Factor and WebTile are written into it below.
            _tile0 = tile;

            if (BitmapSizePixel.Width > 0)
            {
                // The shift halves the bitmap width once per level below MaxLevel - 1, so Factor
                // is this tile's scale relative to full resolution. Example: width 4096, MaxLevel
                // 19, level 17 gives 4096 >> 1 = 2048 and Factor 0.5; level 18 gives 1.0.
                double factor = (BitmapSizePixel.Width >> (MaxLevel - tile.Level - 1));
                tile.Factor = factor / BitmapSizePixel.Width;
            }

            // skip mapsource if not visible
            if ((Boundingbox.Unit == tile.Unit)
                 && !Boundingbox.IsIntersecting(tile))
                return false;

            double west, north, width, height;
            // These flags are recomputed on every render because the main layer's projection can
            // differ between calls, and CoordinateToPixel depends on them.
            _needReproject = !ProjectionMap.IsSame(_mainLayer.ProjectionMap);
            _isOverlay = !this.IsBaseLayer();
            if (tile.Unit == eUnits.MapPixel)
            {
                west = tile.West;
                // Pixel tiles count from the top, but the scene counts from the bottom of the main
                // layer bitmap. Example: height 2000 and tile north 500 give 1500.
                var yOffset = _mainLayer.BitmapSizePixel.Height - tile.North;
                north = yOffset;
                width = tile.Width;
                height = tile.Height;
                // _tile is rebuilt in latitude and longitude through the main layer, so WebTile
                // and the scene level work in geographic coordinates.
                var nw0 = _mainLayer.ProjectCoordinate(tile.Northwest);
                var se0 = _mainLayer.ProjectCoordinate(tile.Southeast);
                _tile = new LocationArea(nw0.Latitude, nw0.Longitude, se0.Latitude, se0.Longitude) { Level = tile.Level };
            }
            else
            {
                // A layer without a projection of its own (an overlay) draws in the base map's,
                // where CoordinateToPixel puts its points.
                LocationArea area = (ProjectionMap ?? _mainLayer.ProjectionMap).ProjectedArea(tile);
                west = area.West;
                north = area.North;
                width = area.Width;
                height = area.Height;
                _tile = tile;
            }

            tile.WebTile = WebTiles.FromLatLngToTile(_tile.Center.Latitude, _tile.Center.Longitude, _tile.Level);
            _scene = new SkiaRenderer(west, north, width, height, graphics.Width, graphics.Height);

            // Order matters here: PrepareZoomAsync updates _degPerPixel and the zoom state before
            // the segments are processed and labels placed.
            _scene.UpdateVectorSettings(_tile.Level, _vmapSettings);
            await PrepareZoomAsync(cancellationtoken, graphics);
            await _scene.RenderAsync(graphics, cancellationtoken);
            return true;
        }

        /// <summary>
        /// to be overriden by map sources
        /// </summary>
        /// <param name="cancellationtoken"></param>
        /// <returns></returns>
        protected virtual async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            // One tile height is added as margin because the map might be a little larger than the
            // view. Example: a 768 px viewport with 256 px tiles gives 768 / 256 + 1 = 4, so a
            // tile 0.5 degrees high yields 0.5 * 4 / 768 ≈ 0.0026 degrees per pixel.
            var fact = _mapControl.ViewportSize.Y / OriginalTilePixelSize.Height + 1f; // map might be a little larger than view
            var newDegPerPixel = _tile.Height * fact / _mapControl.ViewportSize.Y;
            _degPerPixel = newDegPerPixel;
            // Only a level change evicts unused tiles and calls OnZoomChanged. _currentZoom starts
            // at 0, so a first render at level 0 triggers neither.
            if (_currentZoom != _tile.Level)
            {
                _currentZoom = _tile.Level;
                TilePreparer.QB4Z();
                OnZoomChanged();
            }
        }

        /// <summary>
        /// everything scaling dependant must be (re)done here
        /// due to mapsource can be exchanged by zooming or refreshing
        /// </summary>
        protected virtual void OnZoomChanged()
        {
        }

        /// <summary>
        /// Actuallly this is only the tiles in current level
        /// but preferrably all relevant tiles in every
        /// possible level
        /// </summary>
        /// <returns></returns>
        public virtual List<LocationArea> GetTileAreas()
        {
            if (_noproj)
            {
                // Built once from the bounding box at MinLevel and then reused.
                if (_globeTiles == null)
                {
                    var globeTile = Boundingbox.Clone();
                    globeTile.Level = MinLevel;
                    globeTile.Unit = eUnits.LatLng;
                    _globeTiles = new List<LocationArea>
                    {
                        globeTile
                    };
                }
            }
            return _globeTiles;
        }

        public List<LocationArea> GetTileAreas(LocationArea boundingbox)
        {
            return new List<LocationArea>
            {
                boundingbox.QuadNorthEast,
                boundingbox.QuadNorthWest,
                boundingbox.QuadSouthEast,
                boundingbox.QuadSouthWest
            };
        }

        public void CoordinateToPixel(Coordinate latlong, out float screenx, out float screeny)
        {
            if (_noproj)
            {
                // A source that needs reprojection uses the main layer's pixel space instead.
                if (_needReproject)
                {
                    _mainLayer.CoordinateToPixel(latlong, out screenx, out screeny);
                    return;
                }
                ProjectionMap.LatLon2XY(latlong.Latitude, latlong.Longitude, out var x, out var y);
                screenx = (float)x;
                screeny = (float)y;
                return;
            }

            double ix, iy;
            // Map pixel coordinates pass through unchanged, with longitude as x and latitude as y.
            if (latlong.Unit == eUnits.MapPixel)
            {
                ix = latlong.Longitude;
                iy = latlong.Latitude;
            }
            else
            {
                ProjectionMap.LatLon2XY(latlong.Latitude, latlong.Longitude, out var x, out var y);
                _calPointInterpolator.ProjectionXY2MappixelXY(y, x, out ix, out iy);
            }
            screenx = (float)ix;
            screeny = (float)iy;
        }


        public Coordinate ProjectCoordinate(Coordinate screenPos)
        {
            if (_noproj)
            {
                return screenPos;
            }
            double a = screenPos.Longitude; // mappixelx
            double b = screenPos.Latitude; // mappixely
            // The map pixel y is flipped against the bitmap height before interpolation.
            _calPointInterpolator.MappixelXY2ProjectionXY(a, BitmapSizePixel.Height - b, out var x, out var y);
            return ProjectionMap.XY2LatLon(y, x);
        }

        protected void InitProjection()
        {
            if (_isOverlay)
                return;
            // Web Mercator cannot represent latitudes beyond ±85.05112878, so such maps get no
            // projection here.
            if (Boundingbox.North > 85.05112878 || Boundingbox.South < -85.05112878)
                return;
            MinLevel = TileLevel.GetTileLevel(Math.Max(Boundingbox.Width, Boundingbox.Height));
            MaxLevel = 19;
            LocationArea area = new Proj4(ProjEPSG.MercatorPseudo).ProjectedArea(Boundingbox);

            // One bitmap pixel per projected Web Mercator metre, truncated. Example: a box 0.01
            // degrees wide at the equator projects to about 1113 m, so the bitmap is 1113 pixels
            // wide.
            int width = (int)area.Width;
            int height = (int)area.Height;
            BitmapSizePixel = new Rectangle(0, 0, width, height);

            _globeTiles = new List<LocationArea>
                    {
                        new LocationArea(height, 0, 0, width)
                        {
                            Level = MinLevel, Unit = eUnits.MapPixel
                        }
                    };

            var ci = new CalibrationInfo()
            {
                CalMode = CalMode.Proj4,
                ProjParams = ProjEPSG.MercatorPseudo,
                CalibrationPoints = CalibrationInfo.Create4(Boundingbox, width, height)
            };
            ci.CalPointsAreLatLon = true;
            ProjectionMap = new Proj4(ci);
            // Requires MarkEx and its Mark to be non-null.
            _calPointInterpolator = new CalibrationPointInterpolation(ci, ProjectionMap, MarkEx.Mark.Name);
            _noproj = false;
        }

        protected void ConvertSegmentToPixels(Segment points, out float[] xs, out float[] ys)
        {
            // The output arrays match the point count, so an empty segment gives empty arrays.
            var size = points.Count;
            xs = new float[size];
            ys = new float[size];
            for (int i = 0; i < size; i++)
            {
                CoordinateToPixel(new Coordinate(points[i].Lat, points[i].Lon), out xs[i], out ys[i]);
            }
        }

        protected void ConvertPointsToPixels(ListLatLon points, out float[] xs, out float[] ys)
        {
            var size = points.Count;
            xs = new float[size];
            ys = new float[size];
            for (int i = 0; i < size; i++)
            {
                CoordinateToPixel(new Coordinate(points[i]), out xs[i], out ys[i]);
            }
        }

        protected bool TryPlaceLabel(ListLatLon points, string txt, string type, bool isarea, out float xtext, out float ytext)
        {
            xtext = ytext = 0f;
            var size = points.Count;
            // A label needs text and at least two points. Line labels sit on the middle point, for
            // example index 2 of 5 or index 1 of 2.
            if (string.IsNullOrEmpty(txt) || size < 2)
                return false;
            if (isarea)
            {
                var center = points.Center;
                CoordinateToPixel(new Coordinate(center), out xtext, out ytext);
                return true;
            }
            else
            {
                CoordinateToPixel(new Coordinate(points[size / 2]), out xtext, out ytext);
                // type must be non-null on this path. "street" must match exactly apart from case,
                // while "mountainpass" may appear anywhere in type. xtext and ytext stay set even
                // when false is returned.
                if(type.Equals("street", StringComparison.CurrentCultureIgnoreCase)
                    || type.ContainsCaseInvariant("mountainpass"))
                {
                    // The label needs the point spread, measured in pixels as Size over twice
                    // _degPerPixel, to exceed 10 pixels per character. Example: "Main St" needs a
                    // ratio above 70, so at 0.0001 degrees per pixel the Size must exceed 0.014.
                    double ratio = points.Boundingbox.Size / (_degPerPixel + _degPerPixel);
                    var ts = txt.Length * 10;
                    return ratio > ts;
                }
            }
            return true;
        }
    }
}
