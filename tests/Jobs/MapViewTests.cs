using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.RenderControls;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using SkiaSharp;
using SQLite;
using SylaNor.Maps;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using Tests.Start;
using Xunit;

namespace Tests.Jobs
{
    [Collection("Program")]
    public class MapViewTests : IDisposable
    {
        readonly ProgramFixture program;
        readonly string dir = Directory.CreateTempSubdirectory("mapview-").FullName;

        public MapViewTests(ProgramFixture program) => this.program = program;

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }

        static byte[] Png(int size, SKColor colour)
        {
            using (var bitmap = new SKBitmap(size, size))
            {
                bitmap.Erase(colour);
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        // The map control as MapControlWithToolbar builds it, over the program's native GL view.
        static WorldGlobeOGL NewMapControl() => new WorldGlobeOGL(new MacCocoaOpenGLView(null, 0));

        // What the render loop's UpdateVisibleTiles does once the view shows the base map's root
        // tiles: every layer gets them to prepare; then waits for the tile preparer loop.
        static async Task<RasterImage> PrepareRootTile(WorldGlobeOGL world, IMapRenderer layer)
        {
            var root = world.Layer.Basemap.GetTileAreas().First();
            var tiles = new Dictionary<string, LocationArea> { { root.LevelKey, root } };
            foreach (var l in world.Layer)
                l.TilePreparer?.yB4E(tiles);
            var until = DateTime.UtcNow.AddSeconds(30);
            while (layer.TilePreparer.dB4S() > 0 && DateTime.UtcNow < until)
                await Task.Delay(50);
            return layer.TilePreparer.EB47(root.LevelKey);
        }

        [Fact]
        public async Task TileDatabaseAsBaseMapPreparesItsTileImage()
        {
            var file = Path.Combine(dir, "topo.mbtiles");
            using (var db = new SQLiteConnection(file))
            {
                db.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                db.Execute("INSERT INTO metadata VALUES ('name', 'Topo'), ('minzoom', '0'), ('maxzoom', '1')");
                db.Execute("INSERT INTO tiles VALUES (0, 0, 0, ?)", Png(256, new SKColor(200, 30, 40)));
            }

            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            Assert.Equal("Topo", map.Name);
            map.Layer = 0;
            var mapEx = new MapEx(map, null);

            await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    Assert.True(await new WorldMapControl(world).AddMap(mapEx));
                    var layer = world.Layer.Basemap;
                    Assert.NotNull(layer);
                    var image = await PrepareRootTile(world, layer);
                    Assert.NotNull(image);
                    using (var bmp = SKBitmap.Decode(image.ToBytes("png")))
                        Assert.Equal(new SKColor(200, 30, 40), bmp.GetPixel(128, 128));
                }
                finally
                {
                    world.Dispose();
                }
            });
        }
    }
}
