using RgbaImage = kG.RasterImage;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// The transparent images that stand where a tile source has no tile.
    /// </summary>
    public static class EmptyBitmap
    {
        private const int TileSize = 256;

        /// <summary>
        /// An empty square image of the given size.
        /// </summary>
        public static RgbaImage CreateImage(int size)
        {
            return new RgbaImage(size, size);
        }

        /// <summary>
        /// An empty web tile of 256 pixels; with debug rectangles on it is marked with its level
        /// and place.
        /// </summary>
        public static RgbaImage CreateTile(int x, int y, int level)
        {
            var image = new RgbaImage(TileSize, TileSize);
            DebugInfoLayer.Cross(TileSize, level + "/" + x + "/" + y, image);
            return image;
        }
    }
}
