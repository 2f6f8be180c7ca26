using System.Runtime.InteropServices;
using Eto.Drawing;

namespace kG
{
    /// <summary>
    /// Between Eto bitmaps and pixel grids [row, column].
    /// </summary>
    public static class EtoBitmapConverter
    {
        /// <summary>
        /// The bitmap's pixels as a RasterImage.
        /// </summary>
        public static RasterImage ToRasterImage(Bitmap bitmap)
        {
            Pixel<byte>[,] pixels = new Pixel<byte>[bitmap.Height, bitmap.Width];
            using (BitmapData data = bitmap.Lock())
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        Color c = data.GetPixel(x, y);
                        pixels[y, x] = new Pixel<byte>((byte)c.Bb, (byte)c.Gb, (byte)c.Rb, (byte)c.Ab);
                    }
                }
            }
            return new RasterImage(pixels);
        }

        /// <summary>
        /// A 32-bit bitmap holding the pixels' bytes as they lie in memory, row by row.
        /// </summary>
        public static Bitmap ToBitmap(Pixel<byte>[,] pixels)
        {
            int width = pixels.GetLength(1);
            int height = pixels.GetLength(0);
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgba);
            byte[] row = new byte[width * 4];
            using (BitmapData data = bitmap.Lock())
            using (mCw<Pixel<byte>> image = BufferFactory.Lock(pixels))
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(image.GetData(y), row, 0, row.Length);
                    Marshal.Copy(row, 0, data.Data + y * data.ScanWidth, row.Length);
                }
            }
            return bitmap;
        }
    }
}
