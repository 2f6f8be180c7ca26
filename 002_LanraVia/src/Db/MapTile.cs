using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A tile of a map cache database (e.g. elevations of a DEM tile), by zoom level and tile
    /// position.
    /// </summary>
    public class MapTile
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed(Name = "MapTileZXY", Order = 1)]
        public int Z { get; set; }
        [Indexed(Name = "MapTileZXY", Order = 2)]
        public int X { get; set; }
        [Indexed(Name = "MapTileZXY", Order = 3)]
        public int Y { get; set; }
        public byte[] Tile { get; set; }
    }
}
