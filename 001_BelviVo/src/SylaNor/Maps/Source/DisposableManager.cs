using kG;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Native views of managed pixel memory that must be released after use.
    /// </summary>
    public static class DisposableManager
    {
        /// <summary>
        /// The grid pinned as a bitmap: ImageData points at its first pixel, rows one after the
        /// other, until the result is disposed.
        /// </summary>
        public static mCw<T> GetBitmapInfo<T>(T[,] pixels) where T : struct
        {
            return pixels.GHq();
        }
    }
}
