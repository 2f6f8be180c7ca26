namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Pixel grids stored as [row, column] seen as images.
    /// </summary>
    public static class PixelGridExtensions
    {
        public static int Width<T>(this T[,] grid)
        {
            return grid.GetLength(1);
        }

        public static int Height<T>(this T[,] grid)
        {
            return grid.GetLength(0);
        }

        /// <summary>
        /// An image over the grid itself, not a copy: writing its pixels writes the grid.
        /// </summary>
        public static Img32<T> AsImage<T>(this T[,] grid) where T : struct, IPixBase
        {
            return new Img32<T>(grid);
        }
    }
}
