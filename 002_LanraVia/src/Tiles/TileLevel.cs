using System;

namespace LanraVia.Tiles
{
    /// <summary>
    /// Zoom levels of the web tile grid: at level z a tile is 360 / 2^z degrees of longitude wide.
    /// </summary>
    public static class TileLevel
    {
        private const int MaxLevel = 30;
        private const double EquatorMeters = 40075016.686;

        public static double GetTileWidthDegree(int level)
        {
            return 360.0 / Math.Pow(2, level);
        }

        /// <summary>
        /// The highest level whose tile is still as wide as the given degrees, so that the width
        /// fits into one tile (0 for the whole world).
        /// </summary>
        public static int GetTileLevel(double widthdegree)
        {
            if (widthdegree <= 0)
                return MaxLevel;
            return Math.Max(0, Math.Min(MaxLevel, (int)Math.Floor(Math.Log(360.0 / widthdegree, 2))));
        }

        /// <summary>
        /// As GetTileLevel, for a width in metres (at the equator).
        /// </summary>
        public static int GetTileLevelMeter(double widthmeter)
        {
            if (widthmeter <= 0)
                return MaxLevel;
            return Math.Max(0, Math.Min(MaxLevel, (int)Math.Floor(Math.Log(EquatorMeters / widthmeter, 2))));
        }
    }
}
