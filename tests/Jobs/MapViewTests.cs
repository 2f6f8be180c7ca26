using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AppKit;
using BelviVo;
using BelviVo.RenderControls;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Maps;
using BelviVo.UI.Maps.Dialogs;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using Eto.Mac.Forms;
using kG;
using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Db;
using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps.Projection;
using LanraVia.Tiles;
using SkiaSharp;
using SQLite;
using SylaNor.Maps;
using SylaNor.Maps.Dashboard;
using SylaNor.Maps.Export;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using SylaNor.Maps.Source.Cal;
using BitMiracle.LibTiff.Classic;
using SylaNor.Maps.OTK;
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

        static async Task Until(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!done() && DateTime.UtcNow < until)
                await Task.Delay(20);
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

        // A Global Mapper grid of width x height samples of cell degrees, its north-west corner at
        // (maxY, minX), in one tile of 32 x 32 32-bit floats: the height of each row and column.
        internal static void WriteGmg(string file, double minX, double maxY, double cell, int width, int height, Func<int, int, float> metres)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(91);                    // header size
                w.Write(0x0BADBAD0u);           // magic
                w.Write(minX); w.Write(maxY);
                w.Write(cell); w.Write(cell);   // pixel size
                w.Write(width); w.Write(height);
                w.Write((byte)5); w.Write((byte)5); w.Write((sbyte)0); // tile 32 x 32 samples, metres
                w.Write(0); w.Write(9000);      // min, max
                w.Write(0u); w.Write(0u);       // no projection text
                w.Write(91u); w.Write(13u); w.Write(13u);   // one layer
                w.Write(104u); w.Write(2u);     // tile sizes
                w.Write(106u);                  // tiles
                w.Write((byte)0); w.Write(0u); w.Write(1u); w.Write(1u);
                w.Write((ushort)4096);          // the tile's size less one
                w.Write((byte)7);               // 32-bit float samples
                for (int row = 0; row < 32; row++)
                    for (int col = 0; col < 32; col++)
                        w.Write(row < height && col < width ? metres(row, col) : int.MinValue);
            }
        }

        // The whole world, 8 x 4 samples of 45 degrees: the northern half at north metres, the
        // southern half at south metres.
        static void WriteGmg(string file, float north, float south) => WriteGmg(file, -180, 90, 45, 8, 4, (row, col) => row < 2 ? north : south);

        [Fact]
        public async Task ElevationModelAsShadingLayerColoursTheMapWindowByHeight()
        {
            var file = Path.Combine(dir, "relief.gmg");
            WriteGmg(file, 3000, 0);

            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            Assert.Equal("relief", map.Name);
            map.Layer = 1;
            var mapEx = new MapEx(map, null);
            var topo = new MapEx(TileMap("Grey", Grey, Grey, Grey, Grey), null);
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            await program.OnUi(() =>
            {
                world.Zoom = 0;
                MapWindow.ShowInMap(new Selection(topo), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(f => Centre(f) == Grey, "the tile map")).Dispose();
            // Its level 2, the whole world nearly across the window.
            await program.OnUi(() => world.Zoom = 2);

            IMapRenderer layer = null;
            await program.OnUi(async () =>
            {
                // The elevation model needs the DEM shader licence, which the program lacks:
                // the map view refuses it; the layer as the map view builds it once allowed,
                // over the tile map.
                Assert.False(await new WorldMapControl(world).AddMap(mapEx));
                layer = MapSourceFactory.CreateMapControl(mapEx, world);
                Assert.IsType<DemShadingLayer>(layer);
                layer.DrawOrder = map.Layer;
                world.AddLayers(layer);
            });
            try
            {
                // 45 degrees north and south of the centre, over the grey map: atlas colours
                // over the hill shading, 3000 m pale, sea level green.
                SKColor High(SKBitmap f) => f.GetPixel(f.Width / 2 + 10, f.Height / 2 - Math.Min(f.Width, f.Height) / 8);
                SKColor Low(SKBitmap f) => f.GetPixel(f.Width / 2 + 10, f.Height / 2 + Math.Min(f.Width, f.Height) / 8);
                bool Pale(SKColor c) => c.Red == c.Green && c.Green == c.Blue && c.Red > Grey.Red + 40;
                bool Greenish(SKColor c) => c.Green > c.Red + 30 && c.Green > c.Blue + 30;
                (await UntilShown(f => Pale(High(f)) && Greenish(Low(f)), "the shading over the map")).Dispose();
            }
            finally
            {
                await program.OnUi(() => world.RemoveLayers(layer));
            }
        }

        // The same elevation model over the tile map at level 3, the view on 20 degrees north:
        // the 3000 m of the northern half reach down to the equator there. A tile of less than
        // two cells' height takes one more row of samples, and its sampled area grows by one cell
        // at the north, the end that its rows run to (as its columns' at the east).
        [Fact]
        public async Task ElevationModelShadingShowsTheHeightsOfTheTilesLatitudes()
        {
            var file = Path.Combine(dir, "halves.gmg");
            WriteGmg(file, 3000, 0);
            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            map.Layer = 1;
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            await program.OnUi(() =>
            {
                world.Zoom = 0;
                MapWindow.ShowInMap(new Selection(new MapEx(TileMap("Grey", Grey, Grey, Grey, Grey), null)), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(f => Centre(f) == Grey, "the tile map")).Dispose();
            IMapRenderer layer = null;
            await program.OnUi(() =>
            {
                world.Center = new Coordinate(20, 20);
                world.Zoom = 3;
                layer = MapSourceFactory.CreateMapControl(new MapEx(map, null), world);
                layer.DrawOrder = map.Layer;
                world.AddLayers(layer);
            });
            try
            {
                bool Pale(SKColor c) => c.Red == c.Green && c.Green == c.Blue && c.Red > Grey.Red + 40;
                (await UntilShown(f => Pale(Centre(f)), "3000 m at 20 degrees north")).Dispose();
            }
            finally
            {
                await program.OnUi(() => world.RemoveLayers(layer));
            }
        }

        static readonly SKColor Red = new SKColor(220, 0, 0), Blue = new SKColor(0, 0, 220), Green = new SKColor(0, 160, 0);

        // A 512 x 512 map: its northern half red in the west and blue in the east, its southern
        // half green.
        static SKColor MapColour(int x, int y) => y >= 256 ? Green : x < 256 ? Red : Blue;

        static void WritePng(string file)
        {
            using (var bitmap = new SKBitmap(512, 512))
            {
                for (int y = 0; y < 512; y++)
                    for (int x = 0; x < 512; x++)
                        bitmap.SetPixel(x, y, MapColour(x, y));
                File.WriteAllBytes(file, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
        }

        // The same map as a TIFF of 256-pixel tiles. (A GeoTIFF's calibration reads the EPSG codes
        // from the projections database, which here holds WGS 84's alone.)
        static void WriteTiledTiff(string file)
        {
            using (var tiff = Tiff.Open(file, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, 512);
                tiff.SetField(TiffTag.IMAGELENGTH, 512);
                tiff.SetField(TiffTag.TILEWIDTH, 256);
                tiff.SetField(TiffTag.TILELENGTH, 256);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                for (int ty = 0; ty < 512; ty += 256)
                    for (int tx = 0; tx < 512; tx += 256)
                    {
                        var tile = new byte[256 * 256 * 3];
                        for (int y = 0; y < 256; y++)
                            for (int x = 0; x < 256; x++)
                            {
                                var c = MapColour(tx + x, ty + y);
                                int i = (y * 256 + x) * 3;
                                tile[i] = c.Red; tile[i + 1] = c.Green; tile[i + 2] = c.Blue;
                            }
                        tiff.WriteEncodedTile(tiff.ComputeTile(tx, ty, 0, 0), tile, tile.Length);
                    }
            }
        }

        // ImportMap and CreateMapControl choose a raster reader by comparing the file's extension
        // with hidden strings, placeholders here that no extension meets: what their branches for
        // .png and .tif do.
        static IMapRenderer RasterLayer(string file, out MapItem map)
        {
            map = CalConverter.LoadMapItem(file);
            if (file.EndsWith(".tif"))
            {
                using (var reader = new TiffMapReader(file))
                    reader.CreateMapItem(map);
                return TiffMapReader.Create(file);
            }
            new StandardRasterMapReader(file, 0).AutoCalibrate(map);
            return new StandardRasterMapReader(file, 0);
        }

        // The map window with a raster map as its base map, the whole map in view (the toolbar's
        // zoom to the map): its quarters the right way up at its place. The PNG in its own
        // pixels (not calibrated); the TIFF by the four points of its
        // calibration file (.cal: "name = type = value", 4 a number, 5 a text); both to
        // 60 N 120 W - 60 S 120 E.
        [Theory]
        [InlineData("scan.png", null)]
        [InlineData("scan.tif", "scan.calibration.tif.")]
        public async Task RasterMapAsBaseMapShowsInTheMapWindowTheRightWayUp(string name, string calibration)
        {
            var file = Path.Combine(dir, name);
            if (name.EndsWith(".tif"))
                WriteTiledTiff(file);
            else
                WritePng(file);
            if (calibration != null)
                File.WriteAllText(Path.Combine(dir, calibration), "proj_mode = 5 = simple\nalpha_datum = 5 = WGS 84\n" + string.Concat(new[] { (0, 0, 60, -120), (512, 0, 60, 120), (0, 512, -60, -120), (512, 512, -60, 120) }.Select((p, i)
                        => $"point{i + 1}_xCoord = 4 = {p.Item1}\npoint{i + 1}_yCoord = 4 = {p.Item2}\npoint{i + 1}_latitude = 4 = {p.Item3}\npoint{i + 1}_longitude = 4 = {p.Item4}\n")));
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            LocationArea area = null, view = null;
            await program.OnUi(() =>
            {
                var layer = RasterLayer(file, out var map);
                area = map.Area();
                if (calibration != null)
                    Assert.Equal((60.0, -120.0, -60.0, 120.0), (area.North, area.West, area.South, area.East));
                layer.Init(new MapEx(map, null), world, world.ReportProgress);
                world.AddLayers(layer);
                Assert.Same(layer, world.Layer.Basemap);
                world.Zoom = 0;
                view = world.CurrentMapDetail;
            });
            try
            {
                // The frame at a point of the map given as parts of its height from the north and
                // of its width from the west.
                SKColor At(SKBitmap f, double down, double across)
                    => f.GetPixel((int)((area.West + across * area.Width - view.West) / view.Width * f.Width), (int)((view.North - area.North + down * area.Height) / view.Height * f.Height));
                (await UntilShown(f => At(f, 0.05, 0.05) == Red && At(f, 0.05, 0.95) == Blue && At(f, 0.95, 0.05) == Green && At(f, 0.95, 0.95) == Green
                    && At(f, -0.05, 0.5) == SKColors.White, "the map")).Dispose();
            }
            finally
            {
                await program.OnUi(() => MapWindow.ShowInMap(new Selection(StandardMaps.EmptyWorld), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent));
            }
        }

        // A primary road drawn red by its theme (or the OSM data, tag mapping and theme given),
        // compiled by the map compiler from an OSM file.
        async Task<string> CompileVectorMap(string osm = null, string mapping = null, string theme = null)
        {
            string Write(string name, string text)
            {
                var path = Path.Combine(dir, name);
                File.WriteAllText(path, text);
                return path;
            }
            var project = new global::CyterixCompiler.Project
            {
                Name = "roads",
                Info = "test",
                Files = new[] { Write("roads.osm", osm ?? @"<?xml version=""1.0"" encoding=""UTF-8""?>
<osm version=""0.6"">
  <node id=""1"" lat=""49.0"" lon=""8.0"" version=""1"" />
  <node id=""2"" lat=""49.02"" lon=""8.02"" version=""1"" />
  <way id=""10"" version=""1"">
    <nd ref=""1"" /><nd ref=""2"" />
    <tag k=""highway"" v=""primary"" />
  </way>
</osm>") },
                Tagmapping = Write("mapping.xml", mapping ?? @"<?xml version=""1.0"" encoding=""UTF-8""?>
<tag-mapping default-zoom-appear=""16"" xmlns=""http://mapsforge.org/tag-mapping"">
  <ways><osm-tag key=""highway"" value=""primary"" zoom-appear=""1"" /></ways>
</tag-mapping>"),
                Renderthemes = new List<string> { Write("theme.xml", theme ?? @"<?xml version=""1.0"" encoding=""UTF-8""?>
<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1"" map-background=""#ffffff"">
  <rule e=""way"" k=""highway"" v=""primary"" zoom-min=""1"">
    <line stroke=""#ff0000"" stroke-width=""8"" />
  </rule>
</rendertheme>") },
                LabelLanguages = new List<string> { "name" },
                CompileCyterix = true
            };
            Assert.True(await project.Compile((m, s, p) => true, dir, dir));
            return project.DbFile;
        }

        // The compiled map as base map of a new map view: the root tile it draws.
        async Task<SKBitmap> VectorMapRootTile(string file)
        {
            // ImportMap's branch for vector maps.
            MapItem map;
            using (var vectorMap = new VectorMap(new SQLiteConnectionEx(file, true, false)))
            {
                vectorMap.OpenForRead(null, null);
                map = vectorMap.Map;
            }
            map.Url = file;
            map.Layer = 0;
            var mapEx = new MapEx(map, null);

            return await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    // CreateMapControl's branch for vector maps: one layer holds every vector map
                    // of the view.
                    var layer = new CyterixReaderMultiSkia();
                    layer.Init(null, world, world.ReportProgress);
                    layer.AppendMarkWithoutResultSemaphore(mapEx);
                    world.AddLayers(layer);
                    Assert.Same(layer, world.Layer.Basemap);
                    var image = await PrepareRootTile(world, layer);
                    Assert.NotNull(image);
                    return SKBitmap.Decode(image.ToBytes("png"));
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        [Fact]
        public async Task VectorMapAsBaseMapDrawsItsWaysInTheirThemeStyle()
        {
            // The road runs from the south-west corner of the map to its north-east.
            using (var bmp = await VectorMapRootTile(await CompileVectorMap()))
            {
                Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(128, 128));
                Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(20, 236));
                Assert.Equal(0, bmp.GetPixel(30, 30).Alpha);
            }
        }

        // A lake mapped as a multipolygon with an island, its inner ring turned the same way as
        // its outer one (OSM sets no direction): the lake is drawn blue around the island, which
        // stays open.
        [Fact]
        public async Task VectorMapAsBaseMapLeavesTheIslandOfALakeOpen()
        {
            var file = await CompileVectorMap(@"<osm version=""0.6"">
  <node id=""1"" lat=""-34"" lon=""-71"" version=""1"" /><node id=""2"" lat=""-34"" lon=""-70"" version=""1"" />
  <node id=""3"" lat=""-33"" lon=""-70"" version=""1"" /><node id=""4"" lat=""-33"" lon=""-71"" version=""1"" />
  <node id=""5"" lat=""-33.75"" lon=""-70.75"" version=""1"" /><node id=""6"" lat=""-33.75"" lon=""-70.25"" version=""1"" />
  <node id=""7"" lat=""-33.25"" lon=""-70.25"" version=""1"" /><node id=""8"" lat=""-33.25"" lon=""-70.75"" version=""1"" />
  <way id=""10"" version=""1""><nd ref=""1"" /><nd ref=""2"" /><nd ref=""3"" /><nd ref=""4"" /><nd ref=""1"" /></way>
  <way id=""11"" version=""1""><nd ref=""5"" /><nd ref=""6"" /><nd ref=""7"" /><nd ref=""8"" /><nd ref=""5"" /></way>
  <relation id=""20"" version=""1""><member type=""way"" ref=""10"" role=""outer"" /><member type=""way"" ref=""11"" role=""inner"" />
    <tag k=""type"" v=""multipolygon"" /><tag k=""natural"" v=""water"" /></relation>
</osm>", @"<tag-mapping xmlns=""http://mapsforge.org/tag-mapping""><ways><osm-tag key=""natural"" value=""water"" zoom-appear=""1"" /></ways></tag-mapping>",
                @"<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1""><rule e=""way"" k=""natural"" v=""water""><area fill=""#0000ff"" /></rule></rendertheme>");
            using (var bmp = await VectorMapRootTile(file))
            {
                Assert.Equal(new SKColor(0, 0, 255), bmp.GetPixel(20, 128));
                Assert.Equal(new SKColor(0, 0, 255), bmp.GetPixel(128, 236));
                Assert.Equal(0, bmp.GetPixel(128, 128).Alpha);
            }
        }

        // A hiking route mapped as a relation of two ways that meet at a corner, from the south-west
        // corner of the map east and then north: the route is drawn along its ways, not closed
        // back from its end to its start across the map.
        [Fact]
        public async Task VectorMapAsBaseMapDrawsARouteAlongItsWaysOnly()
        {
            var file = await CompileVectorMap(@"<osm version=""0.6"">
  <node id=""1"" lat=""49.0"" lon=""8.0"" version=""1"" /><node id=""2"" lat=""49.0"" lon=""8.02"" version=""1"" />
  <node id=""3"" lat=""49.02"" lon=""8.02"" version=""1"" />
  <way id=""10"" version=""1""><nd ref=""1"" /><nd ref=""2"" /></way>
  <way id=""11"" version=""1""><nd ref=""3"" /><nd ref=""2"" /></way>
  <relation id=""20"" version=""1""><member type=""way"" ref=""10"" role="""" /><member type=""way"" ref=""11"" role="""" />
    <tag k=""type"" v=""route"" /><tag k=""route"" v=""hiking"" /></relation>
</osm>", @"<tag-mapping xmlns=""http://mapsforge.org/tag-mapping""><ways><osm-tag key=""route"" value=""hiking"" zoom-appear=""1"" /></ways></tag-mapping>",
                @"<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1""><rule e=""way"" k=""route"" v=""hiking""><line stroke=""#ff0000"" stroke-width=""8"" /></rule></rendertheme>");
            using (var bmp = await VectorMapRootTile(file))
            {
                Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(128, 250));
                Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(250, 128));
                Assert.Equal(0, bmp.GetPixel(128, 128).Alpha);
            }
        }

        // An MBTiles database of one tile of the whole world at level 0, imported as the map
        // import reads it and made the view's base map.
        MapEx TileDatabase(SKColor colour, int maxzoom = 1)
        {
            var file = Path.Combine(dir, "topo.mbtiles");
            using (var db = new SQLiteConnection(file))
            {
                db.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                db.Execute("INSERT INTO metadata VALUES ('name', 'Topo'), ('minzoom', '0'), ('maxzoom', '" + maxzoom + "')");
                db.Execute("INSERT INTO tiles VALUES (0, 0, 0, ?)", Png(256, colour));
            }

            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            Assert.Equal("Topo", map.Name);
            map.Layer = 0;
            return new MapEx(map, null);
        }

        [Fact]
        public async Task TileDatabaseAsBaseMapPreparesItsTileImage()
        {
            var mapEx = TileDatabase(new SKColor(200, 30, 40));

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

        [Fact]
        public async Task TrackIsDrawnOverTheBaseMapsTileInItsStyle()
        {
            var mapEx = TileDatabase(new SKColor(128, 128, 128));
            var track = new TrackEx(new Track { Name = "Equator", Color1 = HelperX.Argb2Color(255, 255, 0, 0), Size1 = 300, Color2 = -1, Flagstyle = 2 });
            for (int lon = -90; lon <= 90; lon += 30)
                track.Track.AddPoint(new Trackpoint { Lat = 0, Lon = lon });

            await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    var view = new WorldMapControl(world);
                    Assert.True(await view.AddMap(mapEx));
                    Assert.True(await view.AddSelection(new Selection(track)));
                    Assert.IsType<TrackLayerVbo>(world.Layer.FindLayer(track));

                    // On screen the marks are drawn by OpenGL; a printed or exported tile has
                    // every visible layer drawn into it on the CPU, lowest draw order first, as
                    // the export's GlobeTile.GetImageForExport does.
                    var tile = world.Layer.Basemap.GetTileAreas().First();
                    var print = new MapExportParameter { LineFactor = 100, LabelFactor = 100, PoiFactor = 100, Prepare = new Preparation { TileWidth = 256, TileHeight = 256 } };
                    var graphics = new GraphicsRendererImg32OpenCv(print);
                    foreach (var layer in world.Layer.Where(l => l.Visible).OrderBy(l => l.DrawOrder))
                    {
                        tile.FullyCovering = false;
                        await layer.RenderAsync(tile, graphics, null, System.Threading.CancellationToken.None);
                    }
                    // The track from 90 W to 90 E along the equator, red in its white outline.
                    using (var bmp = SKBitmap.Decode(graphics.Image.ToBytes("png")))
                    {
                        Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(128, 128));
                        Assert.Equal(new SKColor(255, 0, 0), bmp.GetPixel(70, 128));
                        Assert.Equal(new SKColor(255, 255, 255), bmp.GetPixel(128, 112));
                        Assert.Equal(new SKColor(128, 128, 128), bmp.GetPixel(128, 60));
                        Assert.Equal(new SKColor(128, 128, 128), bmp.GetPixel(30, 128));
                    }
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        // Export a map (Tools › Export map): the command's export panel over the map window, whose
        // base map is a tile map; a PNG file picked, the area "main map extents", Start.
        [Fact]
        public async Task ExportMapOfTheMainMapExtentsWritesTheImage()
        {
            var mapEx = TileDatabase(new SKColor(200, 30, 40));
            var file = Path.Combine(dir, "export.png");
            await program.OnUi(() => MapWindow.ShowInMap(new Selection(mapEx), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent));
            await Until(() => MapWindow.GetLoadedMarks(EnumsConsts.eDatatypes.FULLMAP).SequenceEqual(new[] { mapEx }));
            await program.OnUi(async () =>
            {
                var left = QvxApp.MainWindow.Children.OfType<FourSplitterLayout>().Single().GetPanelFromPosition(MainWindowLayoutPosition.Left);
                global::BelviVo.Planning.TourPlanning.ExportMapCommand.Checked = true;
                try
                {
                    await Until(() => left.Visible && left.Content == global::BelviVo.Planning.PrintMapControlExport.Instance);
                    var export = ((Container)left.Content).Children.OfType<MapExportControl>().Single();
                    UserAnswers.NextFile(file);
                    export.Children.OfType<SaveFilePickerControl>().Single().Children.OfType<Eto.Forms.Button>().Single().PerformClick();
                    export.Children.OfType<OptionPicker<ExportWhat>>().Single().SelectedItem = ExportWhat.MainmapExtents;
                    var start = export.Children.OfType<Eto.Forms.Button>().First();
                    await Until(() => start.Enabled);
                    Assert.True(start.Enabled);
                    start.PerformClick();
                    await Until(() => start.Enabled);
                    // The results box shows the export's pages, not the "no file" of before the pick.
                    Assert.Equal(QvxApp.Settings.MapExportParameterExport.Prepare.ToString(), export.Children.OfType<TextBoxReadonly>().Single().Text);
                }
                finally
                {
                    global::BelviVo.Planning.TourPlanning.ExportMapCommand.Checked = false;
                }
            });
            Assert.True(File.Exists(file));
            using (var bmp = SKBitmap.Decode(file))
                Assert.Equal(new SKColor(200, 30, 40), bmp.GetPixel(bmp.Width / 2, bmp.Height / 2));
        }

        // Planning › Print map at 1:25,000 of a 15 x 11 km selection on paper of 190 x 277 mm printable
        // (the printer's settings as a platform gives them): its first page frames, from the
        // selection's north-west corner, 190 mm x 25,000 = 4,750 m by 277 mm x 25,000 = 6,925 m.
        [Fact]
        public async Task PrintMapFramesEachPageAsTheScaleAndPaperGiveIt()
        {
            var mapEx = TileDatabase(new SKColor(200, 30, 40), 14);
            var parameter = QvxApp.Settings.MapExportParameter;
            var (format, what, scale) = (parameter.Format, parameter.What, parameter.PrintRealMapScale);
            var track = new TrackEx(new Track { Name = "Inn valley" });
            track.Track.AddPoint(new Trackpoint { Lat = 47.3, Lon = 11.3 });
            track.Track.AddPoint(new Trackpoint { Lat = 47.2, Lon = 11.5 });
            await program.OnUi(() => MapWindow.ShowInMap(new Selection(mapEx), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent));
            await Until(() => MapWindow.GetLoadedMarks(EnumsConsts.eDatatypes.FULLMAP).SequenceEqual(new[] { mapEx }));
            await program.OnUi(async () =>
            {
                QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(track), null, SelectionCreator.TreegridView);
                parameter.Format = MapExportFormat.Printer;
                global::BelviVo.Planning.TourPlanning.PrintMapCommand.Checked = true;
                try
                {
                    var print = global::BelviVo.Planning.PrintMapControl.Instance.Children.OfType<MapExportControl>().Single();
                    print.Children.OfType<OptionPicker<ExportWhat>>().Single().SelectedItem = ExportWhat.CurrentSelection;
                    global::BelviVo.UI.Controls.PrinterSettingsControl.Settings.MorePrintSettings = new MorePrintSettings { PrintableAreaWidth = 190, PrintableAreaHeight = 277, ResolutionX = 300, ResolutionY = 300 };
                    print.Children.OfType<OptionPicker<double>>().Single().SelectedItem = 25000;
                    await Until(() => parameter.PreviewDrawing.DREs.Count() == 8);

                    var page = new LocationArea(parameter.PreviewDrawing.DREs.First().Segment);
                    Assert.Equal((47.3, 11.3), (Math.Round(page.North, 3), Math.Round(page.West, 3)));
                    Assert.Equal(4750, page.WidthInMeter, 10.0);
                    Assert.Equal(6925, page.HeightInMeter, 10.0);
                }
                finally
                {
                    global::BelviVo.UI.Controls.PrinterSettingsControl.Settings.MorePrintSettings = null;
                    global::BelviVo.Planning.TourPlanning.PrintMapCommand.Checked = false;
                    (parameter.Format, parameter.What, parameter.PrintRealMapScale) = (format, what, scale);
                }
            });
        }

        // The export panel over a map view of its own, whose base map is the quarters map: the
        // format given (one the edition does not offer is made directly, as MapExportControl does),
        // levels 1 to 2 of the main map extents into the file picked, Start.
        async Task ExportQuartersLevels1To2(MapExportFormat format, string file)
        {
            var map = TileMap("Quarters", Red, Blue, Green, Yellow);
            map.Layer = 0;
            await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    var view = new WorldMapControl(world);
                    Assert.True(await view.AddMap(new MapEx(map, null)));
                    var export = new MapExportControl(view, new MapExportParameter { Format = format, QmzMinLevel = 1, ExportLevel = 2, QmzImageFormat = QmzImageFormat.Png });
                    await export.Start();
                    UserAnswers.NextFile(file);
                    export.Children.OfType<SaveFilePickerControl>().Single().Children.OfType<Eto.Forms.Button>().Single().PerformClick();
                    export.Children.OfType<OptionPicker<ExportWhat>>().Single().SelectedItem = ExportWhat.MainmapExtents;
                    var start = export.Children.OfType<Eto.Forms.Button>().First();
                    await Until(() => start.Enabled);
                    Assert.True(start.Enabled, export.Children.OfType<TextBoxReadonly>().Single().Text);
                    start.PerformClick();
                    await Until(() => start.Enabled);
                    export.CancelDialog();
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        // The quarters map's colour at a place: red north-west, blue north-east, green south-west,
        // yellow south-east.
        static SKColor QuarterAt(double lat, double lon) => new[] { Red, Blue, Green, Yellow }[(lat < 0 ? 2 : 0) + (lon > 0 ? 1 : 0)];

        [Fact]
        public async Task ExportMapAsQmzWritesEachLevelsTilesAtTheirPlaces()
        {
            var file = Path.Combine(dir, "export.qmz");
            await ExportQuartersLevels1To2(MapExportFormat.Raster_Qmz, file);

            // Read back as the program reads a map package: tile x, y of level z, rows from the north.
            using (var qmz = new QmzManager(File.OpenRead(file), (MapItem)null, "", null))
            {
                Assert.Equal((1, 2), (qmz.MapInfo.MinZoomLevel, qmz.MapInfo.MaxZoomLevel));
                for (int z = 1; z <= 2; z++)
                    for (int x = 0; x < 1 << z; x++)
                        for (int y = 0; y < 1 << z; y++)
                            using (var tile = SKBitmap.Decode(qmz.GetTileBlocking(x, y, z, System.Threading.CancellationToken.None)))
                            {
                                var area = new WebTile(z, x, y).ToArea();
                                Assert.Equal(QuarterAt(area.North + area.South, area.West + area.East), tile.GetPixel(128, 128));
                            }
            }
        }

        [Fact]
        public async Task ExportMapAsCyterixWritesAVectorMapOfTheTilesThatOpensWithTheirBounds()
        {
            var file = Path.Combine(dir, "export.cyterix");
            await ExportQuartersLevels1To2(MapExportFormat.Raster_Cyterix, file);

            // Opened as the map import and the map view open a vector map.
            using (var vectorMap = new VectorMap(new SQLiteConnectionEx(file, true, false)))
            {
                vectorMap.OpenForRead(null, null);
                Assert.Equal("export", vectorMap.Map.Name);
                Assert.Equal(2, vectorMap.Map.MaxZoomLevel);
                var tiles = vectorMap.GetTilesIntersectingArea(85, -85, 180, -180, 2, false).ToList();
                Assert.Equal(16, tiles.Count);
                foreach (var tile in tiles)
                    using (var bmp = SKBitmap.Decode(tile.Bitmap))
                    {
                        Assert.Equal(90, tile.Right - tile.Left);
                        Assert.Equal(QuarterAt(tile.Top + tile.Bottom, tile.Left + tile.Right), bmp.GetPixel(128, 128));
                    }
            }
        }

        [Fact]
        public async Task OnlineTileMapAsksItsServerForTheTileAndShowsNoneWithoutNetwork()
        {
            // The tests' HTTP handler (TestServer) reaches no host but its own.
            var map = new MapItem { Name = "Online topo", Url = "https://tiles.example.org/{z}/{x}/{y}.png", MaxZoomLevel = 18, Layer = 0 };
            var mapEx = new MapEx(map, null);
            await program.OnUi(async () =>
            {
                var world = NewMapControl();
                try
                {
                    Assert.True(await new WorldMapControl(world).AddMap(mapEx));
                    var layer = world.Layer.Basemap;
                    Assert.IsType<WebTileReader>(layer);
                    Assert.Null(await PrepareRootTile(world, layer));
                    Assert.StartsWith("https://tiles.example.org/0/0/0.png No network here", HelperWeb.DownloadFileError);
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        // The map window that the program opens at its start, and what its GL view shows: the
        // frame it last flushed (drawn by Mesa behind the Mac stand-ins).
        static MapControlWithToolbar MapWindow => QvxApp.MapsManager.Active;

        static SKBitmap Shown(MapControlWithToolbar window)
            => ObjCRuntime.Runtime.GetNSObject<NSOpenGLView>(window.Children.OfType<NativeControlHost>().Single().NativeHandle).OpenGLContext.Shown;

        // Waits until the map window shows what is asked.
        internal static async Task<SKBitmap> UntilShown(Func<SKBitmap, bool> shows, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                var frame = Shown(MapWindow);
                if (frame != null && shows(frame))
                    return frame;
                frame?.Dispose();
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("the map window does not show " + what);
                await Task.Delay(50);
            }
        }

        static readonly SKColor Yellow = new SKColor(220, 220, 0), Magenta = new SKColor(255, 0, 255);

        // Marks selected in the explorer's list, and a command of the Edit menu run on them.
        static void OnSelected(Command command, params IMarkEx[] marks)
        {
            QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(marks), QvxApp.XplorerManager.Active.ListControl.Children.OfType<GridView>().First(), SelectionCreator.GridView);
            command.Execute();
        }

        // An MBTiles map of the whole world at levels 0 to 3 (or maxzoom), its quarters in the colours given:
        // north-west, north-east, south-west, south-east; or of a region, its bounds (west, south,
        // east, north) in the metadata and its tiles of levels minzoom to maxzoom only there.
        MapItem TileMap(string name, params SKColor[] quarters) => TileMap(name, 0, 3, null, quarters);

        MapItem TileMap(string name, int minzoom, int maxzoom, double[] bounds, params SKColor[] quarters)
        {
            var file = Path.Combine(dir, name + ".mbtiles");
            using (var db = new SQLiteConnection(file))
            {
                db.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                db.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                db.Execute("INSERT INTO metadata VALUES ('name', ?), ('minzoom', ?), ('maxzoom', ?)", name, minzoom, maxzoom);
                if (bounds != null)
                    db.Execute("INSERT INTO metadata VALUES ('bounds', ?)", string.Join(",", bounds.Select(b => b.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                var area = bounds ?? new[] { -180.0, -90, 180, 90 };
                for (int z = minzoom; z <= maxzoom; z++)
                    for (int x = WebTiles.FromLatLngToTile(0, area[0], z).X; x <= WebTiles.FromLatLngToTile(0, area[2], z).X; x++)
                        for (int y = WebTiles.FromLatLngToTile(area[3], 0, z).Y; y <= WebTiles.FromLatLngToTile(area[1], 0, z).Y; y++)
                            using (var tile = new SKBitmap(256, 256))
                            using (var canvas = new SKCanvas(tile))
                            {
                                int half = 128 << z;
                                for (int q = 0; q < 4; q++)
                                    canvas.DrawRect(SKRect.Create(q % 2 * half - x * 256, q / 2 * half - y * 256, half, half), new SKPaint { Color = quarters[q] });
                                // MBTiles rows count from the south.
                                db.Execute("INSERT INTO tiles VALUES (?, ?, ?, ?)", z, x, (1 << z) - 1 - y, tile.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                            }
            }
            return MapSourceFactory.ImportMap(file, (m, s, p) => true);
        }

        // The magenta pixels of each half of the frame, left of its centre and right: their
        // middle, or null where there are none.
        static (SKPoint? West, SKPoint? East) Marks(SKBitmap frame)
        {
            var pixels = frame.Pixels;
            var sums = new double[2, 3];
            for (int y = 0; y < frame.Height; y++)
                for (int x = 0; x < frame.Width; x++)
                    if (pixels[y * frame.Width + x] == Magenta)
                    {
                        int side = x < frame.Width / 2 ? 0 : 1;
                        sums[side, 0] += x;
                        sums[side, 1] += y;
                        sums[side, 2]++;
                    }
            SKPoint? Middle(int side) => sums[side, 2] < 100 ? null : new SKPoint((float)(sums[side, 0] / sums[side, 2]), (float)(sums[side, 1] / sums[side, 2]));
            return (Middle(0), Middle(1));
        }

        // Waypoints stored in a new database of the user's, each with the symbol given, drawn in
        // its own colours (style flag 1).
        static IMarkEx[] Huts(string symbol, params Waypoint[] waypoints)
        {
            var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "MapView" + Guid.NewGuid().ToString("N") + ".qvf"));
            var cat = vm.GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _).Id;
            return waypoints.Select(w =>
            {
                w.IdCat = cat;
                w.Symbol = symbol;
                w.Size1 = 100;
                w.Flagstyle = 1;
                vm.SaveMark(w);
                return (IMarkEx)new WaypointEx(w, vm);
            }).ToArray();
        }

        [Fact]
        public async Task MapWindowDrawsATileMapOfItsOwnAsBaseMapWithMarksAtTheirPlaces()
        {
            var map = new MapEx(TileMap("Quarters", Red, Blue, Green, Yellow), null);
            var symbol = Path.Combine(dir, "mark.png");
            File.WriteAllBytes(symbol, Png(24, Magenta));
            var marks = Huts(symbol, new Waypoint { Name = "North", Lat = 60, Lon = -120 }, new Waypoint { Name = "South", Lat = -60, Lon = 120 });

            // The program opened its map window on the GL context, and GL answered its diagnosis.
            Assert.NotNull(MapWindow);
            await UntilShown(f => GLDiagnose.LineWidthSupported != null, "the diagnosis");
            Assert.True(GLDiagnose.HasInitError());
            // The map's four quarters, meeting at the centre of the frame, the world's (0, 0).
            bool Quarters(SKBitmap f)
            {
                int cx = f.Width / 2, cy = f.Height / 2;
                return f.GetPixel(cx - 50, cy - 50) == Red && f.GetPixel(cx + 50, cy - 50) == Blue && f.GetPixel(cx - 50, cy + 50) == Green && f.GetPixel(cx + 50, cy + 50) == Yellow;
            }
            // The map as a new main map, as Automap and the session put one in (the whole world in
            // view, the toolbar's zoom to the map); then the marks, as the planners and the undo
            // show theirs (the view kept).
            await program.OnUi(() =>
            {
                QvxApp.MapsManager.GetCurrentMapControlQvx().Zoom = 0;
                MapWindow.ShowInMap(new Selection(map), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(Quarters, "the map")).Dispose();
            await program.OnUi(() => MapWindow.ShowInMap(new Selection(marks), MapSettings.ShowInMapParameters.JustAddToMapCurrent));

            using (var frame = await UntilShown(f => Quarters(f) && Marks(f).West != null && Marks(f).East != null, "the map and its marks"))
            {
                // North (60 N, 120 W) up left in the red quarter, South (60 S, 120 E) as far down
                // right in the yellow one, each 120 degrees across for 60 up or down.
                var (north, south) = Marks(frame);
                float cx = frame.Width / 2f, cy = frame.Height / 2f;
                Assert.InRange(north.Value.X + south.Value.X - 2 * cx, -3, 3);
                Assert.InRange(north.Value.Y + south.Value.Y - 2 * cy, -3, 3);
                Assert.True(north.Value.X < cx && north.Value.Y < cy, north.ToString());
                Assert.InRange((cx - north.Value.X) / (cy - north.Value.Y), 1.95, 2.05);
                Assert.Equal(Red, frame.GetPixel((int)north.Value.X - 30, (int)north.Value.Y));
                Assert.Equal(Yellow, frame.GetPixel((int)south.Value.X + 30, (int)south.Value.Y));
            }

            // Remove from map takes the marks away and leaves the map.
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.RemoveFromMapCommand, marks));
            (await UntilShown(f => Quarters(f) && Marks(f) == (null, null), "the map without marks")).Dispose();
        }

        // The cursor panel of the map window's dashboard, an elevation model picked (as the Track
        // tab's elevation options leave it): the cursor put at 47.26075 N, 11.40525 E, in the cell
        // of row 9 and column 15 from the model's north-west corner, shows its 1,105 m.
        [Fact]
        public async Task CursorPanelShowsTheHeightOfTheCursorOverThePickedElevationModel()
        {
            var file = Path.Combine(dir, "Cursor relief.gmg");
            WriteGmg(file, 11.39, 47.27, 0.001, 30, 30, (row, col) => 1000 + row * 10 + col);
            var world = (WorldGlobeOGL)QvxApp.MapsManager.GetCurrentMapControlQvx();
            var dashboard = (MapWindowDashboard)typeof(WorldGlobeOGL).GetField("_dashboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(world);
            var cursor = dashboard.Panels.OfType<CursorInfoPanel>().Single();
            string Text() => (string)typeof(DashTextPanel).GetField("_text1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cursor);
            DemTools.LocalDems = new List<LocalDem> { new LocalDem { Name = "Cursor relief", Uid = "cursor", LocalPath = file, Active = true } };
            var before = world.GeoCursor;
            try
            {
                await program.OnUi(() => world.GeoCursor = new Coordinate(47.26075, 11.40525));
                await Until(() => Text().EndsWith(AppResources.Lab_scr_navi_TargetLatLong + Units.ToStringAlt(1105)));
                Assert.EndsWith(AppResources.Lab_scr_navi_TargetLatLong + Units.ToStringAlt(1105), Text());
            }
            finally
            {
                DemTools.LocalDems = null;
                await program.OnUi(() => world.GeoCursor = before);
            }
        }

        // The mouse over an elevation model shown in the map window (its shading layer, as the map
        // view builds it once allowed): at 47.26075 N, 11.40525 E, in the model's cell of row 9
        // and column 15, the mouse panel of the dashboard gives its coordinates with 1,105 m.
        [Fact]
        public async Task MousePanelShowsTheHeightOfTheElevationModelUnderTheMouse()
        {
            var file = Path.Combine(dir, "Mouse relief.gmg");
            WriteGmg(file, 11.39, 47.27, 0.001, 30, 30, (row, col) => 1000 + row * 10 + col);
            var map = MapSourceFactory.ImportMap(file, (m, s, p) => true);
            map.Layer = 1;
            var world = (WorldGlobeOGL)QvxApp.MapsManager.GetCurrentMapControlQvx();
            var dashboard = (MapWindowDashboard)typeof(WorldGlobeOGL).GetField("_dashboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(world);
            var mouse = dashboard.Panels.OfType<MouseInfoPanel>().Single();
            string Text() => (string)typeof(DashTextPanel).GetField("_text1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mouse);
            IMapRenderer layer = null;
            await program.OnUi(() =>
            {
                layer = MapSourceFactory.CreateMapControl(new MapEx(map, null), world);
                layer.DrawOrder = map.Layer;
                world.AddLayers(layer);
                world.Center = new Coordinate(47.26075, 11.40525);
                world.AltWorld *= (float)(0.00001 / world.ResolutionDegreePerPixel);
            });
            try
            {
                await program.OnUi(() => LocationPlanningTests.MoveInMap(0, 0, () => Text().Contains(AppResources.Seperator + Units.ToStringAlt(1105))));
            }
            finally
            {
                await program.OnUi(() => world.RemoveLayers(layer));
            }
        }

        // The scale bar in the map window's corner follows the units picked in the settings' Units
        // page at once: the bar left as it is, its metres read in miles (1 mi = 1,609.344 m).
        [Fact]
        public async Task ScaleBarShowsTheUnitsPickedInTheSettings()
        {
            var world = (WorldGlobeOGL)QvxApp.MapsManager.GetCurrentMapControlQvx();
            var dashboard = (MapWindowDashboard)typeof(WorldGlobeOGL).GetField("_dashboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(world);
            var scale = dashboard.Panels.OfType<MapScalePanel>().Single();
            string Text() => (string)typeof(DashTextPanel).GetField("_text1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scale);
            await program.OnUi(() => { world.Center = new Coordinate(48, 11); world.Zoom = 12; });
            await Until(() => Text().EndsWith("km"));
            var metres = double.Parse(Text().TrimEnd('k', 'm'), System.Globalization.CultureInfo.InvariantCulture) * 1000;
            // The main toolbar's settings button, its Units page's general units picked.
            Task Pick(Units.eUnits units) => program.OnUi(() =>
            {
                UserAnswers.NextDialog(d =>
                {
                    var settings = d.Children.OfType<MainSettings>().Single();
                    var tree = settings.Children.OfType<TreeGridView>().Single();
                    var pages = (ITreeGridStore<ITreeGridItem>)tree.DataStore;
                    tree.SelectedItem = Enumerable.Range(0, pages.Count).Select(i => pages[i]).Single(p => (string)p.GetType().GetProperty("Name").GetValue(p) == AppResources.SettingUnits);
                    settings.Children.OfType<OptionPicker<Units.eUnits>>().Single(p => p.Values.Contains(units)).SelectedItem = units;
                });
                QvxApp.MainWindow.Children.OfType<StatusButton>().Single(b => b.ToolTip.EndsWith(AppResources.MainSettingsPageTitle + AppResources.More)).Command.Execute(null);
            });
            try
            {
                await Pick(Units.eUnits.mile);
                await Until(() => Text().EndsWith("mi"));
                Assert.Equal((metres / 1609.344).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "mi", Text());
            }
            finally
            {
                await Pick(Units.eUnits.km);
            }
        }

        // Edit › Show in map of one waypoint selected in the list: its area, a point, centres the
        // view on it; the window draws it, and draws on once it is removed.
        [Fact]
        public async Task ShowInMapOfOneWaypointCentresTheViewOnIt()
        {
            var symbol = Path.Combine(dir, "hut.png");
            File.WriteAllBytes(symbol, Png(24, Magenta));
            var hut = Huts(symbol, new Waypoint { Name = "Hut", Lat = 31, Lon = 47 }).Single();
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            var before = world.CurrentMapDetail;
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.ShowInMapCommand, hut));

            (await UntilShown(f => Centre(f) == Magenta, "the waypoint at the centre")).Dispose();
            var view = world.CurrentMapDetail;
            Assert.True(double.IsFinite(view.Width * view.Height) && view.Width * view.Height > 0, $"{view.Width} x {view.Height}");
            Assert.InRange(view.Center.Latitude - 31, -view.Height / 20, view.Height / 20);
            Assert.InRange(view.Center.Longitude - 47, -view.Width / 20, view.Width / 20);
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.RemoveFromMapCommand, hut));
            (await UntilShown(f => Centre(f) != Magenta, "the view without the waypoint")).Dispose();
            await program.OnUi(() => world.CurrentMapDetail = before);
        }

        // Edit › Show in map of two waypoints far apart: the view holds their area with room
        // around it, so both symbols are drawn whole, none cut at the frame's edge.
        [Fact]
        public async Task ShowInMapOfTwoWaypointsFarApartDrawsBothWhole()
        {
            var symbol = Path.Combine(dir, "hut.png");
            File.WriteAllBytes(symbol, Png(24, Magenta));
            var huts = Huts(symbol, new Waypoint { Name = "Hut Inn", Lat = 47.5, Lon = 11.2 }, new Waypoint { Name = "Harbour Hut", Lat = -33.9, Lon = 151.2 });
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            var before = world.CurrentMapDetail;
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.ShowInMapCommand, huts));

            // Each half of the frame holds one symbol, a whole square clear of the frame's edges.
            bool Whole(SKBitmap f, int side)
            {
                int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1, count = 0;
                for (int y = 0; y < f.Height; y++)
                    for (int x = side * f.Width / 2; x < (side + 1) * f.Width / 2; x++)
                        if (f.GetPixel(x, y) == Magenta)
                        {
                            minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); minY = Math.Min(minY, y); maxY = Math.Max(maxY, y); count++;
                        }
                return count > 100 && maxX - minX == maxY - minY && minX > 0 && minY > 0 && maxX < f.Width - 1 && maxY < f.Height - 1;
            }
            (await UntilShown(f => Whole(f, 0) && Whole(f, 1), "both waypoints whole")).Dispose();
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.RemoveFromMapCommand, huts));
            await program.OnUi(() => world.CurrentMapDetail = before);
        }

        static readonly SKColor Purple = new SKColor(120, 0, 160), Grey = new SKColor(100, 100, 100);

        static SKColor Centre(SKBitmap frame) => frame.GetPixel(frame.Width / 2, frame.Height / 2);

        // A database of the user's with a maps table.
        static ViewModel Atlas() => QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Atlas" + Guid.NewGuid().ToString("N") + ".qvf"));

        static MapEx Stored(ViewModel vm, MapItem map, int scale = 0)
        {
            map.Scale = scale;
            map.IdCat = vm.GetOrCreateCategorie("Maps", EnumsConsts.eDatatypes.Map, out _).Id;
            vm.SaveMark(map);
            return new MapEx(map, vm);
        }

        // Maps › other map by smaller scale, by smallest scale (Automap): its step needs the
        // ChooseMaps licence, which the program lacks (unlicensed, the command opens the map's
        // layers instead). What the step runs once allowed: of the maps in the map's database
        // (the user's choice of where) that hold the view's centre, the one of the next smaller
        // (or the smallest) scale becomes the base map; a map of the Alps, not at the centre in
        // Chile, is left out whatever its scale.
        [Theory]
        [InlineData(global::BelviVo.UI.Map.Automap.WhatMap.SmallerScale, 250000)]
        [InlineData(global::BelviVo.UI.Map.Automap.WhatMap.SmallestScale, 5000000)]
        public async Task AutomapStepsToTheMapOfTheNextSmallerScaleAtTheViewsCentre(global::BelviVo.UI.Map.Automap.WhatMap what, int alpsScale)
        {
            var vm = Atlas();
            var detailed = Stored(vm, TileMap("Detailed", Red, Blue, Green, Yellow), 50000);
            Stored(vm, TileMap("Overview", Purple, Purple, Purple, Purple), 1000000);
            Stored(vm, TileMap("Alps", 6, 6, new[] { 10.0, 45, 12, 47 }, Grey, Grey, Grey, Grey), alpsScale);
            var where = QvxApp.Settings.Search.AutoMapWhere;
            QvxApp.Settings.Search.AutoMapWhere = global::LanraVia.Search.SearchParameter.eWhere.DbCurrent;

            await program.OnUi(() =>
            {
                // The whole world in view (the toolbar's zoom to the map), the detailed map as its
                // base map.
                QvxApp.MapsManager.GetCurrentMapControlQvx().Zoom = 0;
                MapWindow.ShowInMap(new Selection(detailed), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(f => new[] { Red, Blue, Green, Yellow }.Contains(Centre(f)), "the detailed map")).Dispose();

            try
            {
                await program.OnUi(async () =>
                {
                    var step = typeof(global::BelviVo.UI.Map.Automap).GetMethod("ShowNeighbourScaleMap", BindingFlags.NonPublic | BindingFlags.Static);
                    var shown = MapWindow.GetLoadedMarks(EnumsConsts.eDatatypes.FULLMAP).First();
                    QvxApp.MapsManager.GetCurrentMapControlQvx().Center = new Coordinate(-33.5, -70.5);
                    await (Task)step.Invoke(null, new object[] { shown, QvxApp.MapsManager.GetCurrentMapControlQvx().Center, what });
                });
            }
            finally
            {
                QvxApp.Settings.Search.AutoMapWhere = where;
            }
            await Until(() => MapWindow.GetLoadedMarks(EnumsConsts.eDatatypes.FULLMAP).First().Mark.Name != "Detailed");
            Assert.Equal("Overview", Assert.Single(MapWindow.GetLoadedMarks(EnumsConsts.eDatatypes.FULLMAP)).Mark.Name);
            (await UntilShown(f => Centre(f) == Purple, "the overview map")).Dispose();
        }

        // Maps › recent maps (the menu item needs a licensed edition; what it runs): the maps
        // shown as main maps, newest first; the one picked shows in the map window again once
        // the user confirms its show-in-map dialog.
        [Fact]
        public async Task RecentMapsShowTheMapPickedAgain()
        {
            var vm = Atlas();
            var earlier = Stored(vm, TileMap("Earlier", Purple, Purple, Purple, Purple));
            var later = Stored(vm, TileMap("Later", Red, Blue, Green, Yellow));
            await program.OnUi(() =>
            {
                QvxApp.MapsManager.GetCurrentMapControlQvx().Zoom = 0;
                MapWindow.ShowInMap(new Selection(earlier), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(f => Centre(f) == Purple, "the earlier map")).Dispose();
            await program.OnUi(() => MapWindow.ShowInMap(new Selection(later), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent));
            (await UntilShown(f => Centre(f) != Purple && Centre(f) != SKColors.White, "the later map")).Dispose();

            List<string> listed = null;
            await program.OnUi(() =>
            {
                Eto.Mac.Forms.UserAnswers.NextMenu(menu =>
                {
                    listed = menu.Items.OfType<ButtonMenuItem>().Select(i => i.Text).ToList();
                    menu.Items.OfType<ButtonMenuItem>().First(i => i.Text == "Earlier").PerformClick();
                });
                Eto.Mac.Forms.UserAnswers.NextDialog(d => d.DefaultButton.PerformClick());
                try
                {
                    QvxApp.MapsManager._ShowRecent();
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                }
            });
            Assert.Equal(new[] { "Later", "Earlier" }, listed.Take(2));
            (await UntilShown(f => Centre(f) == Purple, "the earlier map again")).Dispose();
            await program.OnUi(() => OnSelected(QvxApp.CommandManager.RemoveFromMapCommand, earlier));
            (await UntilShown(f => Centre(f) != Purple, "the later map without the earlier one")).Dispose();
        }

        // A tile map of levels 0 to 2 as base map, zoomed in to level 4 (the toolbar's zoom to a
        // level): the view keeps level 2 and draws its tiles larger. The old tiles stay on screen
        // until the new level's jobs end, so the frame looked at is one drawn after them.
        [Fact]
        public async Task TileMapZoomedInPastItsLastLevelStillShowsItsTiles()
        {
            var map = new MapEx(TileMap("Levels", 0, 2, null, Red, Blue, Green, Yellow), null);
            var world = (WorldGlobeOGL)QvxApp.MapsManager.GetCurrentMapControlQvx();
            bool SouthEast(SKBitmap f) => f.GetPixel(f.Width / 2 + 50, f.Height / 2 + 50) == Yellow;
            await program.OnUi(() =>
            {
                world.Zoom = 0;
                MapWindow.ShowInMap(new Selection(map), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(SouthEast, "the map")).Dispose();
            await program.OnUi(() => world.Zoom = 4);
            await Until(() => world.Layer.Sum(l => l.TilePreparer?.dB4S() ?? 0) == 0);
            await Task.Delay(1000);
            using (var frame = Shown(MapWindow))
                Assert.True(SouthEast(frame));
        }

        // A layer whose hit test waits until the test opens its gate, then finds a waypoint
        // named by the order in which the hit tests began.
        public class GatedLayer : DispatchProxy
        {
            internal readonly List<TaskCompletionSource> Gates = new List<TaskCompletionSource>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == "get_Visible")
                    return true;
                if (method.Name == "UpdateMarksAsync")
                    return Hit((List<IMarkEx>)args[1]);
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }

            async Task Hit(List<IMarkEx> found)
            {
                var gate = new TaskCompletionSource();
                string name;
                lock (Gates)
                {
                    name = "Hit " + Gates.Count;
                    Gates.Add(gate);
                }
                await gate.Task;
                found.Add(new WaypointEx(new Waypoint { Name = name }, null));
            }
        }

        // The mouse rests, moves on and rests again while the first delayed check still waits on
        // a layer: each check reports the objects under its own spot.
        [Fact]
        public async Task DelayedMouseChecksEachReportTheirOwnObjects()
        {
            var world = await program.OnUi(() => Task.FromResult(NewMapControl()));
            try
            {
                var layer = DispatchProxy.Create<IMapRenderer, GatedLayer>();
                var gates = ((GatedLayer)(object)layer).Gates;
                world.Layer.Add(layer);
                var reports = new List<string[]>();
                var mouse = new ObjectsUnderMouse(world);
                mouse.OnFoundObjects += found => { lock (reports) reports.Add(found.OfType<WaypointEx>().Select(w => w.Mark.Name).ToArray()); };

                mouse.CheckDelayed(new Coordinate(47, 11), 5);
                await Until(() => gates.Count == 1);
                mouse.CheckDelayed(new Coordinate(47, 12), 5);
                await Until(() => gates.Count == 2);
                gates[0].SetResult();
                gates[1].SetResult();
                await Until(() => reports.Count == 2);
                Assert.Equal(new[] { new[] { "Hit 0" }, new[] { "Hit 1" } }, reports);
            }
            finally
            {
                await program.OnUi(() => world.Dispose());
            }
        }

        // A tile map of a region (its bounds in the metadata, its tiles at levels 10 to 12 only
        // there) as base map, the view on the region: it draws its tiles, and zoomed in to level
        // 14 the view keeps level 12 and draws them larger.
        [Fact]
        public async Task RegionalTileMapZoomedInPastItsLastLevelStillShowsItsTiles()
        {
            var map = new MapEx(TileMap("Region", 10, 12, new[] { 11.0, 47.0, 11.5, 47.5 }, Red, Blue, Green, Yellow), null);
            var world = (WorldGlobeOGL)QvxApp.MapsManager.GetCurrentMapControlQvx();
            await program.OnUi(() =>
            {
                world.CurrentMapDetail = new LocationArea(47.5, 11, 47, 11.5);
                MapWindow.ShowInMap(new Selection(map), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
            });
            (await UntilShown(f => Centre(f) == Blue, "the region")).Dispose();
            await program.OnUi(() => world.Zoom = 14);
            await Until(() => world.Layer.Sum(l => l.TilePreparer?.dB4S() ?? 0) == 0);
            await Task.Delay(1000);
            Assert.Equal(12, world.Zoom);
            using (var frame = Shown(MapWindow))
                Assert.Equal(Blue, Centre(frame));
        }
    }
}
