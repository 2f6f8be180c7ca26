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

        public override string ToString() => $"{Z}/{X}/{Y}";
    }
}
