using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.RenderControls;
using BelviVo.UI.Map;
using BelviVo.UI.Maps;
using Eto.Forms;
using Eto.Mac.Forms;
using CoreGraphics;
using kG;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal;
using SkiaSharp;
using SylaNor.Maps;
using SylaNor.Maps.Source;
using SylaNor.Maps.World;
using Tests.Start;
using Xunit;
using InternalLayer = LanraVia.Db.EnumsConsts.InternalLayer;

namespace Tests.Jobs
{
    // The map view's overlay layers: the program's own "more" layers (grid, day/night terminator,
    // weather icons), which the map's More button adds to the view and removes from it, and the
    // online POI layer of the online maps database (its default category: petrol stations).
    // The grid is shown in the map window; the others reach the map view as in MapViewTests:
    // the map control over the program's native GL view, sized as a map window, starting with
    // the empty world as MapControlWithToolbar.Init starts it; the layers' tiles are made by
    // their tile preparers.
    [Collection("Program")]
    public class MapLayersTests
    {
        readonly ProgramFixture program;

        public MapLayersTests(ProgramFixture program) => this.program = program;

        static async Task<(WorldGlobeOGL, WorldMapControl)> NewMapView()
        {
            var world = new WorldGlobeOGL(new MacCocoaOpenGLView(null, 0) { Frame = new CGRect(0, 0, 512, 256) });
            var view = new WorldMapControl(world);
            await view.AddMark(StandardMaps.EmptyWorld);
            return (world, view);
        }

        // What the render loop does once the view shows the tile: every layer gets it to
        // prepare; then waits for the layer's tile preparer.
        static async Task<RasterImage> PrepareTile(WorldGlobeOGL world, IMapRenderer layer, LocationArea tile = null)
        {
            tile = tile ?? world.Layer.Basemap.GetTileAreas().First();
            foreach (var l in world.Layer)
                l.TilePreparer?.yB4E(new Dictionary<string, LocationArea> { { tile.LevelKey, tile } });
            var until = DateTime.UtcNow.AddSeconds(30);
            while (layer.TilePreparer.dB4S() > 0 && DateTime.UtcNow < until)
                await Task.Delay(50);
            return layer.TilePreparer.EB47(tile.LevelKey);
        }

        // The internal layers that the More button's second popup offers (MoreLayer's list; the
        // popup menu itself is not reachable headless).
        static List<IMarkEx> InternalMoreLayers => (List<IMarkEx>)typeof(MoreLayer).GetProperty("Internal", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        // A host that the program's code names, stood in for by the tests' server: each request
        // is recorded and answered with the body given, or fails as without network.
        sealed class StandIn : IDisposable
        {
            readonly string host;
            public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

            public StandIn(string host, string answer)
            {
                this.host = host;
                TestServer.Instance.Hosts[host] = request =>
                {
                    Requests.Enqueue(request.RequestUri.ToString());
                    if (answer == null)
                        throw new HttpRequestException("No network here: " + host);
                    return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer), RequestMessage = request };
                };
            }

            public void Dispose() => TestServer.Instance.Hosts.TryRemove(host, out _);
        }

