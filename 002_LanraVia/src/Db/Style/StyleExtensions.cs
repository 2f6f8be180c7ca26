/*
 * Converts stored mark styles into SingleStyle render layers and also maintains the stored style
 * values. Sizes are kept as percentages of fixed base sizes: 24 for symbol pixels, 6 for line
 * pixels and 12 for fonts. A stored 0 is read as 100 percent, and helpers convert both ways. The
 * To...Style methods each build one layer, such as the inner line, outline, arrows, dots, label or
 * icon. Several of them return null when a flag bit or a hidden or transparent color means that
 * layer is not drawn. Whether a color is visible depends on its alpha and on the HideColor1 and
 * HideColor2 switches in MarkStyleEx. The remaining helpers copy, compare, reset, default and key
 * styles.
 */
using System;
using System.Runtime.CompilerServices;
using LanraVia.Db.Style;
using LanraVia.Cyterix;

namespace LanraVia.Db.Style
{
    public static class StyleExtensions
    {
        private static readonly float _symbol100 = 24.0f;
        private static readonly float _line100 = 6.0f;
        private static readonly float _font100 = 12.0f;
        /// <summary>
        /// StyleSizeToOutlinePixel multiplies the inner line width by this factor.
        /// </summary>
        private static readonly float _outlineFactor = 1.5f;

        /// <summary>
        /// These traffic-sign styles are loaded from embedded resources once, when the class
        /// initializes. Every caller receives the same instance, so changing one changes it for all
        /// callers.
        /// </summary>
        private static readonly SingleStyle _stauStyle = new SingleStyle { Flagstyle = 32, Image = HelperX.ReadImageFromResource("LanraVia.Icons.Verkehr.124-Stau.png", null), ImageSrc = "LanraVia.Icons.Verkehr.124-Stau.png" };
        private static readonly SingleStyle _baustelleStyle = new SingleStyle { Flagstyle = 32, Image = HelperX.ReadImageFromResource("LanraVia.Icons.Verkehr.123-Baustelle.png", null), ImageSrc = "LanraVia.Icons.Verkehr.123-Baustelle.png" };
        private static readonly SingleStyle _roadClosedStyle = new SingleStyle { Flagstyle = 32, Image = HelperX.ReadImageFromResource("LanraVia.Icons.Verkehr.267-Einfahrtverbot.png", null), ImageSrc = "LanraVia.Icons.Verkehr.267-Einfahrtverbot.png" };
        private static readonly SingleStyle _warnungStyle = new SingleStyle { Flagstyle = 32, Image = HelperX.ReadImageFromResource("LanraVia.Icons.Verkehr.101-Gefahrstelle.png", null), ImageSrc = "LanraVia.Icons.Verkehr.101-Gefahrstelle.png" };

