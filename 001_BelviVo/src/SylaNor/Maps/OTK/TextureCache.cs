using LanraVia;
using LanraVia.Db;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace SylaNor.Maps.OTK
{
    public class TextureCache :IDisposable
    {
        static ObjectCache<string, Tuple<int,Eto.Drawing.SizeF>> _textureCache;

        static TextureCache()
        {
            _textureCache = new ObjectCache<string, Tuple<int,Eto.Drawing.SizeF>>();
        }

        public static int GetCachedMarkStyle(LanraVia.Db.IMarkStyle style, int decays, out Eto.Drawing.SizeF size)
        {
            // Styles that give the same text and decay value share one texture. The bitmap is not
            // disposed after upload.
            var key = LanraVia.Db.Style.StyleExtensions.GetStyleToString(style) + ";" + decays.ToString();

            if (!_textureCache.ContainsKey(key))
            {
                var bmp = BelviVo.QvxApp.StyleFactory.GetBitmap(style);
                var tex = HelperOGL.LoadTexture(bmp, false);

                _textureCache.AddItem(key, Tuple.Create(tex, new Eto.Drawing.SizeF(bmp.Width, bmp.Height)));
            }

            var _value = _textureCache[key];
            size = _value.Item2;
            return _value.Item1;
        }

        /// <summary>
        /// CYTERIX image with size specified is taken from cache (if availabe)
        /// or created and cached. Format is OpenGL texture
        /// </summary>
        /// <param name="style">CYTERIX style</param>
        /// <param name="decays">time decays</param>
        /// <param name="targetSizePixels">Target size</param>
        /// <param name="size">Size of image in pixel</param>
        /// <returns>Image in OpenGL texture format</returns>
        public static int GetCachedCYTERIXStyle(LanraVia.Cyterix.SingleStyle style, int decays, int targetSizePixels, out Eto.Drawing.SizeF size)
        {
            // A change in image source, target size or decay produces a new texture, and old ones
            // stay until Dispose.
            var key = style.ImageSrc + ";" + targetSizePixels.ToString("F0") + ";" + decays.ToString();

            if (!_textureCache.ContainsKey(key))
            {
                var scaledBmp = BelviVo.UI.EtoHelper.ImageSmallFromImageBytes(style.Image, style.ImageSrc, targetSizePixels);

                var tex = HelperOGL.LoadTexture(scaledBmp, false);
                _textureCache.AddItem(key, Tuple.Create(tex, new Eto.Drawing.SizeF(scaledBmp.Width, scaledBmp.Height)));
                // The size is read before the bitmap is disposed. The GPU texture outlives the
                // bitmap.
                scaledBmp.Dispose();
            }

            var _value = _textureCache[key];
            size = _value.Item2;
            return _value.Item1;
        }

        /// <summary>
        /// Frees textures of a static, shared cache, so disposing any one instance affects every
        /// user. The entries are removed too, so later lookups create their textures again.
        /// </summary>
        public void Dispose()
        {
            // cached textures are removed here (GPU memory)
            foreach (var texture in _textureCache.Values)
            {
                var x = texture.Item1;
                HelperOGL.DeleteTexture(ref x);
            }
            _textureCache.Clear();
        }
    }

}
