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

        // A Global Mapper grid of the whole world, 8 x 4 samples of 45 degrees in one tile of 32-bit
        // floats: the northern half at north metres, the southern half at south metres.
        static void WriteGmg(string file, float north, float south)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(91);                    // header size
                w.Write(0x0BADBAD0u);           // magic
                w.Write(-180.0); w.Write(90.0); // min x, max y
                w.Write(45.0); w.Write(45.0);   // pixel size
                w.Write(8); w.Write(4);         // width, height
                w.Write((byte)3); w.Write((byte)3); w.Write((sbyte)0); // tile 8 x 8 samples, metres
                w.Write((int)south); w.Write((int)north);
                w.Write(0u); w.Write(0u);       // no projection text
                w.Write(91u); w.Write(13u); w.Write(13u);   // one layer
                w.Write(104u); w.Write(2u);     // tile sizes
                w.Write(106u);                  // tiles
                w.Write((byte)0); w.Write(0u); w.Write(1u); w.Write(1u);
                w.Write((ushort)256);           // the tile's size less one
                w.Write((byte)7);               // 32-bit float samples
                for (int row = 0; row < 8; row++)
                    for (int col = 0; col < 8; col++)
                        w.Write(row < 2 ? north : south);
            }
        }

        [Fact]
        public async Task ElevationModelAsShadingLayerColoursItsTileByHeight()
        {
            var file = Path.Combine(dir, "relief.gmg");
            WriteGmg(file, 3000, 0);

            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            Assert.Equal("relief", map.Name);
            map.Layer = 0;
            var mapEx = new MapEx(map, null);

            await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    // The elevation model needs the DEM shader licence, which the program lacks:
                    // the map view refuses it; the layer as the map view builds it once allowed.
                    Assert.False(await new WorldMapControl(world).AddMap(mapEx));
                    var layer = MapSourceFactory.CreateMapControl(mapEx, world);
                    Assert.IsType<DemShadingLayer>(layer);
                    world.AddLayers(layer);
                    var image = await PrepareRootTile(world, layer);
                    Assert.NotNull(image);
                    using (var bmp = SKBitmap.Decode(image.ToBytes("png")))
                    {
                        // Atlas colours over the hill shading: 3000 m pale, sea level green.
                        var high = bmp.GetPixel(128, 10);
                        var low = bmp.GetPixel(128, 200);
                        Assert.All(new[] { high.Red, high.Green, high.Blue }, c => Assert.InRange(c, 200, 255));
                        Assert.True(low.Green > low.Red + 40 && low.Green > low.Blue + 40, low.ToString());
                        Assert.True(low.Alpha > 0);
                    }
                }
                finally
                {
                    world.Dispose();
                }
            });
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
