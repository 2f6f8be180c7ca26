/*
 * Loads the program's embedded PNG and SVG images as Eto bitmaps and icons, and holds icon names
 * whose value equals their identifier. The static constructor records the matching manifest
 * resource names once. Each name lookup then takes the first recorded name that
 * ContainsCaseInvariant matches against the requested text, so a short name can also hit a longer
 * resource name that contains it. SVGs are rendered to a pixel size through SkiaConversions and
 * PNGs come from Bitmap.FromResource; a failed load prints the resource list and yields null. Only
 * explorer bitmaps are kept after loading; the other methods build a new image on each call.
 */
using System.Reflection;
using Eto.Drawing;
using System.Linq;
using LanraVia;
using System.Collections.Generic;
using BelviVo.Skia;
using System;

namespace BelviVo.UI.Icons
{
    public class IconFactory
    {
        /// <summary>
        /// Names of toolbar icons, as GetToolbarIcon takes them; each answers its own name.
        /// </summary>
        public static class Icons
        {
            public const string sAddRecord = nameof(sAddRecord);
            public const string sSave = nameof(sSave);
            public const string sZoomToMap = nameof(sZoomToMap);
            public const string sPadding = nameof(sPadding);
            public const string toolbarseparator = nameof(toolbarseparator);
        }

        /// <summary>
        /// Explorer bitmaps keyed by the requested name, filled on first successful load and never
        /// cleared; names with no resource are not stored, so they are searched again on each call.
        /// </summary>
        static Dictionary<string, Bitmap> _cacheXplorer = new Dictionary<string, Bitmap>();
        private static List<string> _resources;
        private static Assembly _assembly;
        private static Logging _collectingUsedPngs;

        static IconFactory()
        {
            _assembly = typeof(IconFactory).Assembly;
            // Endings are compared as written: ".png", ".PNG" and ".Png" for PNGs, but only
            // lower-case ".svg", so other casings never enter the list that the lookups search.
            _resources = _assembly.GetManifestResourceNames()
                .Where(n => n.EndsWith(".png") || n.EndsWith(".PNG") || n.EndsWith(".Png") || n.EndsWith(".svg"))
                .ToList();
        }

        /// <summary>
        /// Prefers an SVG resource containing name + ".svg", rendered at sizepx or, when sizepx is
        /// 0 or less, at the configured toolbar image size. Failing that it takes a resource
        /// containing "toolbar." + name + ".png"; with neither it returns null.
        /// </summary>
        public static Bitmap GetToolbarIcon(string name, int sizepx = 0, int scale = 2)
        {
            var toolbarname = string.Format("{0}.svg", name);
            var resname = _resources.Find(r => r.ContainsCaseInvariant(toolbarname));

            Bitmap bmp;
            if (!string.IsNullOrEmpty(resname))
                using (var s = _assembly.GetManifestResourceStream(resname))
                {
                    var h = sizepx > 0 ? sizepx : QvxApp.Settings.MainWindowLayout.ToolbarButtonImageSize;
                    // At a DPI factor of exactly 1 the height is used as it is and scale is
                    // ignored. Otherwise the DPI-scaled height is truncated and then multiplied by
                    // scale, e.g. h 24, factor 1.5, scale 2 gives (int)36 * 2 = 72 pixels.
                    int pixel = EtoHelper.ScreenDpiFactor == 1f ? h : (int)(h * EtoHelper.ScreenDpiFactor) * scale;
                    bmp = SkiaConversions.LoadSvgBitmap(s, pixel);
                }
            else
            {
                // There is no SVG - so try png
                var toolbarpngname = string.Format(@"toolbar.{0}.png", name);
                var pngresname = _resources.Find(r => r.ContainsCaseInvariant(toolbarpngname));
                if (!string.IsNullOrEmpty(pngresname))
                {
                    // The PNG branch uses the configured toolbar size times the DPI factor; sizepx
                    // and scale play no part here.
                    var h = (int)(QvxApp.Settings.MainWindowLayout.ToolbarButtonImageSize * EtoHelper.ScreenDpiFactor);
                    var png = GetBitmapILFromResource(pngresname);
                    if (png.Height != h)
                    {
                        // Width keeps the aspect ratio at the new height and is truncated on the
                        // next line, e.g. a 64×32 image with h 24 gives 64 * 24 / 32 = 48. A PNG
                        // already at height h is returned unchanged.
                        var width = (float)png.Width * h / png.Height;
                        return new Bitmap(png, (int)width, h, ImageInterpolation.High);
                    }
                    return png;
                }
                return null;
            }
            return bmp;
        }

        /// <summary>
        /// The SVG icon of that name drawn into a square of size times scale pixels, as image
        /// bytes; without such an icon, a blank square of that size.
        /// </summary>
        public static byte[] LoadSvg(string name, int size, int scale)
        {
            var resname = _resources.Find(r => r.ContainsCaseInvariant(name + ".svg"));
            if (string.IsNullOrEmpty(resname))
                return new Bitmap(size * scale, size * scale, PixelFormat.Format32bppRgba).ToByteArray(ImageFormat.Png);
            using (var s = _assembly.GetManifestResourceStream(resname))
                return SkiaConversions.LoadSvg(s, size * scale);
        }

