using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using SylaNor.Maps.Scene;
using System;
using System.Threading;
using System.Threading.Tasks;
using RectangleLayer = kG.IMapRenderer;

namespace SylaNor.Maps.Source
{
    public class StandardRasterMapReader : RasterMapSource
    {
        private BitmapPageCache _cache;

        private readonly string _sourceBitmapPath;

        /// <summary>
        /// Min Bits per Pixel
        /// PreferredPixelType : PixelType_dotNet.Format32bppArgb
        /// </summary>
        private readonly int _bpp;

        /// <summary>
        /// Instantiatie a new Raster reader able to read <see cref="IBitmap"/>s.
        /// </summary>
        public StandardRasterMapReader(string path, int minBPP = 0)
        {
            _sourceBitmapPath = path;
            _bpp = minBPP;
        }


        /// <summary>
        /// Calibrates the MapItem with the pixel size of the bitmap.
        /// Only does so if MapItem is not already calibrated.
        /// </summary>
        /// <param name="item"></param>
        /// <remarks>this has to be public</remarks>
        public void AutoCalibrate(MapItem item)
        {
            // An existing calibration is never overwritten; the bitmap is loaded only to read its
            // pixel size.
            if (!item.Calibration.IsCalibrated)
            {
                var bi = Images.LoadAnyBitmap(_sourceBitmapPath);
                item.Calibration.PixelWidth = bi.Width;
                item.Calibration.PixelHeight = bi.Height;
                item.InitBoundings();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check covers disposal when Init never ran.
            _cache?.Dispose();
        }

        public override void Init(IMarkEx map, IMapControlQvx1 mapControlQvx, ReportProgressDelegate progressfunc)
        {
            // The cache must exist before BitmapSizePixel is read and before GetTileAreas uses
            // it, so this order matters.
            _cache = new BitmapPageCache(_sourceBitmapPath, mapControlQvx, progressfunc, this, _bpp,1000); 
            BitmapSizePixel = new Rectangle(_cache.BitmapSize);
            var s = GetTileAreas();

            OriginalTilePixelSize = new Size((int) s[0].Width, (int) s[0].Height);
            // Halving keeps the tile's aspect ratio and stops once both sides are at most 500
            // pixels; a 1200x800 first tile area becomes 600x400, then 300x200.
            while (OriginalTilePixelSize.Width > 500 || OriginalTilePixelSize.Height > 500)
                OriginalTilePixelSize /= 2;
            
            // Base initialization runs last, after BitmapSizePixel and OriginalTilePixelSize are
            // set.
            base.Init(map, mapControlQvx, progressfunc);
        }

        public override async Task<bool> RenderAsync(LocationArea tile, IGraphicsRendererImg32 graphics,
            RectangleLayer mainlayer, CancellationToken cancellationtoken)
        {
            if (!await base.RenderAsync(tile, graphics, mainlayer, cancellationtoken)) return false;

            // _sourceRect, _isOverlay and _needReproject are used only after the base Draw has
            // returned true for this tile.
            var res = _cache.getOneImageRect(_sourceRect, _isOverlay, out var levelScale);
            // With no bitmap for the source rectangle, nothing is drawn and tile.Factor is left
            // unchanged.
            if (res == null) return false;

            if (_needReproject)
            {
                RenderTile(tile, graphics, _sourceRect, res);
            }
            else
                graphics.Image.DrawOverlay(res);


            var txt = _sourceRect.Left + "/" + _sourceRect.Top + " =>" + _sourceRect.Width;
            DebugInfoLayer.Cross(OriginalTilePixelSize.Width, txt, graphics.Image);

            tile.Factor = levelScale;

            return true;
        }
    }
}
