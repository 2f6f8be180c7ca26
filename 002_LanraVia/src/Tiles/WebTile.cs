using System;
using LanraVia.Geo;

namespace LanraVia.Tiles
{
    /// <summary>
    /// One tile of the web mercator tile grid: zoom level Z, column X from the west and row Y from
    /// the north.
    /// </summary>
    public class WebTile
    {
        public WebTile(int z, int x, int y)
        {
            Z = z;
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public int Z { get; }

        /// <summary>
        /// The tile's bounds in WGS84 degrees, as the last RecalcBounds computed them.
        /// </summary>
        public double West { get; private set; }

        public double East { get; private set; }

        public double South { get; private set; }

        public double North { get; private set; }

        /// <summary>
        /// Computes West, East, South and North from the tile's zoom level, column and row.
        /// </summary>
        public void RecalcBounds()
        {
            var area = ToArea();
            West = area.West;
            East = area.East;
            South = area.South;
            North = area.North;
        }

        /// <summary>
        /// The tile's area in WGS84 degrees, with the zoom level as Level.
        /// </summary>
        public LocationArea ToArea()
        {
            double n = Math.Pow(2, Z);
            double west = X / n * 360 - 180;
            double east = (X + 1) / n * 360 - 180;
            double north = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * Y / n))) * 180 / Math.PI;
            double south = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (Y + 1) / n))) * 180 / Math.PI;
            return new LocationArea(north, west, south, east) { Level = Z };
        }

        public override string ToString() => $"{Z}/{X}/{Y}";
    }
}
