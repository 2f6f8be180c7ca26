using System;

namespace kG
{
    public static class ImageCopier
    {
        /// <summary>
        /// Copies the pixels of source into target, row by row, as far as both reach.
        /// </summary>
        public static unsafe void Copy<T>(mCw<T> source, mCw<T> target) where T : struct
        {
            int rowBytes = Math.Min(source.Width, target.Width) * source.ColorInfo.GetPixelSize();
            int rows = Math.Min(source.Height, target.Height);
            for (int y = 0; y < rows; y++)
            {
                Buffer.MemoryCopy((byte*)source.ImageData + (long)y * source.Stride, (byte*)target.ImageData + (long)y * target.Stride, rowBytes, rowBytes);
            }
        }
    }
}
