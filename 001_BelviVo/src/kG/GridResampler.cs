namespace kG
{
    public static class GridResampler
    {
        /// <summary>
        /// The grid resampled to size: each new pixel is the source pixel nearest its centre.
        /// </summary>
        public static T[,] Resample<T>(T[,] source, SdK size, Xe mode) where T : struct
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            T[,] result = new T[size.GetHeight(), size.Width];
            for (int y = 0; y < size.GetHeight(); y++)
            {
                int sy = (int)((y + 0.5) * height / size.GetHeight());
                for (int x = 0; x < size.Width; x++)
                {
                    result[y, x] = source[sy, (int)((x + 0.5) * width / size.Width)];
                }
            }
            return result;
        }
    }
}
