// Stand-in for macOS's CoreGraphics: CGImage, an image's pixels (through SkiaSharp) from 8-bit palette indices.
using System;
using SkiaSharp;

namespace CoreGraphics
{
    public class CGImage : IDisposable
    {
        /// <summary>
        /// Rows run top down, bytesPerRow apart; each pixel is one 8-bit index into the indexed
        /// colour space's table.
        /// </summary>
        public CGImage(int width, int height, int bitsPerComponent, int bitsPerPixel, int bytesPerRow, CGColorSpace colorSpace,
            CGBitmapFlags bitmapFlags, CGDataProvider provider, double[] decode, bool shouldInterpolate, CGColorRenderingIntent intent)
        {
            if (colorSpace.ColorTable == null || bitsPerPixel != 8)
            {
                throw new ArgumentException("Only 8-bit indexed images are supported.");
            }
            byte[] table = colorSpace.ColorTable;
            byte[] data = provider.Buffer;
            Bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Opaque);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int entry = data[y * bytesPerRow + x] * 3;
                    SKColor color = entry + 2 < table.Length
                        ? new SKColor(table[entry], table[entry + 1], table[entry + 2])
                        : SKColors.Black;
                    Bitmap.SetPixel(x, y, color);
                }
            }
        }

        internal SKBitmap Bitmap { get; private set; }

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
