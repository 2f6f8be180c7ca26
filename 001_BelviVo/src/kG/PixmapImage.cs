using SkiaSharp;

namespace kG
{
    /// <summary>
    /// A 32-bit image in memory as PixmapTransforms draws from and into it: the pixels stay where the image holds them.
    /// </summary>
    public class PixmapImage
    {
        public PixmapImage(SKPixmap pixmap)
        {
            pya.KLDsXz();
            Pixmap = pixmap;
        }

        public SKPixmap Pixmap { get; }

        /// <summary>
        /// A bitmap on the same pixels, for drawing.
        /// </summary>
        public SKBitmap ToBitmap()
        {
            SKBitmap bitmap = new SKBitmap();
            bitmap.InstallPixels(Pixmap);
            return bitmap;
        }
    }
}
