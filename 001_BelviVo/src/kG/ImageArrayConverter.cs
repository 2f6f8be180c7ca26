using System;
using System.Runtime.CompilerServices;

namespace kG
{
    public static class ImageArrayConverter
    {
        /// <summary>
        /// The image's pixels copied row by row into a new grid [row, column]; the image is
        /// disposed, which releases the memory it stood on.
        /// </summary>
        public static unsafe T[,] ToArray<T>(mCw<T> image) where T : struct
        {
            T[,] result = new T[image.Height, image.Width];
            int rowBytes = image.Width * Unsafe.SizeOf<T>();
            using (mCw<T> target = mCw<T>.N5h(result))
            {
                for (int y = 0; y < image.Height; y++)
                {
                    Buffer.MemoryCopy((byte*)image.ImageData + (long)y * image.Stride, (byte*)target.ImageData + (long)y * rowBytes, rowBytes, rowBytes);
                }
            }
            image.Dispose();
            return result;
        }
    }
}
