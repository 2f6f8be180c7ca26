/*
 * Keeps process-wide caches of outline font settings and resized style images, keyed by the inputs
 * that shape them; entries are added on first request and never removed here, and Dispose does
 * nothing.
 */
using Newtonsoft.Json;
using LanraVia;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using Img32 = kG.RasterImage;

namespace SylaNor.Maps.Scene {
    public class CvCache : IDisposable {
        static Dictionary<string, Img32> _imgCache = new Dictionary<string, Img32>();
        static Dictionary<string, OutlineFont> _fontCache = new Dictionary<string, OutlineFont>();

        public static OutlineFont GetColor(float fontSize, bool outline) {
            string key = fontSize.ToString() + "/" + outline.ToString();
            if (!_fontCache.ContainsKey(key)) {

                // Outline widths scale with the font size: size 20 gives 2, then 1.2 and 2.4.
                float o = fontSize / 10;
                float o1 = 0.6f * o;
                float o2 = 1.2f * o;

                OutlineFont f = new OutlineFont(eOutlineStyle.AllAround, o1, o2, 1);
                _fontCache.Add(key, f);
            }

            return _fontCache[key];
        }

        public static Img32 FromSvg(SingleStyle style, float scale = 1) {
            string key = style.ImageSrc + "/" + style.Size.ToString() + "/" + scale.ToString();
            if (!_imgCache.ContainsKey(key)) {
                Img32 img = new Img32(style.Image);
                // The image is made square at Size times scale when its width differs, and the
                // product is truncated to an int; Size 32 with scale 1.5 becomes 48 by 48.
                if (scale * style.Size != img.Width)
                    img = img.Resize((int)(style.Size * scale), (int)(style.Size * scale), true);
                _imgCache.Add(key, img);
            }

            return _imgCache[key];
        }

        #region IDisposable
        public void Dispose() {
        }
        #endregion
    }
}
