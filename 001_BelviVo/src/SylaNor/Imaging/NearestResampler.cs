/*
 * Resamples an image to the destination's size by nearest neighbour. The typed kernels all forward
 * to one routine that copies whole pixels as raw bytes, whatever the channel type.
 */
using System;
using ImageBuffer = kG.IImageShared;

namespace Imaging
{
    internal static partial class NearestResampler
    {
        // The kernels for pixels of short, int, float and double channels: each destination pixel
        // is a copy of the source pixel at the truncated ratio position, as CopyNearestBytes does.
        static void CopyNearestShorts(ImageBuffer image, ImageBuffer destImage)
        {
            CopyNearest(image, destImage);
        }

        static void CopyNearestInts(ImageBuffer image, ImageBuffer destImage)
        {
            CopyNearest(image, destImage);
        }

        static void CopyNearestFloats(ImageBuffer image, ImageBuffer destImage)
        {
            CopyNearest(image, destImage);
        }

        static void CopyNearestDoubles(ImageBuffer image, ImageBuffer destImage)
        {
            CopyNearest(image, destImage);
        }

        unsafe static void CopyNearest(ImageBuffer image, ImageBuffer destImage)
        {
            // Source-to-destination ratios: with a source width of 100 and a destination width of
            // 40 the ratio is 2.5, so destination column 3 reads source column 7 (7.5 truncated).
            float sizex_ratio = (float)image.Width / (float)destImage.Width;
            float sizey_ratio = (float)image.Height / (float)destImage.Height;
            // The pixel size comes from the source alone, so the destination must have the same
            // pixel layout.
            int pixelBytes = image.ColorInfo.GetPixelSize();
            for (int destRow = 0; destRow < destImage.Height; destRow++)
            {
                byte* src = (byte*)image.GetData((int)(destRow * sizey_ratio));
                byte* dest = (byte*)destImage.GetData(destRow);
                for (int destCol = 0; destCol < destImage.Width; destCol++)
                {
                    // Copies exactly one pixel's bytes; the truncated source column stays below
                    // the source width.
                    Buffer.MemoryCopy(src + pixelBytes * (int)(destCol * sizex_ratio), dest + pixelBytes * destCol, pixelBytes, pixelBytes);
                }
            }
        }
    }
}
