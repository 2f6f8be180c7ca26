using Eto.Drawing;

namespace SylaNor
{
    /// <summary>
    /// Conversions between the bitmaps of the style factory and the program's raster images.
    /// </summary>
    public static class SkiaHelper
    {
        /// <summary>
        /// The bitmap as encoded image bytes (png), as kG.RasterImage reads them.
        /// </summary>
        public static byte[] SKBitmapToBitmap(Bitmap bitmap)
        {
            return bitmap.ToByteArray(ImageFormat.Png);
        }
    }
}
