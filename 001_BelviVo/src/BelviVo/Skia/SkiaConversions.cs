/*
 * Renders SVG data into square encoded images for icons. Each entry point feeds a stream, from a
 * file or a byte array, into LoadSvg, which draws the picture scaled to fit and centred on a
 * transparent square. Any failure along the way yields null instead of an exception.
 */
using Eto;
using Eto.Drawing;
using System;
using System.IO;
using System.Linq;


namespace BelviVo.Skia
{
    class SkiaConversions
    {
        public static byte[] ReadSvgBytes(string path, int size)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return LoadSvg(stream, size);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
 
        public static SkiaSharp.SKBitmap LoadSvgBitmap(byte[] bytes, float size, float scale)
        {
            // A size of 0 falls back to 20; the pixel edge is size times scale, cut to an integer,
            // so a size of 20 at scale 1.5 gives 30.
            if (size == 0f)
                size = 20f;
            try
            {
                using (var stream = new MemoryStream(bytes))
                {
                    return SkiaSharp.SKBitmap.Decode(LoadSvg(stream, (int)(size * scale)));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static byte[] LoadSvgBytes(byte[] bytes, float size, float scale)
        {
            if (size == 0f)
                size = 20f;
            try
            {
                using (var stream = new MemoryStream(bytes))
                {
                    return LoadSvg(stream, (int)(size * scale));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static byte[] LoadSvg(Stream path, int resize)
        {
            try
            {
                var svg = new SkiaSharp.Extended.Svg.SKSvg();
                svg.Load(path);

                using (var surface = SkiaSharp.SKSurface.Create(new SkiaSharp.SKImageInfo(resize, resize)))
                using (var canvas = surface.Canvas)
                {

                    // 1. clear canvas first
                    canvas.Clear(SkiaSharp.SKColors.Transparent);

                    // 2. calculate uniform scale and translation to center the SVG
                    var scaleX = resize / svg.CanvasSize.Width;
                    var scaleY = resize / svg.CanvasSize.Height;
                    // The smaller ratio keeps the whole picture inside the square: a 100 by 50
                    // canvas at resize 40 gives ratios 0.4 and 0.8, so the scale is 0.4.
                    var scale = Math.Min(scaleX, scaleY);

                    var matrix = SkiaSharp.SKMatrix.MakeScale(scale, scale);
                    // The leftover space is split evenly: that 100 by 50 canvas becomes 40 by 20,
                    // so TransX is 0 and TransY is (40 - 20) / 2 = 10.
                    matrix.TransX = (resize - svg.CanvasSize.Width * scale) / 2;
                    matrix.TransY = (resize - svg.CanvasSize.Height * scale) / 2;

                    // 3. apply matrix and DrawPicture
                    canvas.DrawPicture(svg.Picture, ref matrix);

                    // The canvas is flushed before the snapshot so that every draw is in the
                    // encoded image.
                    canvas.Flush();

                    // 4. encode to bytes
                    return surface.Snapshot().Encode().ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Bitmap LoadSvgBitmap(Stream path, int resize)
        {
            try
            {
                return new Bitmap(LoadSvg(path, resize));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
