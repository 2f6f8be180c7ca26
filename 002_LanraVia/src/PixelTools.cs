namespace LanraVia
{
    public static class PixelTools
    {
        /// <summary>
        /// A mirrored copy of the pixel rows [y, x]: Vertical swaps top and bottom, Horizontal left
        /// and right.
        /// </summary>
        public static PixelColor[,] Flip(PixelColor[,] bits, FlipMode mode)
        {
            int height = bits.GetLength(0);
            int width = bits.GetLength(1);
            var flipped = new PixelColor[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (mode == FlipMode.Vertical)
                        flipped[height - 1 - y, x] = bits[y, x];
                    else
                        flipped[y, width - 1 - x] = bits[y, x];
                }
            }
            return flipped;
        }
    }
}
