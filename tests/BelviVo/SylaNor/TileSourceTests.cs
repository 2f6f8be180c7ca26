/*
 * Imports a small TMS tile folder into an .mbtiles database and serves its tiles, then reads a
 * saved tile back from a cache database; each test instance works in its own temporary directory,
 * deleted with its contents on dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LanraVia.Db;
using SQLite;
using SylaNor.Maps.Source;
using Xunit;

namespace Tests.BelviVo.SylaNor
{
    public class TileSourceTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "tiles-" + Guid.NewGuid().ToString("N"));

        public TileSourceTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private void WriteTile(string folder, int z, int x, int row, byte value)
        {
            var column = Path.Combine(folder, z.ToString(), x.ToString());
            Directory.CreateDirectory(column);
            // The four bytes are value, zoom, column and TMS row, so a returned blob shows which
            // file it came from.
            File.WriteAllBytes(Path.Combine(column, row + ".png"), new byte[] { value, (byte)z, (byte)x, (byte)row });
        }

        [Fact]
        public void TmsTileFolderIsServedAndImportedIntoMbtiles()
        {
            var folder = Path.Combine(_dir, "topo");
            WriteTile(folder, 2, 2, 2, 1);   // TMS row 2 at zoom 2 is the tile y 1 from the north
            WriteTile(folder, 2, 3, 2, 2);
            WriteTile(folder, 3, 4, 5, 3);
            File.WriteAllText(Path.Combine(folder, "tilemapresource.xml"), "<TileMap/>");

            // Zoom-2 columns 2 and 3 at y 1 span longitudes 0 to 180 and latitudes 0 to 66.51; the
            // zoom-3 tile (y = 8-1-5 = 2) lies within them.
            var map = new LocalWebTileManager(null).Import(folder, true);

            Assert.Equal("topo", map.Name);
            Assert.Equal(2, map.MinZoomLevel);
            Assert.Equal(3, map.MaxZoomLevel);
            Assert.Equal(0, map.AreaWest, 6);
            Assert.Equal(180, map.AreaEast, 6);
            Assert.Equal(66.5132604, map.AreaNorth, 5);
            Assert.Equal(0, map.AreaSouth, 6);
            Assert.Equal(folder + ".mbtiles", map.Url);

            using (var db = new SQLiteConnection(map.Url))
            {
                Assert.Equal(3, db.ExecuteScalar<int>("SELECT COUNT(*) FROM tiles"));
                // The mbtiles row is kept as the TMS row 5.
                var blob = db.ExecuteScalar<byte[]>("SELECT tile_data FROM tiles WHERE zoom_level=3 AND tile_column=4 AND tile_row=5");
                Assert.Equal(new byte[] { 3, 3, 4, 5 }, blob);
                Assert.Equal("png", db.ExecuteScalar<string>("SELECT value FROM metadata WHERE name='format'"));
            }

            // Pointed back at the folder, the manager reads the tile files: arguments are column,
            // y from the north and zoom, so (3, 1, 2) is the file 2/3/2.
            map.Url = folder;
            using (var tiles = new LocalWebTileManager(map))
            {
                Assert.Equal(new byte[] { 2, 2, 3, 2 }, tiles.GetTileBlocking(3, 1, 2, CancellationToken.None));
                Assert.Null(tiles.GetTileBlocking(0, 0, 2, CancellationToken.None));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task TileCacheServesTheTilesItKeeps()
        {
            var path = Path.Combine(_dir, "cache.db");
            using (var connection = new SQLiteConnectionEx(path))
            {
                var cache = new ViewModel(connection);
                cache.SaveMapTile(5, 16, 10, new byte[] { 1, 2, 3 });
                // The second save for the same tile replaces the first.
                cache.SaveMapTile(5, 16, 10, new byte[] { 4, 5 });
            }

            using (var tiles = new WebTileManager(new SQLiteConnectionEx(path)))
            {
                Assert.Equal(new byte[] { 4, 5 }, await tiles.GetTile(16, 10, 5, CancellationToken.None));
                // SaveMapTile takes zoom first and GetTile last; swapping column and row asks for
                // a tile never saved.
                Assert.Null(await tiles.GetTile(10, 16, 5, CancellationToken.None));
            }
        }
    }
}
