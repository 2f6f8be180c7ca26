/*
 * Converts images between pixel types. The To…Pixels methods hand back the grid of an image that
 * already has the wanted type. For any other image they make a new image of the same size and copy
 * into it through Copy, which reads and writes every pixel as blue, green, red and alpha values
 * through PixelAccess.Bgr.
 */
using kG;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Conversions of images between the pixel types.
    /// </summary>
    public static class SmallImage
    {
        public static PixRgb<byte>[,] ToRgbPixels(IImage image)
        {
            // The image's own grid is returned, not a copy, so writing the result changes the
            // image.
            if (image is Img32<PixRgb<byte>> rgb)
                return rgb.Pixels;
            var result = new Img32<PixRgb<byte>>(image.Width, image.Height);
            Copy(image, result);
            return result.Pixels;
        }

        public static PixRgba<byte>[,] ToRgbaPixels(IImage image)
        {
            if (image is Img32<PixRgba<byte>> rgba)
                return rgba.Pixels;
            var result = new Img32<PixRgba<byte>>(image.Width, image.Height);
            Copy(image, result);
            return result.Pixels;
        }

        public static PixGray<byte>[,] ToGrayPixels(IImage image)
        {
            if (image is Img32<PixGray<byte>> gray)
                return gray.Pixels;
            var result = new Img32<PixGray<byte>>(image.Width, image.Height);
            Copy(image, result);
            return result.Pixels;
        }

        /// <summary>
        /// The grid as the blue, green, red, alpha pixels of a RasterImage.
        /// </summary>
        public static Pixel<byte>[,] ConvertToRgba<T>(T[,] grid) where T : struct, IPixBase
        {
            // AsImage wraps the grid without copying it. Each channel comes as a double and is
            // cast straight to a byte, which drops any fraction.
            var source = PixelAccess.Bgr(grid.AsImage());
            // Indexed [row, column], so the height comes first.
            var result = new Pixel<byte>[source.Height, source.Width];
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    source.Get(x, y, out double b, out double g, out double r, out double a);
                    result[y, x] = new Pixel<byte>((byte)b, (byte)g, (byte)r, (byte)a);
                }
            }
            return result;
        }

        private static void Copy(IImage source, IImage dest)
        {
            // The loops are bounded by the source alone, so the destination must be at least as
            // large; the callers above pass images of equal size.
            var from = PixelAccess.Bgr(source);
            var to = PixelAccess.Bgr(dest);
            for (int y = 0; y < from.Height; y++)
            {
                for (int x = 0; x < from.Width; x++)
                {
                    from.Get(x, y, out double b, out double g, out double r, out double a);
                    to.Set(x, y, b, g, r, a);
                }
            }
        }
    }
}
