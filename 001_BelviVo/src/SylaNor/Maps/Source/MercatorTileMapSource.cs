/*
 * Builds the list of web tiles to prefetch for an area, path or view, downloads them, and draws
 * slippy-map raster tiles onto the map as one whole-world Mercator source. Init picks the zoom
 * range and tile size, then sizes a single pixel grid covering the world before base.Init builds
 * the projection from it through InitProjection. RenderAsync first lets the base class draw. It
 * then either fetches one web tile that matches the target tile, or stitches the web tiles that
 * cover a reprojected area and hands the result to RenderTile. GetTileCount chooses which tiles to
 * prefetch, and GetMapData downloads them one by one with progress reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Db;
using SylaNor.Maps.Scene;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Maps.Projection;
using Eto.Drawing;
using LanraVia.Localization;
using LanraVia.Tiles;
using static LanraVia.Tiles.WebTiles;

using DirectBitmap = kG.RasterImage;
using MapLayer = kG.IMapRenderer;
using BelviVo.UI;

namespace SylaNor.Maps.Source
{
    public class MercatorTileMapSource : RasterMapSource
    {
        /// <summary>
        /// Set through SetTileLoader after construction. While it is null, RenderAsync keeps only
        /// what the base class drew, and Dispose releases it.
        /// </summary>
        ITileLoader _tileLoader;
        /// <summary>
        /// Holds the single level-0 area spanning the whole pixel grid; it is built in Init and
        /// returned as the source's only tile area.
        /// </summary>
        List<LocationArea> _globe;

        /// <summary>
        /// The template has no Params, so Init would choose 256-pixel tiles for it.
        /// </summary>
        public MapItem CreateTemplateMapItem()
        {
            return new MapItem()
            {
                Name = "OpenStreetMap",
                Url = "https://tile.openstreetmap.org",
                Info = "",

            };
        }

        public void SetTileLoader(ITileLoader _tiles)
        {
            _tileLoader = _tiles;
        }

        /// <summary>
        /// Pixels along one side of the whole tile grid at a level: the tile size doubled per
        /// level.
        /// </summary>
        private static int GetPixelSize(int level, int tileSize)
        {
            // Level 18 with 256-pixel tiles gives 256 << 18 = 67,108,864; with 512-pixel tiles it
            // gives 134,217,728, which still fits in an int.
            return tileSize << level;
        }

        public override void Init(IMarkEx item, IMapControlQvx1 map_control, ReportProgressDelegate prgEvent)
        {
            // item.Mark must be a MapItem, or this cast throws.
            MapItem mi = (MapItem)item.Mark;

            this.MinLevel = 0;
            this.MaxLevel = mi.MaxZoomLevel;
            // A negative MaxZoomLevel, or one above 18, falls back to 18; for example 20 becomes
            // 18 and 12 stays 12.
            if (this.MaxLevel < this.MinLevel || this.MaxLevel > 18) this.MaxLevel = 18;
            // Any Params text containing "512" selects 512-pixel tiles; null, empty or other text
            // keeps 256.
            this.OriginalTilePixelSize = (String.IsNullOrEmpty(mi.Params) || !mi.Params.Contains("512")) ? new Size(256, 256) : new Size(512, 512);
            this.BitmapSizePixel = new Rectangle(0, 0, GetPixelSize(MaxLevel, OriginalTilePixelSize.Width), GetPixelSize(MaxLevel, OriginalTilePixelSize.Height));

            // BitmapSizePixel must be set before base.Init, which builds the coordinate system
            // from it through InitProjection.
            base.Init(item, map_control, prgEvent);

            this.ProjectionMap.ValidGeoArea = LanraVia.Maps.Projection.WebMercator.World;
            // The arguments run north, west, south, east, so the area spans from the full pixel
            // height down to 0 and from 0 across the full width, in pixel Mercator units.
            var tile = new LocationArea(BitmapSizePixel.Height, 0, 0, BitmapSizePixel.Width) { Level = 0, Unit = LanraVia.Geo.Units.eUnits.PixelMercator };
            _globe = new List<LocationArea> { tile };

        }

        protected override void InitProjection()
        {
            // The tiles cover the whole world, whatever area the map holds tiles for: base.Init
            // works out the zoom levels from it next.
            Boundingbox = LocationArea.World;
            // The calibration ties the full pixel grid to Mercator coordinates, which is why
            // BitmapSizePixel has to be set before this runs.
            var calibration = CalibrationInfo.CreateMercator(BitmapSizePixel.Width, BitmapSizePixel.Height);
            ProjectionMap = new Proj4(calibration, 0);
            _calPointInterpolator = new CalibrationPointInterpolation(calibration, ProjectionMap, MarkEx.Mark.Name);
        }

        public override List<LocationArea> GetTileAreas()
        {
            return _globe;
        }
        public override void Dispose()
        {
            base.Dispose();
            _tileLoader?.Dispose();
        }

        public override async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics, MapLayer mainlayer, CancellationToken cancellationtoken)
        {
            // A failure in the base render ends the call, while a missing loader still counts as
            // success with only the base output.
            if (! await base.RenderAsync(tile, graphics, mainlayer, cancellationtoken)) return false;
            if (null == _tileLoader) return true;
            double _opacity = ((MapItem) MarkEx.Mark).OverlayAlpha;

            // here no overlays, this done in base.RenderAsync, here only standard tiles source
            int x = (int)(tile.West / tile.Width);
            // Pixel north grows upward from the bitmap bottom while web tile Y counts down from
            // the top, so the row is measured from the height of the base map's bitmap, whose
            // pixels the tile is in (an overlay's own may be of another level).
            int y = (int)((_mainLayer.BitmapSizePixel.Height - tile.North) / tile.Height);
            // The column is West divided by the tile width, so a tile with West 3072 and Width
            // 1024 lands in column 3.
            tile.WebTile = new WebTile(tile.Level, x, y);
            // The shift count is MaxLevel - tile.Level - 1, so with MaxLevel 18 and level 10 the
            // width is shifted right by 7 and Factor becomes 1/128.
            int size = BitmapSizePixel.Width >> MaxLevel - tile.Level - 1; // this in original Tilesize, Width, Height !!!!
            tile.Factor = (double)size / BitmapSizePixel.Width;

            if (!_needReproject)
            {
                // Without reprojection, the web tile at the same level, column and row maps
                // one-to-one onto the target tile.
                var bits = await _tileLoader.GetTile(tile.WebTile.X, tile.WebTile.Y, tile.WebTile.Z, cancellationtoken, false).ConfigureAwait(false);
                if (null != bits)
                {
                    graphics.SetPixels(bits);
                }
                else
                {
                    // A missing tile becomes a blank image one original tile wide.
                    graphics.Image = EmptyBitmap.CreateImage(OriginalTilePixelSize.Width);
                }
            }
            else
            {
                // source to original subrect
                var rect_source = new RectangleF(_sourceRect.Location, _sourceRect.Size);
                LocationArea tile_src;
                // Pixel-Mercator corners are projected through the main layer into latitude and
                // longitude, so the covering web tiles are looked up in geographic terms; other
                // units are used as they are.
                if (tile.Unit == Units.eUnits.PixelMercator)
                {
                    var tile_latlon = new LocationArea(tile.North, tile.West, tile.South, tile.East) { Unit = Units.eUnits.PixelMercator };
                    var north = _mainLayer.ProjectCoordinate(tile_latlon.Northwest);
                    var south = _mainLayer.ProjectCoordinate(tile_latlon.Southeast);
                    tile_src = new LocationArea(north.Latitude, north.Longitude, south.Latitude, south.Longitude);
                }
                else tile_src = tile;

                // The helpers below work in the source's own tile size, so every exit from this
                // branch sets the size back to 256.
                SetTileSize(OriginalTilePixelSize.Width, OriginalTilePixelSize.Height);
                var tilelist = WebTiles.TileListArea(tile_src, tile.Level, 0, 1000);
                // An empty list, or one that reaches the 1000 cap, fails the render instead of
                // stitching a partial or oversized area.
                if (tilelist.Count < 1 || tilelist.Count >= 1000)
                {
                    // The tile size is set back before the early return.
                    SetTileSize(256, 256);
                    return false;
                }
                var pixStart = FromLatLngToPixel(tile_src.North, tile_src.West, tile.Level);
                var pixEnd = FromLatLngToPixel(tile_src.South, tile_src.East, tile.Level);
                // The +1 counts both corner pixels, so a start of 100 and an end of 355 give a
                // width of 256.
                var size_dest = new Eto.Drawing.Point((pixEnd.X - pixStart.X) + 1, (pixEnd.Y - pixStart.Y) + 1);
                // A reversed or zero span skips drawing, but the tile size is still set back
                // afterwards.
                if (size_dest.X > 0 && size_dest.Y > 0)
                {
                    var tileBorder_dest = new Rectangle(0, 0, size_dest.X, size_dest.Y);
                    var bitsall = new DirectBitmap(size_dest.X, size_dest.Y);
                    foreach (var page in tilelist)
                    {
                        if (cancellationtoken.IsCancellationRequested)
                        {
                            // A cancelled tile sets the tile size back before returning.
                            SetTileSize(256, 256);
                            return false;
                        }
                        // The offsets place each web tile relative to the area's top-left pixel:
                        // column 5 with 256-pixel tiles and pixStart.X 1200 gives tx 80.
                        int tx = page.X * OriginalTilePixelSize.Width - pixStart.X;
                        int ty = page.Y * OriginalTilePixelSize.Height - pixStart.Y;
                        var rect = new Rectangle(tx, ty, OriginalTilePixelSize.Width, OriginalTilePixelSize.Height);

                        // Web tiles that fall entirely outside the stitched area are not
                        // downloaded.
                        if (!tileBorder_dest.Intersects(rect)) continue;
                        var bits = await _tileLoader.GetTile(page.X, page.Y, tile.Level, cancellationtoken, false);
                        DirectBitmap bits2;
                        if (null != bits)
                        {
                            bits2 = new DirectBitmap(bits);
                        }
                        else
                        {
                            // A placeholder is copied in place of a missing tile, so the stitched
                            // bitmap has no gap there.
                            bits2 = EmptyBitmap.CreateTile(tilelist[0].X, tilelist[0].Y, tile.Level);
                        }

                        // Each tile is copied at its offset, so the stitched bitmap holds the
                        // whole source area before RenderTile maps it onto the target tile.
                        bitsall.CopyFrom(bits2, rect);
                    }
                    // RenderTile is reached only when the area had a positive size and every tile
                    // was handled without cancellation.
                    RenderTile(tile, graphics, rect_source, bitsall);
                }

                SetTileSize(256, 256); // original size back!
            }
            // The debug cross is drawn after either path, using the loader's LastTileInfo.
            DebugInfoLayer.Cross(OriginalTilePixelSize.Width, _tileLoader.LastTileInfo, graphics.Image);
            return true;
        }


        /// <summary>
        /// Downloads each listed tile in order, passing true as the loader's last argument where
        /// RenderAsync passes false. No cancellation token is used; the loop stops only when
        /// ReportProgress returns false or the loader reports an error.
        /// </summary>
        public async Task GetMapData(List<WebTile> tiles, ReportProgressControl progress)
        {
            progress.Restart();
            var maxcount = tiles.Count;
            var curcount = 0;
            CancellationToken cancellationtoken = CancellationToken.None;

            foreach (var tile in tiles)
            {
                var bits = await _tileLoader.GetTile(tile.X, tile.Y, tile.Z, cancellationtoken, true);
                curcount++;
                var msg = AppResources.DialogSearch + " " + curcount.ToString() + "/" + maxcount.ToString();
                // Three of eight tiles gives 37 percent. With an empty list the loop never runs
                // and only the final report is made.
                var perc = (int)(curcount * 100.0 / maxcount);
                if (!progress.ReportProgress(msg, eReportStatus.Progress, perc))
                {
                    progress.ReportProgress(AppResources.TextCancelled, eReportStatus.Ready, 0);
                    break;
                }
                // The error is read after the progress report, so the failed tile is already
                // counted in curcount.
                if (!String.IsNullOrEmpty(_tileLoader.LastError))
                {
                    progress.ReportProgress(_tileLoader.LastError, eReportStatus.Failure, 0);
                    break;
                }
                // A null tile skips the short pause before the next request.
                if (null == bits) continue;
                if (true)
                {
                    // Souce tile server don't like too fast downloading ! small artificial speed bump to avoid error 403 
                    System.Threading.Thread.Sleep(10);
                }
            }
            // This runs after cancellation or failure too, reporting how many tiles were
            // processed.
            progress.ReportProgress(AppResources.DialogOk + " " + curcount.ToString() + " Tiles", eReportStatus.Ready, 0);
        }



        /// <summary>
        /// maxTileCount picks the mode: 2 uses visible waypoints, tracks and routes, 3 uses all
        /// waypoints and route points, and any other value uses the current view. The list is
        /// returned, and the out flag reports whether tilecount reached maxtile.
        /// </summary>
        public List<WebTile> GetTileCount(int zoomMin, int zoomMax, int expectedTileCount, int maxTileCount, ReportProgressControl progress, out bool maxcountvalable, int maxtile = 10000)
        {
            int tilecount = 0;
            progress.Restart();
            progress.ReportProgress(AppResources.DialogSearch, eReportStatus.Progress, 0);
            List<WebTile> tmptilelist = new List<WebTile>();
            if (maxTileCount == 2)
            {
                Segment route = new Segment();
                foreach (var a in _mapControl.GetLoadedMarks(eDatatypes.Waypoint))
                {

                    if (a.Hidden == false)
                    {
                        route.Add(a.Mark as Waypoint);
                    }
                }

                if (route.Count > 0)
                {
                    for (int zoomlevel = zoomMin; zoomlevel <= zoomMax; ++zoomlevel)
                    {
                        // The tile width in meters is taken at the first point's latitude, and
                        // expectedTileCount divided by it gives the distance argument for that
                        // level.
                        var w = GetTileWidthMeter(zoomlevel, route[0].Lat);
                        int distance = (int)(expectedTileCount / w);
                        tmptilelist.AddRange(WebTiles.TileListPoints(route, zoomlevel, distance, int.MaxValue));
                        // The cap is checked only after a whole level is added, so the list can
                        // end up above maxtile.
                        if (tmptilelist.Count > maxtile) break;
                    }
                }

                Segments tracks = new Segments();

                foreach (var a in _mapControl.GetLoadedMarks(eDatatypes.Track))
                {

                    if (a.Hidden == false)
                    {
                        tracks.AddRange((a as TrackEx).Track);
                    }
                }
                foreach (var a in _mapControl.GetLoadedMarks(eDatatypes.Route))
                {

                    if (a.Hidden == false)
                    {
                        tracks.AddRange((a as RouteEx).Track);
                    }
                }
                foreach (var track in tracks)
                {
                    for (int zoomlevel = zoomMin; zoomlevel <= zoomMax; ++zoomlevel)
                    {
                        if (track.Count > 0)
                        {
                            var w = GetTileWidthMeter(zoomlevel, track[0].Lat);
                            var distance = (int)(expectedTileCount / w);
                            // The limit passed is what remains under maxtile. A break here leaves
                            // only the zoom loop, so the next track still runs.
                            tmptilelist.AddRange(WebTiles.TileListPolyline(track, zoomlevel, distance, maxtile - tmptilelist.Count));
                            if (tmptilelist.Count > maxtile) break;
                        }
                    }
                }
            }
            else if (maxTileCount == 3)
            {
                // Unlike mode 2, this mode ignores Hidden and also adds the route points of every
                // loaded route.
                Segment route = new Segment();
                foreach (var a in _mapControl.GetLoadedMarks(eDatatypes.Waypoint))
                {
                    route.Add(a.Mark as Waypoint);
                }
                foreach (var a in _mapControl.GetLoadedMarks(eDatatypes.Route))
                {
                    route.AddRange((a as RouteEx).RWPs);
                }
                if (route.Count > 0)
                {
                    for (int zoomlevel = zoomMin; zoomlevel <= zoomMax; ++zoomlevel)
                    {
                        var w = GetTileWidthMeter(zoomlevel, route[0].Lat);
                        int distance = (int)(expectedTileCount / w);
                        tmptilelist.AddRange(WebTiles.TileListPoints(route, zoomlevel, distance, int.MaxValue));
                        if (tmptilelist.Count > maxtile) break;
                    }
                }
            }

            else
            {
                int maybe = 0;
                LocationArea maparea = _mapControl.CurrentMapDetail; // actual view
                for (int zoomlevel = zoomMin; zoomlevel <= zoomMax; ++zoomlevel)
                {
                    // Each level is counted before its list is built. If adding it would pass
                    // maxtile, the loop stops and the count stays in maybe for tilecount: with
                    // maxtile 10000, 9000 listed and a next level of 4000, tilecount becomes
                    // 13000.
                    maybe = TileListAreaCount(maparea, zoomlevel, 0);
                    if (tmptilelist.Count + maybe > maxtile) break;
                    maybe = 0;
                    tmptilelist.AddRange(TileListArea(maparea, zoomlevel, 0, maxtile));
                    if (tmptilelist.Count > maxtile) break;
                }
                tilecount = tmptilelist.Count + maybe;
            }

            // Only the area mode sets tilecount, so modes 2 and 3 leave it at 0 and the flag false
            // for any positive maxtile.
            maxcountvalable = tilecount >= maxtile;
            return tmptilelist;
        }
    }
}
