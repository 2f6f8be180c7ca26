using SkiaSharp;

namespace kG
{
    public static class PixmapImageFactory
    {
        /// <summary>
        /// The image of blue, green, red, alpha pixels on the buffer's memory.
        /// </summary>
        public static PixmapImage Bgr(mCw<Pixel<byte>> buffer)
        {
            SKImageInfo info = new SKImageInfo(buffer.Width, buffer.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
            return new PixmapImage(new SKPixmap(info, buffer.ImageData, buffer.Stride));
        }
    }
}