        public static float SYMBOL100 { [MethodImpl(MethodImplOptions.NoInlining)] get { return _symbol100; } }
        static float LINE100 { [MethodImpl(MethodImplOptions.NoInlining)] get { return _line100; } }
        static float FONT100 { [MethodImpl(MethodImplOptions.NoInlining)] get { return _font100; } }
        static float OUTLINEFACTOR { [MethodImpl(MethodImplOptions.NoInlining)] get { return _outlineFactor; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float StyleSizeToSymbolPixel(this int percent)
        {
            // Example: 150 percent gives 150 * 24 / 100 = 36 pixels, and 0 percent is taken as 100
            // and gives 24.
            return (float)SurePercent(percent) * SYMBOL100 / 100.0f;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int SymbolPixelToStyleSize(this float pixel)
        {
            // This is the inverse conversion, truncated toward zero: 30 pixels gives 125. A result
            // of 0 is read back as 100 percent, so 0 pixels does not survive the round trip.
            return (int)(pixel * 100.0f / SYMBOL100);
        }

        /// <summary>
        /// width für line, inner stroke
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float StyleSizeToLinePixel(this int percent)
        {
            return (float)SurePercent(percent) * LINE100 / 100.0f;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float StyleSizeToOutlinePixel(this int percent)
        {
            // Example: 100 percent gives 6 * 1.5 = 9 pixels.
            return percent.StyleSizeToLinePixel() * OUTLINEFACTOR;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int LinePixelToStyleSize(this float pixel)
        {
            // Truncation loses precision: 7 pixels gives 116 percent, which maps back to 6.96
            // pixels.
            return (int)(pixel * 100.0f / LINE100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float StyleSizeToFont(this int percent)
        {
            return (float)SurePercent(percent) * FONT100 / 100.0f;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FontToStyleSize(this float fontsize)
        {
            // Example: font size 9 gives 75 percent.
            return (int)(fontsize * 100.0f / FONT100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int SurePercent(int percent)
        {
            // Only 0 counts as unset. Negative percentages pass through unchanged and yield
            // negative sizes.
            if (percent != 0)
                return percent;
            return 100;
        }
//Factor => als RouteWP mit großer Linie und kleinen WP evtl zu klein

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToInnerLineStyle(this IMark mark, float factor = 1.0f)
        {
            // Delegates to the IMarkStyle overload, so the mark must also implement IMarkStyle.
            return (mark as IMarkStyle).ToInnerLineStyle(factor);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToInnerLineStyle(this IMarkStyle markstyle, float factor = 1.0f)
        {
            // No inner line is built when Color1 is fully transparent or is hidden through
            // HideColor1.
            if(!RenderInnerColor(markstyle))
                return null;

            // Draw order 100 places this line above the outline from ToOutlineLineStyle, which
            // uses 99.
            SingleStyle style = new SingleStyle
            {
                Color = markstyle.Color1,
                Size = markstyle.Size1.StyleSizeToLinePixel() * factor,
                Flagstyle = 0,
                Draworder = 100
            };
            // Flag bit 64 turns on dashing, with dash and gap each 1.5 times the line width. A 6
            // px line gives {9, 9}.
            if (HelperX.IsFlagSet(markstyle.Flagstyle, 64))
                style.Dashes = new int[] { (int)(style.Size * 1.5), (int)(style.Size * 1.5) };
            else
                style.Dashes = null;
            return style;
        }
        public static SingleStyle StauStyle { [MethodImpl(MethodImplOptions.NoInlining)] get { return _stauStyle; } }
        public static SingleStyle BaustelleStyle { [MethodImpl(MethodImplOptions.NoInlining)] get { return _baustelleStyle; } }
        public static SingleStyle RoadClosedStyle { [MethodImpl(MethodImplOptions.NoInlining)] get { return _roadClosedStyle; } }
        public static SingleStyle WarnungStyle { [MethodImpl(MethodImplOptions.NoInlining)] get { return _warnungStyle; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToArrowLineStyle(this IMark mark, float factor = 1.0f)
        {
            // Flag bit 16 requests direction arrows. The image is read from resources on each
            // call, not cached like the traffic styles.
            if (HelperX.IsFlagSet((mark as IMarkStyle).Flagstyle, 16))
            {
                SingleStyle arrow = new SingleStyle
                {
                    Flagstyle = 30,
                    Image = HelperX.ReadImageFromResource("LanraVia.Icons.Standard.direction_arrow_tracks.png", null),
                    ImageSrc = "LanraVia.Icons.Standard.direction_arrow_tracks.png"
                };
                return arrow;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToDotsLineStyle(this IMark mark, float factor = 1.0f)
        {
            // Flag bit 32 requests the dotted overlay image.
            if (HelperX.IsFlagSet((mark as IMarkStyle).Flagstyle, 32))
            {
                SingleStyle dotsarea = new SingleStyle
                {
                    Flagstyle = 31,
                    Image = HelperX.ReadImageFromResource("LanraVia.Icons.Standard.trpdots.png", null),
                    ImageSrc = "LanraVia.Icons.Standard.trpdots.png"
                };
                return dotsarea;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToLabelLineStyle(this IMark mark, float factor = 1.0f)
        {
            // A label is built only when flag bit 2 is clear. Its font size comes from Size2, so
            // 150 percent gives 18.
            if (HelperX.IsFlagNotSet((mark as IMarkStyle).Flagstyle, 2))
            {
                SingleStyle label = new SingleStyle
                {
                    Color = HelperX.Rgb2Color(0, 0, 0),
                    Color2 = HelperX.Rgb2Color(255, 255, 255),
                    Size = (mark as IMarkStyle).Size2.StyleSizeToFont() * factor,
                    Size2 = 2.0f * factor, //Size of Outline
                    Flagstyle = 4
                };
                return label;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToLineLabelStyle(this IMark mark, float factor = 1.0f)
        {
            // Builds the same layer as ToLabelLineStyle, but always, without checking flag bit 2.
            IMarkStyle style = mark as IMarkStyle;
            SingleStyle label = new SingleStyle
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = style.Size2.StyleSizeToFont() * factor,
                Size2 = 2.0f * factor, //Size of Outline
                Flagstyle = 4
            };
            return label;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToLabelStyleExtra(this IMark mark, int draworder, float factor = 1.0f)
        {
            IMarkStyle markstyle = mark as IMarkStyle;
            // Flag bit 2 suppresses the label here as well.
            if (HelperX.IsFlagSet(markstyle.Flagstyle, 2))
                return null;
            // Colors and size come from the extra font style held in MarkStyleEx, so Size1 of that
            // style is the font percentage. A hidden or transparent color becomes 0.
            IMarkStyle style = markstyle.MarkStyleEx.GetExtraStyle(mark as IMarkStyle, MarkStyleEx.WhichExtra.Font);

            SingleStyle label = new SingleStyle
            {
                Color = RenderInnerColor(style) ? style.Color1 : 0,
                Color2 = RenderOuterColor(style) ? style.Color2 : 0,
                Size = style.Size1.StyleSizeToFont() * factor,
                Size2 = 2.0f * factor, //Size of Outline
                Flagstyle = 2,
                Draworder = draworder,
                MinZoom = 0,
                MaxZoom = 32
            };
            return label;
        }

        //Ersatz da Datenbank Symbole/Farben für Schrift nicht unterstützt
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToLabelStyle(this IMark mark, int draworder, float factor = 1.0f)
        {
            // Uses fixed black text with a white outline; only the font size comes from the mark's
            // Size2.
            IMarkStyle style = mark as IMarkStyle;
            SingleStyle label = new SingleStyle
            {
                Color = HelperX.Rgb2Color(0, 0, 0),
                Color2 = HelperX.Rgb2Color(255, 255, 255),
                Size = style.Size2.StyleSizeToFont() * factor,
                Size2 = 2.0f * factor, //Size of Outline
                Flagstyle = 2,
                Draworder = draworder
            };
            return label;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToIconStyleExtra(this IMark mark, int draworder, float factor = 1.0f)
        {
            IMarkStyle style = mark as IMarkStyle;
            SingleStyle pngstyle = new SingleStyle
            {
                Color = style.Color1,
                Color2 = style.Color2,
                Size = style.Size1.StyleSizeToSymbolPixel() * factor, //Icon-Size
                ImageSrc = (mark as IMarkStyle).Symbol,
                Flagstyle = 3,
                Draworder = draworder,
                MinZoom = 0,
                MaxZoom = 32
            };
            // Flag bit 256 sets DyIcon to half the icon size, so a 24 px icon gives 12.
            if (HelperX.IsFlagSet(style.Flagstyle, 256))
                pngstyle.DyIcon = (int)pngstyle.Size / 2;
            return pngstyle;
        }

        //Ersatz da Datenbank Symbole/Farben für Schrift nicht unterstützt
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToIconStyle(this IMark mark, int draworder, byte[] png_image, float factor = 1.0f)
        {
            IMarkStyle style = mark as IMarkStyle;
            // ImageSrc receives the key from GetStyleToString, so marks with equal style fields
            // get equal keys.
            SingleStyle pngstyle = new SingleStyle
            {
                Size = style.Size1.StyleSizeToSymbolPixel() * factor, //Icon-Size
                Image = png_image,
                ImageSrc = style.GetStyleToString(),
                Flagstyle = 3,
                Draworder = draworder
            };
            return pngstyle;
        }
        //Ersatz da Datenbank Symbole/Farben für Schrift nicht unterstützt
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToIconStyle(this IMark mark, int draworder, object imagedata, float factor = 1.0f)
        {
            IMarkStyle style = mark as IMarkStyle;
            // Matches the byte[] overload, but passes an untyped image object through ImageData.
            SingleStyle pngstyle = new SingleStyle
            {
                Size = style.Size1.StyleSizeToSymbolPixel() * factor, //Icon-Size
                ImageData = imagedata,
                ImageSrc = style.GetStyleToString(),
                Flagstyle = 3,
                Draworder = draworder
            };
            return pngstyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SingleStyle ToOutlineLineStyle(this IMark mark, float factor = 1.0f)
        {
            IMarkStyle style = mark as IMarkStyle;
            // The outline is twice the inner width and drawn at order 99, below the inner line at
            // 100. Color2 therefore shows as a border half a line width wide on each side.
            SingleStyle asegment = new SingleStyle
            {
                Color = style.Color2,
                Size = style.Size1.StyleSizeToLinePixel() * 2.0f * factor,
                Flagstyle = 0,
                Draworder = 99
            };
            return asegment;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStyleToString(this IMarkStyle mark)
        {
            // A null style yields an empty key.
            if (mark == null)
                return string.Empty;
            string ident = "";
            if (!string.IsNullOrEmpty(mark.Symbol))
            {
                string symbol = HelperX.Filter_09azAZ(mark.Symbol, false, false);
                HelperX.AddToString(ref ident, "_", symbol);
            }
            // Colors join the key only when not fully transparent, but the hide flags are always
            // added. X4 pads to at least four hex digits, and a full ARGB value prints up to
            // eight.
            if (mark.Color1.IsNotInvisible())
                HelperX.AddToString(ref ident, "_", mark.Color1.ToString("X4"));
            HelperX.AddToString(ref ident, "_", mark.MarkStyleEx.HideColor1.ToString());

            if (mark.Color2.IsNotInvisible())
                HelperX.AddToString(ref ident, "_", mark.Color2.ToString("X4"));
            HelperX.AddToString(ref ident, "_", mark.MarkStyleEx.HideColor2.ToString());

            // Sizes and flags are written in hex with at least two digits, so Size1 150 becomes
            // 96.
            HelperX.AddToString(ref ident, "_", mark.Size1.ToString("X2"));

            HelperX.AddToString(ref ident, "_", mark.Size2.ToString("X2"));

            HelperX.AddToString(ref ident, "_", mark.Flagstyle.ToString("X2"));

            return ident;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNotInvisible(this int color)
        {
            // Only alpha decides this: any color with alpha 0 counts as invisible, whatever its
            // RGB.
            int alpha = HelperX.Color2Alpha(color);
            return alpha != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RenderInnerColor(this IMarkStyle style)
        {
            if (!style.Color1.IsNotInvisible())
                return false;
            var color = style.GetColorAndUse(colidx: 1);
            return color.Item1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RenderInnerColor(this IMark style)
        {
            return RenderInnerColor(style as IMarkStyle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RenderOuterColor(this IMarkStyle style)
        {
            if (!style.Color2.IsNotInvisible())
                return false;
            var color = style.GetColorAndUse(colidx: 2);
            return color.Item1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RenderOuterColor(this IMark style)
        {
            return RenderOuterColor(style as IMarkStyle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, int> GetColorAndUse(this IMarkStyle style, int colidx)
        {
            // Any colidx other than 1 selects color 2.
            if (colidx == 1)
                return new Tuple<bool, int>(!style.MarkStyleEx.HideColor1, style.Color1); else
                return new Tuple<bool, int>(!style.MarkStyleEx.HideColor2, style.Color2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetColorAndUSe(this IMarkStyle style, int colidx, Tuple<bool, int> usecolor)
        {
            bool an = usecolor.Item1;
            int col = usecolor.Item2;
            // MarkStyleEx is read, changed and assigned back through the style's setter. A colidx
            // other than 1 or 2 leaves both colors unchanged.
            var exstyle = style.MarkStyleEx;
            if (colidx == 1)
            {
                style.Color1 = col;
                exstyle.HideColor1 = !an;
            }
            if (colidx == 2)
            {
                style.Color2 = col;
                exstyle.HideColor2 = !an;
            }
            style.MarkStyleEx = exstyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyStyleToMark(this IMarkStyle source, IMark destmark)
        {
            CopyStyleToStyle(source, destmark as IMarkStyle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyStyleToStyle(this IMarkStyle source, IMarkStyle deststyle)
        {
            if (null == deststyle)
                return;

            deststyle.Color1 = source.Color1;
            deststyle.Color2 = source.Color2;
            deststyle.Size1 = source.Size1;
            deststyle.Size2 = source.Size2;
            deststyle.Symbol = source.Symbol;
            deststyle.Flagstyle = source.Flagstyle;
            // The extras are cloned so that source and destination do not share one MarkStyleEx
            // object. A null source extra gives null.
            deststyle.MarkStyleEx = source.MarkStyleEx?.Clone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearStyle(this IMarkStyle source)
        {
            // Resets every copied field, MarkStyleEx included, by copying a fresh MarkStyle over
            // this style.
            CopyStyleToStyle(new MarkStyle(), source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasNoSymbol(this IMarkStyle style)
        {
            // A symbol with size 0 also counts as no symbol.
            return (string.IsNullOrEmpty(style.Symbol) || style.Size1 == 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsProperInit(this IMarkStyle style)
        {
            // All fields zero and no symbol means the style was never set. MarkStyleEx is not
            // checked.
            if (style.Color1 == 0 && style.Color2 == 0 && style.Size1 == 0 && style.Size2 == 0 && style.Flagstyle == 0 && string.IsNullOrEmpty(style.Symbol))
                return false; // undefined
            return true; 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSame(this IMarkStyle style, IMarkStyle otherstyle)
        {
            // Size2 and MarkStyleEx are not compared, so styles that differ only in label size or
            // hide flags count as the same.
            return null == otherstyle
                       ? false
                       : style.Color1 == otherstyle.Color1 &&
                         style.Color2 == otherstyle.Color2 &&
                         style.Size1 == otherstyle.Size1 &&
                         style.Symbol == otherstyle.Symbol &&
                         style.Flagstyle == otherstyle.Flagstyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckBitmapDefaultStyle(this IMarkStyle style)
        {
            // Fills only the fields that are 0, with 100 percent size and opaque red.
            if (style.Size1 == 0)
                style.Size1 = 100;
            if (style.Color1 == 0)
                style.Color1 = HelperX.Argb2Color(255, 255, 0, 0); // Red
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultStyle(this IMarkStyle markstyle, bool black_if_new = false)
        {
            // Defaults come from DefaultStyles.ApplyDefaultStyleIfMissing.
            DefaultStyles.ApplyDefaultStyleIfMissing(markstyle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultStyle_old(this IMarkStyle mark, bool black_if_new)
        {
            if (null == mark)
                return;
            // Flag bit 1 leaves the style untouched.
            if (HelperX.IsFlagSet(mark.Flagstyle, 1))
                return;
            EnumsConsts.eDatatypes datatype = DbHelper.Datatype((IMark)mark);

            int black = HelperX.Argb2Color(255, 10, 10, 10);
            int smoke = HelperX.Argb2Color(255, 250, 250, 250);
            int gold = HelperX.Argb2Color(255, 250, 210, 0);
            // A new mark (Id 0) with black_if_new set gets black on gold, and the per-datatype
            // colors below are skipped.
            if (black_if_new && ((IMark)mark).Id == 0)
            {
                mark.Color1 = black;
                mark.Color2 = gold;
            }
            else if (mark.Color1 == 0 || mark.Color1 == black || HelperX.Color2Alpha(mark.Color1) == 0)
            {
                // Otherwise, when Color1 is unset, the near-black default or transparent, it is
                // replaced by a datatype color. Other datatypes keep Color1.
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Color1 = HelperX.Argb2Color(255, 100, 100, 255); // Blue
                        break;
                    case EnumsConsts.eDatatypes.Waypoint:
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Color1 = HelperX.Argb2Color(255, 255, 0, 0); // Red
                        break;
                    case EnumsConsts.eDatatypes.Route:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 255, 0); // Green
                        break;
                    case EnumsConsts.eDatatypes.Track:
                        mark.Color1 = HelperX.Argb2Color(255, 0, 0, 255); // Blue
                        break;
                }
                // Color2 is reset only inside this branch, when it is unset, smoke, gold or
                // transparent. Route waypoints and POIs get a transparent outline, and other types
                // get white.
                if (mark.Color2 == 0 || mark.Color2 == smoke || mark.Color2 == gold || HelperX.Color2Alpha(mark.Color2) == 0)
                {
                    if (datatype == EnumsConsts.eDatatypes.RouteWP || datatype == EnumsConsts.eDatatypes.Poi)
                        mark.Color2 = HelperX.Argb2Color(0, 0, 0, 0); // Transparent
                    else
                        mark.Color2 = HelperX.Argb2Color(255, 255, 255, 255); // White
                }
            }
            // Sizes default to 100 percent whichever color branch ran.
            if (mark.Size1 == 0)
                mark.Size1 = 100;
            if (mark.Size2 == 0)
                mark.Size2 = 100;
            if (string.IsNullOrEmpty(mark.Symbol))
            {
                // Default symbols are set only for waypoints, POIs and route waypoints.
                switch (datatype)
                {
                    case EnumsConsts.eDatatypes.Waypoint:
                        mark.Symbol = "g16a_square";
                        break;
                    case EnumsConsts.eDatatypes.Poi:
                        mark.Symbol = "g16a_flag";
                        break;
                    case EnumsConsts.eDatatypes.RouteWP:
                        mark.Symbol = "g16a_circle";
                        break;
                }
            }
        }
    }
}
