using System;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Copying between pixel grids of different sizes, as the page caches cut their pages.
    /// </summary>
    public static class NonFixedPagingWorld
    {
        /// <summary>
        /// Fills dest with the part of source that starts at offset and has dest's size. Where
        /// that part reaches past source, dest keeps its own pixels.
        /// </summary>
        public static void CsharpCopyGrid<T>(T[,] source, T[,] dest, GridOffset offset)
        {
            int rows = Math.Min(dest.GetLength(0), source.GetLength(0) - offset.Y);
            int columns = Math.Min(dest.GetLength(1), source.GetLength(1) - offset.X);
            for (int y = Math.Max(0, -offset.Y); y < rows; y++)
            {
                for (int x = Math.Max(0, -offset.X); x < columns; x++)
                {
                    dest[y, x] = source[y + offset.Y, x + offset.X];
                }
            }
        }
    }
}