        /// <summary>
        /// The picture of a licence tier for the about box and the splash screen: an image named
        /// after the tier if there is one, else the edition's icon.
        /// </summary>
        public static Bitmap BitmapFromVersion(kG.gJ0 version)
        {
            // A null version skips the search and falls through to the icon named by
            // QvxApp.OemConfig.Icon, as does a tier without a matching PNG.
            var resname = version == null ? null : _resources.Find(r => r.ContainsCaseInvariant(version.Name + ".png"));
            if (!string.IsNullOrEmpty(resname))
                return GetBitmapILFromResource(resname);
            return GetWindowIcon(QvxApp.OemConfig.Icon);
        }

        /// <summary>
        /// An icon drawn from one character of a font, as large as a small image button times
        /// scale, dark for the day colouring.
        /// </summary>
        public static Bitmap GetFontIcon(string glyph, DayNightStyle style, int scale)
        {
            // Scale values below 1 count as 1, so the icon is never smaller than ButtonImageSize.
            // The glyph is drawn at 60 percent of that size and centred by its measured extent,
            // e.g. size 32 with a 20×24 glyph starts it at (6, 4).
            int size = EtoHelper.ButtonImageSize * Math.Max(1, scale);
            var bitmap = new Bitmap(size, size, PixelFormat.Format32bppRgba);
            using (var g = new Graphics(bitmap))
            {
                var font = SystemFonts.Default(size * 0.6f);
                var color = style == DayNightStyle.Normal ? Colors.Black : Colors.White;
                var textsize = g.MeasureString(font, glyph);
                g.DrawText(font, color, (size - textsize.Width) / 2, (size - textsize.Height) / 2, glyph);
            }
            return bitmap;
        }

        public static Bitmap GetXplorerBitmap(string name)
        {
            if (!_cacheXplorer.ContainsKey(name))
            {
                // The bitmap's ID is set to the requested name before it is cached.
                string toolbarname = $@"xplorerbitmaps.{name}.png";
                var resname = _resources.Find(r => r.ContainsCaseInvariant(toolbarname));
                if (string.IsNullOrEmpty(resname))
                    return null;
                var bmp = GetBitmapILFromResource(resname);
                bmp.ID = name;
                _cacheXplorer.Add(name, bmp);
            }
            return _cacheXplorer[name];
        }

        public static Icon GetIcon(string name)
        {
            var resname = _resources.Find(r => r.ContainsCaseInvariant(name));
            // A name without a match passes null on; any exception from Icon.FromResource is
            // caught there and gives null.
            return GetIconFromResource(resname);
        }

        public static Bitmap GetWindowIcon(string name, int size = 0)
        {
            var resname = _resources.Find(r => r.ContainsCaseInvariant(name));
            // No match or a load failure gives null, at any size.
            var icon = GetBitmapILFromResource(resname);
            if (size > 0 && icon != null)
                return new Bitmap(icon, size, size, ImageInterpolation.High);
            return icon;
        }

        /// <summary>
        /// Any exception while loading prints the assembly's resources through ListResources and
        /// yields null, so callers get null rather than an exception.
        /// </summary>
        private static Bitmap GetBitmapILFromResource(string resname)
        {
            try
            {
                return Bitmap.FromResource(resname);
            }
            catch (Exception)
            {
                ListResources();
                return null;
            }
        }

        private static Icon GetIconFromResource(string resname)
        {
            try
            {
                return Icon.FromResource(resname);
            }
            catch (Exception)
            {
                ListResources();
                return null;
            }
        }

        private static void ListResources()
        {
            HelperX.PrintAllResources(typeof(IconFactory).Assembly);
        }

        // Names of icons, as GetToolbarIcon, GetIcon and GetXplorerBitmap take them; each answers
        // its own name.
        public const string Dash_Toolbar_Info = nameof(Dash_Toolbar_Info);
        public const string Dash_Toolbar_Gear = nameof(Dash_Toolbar_Gear);
        public const string Dash_Toolbar_ZoomIn = nameof(Dash_Toolbar_ZoomIn);
        public const string Dash_Toolbar_ZoomOut = nameof(Dash_Toolbar_ZoomOut);
        public const string Dash_Toolbar_Stop = nameof(Dash_Toolbar_Stop);
        public const string ActiveTable32Png = nameof(ActiveTable32Png);
        public const string ArrangeXPlorerPanels32Png = nameof(ArrangeXPlorerPanels32Png);
        public const string ShowTables32Png = nameof(ShowTables32Png);
        public const string AddM32Png = nameof(AddM32Png);
        public const string ImportFromFile32Png = nameof(ImportFromFile32Png);
        public const string Reload16KPng = nameof(Reload16KPng);
        public const string LayoutPanelsDetailsOnly32Png = nameof(LayoutPanelsDetailsOnly32Png);
        public const string LayoutPanelsListRightAndBelowOr32Png = nameof(LayoutPanelsListRightAndBelowOr32Png);

        public static class LightIcons
        {
            public const string ZoomOriginalSvgFile = nameof(ZoomOriginalSvgFile);
            public const string ZoomMapSvgFile = nameof(ZoomMapSvgFile);
            public const string StackSquaresSvgFile = nameof(StackSquaresSvgFile);
        }

        public static class Gui
        {
            public const string GpsReceiver = nameof(GpsReceiver);
        }
    }
}
