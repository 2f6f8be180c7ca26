/*
 * Picks a reader for a TIFF file and, for tiled files, renders map tiles from a pyramid of TIFF
 * directories. The constructor reads every directory's image and tile size, and CreateMapItem
 * fills a map item's calibration, name and info from the file's geo data. Init creates the tile
 * cache that rendering relies on. RenderAsync lets the base class compute the source rectangle,
 * chooses a page whose resolution suits that width, and loads the covering tiles through the
 * cache. It then draws them scaled into the target, reprojecting afterwards when needed.
 */
using Eto.Drawing;
using LibTiffNet;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using BelviVo;
using SylaNor.Maps.Scene;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using S77Img32 = kG.IMapRenderer;
using Img = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    public class TiffMapReader : RasterMapSource
    {
        /// <summary>
        /// Native handle opened by the constructor and closed in Dispose; every LibTIFF call uses
        /// it, and SetDirectory changes its current page.
        /// </summary>
        private IntPtr _tiff;
        private Dictionary<string, object> _tags;
        /// <summary>
        /// Image size of each TIFF directory, in directory order; index 0 is the full-resolution
        /// page used for bounds and geo data.
        /// </summary>
        private List<Size> _pages;
        /// <summary>
        /// Tile size of each directory, parallel to _pages.
        /// </summary>
        private List<Size> _tiles;
        /// <summary>
        /// Source width in pixels above which RenderAsync moves to the next, smaller page.
        /// </summary>
        private int _maxWidthPage = 1000;

        /// <summary>
        /// Decoded tiles of the current page, keyed by packed tile coordinates; created in Init.
        /// </summary>
        private ObjectCache<long, Img> _cache;
        /// <summary>
        /// Page whose tiles the cache currently holds.
        /// </summary>
        private int _lastPage;

        /// <summary>
        /// Opens the file only to probe tiling and bits per sample, then closes it; tiled files get
        /// this reader, and other files get a StandardRasterMapReader given the bits per sample.
        /// </summary>
        public static RasterMapSource Create(string filePath)
        {
            IntPtr _tiff = LibTIFF.Open(filePath, "r");
            bool istiled = LibTIFF.IsTiled(_tiff);
            LibTIFF.GetField(_tiff, (int)TiffTag.BITSPERSAMPLE, out int config);
            LibTIFF.Close(_tiff);
            if (istiled)
                return new TiffMapReader(filePath);
            else
                return new StandardRasterMapReader(filePath, config);
        }

        /// <summary>
        /// Pixel bounds and the original tile size come from page 0, so the file needs at least one
        /// readable directory.
        /// </summary>
        public TiffMapReader(string filePath)
        {
            _tiff = LibTIFF.Open(filePath, "r");
            LoadInfo();
            BitmapSizePixel = new Rectangle(0, 0, _pages[0].Width, _pages[0].Height);
            OriginalTilePixelSize = _tiles[0];
        }

        /// <summary>
        /// Geo data is loaded first because LoadGeoInfo can overwrite Info; the technical summary
        /// is then appended, and an empty name falls back to the file name without extension.
        /// </summary>
        public void CreateMapItem(MapItem mapITem)
        {
            LoadGeoInfo(mapITem);

            if (String.IsNullOrEmpty(mapITem.Name))
                mapITem.Name = Path.GetFileNameWithoutExtension(mapITem.Url);

            if (String.IsNullOrEmpty(mapITem.Info))
                mapITem.Info = MetaInfo;
            else mapITem.Info = mapITem.Info + Environment.NewLine + MetaInfo;
        }
        public override void Dispose()
        {
            base.Dispose();
            LibTIFF.Close(_tiff);
            _cache?.Dispose();
        }
        public override void Init(IMarkEx markEx, IMapControlQvx1 ctrl, ReportProgressDelegate _bw)
        {
            // The cache is created here, so rendering requires Init to have run.
            _cache = new ObjectCache<long, Img>(50, "MapTile");
            base.Init(markEx, ctrl, _bw);
        }
        public override async Task<bool> RenderAsync(LanraVia.Geo.LocationArea tile, IGraphicsRendererImg32 graphics, S77Img32 mainlayer, CancellationToken cancellationtoken)
        {
            // The base class computes _sourceRect and reports whether the tile is usable; false
            // stops rendering.
            var areaok = await base.RenderAsync(tile, graphics, mainlayer, cancellationtoken);
            if (!areaok)
                return false;

            // find best resolution considering target scale factor
            int pageIdx = 0;
            // Each page is taken as half the previous one, and the loop stops at the first page
            // whose scaled source width is at most _maxWidthPage; width 3500 gives 1750 at page 1
            // and 875 at page 2, so page 2 is used. The clip keeps the index within existing
            // pages.
            while (_sourceRect.Width >> pageIdx > _maxWidthPage)
                pageIdx++;

            HelperX.Clip(ref pageIdx, 0, _pages.Count - 1);

            LibTIFF.SetDirectory(_tiff, (UInt16)pageIdx);

            // pageScale is 1/2^pageIdx and converts full-resolution pixels to page pixels, so page
            // 2 gives 0.25.
            float pageScale = 1;
            for (int a = 0; a < pageIdx; a++)
                pageScale /= 2;

            int tileWidth = _tiles[pageIdx].Width;
            int tileHeight = _tiles[pageIdx].Height;
            // Tile counts round up so that a partial last tile is included; width 1000 with
            // 256-pixel tiles gives 4.
            int tileXCount = (_pages[pageIdx].Width + tileWidth - 1) / tileWidth;
            int tileYCount = (_pages[pageIdx].Height + tileHeight - 1) / tileHeight;

            Eto.Drawing.Rectangle tileNo = new Eto.Drawing.Rectangle();

            // The visible source rectangle becomes an inclusive tile range on the page, clamped to
            // existing tiles: left 2048, width 3500, scale 0.25 and tile width 256 give columns 2
            // to 5, and 5 is cut to 3 when only 4 columns exist.
            tileNo.Left = (int)(_sourceRect.Left * pageScale / tileWidth);
            if (tileNo.Left < 0)
                tileNo.Left = 0;

            tileNo.Top = (int)(_sourceRect.Top * pageScale / tileHeight);
            if (tileNo.Top < 0)
                tileNo.Top = 0;

            tileNo.Right = (int)((_sourceRect.Left + _sourceRect.Width) * pageScale / tileWidth);
            if (tileNo.Right >= tileXCount)
                tileNo.Right = tileXCount - 1;

            tileNo.Bottom = (int)((_sourceRect.Top + _sourceRect.Height) * pageScale / tileHeight);
            if (tileNo.Bottom >= tileYCount)
                tileNo.Bottom = tileYCount - 1;

            Img bmp;
            // With reprojection, tiles are drawn into a separate image of the target size that
            // RenderTile warps afterwards; otherwise they go straight into the target image.
            if (_needReproject)
                bmp = new Img(graphics.Width, graphics.Height);
            else
                bmp = graphics.Image;

            for (int tilex = tileNo.Left; tilex <= tileNo.Right; tilex++)
            {
                for (int tiley = tileNo.Top; tiley <= tileNo.Bottom; tiley++)
                {
                    // Cancellation is checked before each tile and returns false with the image
                    // only partly drawn.
                    if (cancellationtoken.IsCancellationRequested)
                        return false;

                    var subimage = LoadTile(tilex, tiley, pageIdx);

                    if (subimage == null)
                        continue;

                    // The tile origin and size are converted back to full-resolution pixels, then
                    // to target pixels relative to _sourceRect; column 2 at scale 0.25 starts at
                    // 2048, which maps to x 0 when the source starts at 2048.
                    float x = tilex * tileWidth / pageScale;
                    float y = tiley * tileHeight / pageScale;

                    float px = (float)((x - _sourceRect.Left) / _sourceRect.Width * graphics.Width);
                    float py = (float)((y - _sourceRect.Top) / _sourceRect.Height * graphics.Height);

                    float width = tileWidth / pageScale;
                    float height = tileHeight / pageScale;

                    float px2 = (float)((x + width - _sourceRect.Left) / _sourceRect.Width * graphics.Width);
                    float py2 = (float)((y + height - _sourceRect.Top) / _sourceRect.Height * graphics.Height);

                    Eto.Drawing.RectangleF destRect = new Eto.Drawing.RectangleF(new PointF(px, py), new PointF(px2, py2));

                    bmp.DrawOverlayScaled(subimage, destRect);
                }
            }

            if (_needReproject)
                RenderTile(tile, graphics, _sourceRect, bmp);

            return true;
        }

        /// <summary>
        /// Returns a cached tile, decoding it from the current TIFF directory on a miss, so
        /// RenderAsync must already have set that directory to this page.
        /// </summary>
        private Img LoadTile(int x, int y, int page)
        {
            // Keys carry no page number, so the cache is disposed whenever the page changes.
            if (_lastPage != page)
            {
                _cache.Dispose();
                _lastPage = page;
            }
            // Packs the tile coordinates into one key; column 3 and row 7 give 30007.
            long id = x * 10000 + y;

            if (!_cache.ContainsKey(id))
            {
                var width = _tiles[page].Width;
                var height = _tiles[page].Height;
                var img = new Img(width, height);

                // The tile is read as RGBA at its pixel origin directly into the locked pixel
                // buffer, then flipped on both axes.
                using (var minfo = kG.BufferFactory.Lock(img.Pixels))
                    LibTIFF.ReadTileRGBA(_tiff, x * width, y * height, minfo.ImageData);

                img.Flip(true, true);
                _cache.AddItem(id, img);
            }
            return _cache.GetItem(id);
        }

        /// <summary>
        /// Uses the same caching as LoadTile, but reads into a pinned int array and passes the
        /// pinned handle and the array to the image.
        /// </summary>
        private Img LoadTileOld(int x, int y, int page)
        {
            if (_lastPage != page)
            {
                _cache.Dispose();
                _lastPage = page;
            }
            long id = x * 10000 + y;

            if (!_cache.ContainsKey(id))
            {
                var width = _tiles[page].Width;
                var height = _tiles[page].Height;
                var data = new int[width * height];
                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);

                IntPtr ptr = handle.AddrOfPinnedObject();

                LibTIFF.ReadTileRGBA(_tiff, x * width, y * height, ptr);
                var img = new Img(handle, data, width, height, true, true);
                _cache.AddItem(id, img);
            }
            return _cache.GetItem(id);
        }

        /// <summary>
        /// Copies one pixel with red and blue exchanged; green and alpha are kept.
        /// </summary>
        private void CopyRGBA(kG.Pixel<byte> source, ref kG.Pixel<byte> destination)
        {
            destination.Blue = source.Red;
            destination.Green = source.Green;
            destination.Red = source.Blue;
            destination.Alpha = source.Alpha;
        }

        /// <summary>
        /// Walks directories from 0 until SetDirectory fails, recording image and tile size for
        /// each and building the text stored in MetaInfo.
        /// </summary>
        private void LoadInfo()
        {
            _tags = new Dictionary<string, object>();
            StringBuilder info = new StringBuilder();
            Boolean tileImg = LibTIFF.IsTiled(_tiff);
            info.AppendLine(String.Format("Tiled image: {0}", tileImg.ToString()));
            _pages = new List<Size>();
            _tiles = new List<Size>();

            UInt16 pageIdx = 0;
            while (LibTIFF.SetDirectory(_tiff, pageIdx))
            {
                LibTIFF.GetField(_tiff, (int)TiffTag.IMAGEWIDTH, out int image_with);
                LibTIFF.GetField(_tiff, (int)TiffTag.IMAGELENGTH, out int image_height);
                _pages.Add(new Size(image_with, image_height));
                LibTIFF.GetField(_tiff, (int)TiffTag.TILEWIDTH, out int tileWidth);
                LibTIFF.GetField(_tiff, (int)TiffTag.TILELENGTH, out int tileheight);
                _tiles.Add(new Size(tileWidth, tileheight));
                if (tileImg)
                    info.AppendLine($"Page {pageIdx + 1}: Imagesize {image_with}x{image_height} - Tilesize {tileWidth}x{tileheight}");
                else info.AppendLine($"Page {pageIdx + 1}: Imagesize {image_with}x{image_height}");
                pageIdx++;
            }

            LibTIFF.GetField(_tiff, (int)TiffTag.ROWSPERSTRIP, out uint rowsperstrip);
            info.AppendLine($"Rows per Strip: {rowsperstrip}");
            LibTIFF.GetField(_tiff, (int)TiffTag.BITSPERSAMPLE, out UInt16 bitsPerSample);
            info.AppendLine($"Planar config: {bitsPerSample}");
            LibTIFF.GetField(_tiff, (int)TiffTag.SAMPLESPERPIXEL, out UInt16 samplesPerPixel);
            info.AppendLine($"Compression: {samplesPerPixel}");
            MetaInfo = info.ToString();
        }

        private void LoadGeoInfo(MapItem mapItem)
        {
            // With an empty page list, the map item is left unchanged.
            if (_pages?.Count == 0)
                return;

            var width = _pages[0].Width;
            var height = _pages[0].Height;
            String info = null;
            string wkt = null;
            List<List<double>> edgepoints = null;
            bool isLatLon = false;
            int epsg = 0, epsg_geogcs = 0, epsg_proj = 0, epsg_pcs = 0;

            // get geo info by using the first page
            if (GeoLibTiffNet.GeoLibTIFF.GetGeoInfos(mapItem.Url, width, height, ref wkt, ref edgepoints, ref isLatLon, ref epsg, ref epsg_geogcs, ref epsg_proj, ref epsg_pcs, ref info))
            {
                // An EPSG entry found in the projection database replaces the WKT read from the
                // file; the WKT is then test-parsed, and the parse error plus the EPSG
                // descriptions become the map's Info.
                ProjParamsEx p = new ProjParamsEx(null, QvxApp.DatabaseFactory.ProjectionsDb);

                var pp = p.FindEpsg(epsg);
                if (!String.IsNullOrEmpty(pp.Source))
                    wkt = pp.Source;

                // create proj params
                string errors = "";
                if (Proj4CSharp.Proj4CSharp.ProjectionFactory(wkt) == null)
                    errors = "Tiff EPSG Error:" + Proj4CSharp.Proj4CSharp.ProjectionFactoryError;

                HelperX.AddLine(ref errors, "Pcs: " + pp.Info);
                HelperX.AddLine(ref errors, "Geocoordinatesystem " + p.FindEpsg(epsg_geogcs).Info);
                HelperX.AddLine(ref errors, "Projection  " + p.FindEpsg(epsg_proj).Info);
                HelperX.AddLine(ref errors, "Unit " + p.FindEpsg(epsg_pcs).Info);
                mapItem.Info = errors;

                // Columns 2 and 3 of the edge points hold longitude and latitude; their extremes
                // give the area from which Create4 builds the calibration points for the page 0
                // pixel size.
                double maxlat = edgepoints.Max(c => c[3]);
                double minlat = edgepoints.Min(c => c[3]);
                double maxlon = edgepoints.Max(c => c[2]);
                double minlon = edgepoints.Min(c => c[2]);
                LocationArea lArea = new LocationArea(maxlat, minlon, minlat, maxlon);

                var newCalib = new CalibrationInfo()
                {
                    CalMode = CalMode.Proj4,
                    ProjParams = wkt,
                    CalibrationPoints = CalibrationInfo.Create4(lArea, width, height),
                    CalPointsAreLatLon = isLatLon
                };

                mapItem.Calibration = newCalib;
            }
            else
            {
                // Without geo data, a message appears only when the library returned some
                // description, and the existing calibration is kept.
                if (!String.IsNullOrEmpty(info))
                    BelviVo.Helper.ShowMessageBox("Could not find (geo) information in this file. Only TIFF and NTF are supported. Following information has been found: "
                        + Environment.NewLine + Environment.NewLine + info, Eto.Forms.MessageBoxType.Information);
            }

            // The pixel size is set in both cases; an uncalibrated map gets its bounds from
            // InitBoundings, while a calibrated one computes its area from the calibration.
            mapItem.Calibration.PixelWidth = width;
            mapItem.Calibration.PixelHeight = height;

            // convert all CoordinateIos to a bonding box
            if (!mapItem.Calibration.IsCalibrated)
                mapItem.InitBoundings();
            else mapItem.Calibration.ComputeMapArea(mapItem);
        }

    }
}
