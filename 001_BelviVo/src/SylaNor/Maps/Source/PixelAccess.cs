namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Pixel access to an image by colour channels.
    /// </summary>
    public static class PixelAccess
    {
        /// <summary>
        /// Access to the image's pixels as blue, green, red (and alpha) values.
        /// </summary>
        public static PixelAccessor Bgr(IImage image)
        {
            return new PixelAccessor(image);
        }
    }
}
