/*
 * Exports selections of routes, waypoints and tracks in each format and reads the written files
 * back with the program's readers (GpxManager, KmlManager, VectorMap) or with ZipFile to check
 * what they hold. xUnit creates one instance of the class per test, so each test gets its own
 * temporary folder, and its database is created there on first use through viewmodel ??=. The
 * Export helper builds the format's destination with DbExportWorker.Create, builds its option
 * control and exports on the UI thread; ExportThroughTheDialog goes through the dialog instead.
 * Dispose puts back the export settings that the dialog changes, clears queued answers, closes the
 * database and deletes the folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Export;
using BelviVo.UI;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Xml;
using SkiaSharp;
using SQLite;
using Tests.Start;
using Xunit;
using ZensaLix.Usb;

namespace Tests.Jobs
{
    // The rules of the export dialog and of each format with rules of its own. A format is written
    // as the export dialog writes it once the edition offers it: the destination of the format
    // (DbExportWorker.Create) with its options built, then Export.
    [Collection("Program")]
    public class ExportSendRuleTests : IDisposable
    {
        /// <summary>
        /// The started program shared by the "Program" collection; bodies that touch the UI run
        /// through its OnUi.
        /// </summary>
        readonly ProgramFixture program;
        /// <summary>
        /// Set once per test instance, so no two tests write into the same folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("exportsend-").FullName;
        /// <summary>
        /// Created by the first helper that needs a database; it stays null in a test that never
        /// uses one, which is why Dispose uses ?.
        /// </summary>
        ViewModel viewmodel;
        /// <summary>
        /// The settings object current when the test starts; Dispose installs it again, and one
        /// test sets its Format directly.
        /// </summary>
        readonly MarksExportParameter settings = QvxApp.Settings.MarksExportParameter;

        public ExportSendRuleTests(ProgramFixture program) => this.program = program;

        public void Dispose()
        {
            // Drops any answer a test queued and did not use.
            UserAnswers.Clear();
            // The dialog and the CSV options keep the choice in the settings.
            QvxApp.Settings.MarksExportParameter = settings;
            // The separate-files option is switched off on the restored settings, because the
            // separate-files test turns it on through the dialog's checkbox.
            QvxApp.Settings.MarksExportParameter.EachMarkSeparateFile = false;
            viewmodel?.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The Alps route, created in this test's database, which is opened on the first call.
        /// </summary>
        Task<Selection> Alps() => ExportSendMarks.Routes(viewmodel ??= ExportSendMarks.Database(folder), ("Alps", ExportSendMarks.Alps));

        /// <summary>
        /// One waypoint named Hut with the given symbol, which is null for the default symbol.
        /// </summary>
        Task<Selection> Huts(string symbol) => ExportSendMarks.Waypoints(viewmodel ??= ExportSendMarks.Database(folder),
            new Waypoint { Name = "Hut", Info = "beds", Lat = 47.4, Lon = 11.1, Symbol = symbol });

        Task Export(MarksExportParameter parameter, Selection selection) => program.OnUi(async () =>
        {
            // The filter passed to Create accepts every mark.
            var destination = DbExportWorker.Create(parameter, (m, s, p) => true, selection);
            // The returned control is discarded; only the building of the options matters here.
            destination.GetOptionControl();
            await destination.Export(selection);
        });

        /// <summary>
        /// Reads a GPX stream into a new manager, whose Marks then hold what was read.
        /// </summary>
        static async Task<GpxManager> ReadGpx(Stream stream)
        {
            var reader = new GpxManager();
            await reader.Read(stream);
            return reader;
        }

        [Fact]
        public async Task EachMarkGoesToAFileOfItsOwnNamedAfterIt()
        {
            // Two routes; the dialog is given tours.gpx, but with separate files checked each
            // route goes to a file named after it in the same folder, and no tours.gpx is written.
            await ExportSendMarks.ExportThroughTheDialog(program,
                () => ExportSendMarks.Routes(viewmodel = ExportSendMarks.Database(folder), ("Alps", ExportSendMarks.Alps), ("Lakes", new[] { ("Bregenz", 47.50311, 9.7471), ("Lindau", 47.54612, 9.68431) })),
                Path.Combine(folder, "tours.gpx"), controls =>
                {
                    controls.OfType<OptionPicker<MarksExportFormat>>().Single().SelectedItem = MarksExportFormat.GPX;
                    controls.OfType<CheckBox>().Single(c => c.Text == AppResources.ExportSeparateFiles).Checked = true;
                });

            Assert.False(File.Exists(Path.Combine(folder, "tours.gpx")));
            foreach (var name in new[] { "Alps", "Lakes" })
                using (var stream = File.OpenRead(Path.Combine(folder, name + ".gpx")))
                    Assert.Equal(name, Assert.Single((await ReadGpx(stream)).Marks.OfType<RouteEx>()).Mark.Name);
        }

        [Fact]
        public async Task GarminGpxFitsRoutesToTheDevicesLimitsAndNamesSymbolsAsGarminDoes()
        {
            var routes = Path.Combine(folder, "routes.gpx");
            var huts = Path.Combine(folder, "huts.gpx");
            // Each selection is exported to a file of its own in the device GPX format.
            await Export(new MarksExportParameter { File = routes, Format = MarksExportFormat.GPX_Garmin }, await program.OnUi(Alps));
            await Export(new MarksExportParameter { File = huts, Format = MarksExportFormat.GPX_Garmin }, await program.OnUi(() => Huts("g16a_lodging")));

            // 50 route points, the default limit, and each of the route's stations.
            using (var stream = File.OpenRead(routes))
            {
                var route = Assert.Single((await ReadGpx(stream)).Marks.OfType<RouteEx>());
                // The route's name carries the limits suffix exactly as the format writes it.
                Assert.Equal("Alps-(50, 0)-", route.Mark.Name);
                Assert.Equal(new[] { "Munich", "Garmisch", "Innsbruck" }, route.RWPs.Select(p => p.Name));
            }
            // A plain text search for the symbol in the form the device format writes it.
            Assert.Contains("<sym>Lodging</sym>", File.ReadAllText(huts));
        }

        // The other conversion for the least limits, with no shaping points, keeps each station too
        // where one step of its sampling passes over several: five stations along the lake, room for
        // 4 route points.
        [Fact]
        public async Task GarminConversionWithoutShapingPointsKeepsTheStationsItsStepPassesOver()
        {
            // Five stations along the lake as (name, latitude, longitude), one more than the four
            // route points allowed below.
            var lake = new[] { ("Bregenz", 47.50311, 9.7471), ("Lindau", 47.54612, 9.68431), ("Wasserburg", 47.5667, 9.6333), ("Nonnenhorn", 47.5736, 9.6106), ("Kressbronn", 47.5953, 9.5978) };
            var names = await program.OnUi(async () =>
            {
                var route = (RouteEx)(await ExportSendMarks.Routes(viewmodel ??= ExportSendMarks.Database(folder), ("Lake", lake))).Single();
                // ConvertRoute_oo with a limit of 4 route points; its result still holds all five
                // station names, in their order.
                return ((RouteEx)GarminHelper.ConvertRoute_oo(route, new GpsDeviceLimits { MaxRoutePts = 4 })).RWPs.Select(p => p.Name);
            });
            Assert.Equal(lake.Select(s => s.Item1), names);
        }

        [Fact]
        public async Task TomTomGpxTakesRoutesAloneAndWritesEachAsATrack()
        {
            var file = Path.Combine(folder, "tomtom.gpx");
            var huts = await program.OnUi(() => Huts("g16a_flag"));
            // The routes-only format refuses a waypoint selection with an exception whose message
            // is the TextTomtomRoutesOnly resource, and it leaves no file behind.
            var refused = await Assert.ThrowsAsync<Exception>(() => Export(new MarksExportParameter { File = file, Format = MarksExportFormat.GPX_TomTom }, huts));
            Assert.Equal(AppResources.TextTomtomRoutesOnly, refused.Message);
            Assert.False(File.Exists(file));

            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.GPX_TomTom }, await program.OnUi(Alps));
            using (var stream = File.OpenRead(file))
            {
                var gpx = await ReadGpx(stream);
                var track = Assert.IsType<TrackEx>(Assert.Single(gpx.Marks));
                Assert.Equal("Alps", track.Mark.Name);
                var points = track.Track.SelectMany(s => s).ToList();
                // Item2 is the latitude: rounded to five digits, the track's points are the
                // route's stations in their order.
                Assert.Equal(ExportSendMarks.Alps.Select(s => s.Item2), points.Select(p => Math.Round(p.Lat, 5)));
            }
        }

        [Theory]
        [InlineData(MarksExportFormat.KML, "alps.kml")]
        [InlineData(MarksExportFormat.KMZ, "alps.kmz")]
        public async Task KmlHoldsARouteAsItsLineAndItsStations(MarksExportFormat format, string name)
        {
            var file = Path.Combine(folder, name);
            await Export(new MarksExportParameter { File = file, Format = format }, await program.OnUi(Alps));

            var reader = new KmlManager();
            await reader.ReadKml(file);
            Assert.Null(reader.Error);
            Assert.Equal(new[] { "Alps", "Garmisch", "Innsbruck", "Munich" }, reader.Marks.Select(m => m.Mark.Name).OrderBy(n => n));
            // A KMZ file is a ZIP archive, so it starts with the bytes "PK"; the plain KML file
            // does not.
            Assert.Equal(format == MarksExportFormat.KMZ, File.ReadAllBytes(file).Take(2).SequenceEqual(new byte[] { (byte)'P', (byte)'K' }));
        }

        // A placemark's MultiGeometry with a point beside its line (as Google Earth writes a path
        // with its start) is read as the track of its line.
        [Fact]
        public async Task KmlMultiGeometryWithAPointIsReadAsItsLine()
        {
            var file = Path.Combine(folder, "path.kml");
            // A hand-written placemark whose MultiGeometry holds a Point and a LineString starting
            // at the same coordinates.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><Placemark><name>Path</name><MultiGeometry>"
                + "<Point><coordinates>11.4,47.26,0</coordinates></Point><LineString><coordinates>11.4,47.26,0 11.41,47.27,0</coordinates></LineString></MultiGeometry></Placemark></Document></kml>");

            var reader = new KmlManager();
            await reader.ReadKml(file);
            var track = Assert.IsType<TrackEx>(Assert.Single(reader.Marks));
            Assert.Equal("Path", track.Mark.Name);
            // Only the line's two latitudes are read; the point is not added to the track.
            Assert.Equal(new[] { 47.26, 47.27 }, track.Track.SelectMany(s => s).Select(p => p.Lat));
        }

        // A walk of two points a minute apart, saved with its totals as an import saves a track.
        Task<Selection> Walk() => program.OnUi(async () =>
        {
            viewmodel ??= ExportSendMarks.Database(folder);
            // The track is stored in a Walks table of the test's database.
            var walk = new TrackEx(new Track { Name = "Walk", IdCat = viewmodel.GetOrCreateCategorie("Walks", EnumsConsts.eDatatypes.Track, out _).Id }, viewmodel);
            // Two points 0.001 degrees of longitude apart, at 07:08:09 and 07:09:09 UTC; only the
            // first has Fp set.
            for (int i = 0; i < 2; i++)
                walk.Track.AddPoint(new Trackpoint { Lat = -12.05, Lon = -77.04 + i * 0.001, Datetime = new DateTime(2021, 5, 6, 7, 8 + i, 9, DateTimeKind.Utc), Fp = i == 0 });
            walk.UpdaeStatistik();
            await walk.Save(true);
            // The walk is read back from its table, so the selection holds the stored tracks.
            return new Selection(viewmodel.GetTracks(walk.Mark.IdCat).Select(m => DbHelper.NewMarkEx(m, viewmodel)));
        });

        // GPX times are UTC and say so; a time without its zone is read back as local time.
        [Fact]
        public async Task GpxWritesTrackAndWaypointTimesAsUtc()
        {
            var file = Path.Combine(folder, "walk.gpx");
            var marks = await Walk();
            // A waypoint stamped 07:00 UTC joins the walk in the same export.
            marks.AddRange(await program.OnUi(() => ExportSendMarks.Waypoints(viewmodel, new Waypoint { Name = "Plaza", Lat = -12.046, Lon = -77.043, Datetime = new DateTime(2021, 5, 6, 7, 0, 0, DateTimeKind.Utc) })));
            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.GPX }, marks);
            // The second track point's UTC time is written with the Z suffix.
            Assert.Contains("<time>2021-05-06T07:09:09Z</time>", File.ReadAllText(file));
            Assert.Contains("<time>2021-05-06T07:00:00Z</time>", File.ReadAllText(file));
        }

        [Fact]
        public async Task CsvShowsATrackPointAMinuteInAsOneMinute()
        {
            var file = Path.Combine(folder, "walk.csv");
            // MarkFlags 0 writes no line for the mark itself; each point gets its index and its
            // time, and nothing else.
            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.CSV, MarkFlags = 0, MarkpointFlags = MarkExportFlags.Pos | MarkExportFlags.Time }, await Walk());
            // Blank lines are skipped: the first point shows 0s, and the second, 60 seconds later,
            // shows 1m0s.
            Assert.Equal(new[] { "1;0s", "2;1m0s" }, File.ReadAllLines(file).Where(l => l.Trim() != ""));
        }

        // Each mark's first point starts its segment distances afresh.
        [Fact]
        public async Task CsvMeasuresEachRoutesSegmentsFromItsOwnStart()
        {
            var file = Path.Combine(folder, "tours.csv");
            // Point name, distance of the segment, and plain numbers, over the two routes Alps and
            // Lakes in one file.
            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.CSV, MarkFlags = 0, MarkpointFlags = MarkExportFlags.PointName | MarkExportFlags.PartDist | MarkExportFlags.Values },
                await program.OnUi(() => ExportSendMarks.Routes(viewmodel = ExportSendMarks.Database(folder), ("Alps", ExportSendMarks.Alps), ("Lakes", new[] { ("Bregenz", 47.50311, 9.7471), ("Lindau", 47.54612, 9.68431) }))));
            // Bregenz starts Lakes and Munich starts Alps, so both show a distance of 0.00.
            Assert.Contains("Bregenz;0.00", File.ReadAllLines(file));
            Assert.Contains("Munich;0.00", File.ReadAllLines(file));
        }

        [Fact]
        public async Task CsvWritesTheColumnsChosenInItsOptions()
        {
            var file = Path.Combine(folder, "alps.csv");
            // Values: plain numbers, the coordinate in two columns.
            await Export(new MarksExportParameter
            {
                File = file,
                Format = MarksExportFormat.CSV,
                MarkFlags = MarkExportFlags.Name,
                MarkpointFlags = MarkExportFlags.PointName | MarkExportFlags.Coordinate | MarkExportFlags.Values
            }, await program.OnUi(Alps));

            // First the mark's name line, then the header, then one line per station with its
            // latitude and longitude in two columns.
            Assert.Equal(new[] { "Alps", "Name;Latitude;Longitude", "Munich;48.13743;11.57549", "Garmisch;47.49209;11.09576", "Innsbruck;47.26921;11.4041" },
                File.ReadAllLines(file).Where(l => l != ""));
        }

        // Printing a list (as CSV) leaves the format last chosen for export as it was.
        [Fact]
        public async Task PrintingAListKeepsTheExportFormatChosenLast()
        {
            var file = Path.Combine(folder, "alps.gpx");
            // The format last chosen for export is GPX, set on the captured settings object.
            settings.Format = MarksExportFormat.GPX;
            var alps = await program.OnUi(Alps);
            var printed = false;
            await program.OnUi(() =>
            {
                // The selection is reported as coming from the list control, where Print list
                // applies.
                QvxApp.CommandManager.UpdateAfterSelectionChanged(alps, null, SelectionCreator.ListControl);
                // The answer only notes that the print dialog was shown.
                UserAnswers.NextDialog(d => printed = true);
                QvxApp.CommandManager.PrintListCommand.Execute();
            });
            // The test polls from outside the UI thread for up to 100 × 100 ms, that is 10
            // seconds.
            for (var i = 0; i < 100 && !printed; i++)
                await Task.Delay(100);

            // The dialog is left as it opens, so the file at the chosen path is written only if
            // the format is still GPX.
            await ExportSendMarks.ExportThroughTheDialog(program, () => Task.FromResult(alps), file, controls => { });

            Assert.True(File.Exists(file));
        }

        [Fact]
        public async Task QmpPackageHoldsTheSelectionAsOneGpx()
        {
            var file = Path.Combine(folder, "huts.qmp");
            // The package is exported in the QMP format.
            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.QMP }, await program.OnUi(() => Huts("g16a_lodging")));

            using (var zip = ZipFile.OpenRead(file))
            {
                // The package holds a single entry, a GPX file named after the package.
                var entry = Assert.Single(zip.Entries);
                Assert.Equal("huts.gpx", entry.FullName);
                using (var stream = entry.Open())
                    Assert.Equal("Hut", Assert.Single((await ReadGpx(stream)).Marks).Mark.Name);
            }
        }

        [Fact]
        public async Task CyterixMapReplacesTheFileAndShowsWaypointsWithTheirSymbol()
        {
            // The waypoint's symbol is an image of the user's own.
            var icon = Path.Combine(folder, "hut.png");
            // A 16 by 16 red PNG serves as the waypoint's own symbol; Huts is given its path.
            using (var bitmap = new SKBitmap(16, 16))
            {
                bitmap.Erase(SKColors.Red);
                using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(icon, png.ToArray());
            }
            var file = Path.Combine(folder, "huts.cyterix");
            // A text file already stands at the target path; the export replaces it, since the map
            // then opens as a SQLite database.
            File.WriteAllText(file, "an older file of that name");

            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.CYTERIX }, await program.OnUi(() => Huts(icon)));

            using (var map = new VectorMap(new SQLiteConnectionEx(file)))
            {
                map.OpenForRead();
                var poi = Assert.Single(map.GetPoisByLabel("Hut"));
                // The point of interest keeps the waypoint's latitude to four decimals.
                Assert.Equal(47.4, poi.Lat, 4);
                var theme = new RenderThemeEx(map.GetAllStyles());
                // The render theme is looked up under huts, the file's base name.
                theme.SetRenderTheme(map.GetRenderTheme("huts", true));
                // The centre pixel of the stored icon is the symbol's red.
                using (var image = SKBitmap.Decode(theme.GetStyleIconPoi(poi)))
                    Assert.Equal(SKColors.Red, image.GetPixel(image.Width / 2, image.Height / 2));
            }
        }

        // The program's own symbols are not in the sources: a waypoint with the default symbol goes
        // in with a blank image of the symbol's size (24 pixels at size 100).
        [Fact]
        public async Task CyterixMapTakesWaypointsWithTheDefaultSymbol()
        {
            var file = Path.Combine(folder, "huts.cyterix");
            // A null symbol means the waypoint has the default symbol.
            await Export(new MarksExportParameter { File = file, Format = MarksExportFormat.CYTERIX }, await program.OnUi(() => Huts(null)));

            using (var map = new VectorMap(new SQLiteConnectionEx(file)))
            {
                map.OpenForRead();
                var poi = Assert.Single(map.GetPoisByLabel("Hut"));
                var theme = new RenderThemeEx(map.GetAllStyles());
                theme.SetRenderTheme(map.GetRenderTheme("huts", true));
                using (var image = SKBitmap.Decode(theme.GetStyleIconPoi(poi)))
                    Assert.Equal((24, 24, (byte)0), (image.Width, image.Height, image.GetPixel(12, 12).Alpha));
            }
        }
    }
}