        // The map window's More button: its menu of the internal layers, the item of the layer
        // clicked (the button's handler: headless, the toolbar lays its buttons out only when
        // it is resized).
        Task ClickMore(IMarkEx item) => program.OnUi(() =>
        {
            UserAnswers.NextMenu(menu => menu.Items.OfType<CheckMenuItem>().Single(i => i.Text == item.Mark.Name).PerformClick());
            try
            {
                typeof(MapControlWithToolbar).GetMethod("More_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(QvxApp.MapsManager.Active, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                UserAnswers.Clear();
            }
        });

        [Fact]
        public async Task GridFromTheMoreButtonIsDrawnInTheMapWindow()
        {
            var grid = InternalMoreLayers.Single(m => StandardMaps.IsInternalLayer(m.Mark, InternalLayer.MapGrid));
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            await program.OnUi(() => world.CurrentMapDetail = LocationArea.World);
            Assert.Null(world.Layer.FindLayer(grid));
            await ClickMore(grid);
            var layer = Assert.IsType<MapGrid>(world.Layer.FindLayer(grid));

            // The whole world in view: the degree grid of 30 degrees; the 30th parallel, at a
            // 15th meridian, drawn over the map above and below it.
            bool Parallel(SKBitmap f)
            {
                float degree = (float)(1 / world.ResolutionDegreePerPixel);
                int x = (int)(f.Width / 2 + 15 * degree), y = (int)(f.Height / 2 - 30 * degree);
                return f.GetPixel(x, y) != f.GetPixel(x, y - 8) && f.GetPixel(x, y - 8) == f.GetPixel(x, y + 8);
            }
            (await MapViewTests.UntilShown(Parallel, "the grid")).Dispose();

            // The menu item removes the layer the view has.
            await ClickMore(grid);
            Assert.DoesNotContain(layer, world.Layer);
            (await MapViewTests.UntilShown(f => !Parallel(f), "the map without the grid")).Dispose();
        }

        [Fact]
        public async Task DayNightTerminatorFromTheMoreButtonDrawsTheTerminatorIntoItsTile()
        {
            var terminator = InternalMoreLayers.Single(m => StandardMaps.IsInternalLayer(m.Mark, InternalLayer.DayNightTerminator));
            await program.OnUi(async () =>
            {
                var (world, view) = await NewMapView();
                try
                {
                    await view.AddMark(terminator);
                    var layer = Assert.IsType<DayNightTerminator>(world.Layer.FindLayer(terminator));
                    var image = await PrepareTile(world, layer);
                    Assert.NotNull(image);

                    // The whole world in one 256-pixel tile: the line between day and night of
                    // now, black, and nothing away from it. The line is 1 pixel wide: where it runs
                    // along a pixel's edge (or the tile's, at the poles near an equinox) it covers
                    // a pixel only half.
                    var line = global::LanraVia.Geo.Astro.DayNightTerminator.CalcTerminator(DateTime.UtcNow, out _, out _)
                        .Select(c => (X: (c.Longitude + 180) / 360 * 256, Y: (90 - c.Latitude) / 180 * 256)).ToList();
                    using (var bmp = SKBitmap.Decode(image.ToBytes("png")))
                    {
                        foreach (var (x, y) in new[] { line[60], line[180], line[300] })
                        {
                            var near = from dx in Enumerable.Range(-2, 5) from dy in Enumerable.Range(-2, 5)
                                       select bmp.GetPixel(Math.Clamp((int)x + dx, 0, 255), Math.Clamp((int)y + dy, 0, 255));
                            Assert.Contains(near, p => p.Alpha > 64 && p.Red < 60 && p.Green < 60 && p.Blue < 60);
                        }
                        for (int x = 8; x < 256; x += 16)
                            for (int y = 8; y < 256; y += 16)
                                if (Enumerable.Range(1, line.Count - 1).All(i => Distance(line[i - 1], line[i], x, y) > 8))
                                    Assert.Equal(0, bmp.GetPixel(x, y).Alpha);
                    }
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        // A point's distance in pixels from the line between a and b.
        static double Distance((double X, double Y) a, (double X, double Y) b, double x, double y)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            var t = Math.Clamp(((x - a.X) * dx + (y - a.Y) * dy) / Math.Max(dx * dx + dy * dy, 1e-9), 0, 1);
            return Math.Sqrt(Math.Pow(a.X + t * dx - x, 2) + Math.Pow(a.Y + t * dy - y, 2));
        }

        const string Forecast = @"<weatherdata>
  <location><name>Karlsruhe</name><country>DE</country></location>
  <forecast>
    <time from=""2030-06-01T12:00:00"" to=""2030-06-01T15:00:00"">
      <symbol number=""800"" name=""clear sky"" var=""01d"" />
      <temperature unit=""celsius"" value=""21.4"" min=""19.2"" max=""21.4"" />
      <pressure unit=""hPa"" value=""1018"" />
      <humidity value=""40"" unit=""%"" />
    </time>
  </forecast>
</weatherdata>";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task WeatherIconsFromTheMoreButtonAskTheWeatherServiceForEachTileAndShowItsAnswer(bool answered)
        {
            // The More button's drawing with the weather icons' flags.
            var weather = QvxApp.OemConfig.Maps.Single(m => m?.Mark != null && StandardMaps.IsInternalLayer(m.Mark, InternalLayer.OnlineWeatherIcons));
            using var service = new StandIn("api.openweathermap.org", answered ? Forecast : null);
            await program.OnUi(async () =>
            {
                var (world, view) = await NewMapView();
                try
                {
                    await view.AddMark(weather);
                    var layer = Assert.IsType<WeatherIconsLayer>(world.Layer.FindLayer(weather));
                    var tile = new LocationArea(49.5, 8.0, 48.5, 9.0) { Level = 9 };
                    await PrepareTile(world, layer, tile);

                    // One question a tile: the weather near its centre.
                    var request = Assert.Single(service.Requests);
                    Assert.StartsWith("https://api.openweathermap.org/data/2.5/forecast?lat=", request);
                    Assert.Contains("&cnt=5&units=metric&mode=xml", request);
                    var query = System.Web.HttpUtility.ParseQueryString(new Uri(request).Query);
                    Assert.InRange(double.Parse(query["lat"], System.Globalization.CultureInfo.InvariantCulture), 48.83, 49.17);
                    Assert.InRange(double.Parse(query["lon"], System.Globalization.CultureInfo.InvariantCulture), 8.33, 8.67);

                    // The answer's place there, with its forecast and the forecast's icon;
                    // without one, nothing.
                    var shown = new List<IMarkEx>();
                    layer.RenderObjectsWorld.OfType<MapmarksRendererWorld>().Single().CollectMarksAtPoint(LocationArea.World, shown);
                    if (!answered)
                    {
                        Assert.Empty(shown);
                        return;
                    }
                    var place = (Waypoint)Assert.Single(shown).Mark;
                    Assert.Equal("Karlsruhe DE", place.Name);
                    Assert.Equal("https://openweathermap.org/img/w/01d.png", place.Symbol);
                    Assert.Contains("19/21°C, 1018hPa, 40%", place.Info);
                    Assert.Equal(double.Parse(query["lat"], System.Globalization.CultureInfo.InvariantCulture), place.Lat, 0.00001);
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        // The epidemic drawing's layer (a drawing of its name, here with a line across the world):
        // the day's report from the university's repository, one marker a country, at the middle
        // of the country.
        [Fact]
        public async Task EpidemicLayerPutsEachCountrysMarkerInThatCountry()
        {
            using var repository = new StandIn("raw.githubusercontent.com", @"Province/State,Country/Region,Last_Update,Confirmed,Deaths,Recovered,Latitude,Longitude
,Russia,2020-04-25T00:00:00,74588,681,6250,61.524,105.3188
,US,2020-04-25T00:00:00,938154,53755,100372,37.0902,-95.7129");
            var line = new Segment();
            line.Add(new Trackpoint { Lat = 60, Lon = -120 });
            line.Add(new Trackpoint { Lat = 60, Lon = 100 });
            var drawing = new DrawingEx(new Drawing { Name = "Epi-demic (Johns Hopkins)" }, null) { DREs = new List<DrawingEntity> { new DrawingEntity { Segment = line } } };
            await program.OnUi(async () =>
            {
                var (world, view) = await NewMapView();
                try
                {
                    await view.AddMark(drawing);
                    var layer = Assert.IsType<SylaNor.Maps.Source.Covid19.GlobalCasesLayer>(world.Layer.FindLayer(drawing));
                    await PrepareTile(world, layer);
                    var markers = layer.RenderObjectsWorld.OfType<MapmarksRendererWorld>().Single();
                    var until = DateTime.UtcNow.AddSeconds(30);
                    while (markers.Count < 2 && DateTime.UtcNow < until)
                        await Task.Delay(50);

                    var inRussia = new List<IMarkEx>();
                    markers.CollectMarksAtPoint(new LocationArea(81.9, 27.3, 41.2, 180.0), inRussia);
                    Assert.Equal("Russia", ((SylaNor.Maps.Source.Covid19.CovidData)Assert.Single(inRussia).Mark).CountryRegions);
                    var inUs = new List<IMarkEx>();
                    markers.CollectMarksAtPoint(new LocationArea(49.4, -124.8, 24.5, -66.9), inUs);
                    Assert.Equal("US", ((SylaNor.Maps.Source.Covid19.CovidData)Assert.Single(inUs).Mark).CountryRegions);
                }
                finally
                {
                    world.Dispose();
                }
            });
        }

        [Fact]
        public async Task OnlinePoiMapAsksOverpassForItsPetrolStationsAndShowsThem()
        {
            using var overpass = new StandIn("lz4.overpass-api.de", @"<osm version=""0.6"">
  <node id=""1"" lat=""49.01"" lon=""8.41""><tag k=""amenity"" v=""fuel"" /><tag k=""name"" v=""Tankstelle Süd"" /></node>
</osm>");
            await program.OnUi(async () =>
            {
                // The OSM POI map as the online maps database holds it, shown in the map as the
                // explorer shows a map.
                var db = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.Pois);
                var map = new MapEx((MapItem)db.FindFirstMark(OsmPoisOverpass.Map.Name, EnumsConsts.eDatatypes.Map), db);
                var (world, view) = await NewMapView();
                try
                {
                    await view.AddMark(map);
                    var layer = Assert.IsType<OnlinePoisLayer>(world.Layer.FindLayer(map));
                    Assert.Equal(new[] { "Petrol" }, map.VisiblePoiCategories.Select(c => c.Key));
                    await PrepareTile(world, layer, new LocationArea(49.5, 8.0, 48.5, 9.0) { Level = 9 });

                    // The petrol stations of the 10-degree square around the tile.
                    var request = Assert.Single(overpass.Requests);
                    Assert.Equal("https://lz4.overpass-api.de/api/interpreter?data=(way[amenity=fuel](40.00000,0.00000,50.00000,10.00000);node[amenity=fuel](40.00000,0.00000,50.00000,10.00000);relation[amenity=fuel](40.00000,0.00000,50.00000,10.00000););out center;", request);

                    // The station the answer names, where the mouse finds it.
                    var hits = new List<IMarkEx>();
                    await layer.UpdateMarksAsync(new LocationArea(49.02, 8.40, 49.00, 8.42), hits);
                    var station = (PoiMark)Assert.Single(hits).Mark;
                    Assert.Equal("Tankstelle Süd", station.Name);
                    Assert.Equal("amenity=fuel", station.Symbol);
                    Assert.Equal(49.01, station.Lat, 5);
                    Assert.Equal(8.41, station.Lon, 5);
                }
                finally
                {
                    world.Dispose();
                }
            });
        }
    }
}
