using System;
using System.Collections.Generic;
using System.Drawing;
using LanraVia.Geo;

namespace LanraVia.Tiles
{
    /// <summary>
    /// The web mercator tile grid (as OpenStreetMap's tiles): zoom level z has 2^z by 2^z tiles of
    /// TileSize pixels, x from the west and y from the north. The tile size is shared: a source
    /// with other tile sizes sets its own with SetTileSize and sets it back afterwards.
    /// </summary>
    public static class WebTiles
    {
        private const double EarthRadius = 6378137;
        private const double MaxLatitude = 85.05112878;

        private static int TileWidth = 256;
        private static int TileHeight = 256;

        public static void SetTileSize(int width, int height)
        {
            TileWidth = width;
            TileHeight = height;
        }

        /// <summary>
        /// Metres per pixel at the latitude.
        /// </summary>
        public static double GetGroundResolution(int level, double latitude)
        {
            latitude = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitude));
            return Math.Cos(latitude * Math.PI / 180) * 2 * Math.PI * EarthRadius / (TileWidth * Math.Pow(2, level));
        }

        /// <summary>
        /// Metres a tile is wide at the latitude.
        /// </summary>
        public static double GetTileWidthMeter(int level, double latitude)
        {
            return GetGroundResolution(level, latitude) * TileWidth;
        }

        /// <summary>
        /// The pixel of the whole grid at the level that holds the place.
        /// </summary>
        public static Point FromLatLngToPixel(double lat, double lon, int level)
        {
            lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, lat));
            var sin = Math.Sin(lat * Math.PI / 180);
            var scale = Math.Pow(2, level);
            var x = (lon + 180) / 360 * TileWidth * scale;
            var y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * TileHeight * scale;
            return new Point((int)Math.Floor(x), (int)Math.Floor(y));
        }

        /// <summary>
        /// The north-west corner of the tile.
        /// </summary>
        public static void FromXyToLatLon(int x, int y, int z, out double lat, out double lon)
        {
            var n = Math.Pow(2, z);
            lon = x / n * 360 - 180;
            lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / n))) * 180 / Math.PI;
        }

        /// <summary>
        /// The tile of the level that holds the place.
        /// </summary>
        public static WebTile FromLatLngToTile(double lat, double lon, int level)
        {
            TileOf(lat, lon, level, out int x, out int y);
            return new WebTile(level, x, y);
        }

        private static void TileOf(double lat, double lon, int level, out int x, out int y)
        {
            var pixel = FromLatLngToPixel(lat, lon, level);
            var last = (1 << level) - 1;
            x = Math.Max(0, Math.Min(last, pixel.X / TileWidth));
            y = Math.Max(0, Math.Min(last, pixel.Y / TileHeight));
        }

        /// <summary>
        /// The tiles covering the area, widened by border tiles on each side, row by row from the
        /// north-west; at most max of them.
        /// </summary>
        public static List<WebTile> TileListArea(LocationArea area, int level, int border, int max)
        {
            var list = new List<WebTile>();
            TileOf(area.North, area.West, level, out int x0, out int y0);
            TileOf(area.South, area.East, level, out int x1, out int y1);
            var last = (1 << level) - 1;
            for (int y = Math.Max(0, y0 - border); y <= Math.Min(last, y1 + border); y++)
            {
                for (int x = Math.Max(0, x0 - border); x <= Math.Min(last, x1 + border); x++)
                {
                    if (list.Count >= max)
                        return list;
                    list.Add(new WebTile(level, x, y));
                }
            }
            return list;
        }

        /// <summary>
        /// How many tiles TileListArea gives for the area, without a limit.
        /// </summary>
        public static int TileListAreaCount(LocationArea area, int level, int border)
        {
            TileOf(area.North, area.West, level, out int x0, out int y0);
            TileOf(area.South, area.East, level, out int x1, out int y1);
            var last = (1 << level) - 1;
            int columns = Math.Min(last, x1 + border) - Math.Max(0, x0 - border) + 1;
            int rows = Math.Min(last, y1 + border) - Math.Max(0, y0 - border) + 1;
            return Math.Max(0, columns) * Math.Max(0, rows);
        }

        /// <summary>
        /// The tiles of the points with distance tiles around each; each tile once, at most max.
        /// </summary>
        public static List<WebTile> TileListPoints(Segment points, int level, int distance, int max)
        {
            var list = new List<WebTile>();
            var seen = new HashSet<long>();
            foreach (var p in points)
            {
                TileOf(p.Lat, p.Lon, level, out int x, out int y);
                if (!AddAround(list, seen, level, x, y, distance, max))
                    break;
            }
            return list;
        }

        /// <summary>
        /// The tiles the line passes through, with distance tiles around them; each tile once, at
        /// most max.
        /// </summary>
        public static List<WebTile> TileListPolyline(Segment line, int level, int distance, int max)
        {
            var list = new List<WebTile>();
            var seen = new HashSet<long>();
            for (int i = 0; i < line.Count; i++)
            {
                var to = line[i];
                var from = i > 0 ? line[i - 1] : to;
                var a = FromLatLngToPixel(from.Lat, from.Lon, level);
                var b = FromLatLngToPixel(to.Lat, to.Lon, level);
                // Steps of half a tile or less leave out no tile the line crosses.
                int steps = Math.Max(1, (int)Math.Ceiling(2.0 * Math.Max(Math.Abs(b.X - a.X) / (double)TileWidth, Math.Abs(b.Y - a.Y) / (double)TileHeight)));
                for (int s = i > 0 ? 1 : 0; s <= steps; s++)
                {
                    double x = a.X + (b.X - a.X) * (double)s / steps;
                    double y = a.Y + (b.Y - a.Y) * (double)s / steps;
                    if (!AddAround(list, seen, level, (int)(x / TileWidth), (int)(y / TileHeight), distance, max))
                        return list;
                }
            }
            return list;
        }

        private static bool AddAround(List<WebTile> list, HashSet<long> seen, int level, int x, int y, int distance, int max)
        {
            var last = (1 << level) - 1;
            for (int ty = Math.Max(0, y - distance); ty <= Math.Min(last, y + distance); ty++)
            {
                for (int tx = Math.Max(0, x - distance); tx <= Math.Min(last, x + distance); tx++)
                {
                    if (list.Count >= max)
                        return false;
                    if (seen.Add(((long)tx << 32) | (uint)ty))
                        list.Add(new WebTile(level, tx, ty));
                }
            }
            return true;
        }
    }
}
