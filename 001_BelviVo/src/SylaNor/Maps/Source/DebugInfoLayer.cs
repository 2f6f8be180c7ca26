/*
 * Debug map source that borrows the zoom range and bounds of the main layer and, on each zoom
 * preparation, adds a closed magenta outline the size of one of that layer's tiles to its scene. A
 * static helper renders a text string and overlays it onto a raster image, but only while the
 * debug-rects setting is on.
 */
using System;
using System.Threading.Tasks;
using Eto.Drawing;
using LanraVia;
using LanraVia.Geo;
using BelviVo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using static SylaNor.Maps.Source.SampleStyles;
using RgbaImage = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Shows a rect around the tile area in the map
    /// </summary>
    public class DebugInfoLayer : VectorMapSource
    {
        #region static debug helpers


        /// <summary>
        /// Shows a dot
        /// </summary>
        /// <param name="location"></param>
        /// <param name="who"></param>
        public static void DebugShowDot(LocationArea location, string who)
        {
        }

        public static void Cross(int pixelwidthHeight, string t, RgbaImage vgp)
        {
            if (!QvxApp.Settings.Maps.TestDebug.DebugRects)
                return;

            if (string.IsNullOrEmpty(t))
                return;

            // The text size is one fifteenth of the given pixel size. For example, 300 gives 20,
            // and the overlay is placed at x 150 and y 20.
            var sizefactor = pixelwidthHeight / 15f;
            var crossSky = SkiaRenderer.CreateSkiaImage(t, sizefactor, null);
            vgp.DrawOverlayAt(crossSky, pixelwidthHeight / 2, (int)sizefactor, true);
        }
        #endregion

        /// <summary>
        /// The zoom range and bounding box follow the main layer, so the outline can appear
        /// wherever that layer does.
        /// </summary>
        public override int MinLevel => _mainLayer.MinLevel;

        public override int MaxLevel => _mainLayer.MaxLevel;

        public override int DrawOrder => 1000;

        public override LocationArea Boundingbox => _mainLayer.Boundingbox;

        protected async override Task PrepareZoomAsync(System.Threading.CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
        {
            await base.PrepareZoomAsync(cancellationtoken, graphics);

            var onepixel = _mainLayer.OriginalTilePixelSize;

            // cx insets the outline from the tile edge on every side. With 0 it runs exactly along
            // the tile border.
            var cx = 0f;

            var px = onepixel.Width - (2 * cx);
            var py = onepixel.Height - (2 * cx);
            // Five points with the first one repeated close the rectangle: (0,0), (w,0), (w,h),
            // (0,h), (0,0).
            var paint_x = new[] { cx, px, px, cx, cx };
            var paint_y = new[] { cx, cx, py, py, cx };

            // The magenta style comes from SampleStyles through the static using.
            _scene.DrawPolygon(0, paint_x, paint_y, _styleMagenta, null, null, true);
        }


        public DebugInfoLayer()
        {
        }
    }
}
