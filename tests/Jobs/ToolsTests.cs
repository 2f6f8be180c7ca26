using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Import;
using BelviVo.QmvrCompiler;
using BelviVo.Renderthemes;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer.Dialogs;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia.Db;
using LanraVia.Dems;
using LanraVia.Exif;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Cyterix;
using LanraVia.Xy;
using SkiaSharp;
using SylaNor.Maps.Export;
using SQLite;
using Xunit;
using Tests.Start;

namespace Tests.Jobs
{
    // The Tools menu's jobs. The menu itself is not shown unlicensed (its tier lacks OnlyQvNotEr):
    // the tests call the handlers its items run, in the started program.
    [Collection("Program")]
    public class ToolsTests : IDisposable
    {
        readonly ProgramFixture program;
        readonly string dir = Directory.CreateTempSubdirectory("tools-").FullName;

        public ToolsTests(ProgramFixture program) => this.program = program;

        public void Dispose()
        {
            UserAnswers.Clear();
            Directory.Delete(dir, true);
        }

        // What the user does in a modal dialog whose work goes on while it is shown: the program's
        // loop runs until the work shows its end (or the dialog closes by itself).
        static void WaitIn(Window dialog, Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (dialog.Visible && !done() && DateTime.UtcNow < until)
            {
                Application.Instance.RunIteration();
                Thread.Sleep(10);
            }
        }

        static T Find<T>(Window window) where T : Control => window.Children.OfType<T>().First();

        string Write(string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // The databases folder as a selection, where the imports create their databases.
        static Selection DatabasesFolder => new Selection(DbHelper.NewMarkEx(new FolderItem { Source = global::BelviVo.Database.ConnectionManager.RootConnection.Source }, null, QvxApp.DatabaseFactory, null));

        const string Gpx = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<gpx version=""1.1"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/1"">
  <wpt lat=""47.25"" lon=""11.4""><ele>1800</ele><name>Hut</name></wpt>
  <rte><name>Ascent</name><rtept lat=""47.25"" lon=""11.4"" /><rtept lat=""47.26"" lon=""11.41"" /></rte>
  <trk><name>Walk</name><trkseg>
    <trkpt lat=""47.25"" lon=""11.4""><time>2020-06-01T08:00:00Z</time></trkpt>
    <trkpt lat=""47.251"" lon=""11.401""><time>2020-06-01T08:01:00Z</time></trkpt>
    <trkpt lat=""47.252"" lon=""11.402""><time>2020-06-01T08:02:00Z</time></trkpt>
  </trkseg></trk>
</gpx>";

        [Fact]
        public async Task ImportPackagesCopiesADatabaseIntoTheDatabasesFolder()
        {
            var source = Path.Combine(dir, "Hiking" + FileFormats.ERR_FILE_FORMAT);
            string result = null;
            await program.OnUi(async () =>
            {
                // The database to import, made outside the program's open databases.
                var vm = new ViewModel(new SQLiteConnectionEx(source), source, "Hiking", EnumsConsts.eDatatypes.None);
                await DbHelper.NewMarkEx(new Waypoint { Name = "Hut", IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 47.25, Lon = 11.4 }, vm).Save(true);
                vm.Dispose();

                // Nothing is selected in the explorer: the databases folder is the destination.
                QvxApp.CommandManager.UpdateAfterSelectionChanged(Selection.Empty, null, SelectionCreator.TreegridView);
                UserAnswers.NextFile(source);
                UserAnswers.NextDialog(d =>
                {
                    var text = Find<TextBoxReadonly>(d);
                    WaitIn(d, () => !string.IsNullOrEmpty(text.Text));
                    result = text.Text;
                });
                await ImportDialogs.ImportDbs();
            });

            var copy = Path.Combine(QvxApp.DbRoot, Path.GetFileName(source));
            Assert.Contains("Hiking", result);
            var imported = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == copy);
            Assert.Equal("Hut", Assert.Single(imported.GetWaypoints()).Name);
        }
    
        // Import accounts opens the account dialog with its import pages. The earlier program's
        // account cannot be read here (HelperQv7.IsAvailable says why), and licences are imported
        // only into an account that the licence server verified, which its stand-in never does.
        [Fact]
        public async Task ImportAccountsOffersTheImportPagesAndImportsNothingUnverified()
        {
            string[] pages = null, legacy = null;
            bool manualImport = true, legacyImport = true;
            await program.OnUi(async () =>
            {
                UserAnswers.NextDialog(d =>
                {
                    var tabs = d.Children.OfType<LazyTabControl>().Single();
                    pages = tabs.Pages.Select(p => p.Text).ToArray();
                    tabs.SelectedIndex = 2;
                    manualImport = ((Container)tabs.Pages[2].Content).Children.OfType<Button>().Single(b => b.Text == AppResources.AccountImportLic).Enabled;
                    tabs.SelectedIndex = 3;
                    var page = (Container)tabs.Pages[3].Content;
                    page.Children.OfType<Button>().Single(b => b.Text == AppResources.AccountReadLic7).PerformClick();
                    legacy = page.Children.OfType<Label>().Select(l => l.Text).ToArray();
                    legacyImport = page.Children.OfType<Button>().Single(b => b.Text == AppResources.AccountImportLic).Enabled;
                    d.AbortButton.PerformClick();
                });
                await ImportDialogs.ImportAccountsView();
            });

            Assert.Equal(new[] { AppResources.AccountManualImport, kG.lyn.QeBC(135004) }, pages.Skip(2).Take(2));
            Assert.False(global::BelviVo.HelperQv7.IsAvailable(out var why));
            Assert.Contains(why, legacy);
            Assert.False(manualImport);
            Assert.False(legacyImport);
            Assert.Empty(QvxApp.AccountManager.GXT().Modules);
            Assert.Same(QvxApp.OemConfig.None, QvxApp.ActualVersion);
        }

        // Import data, behind the licence check (ImportManager.ImportFile's alwaysallow): the file's
        // marks go into a new database named after the file, as ImportDialogs.ImportFiles does with
        // the databases folder as its destination.
        [Fact]
        public async Task ImportDataReadsAGpxFileIntoANewDatabaseNamedAfterIt()
        {
            var gpx = Write("Tour.gpx", Gpx);
            await program.OnUi(async () =>
            {
                var factory = new ImportManager(null);
                Assert.True(await factory.ImportFile(gpx, EnumsConsts.eDatatypes.Devicegps, null, null, true));
                Assert.NotNull(factory.CreateNewMarkEx(gpx, DatabasesFolder, null));
            });

            var db = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == Path.Combine(QvxApp.DbRoot, "Tour.gpx" + FileFormats.ERR_FILE_FORMAT));
            var hut = Assert.Single(db.GetWaypoints());
            Assert.Equal("Hut", hut.Name);
            Assert.Equal("Tour.gpx", hut.Source);
            Assert.Equal("Ascent", Assert.Single(db.GetRoutes()).Name);
            var walk = new TrackEx(Assert.Single(db.GetTracks()), db);
            Assert.Equal(3, walk.Track.CountPoints);
        }

        // A walk of 2,627.9 m in 30 min (lengths by the program's sphere, radius 6,367 km), climbing
        // 40 m and descending 34.5 m.
        const string Walk = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<gpx version=""1.1"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/1""><trk><name>Ridge</name><trkseg>
  <trkpt lat=""47.25"" lon=""11.4""><ele>1000</ele><time>2020-06-01T08:00:00Z</time></trkpt>
  <trkpt lat=""47.254"" lon=""11.405""><ele>1012.5</ele><time>2020-06-01T08:05:00Z</time></trkpt>
  <trkpt lat=""47.26"" lon=""11.408""><ele>1040</ele><time>2020-06-01T08:12:00Z</time></trkpt>
  <trkpt lat=""47.265"" lon=""11.402""><ele>1033</ele><time>2020-06-01T08:20:00Z</time></trkpt>
  <trkpt lat=""47.262"" lon=""11.395""><ele>1005.5</ele><time>2020-06-01T08:30:00Z</time></trkpt>
</trkseg></trk></gpx>";

        // The walk imported into a database of its own and shown in the explorer's details, the
        // track tab chosen.
        async Task<(TabControl, TrackEx)> ShowImportedWalk(string name, string walk = Walk)
        {
            var gpx = Write(name + ".gpx", walk);
            var factory = new ImportManager(null);
            Assert.True(await factory.ImportFile(gpx, EnumsConsts.eDatatypes.Devicegps, null, null, true));
            Assert.NotNull(factory.CreateNewMarkEx(gpx, DatabasesFolder, null));
            var db = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == Path.Combine(QvxApp.DbRoot, name + ".gpx" + FileFormats.ERR_FILE_FORMAT));
            var details = QvxApp.XplorerManager.Active.DetailsControl;
            var track = new TrackEx(Assert.Single(db.GetTracks()), db);
            await details.ShowDetails(new Selection(track));
            var tabs = details.Children.OfType<TabControl>().First();
            tabs.SelectedPage = tabs.Pages.OfType<global::BelviVo.UI.Xplorer.TrackDetailsControl>().Single();
            return (tabs, track);
        }

        // The track's summary gives its average speed in km/h: 2,627.9 m in 1,800 s is 5.26 km/h.
        [Fact]
        public async Task ImportedTrackDetailsShowItsAverageSpeed()
        {
            await program.OnUi(async () =>
            {
                var summary = (await ShowImportedWalk("Average")).Item1.SelectedPage.Children.OfType<Label>().First().Text;
                Assert.Contains(" 2.63km ", summary);
                Assert.Contains(" " + Units.ToStringSpeed(5.26) + " 40m 34.5m", summary);
            });
        }

        // The Diagram tab's sums of the climb and of the descent (its options' Y axis) are in metres
        // as its altitude: the walk's 40 m up, drawn 340 by 260 px (a panel of 400 by 300 px),
        // labelled every 10 m, the cursor on its last point at 2.63 km and 40 m.
        [Fact]
        public async Task ImportedTrackDiagramOfItsClimbLabelsItsMetres()
        {
            await program.OnUi(async () =>
            {
                var (_, track) = await ShowImportedWalk("Climb");
                var diagram = new Diagram(60, 340, 260, 40);
                var up = Curve.CreateCurves(new Selection(track), XAxisMode.distance, YAxisMode.cumaltsup, true).Single();
                Assert.Equal(new[] { "-10", "0", "10", "20", "30", "40", "50" }, diagram.GetLabelsY(up).Skip(1).Select(l => l.Label));
                Assert.StartsWith("2.63km / 40m", diagram.GetCurvePointInfoIndex(up, 4).ToString());
            });
        }

        // The Diagram tab's heart rate (its options' Y axis) is labelled in beats: the walk at 120
        // a minute, labelled every 20, the cursor on its last point at 2.63 km and 120.
        [Fact]
        public async Task ImportedTrackDiagramOfItsHeartRateLabelsItsBeats()
        {
            await program.OnUi(async () =>
            {
                var hr = Walk.Replace("</time></trkpt>", "</time><extensions><TrackPointExtension><hr>120</hr></TrackPointExtension></extensions></trkpt>");
                var (_, track) = await ShowImportedWalk("Heart", hr);
                var diagram = new Diagram(60, 340, 260, 40);
                var beats = Curve.CreateCurves(new Selection(track), XAxisMode.distance, YAxisMode.heartbeats, true).Single();
                Assert.Equal(new[] { "0", "20", "40", "60", "80", "100", "120", "140" }, diagram.GetLabelsY(beats).Skip(1).Select(l => l.Label));
                Assert.StartsWith("2.63km / 120", diagram.GetCurvePointInfoIndex(beats, 4).ToString());
            });
        }

        // A point that carries its own diagram (a country of the epidemic layer) keeps its size on
        // the map when its curves are made for the Diagram tab.
        [Fact]
        public void DiagramOfAPointsOwnCurvesKeepsThePointsSize()
        {
            var cases = new Segment();
            cases.Add(new Trackpoint { Datetime = new DateTime(2020, 4, 24, 0, 0, 0, DateTimeKind.Utc), Pos = 68622 });
            cases.Add(new Trackpoint { Datetime = new DateTime(2020, 4, 25, 0, 0, 0, DateTimeKind.Utc), Pos = 74588 });
            var country = new WaypointEx(new Waypoint { Name = "Russia", Size1 = 120 })
            {
                MoreData = new MoreData { XYData = new List<CurveData> { new CurveData { Data = cases, Name = "Confirmed Cases" } }, XYSettings = new DiagranSettings { XAxisMode = XAxisMode.Day, YAxisMode = YAxisMode.Default } }
            };
            Assert.Single(Curve.CreateCurves(country));
            Assert.Equal(120, ((Waypoint)country.Mark).Size1);
        }

        // The Diagram tab over time (its options' X axis) gives the times of day in the user's
        // zone, as the track's summary: the walk from 08:00 UTC starts at 10:00 in Vienna in June.
        [Fact]
        public async Task ImportedTrackDiagramOverTimeShowsLocalTimes()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Vienna");
            TimeZoneInfo.ClearCachedData();
            try
            {
                await program.OnUi(async () =>
                {
                    var (tabs, track) = await ShowImportedWalk("Clock");
                    Assert.Contains(" 10:00:00", tabs.SelectedPage.Children.OfType<Label>().First().Text);
                    var time = Curve.CreateCurves(new Selection(track), XAxisMode.time, YAxisMode.altitude, true).Single();
                    Assert.Equal("10:00", new Diagram(60, 340, 260, 40).GetLabelsX(time)[1].Label);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        // The Diagram tab's counts on a log scale (its options' Y axis) are drawn where the cursor
        // and the axis labels put them: the walk's fifth point, count 5, at ln 5 of the ln 100 that
        // the 260 px span, 90.9 px up.
        [Fact]
        public async Task ImportedTrackDiagramOfCountsOnALogScaleDrawsThemWhereItsCursorIs()
        {
            await program.OnUi(async () =>
            {
                var (_, track) = await ShowImportedWalk("LogCounts");
                var diagram = new Diagram(60, 340, 260, 40);
                var counts = Curve.CreateCurves(new Selection(track), XAxisMode.distance, YAxisMode.CountsLog, true).Single();
                Assert.Equal(90.9, diagram.GetCurvePointInfoIndex(counts, 4).UiY, 1);
                Assert.Equal(90.9, diagram.GetCurvePoints(counts)[1, 4], 1);
            });
        }

        // The Track tab's Calc speed/course gives each point the speed from the one before it:
        // 582.9 m in 5 min is 7.0 km/h, 704.1 m in 7 min 6.0, 716.6 m in 8 min 5.4, 624.3 m in 10
        // min 3.7. The details' save stores them in the track's database.
        [Fact]
        public async Task CalcSpeedCourseGivesAnImportedTrackItsSpeeds()
        {
            await program.OnUi(async () =>
            {
                var (tabs, track) = await ShowImportedWalk("Speeds");
                var points = track.Track.AllJoined();
                tabs.SelectedPage.Children.OfType<Button>().Single(b => b.Text == AppResources.CalcSpeedCourse).PerformClick();
                for (var i = 0; i < 100 && points.All(p => p.Speed == 0); i++)
                    await Task.Delay(50);
                Assert.Equal(new[] { 0, 7.0, 6.0, 5.4, 3.7 }, points.Select(p => Math.Round(p.Speed, 1)));
                var stored = () => track.Viewmodel.GetTrackPoints(track.Mark).Select(p => Math.Round(p.Speed, 1));
                for (var i = 0; i < 100 && stored().All(s => s == 0); i++)
                    await Task.Delay(50);
                Assert.Equal(new[] { 0, 7.0, 6.0, 5.4, 3.7 }, stored());
            });
        }

        // The Track tab's Revert of the walk cut in two segments after its third point: the track
        // runs from its last point to its first, its later segment first, and keeps its 2,627.9 m.
        [Fact]
        public async Task RevertOfATrackOfTwoSegmentsKeepsItsLength()
        {
            await program.OnUi(async () =>
            {
                var (tabs, track) = await ShowImportedWalk("Reverted", Walk.Replace("<trkpt lat=\"47.265\"", "</trkseg><trkseg><trkpt lat=\"47.265\""));
                tabs.SelectedPage.Children.OfType<Button>().Single(b => b.Text == AppResources.TrackRevert).PerformClick();
                var stored = () => track.Viewmodel.GetTrackPoints(track.Mark);
                for (var i = 0; i < 100 && stored()[0].Lat != 47.262; i++)
                    await Task.Delay(50);
                Assert.Equal(new[] { (47.262, true), (47.265, false), (47.26, true), (47.254, false), (47.25, false) }, stored().Select(p => (p.Lat, p.Fp)));
                Assert.Equal(2627.9, Math.Round(track.Viewmodel.GetTrack(track.Mark.Id).LengthMeters, 1));
            });
        }

        // Revert of the walk in three segments, its third point one alone: that point still starts
        // a segment of its own, between the two others.
        [Fact]
        public async Task RevertKeepsASegmentOfOnePointApart()
        {
            await program.OnUi(async () =>
            {
                var walk = Walk.Replace("<trkpt lat=\"47.26\"", "</trkseg><trkseg><trkpt lat=\"47.26\"").Replace("<trkpt lat=\"47.265\"", "</trkseg><trkseg><trkpt lat=\"47.265\"");
                var (tabs, track) = await ShowImportedWalk("RevertedPoint", walk);
                tabs.SelectedPage.Children.OfType<Button>().Single(b => b.Text == AppResources.TrackRevert).PerformClick();
                var stored = () => track.Viewmodel.GetTrackPoints(track.Mark);
                for (var i = 0; i < 100 && stored()[0].Lat != 47.262; i++)
                    await Task.Delay(50);
                Assert.Equal(new[] { true, false, true, true, false }, stored().Select(p => p.Fp));
            });
        }

        // The elevation model of the file, stored as a map in a new database of the user's.
        static ViewModel StoreRelief(string file)
        {
            var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Relief" + Guid.NewGuid().ToString("N") + ".qvf"));
            var map = SylaNor.Maps.Source.MapSourceFactory.ImportMap(file, (m, s, p) => true);
            map.IdCat = vm.GetOrCreateCategorie("Maps", EnumsConsts.eDatatypes.Map, out _).Id;
            vm.SaveMark(map);
            return vm;
        }

        // The elevation options' menu: Scan dems, then the model of that name picked once found.
        static async Task PickRelief(Button options, string relief)
        {
            UserAnswers.NextMenu(m => m.Items.Single(i => i.Text == AppResources.ScanDems).PerformClick());
            options.PerformClick();
            for (var i = 0; i < 100 && DemTools.LocalDems?.Any(d => d.Name == relief) != true; i++)
                await Task.Delay(50);
            UserAnswers.NextMenu(m => m.Items.Single(i => i.Text == relief).PerformClick());
            options.PerformClick();
        }

        // The Track tab's elevation options: Scan dems lists the elevation model stored in a
        // database of the user's (a track there too), picked it gives Get elevation the heights
        // of the walk's points: 900 m south of 47.257 N, 1500 m north, 100 m more east of
        // 11.4035 E, in cells of 0.001 degrees.
        [Fact]
        public async Task ScannedElevationModelGivesAnImportedTrackItsHeights()
        {
            var file = Path.Combine(dir, "Ridge relief.gmg");
            MapViewTests.WriteGmg(file, 11.39, 47.27, 0.001, 30, 30, (row, col) => (row <= 12 ? 1500 : 900) + (col >= 14 ? 100 : 0));
            await program.OnUi(async () =>
            {
                StoreRelief(file);
                var (tabs, track) = await ShowImportedWalk("Heights");
                var buttons = tabs.SelectedPage.Children.OfType<SylaNor.Maps.Dems.GetElevationButton>().Single().Children.OfType<Button>().ToList();
                try
                {
                    await PickRelief(buttons[1], "Ridge relief");
                    buttons[0].PerformClick();
                    var points = track.Track.AllJoined();
                    var heights = new[] { 900.0, 1000, 1600, 1500, 1500 };
                    for (var i = 0; i < 100 && !points.Select(p => p.Alt).SequenceEqual(heights); i++)
                        await Task.Delay(50);
                    Assert.Equal(heights, points.Select(p => p.Alt));
                }
                finally
                {
                    DemTools.SetActive(null);
                }
            });
        }

        // The route tab's heights button, the elevation model that Scan dems found picked (the
        // tools behind the PlanningRtsEx check, the handlers they run): the offroad route's line
        // through its three stations gets the heights of their cells, 1000 m plus 10 m a row
        // south and 1 m a column east of the model's north-west corner, cells of 0.001 degrees.
        [Fact]
        public async Task ScannedElevationModelGivesARouteItsHeights()
        {
            var file = Path.Combine(dir, "Lake relief.gmg");
            MapViewTests.WriteGmg(file, 11.39, 47.27, 0.001, 30, 30, (row, col) => 1000 + row * 10 + col);
            var stations = new[] { (47.2505, 11.3955), (47.2555, 11.4105), (47.2625, 11.4035) };
            var heights = stations.Select(s => 1000.0 + Math.Floor((47.27 - s.Item1) / 0.001) * 10 + Math.Floor((s.Item2 - 11.39) / 0.001)).ToArray();
            Assert.Equal(new[] { 1195.0, 1160, 1083 }, heights);
            await program.OnUi(async () =>
            {
                var vm = StoreRelief(file);
                var route = new RouteEx(new Route { Name = "Lake heights", Profile = global::LanraVia.Navi.Profiles.Profile.CreateOffroadProfile, IdCat = vm.GetOrCreateCategorie("Tours", EnumsConsts.eDatatypes.Route, out _).Id }, vm)
                {
                    RWPs = stations.Select((s, i) => new RouteWaypoint { Name = "S" + i, Lat = s.Item1, Lon = s.Item2 }).ToList()
                };
                await route.Save(true);
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(route));
                var tabs = details.Children.OfType<TabControl>().First();
                tabs.SelectedPage = tabs.Pages.OfType<global::BelviVo.UI.Xplorer.RouteControl>().Single();
                for (var i = 0; i < 100 && route.Track.CountPoints < 3; i++)
                    await Task.Delay(50);
                var wps = typeof(global::BelviVo.UI.Xplorer.RouteControl).GetField("_rwpsControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tabs.SelectedPage);
                var button = (SylaNor.Maps.Dems.GetElevationButton)wps.GetType().GetField("elevationonlineButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(wps);
                var buttons = button.Children.OfType<Button>().ToList();
                try
                {
                    await PickRelief(buttons[1], "Lake relief");
                    buttons[0].PerformClick();
                    var points = route.Track.AllJoined();
                    for (var i = 0; i < 100 && !points.Select(p => p.Alt).SequenceEqual(heights); i++)
                        await Task.Delay(50);
                    Assert.Equal(heights, points.Select(p => p.Alt));
                }
                finally
                {
                    DemTools.SetActive(null);
                }
            });
        }

        // The elevation models that Scan dems found, and the one picked, stay at the next start:
        // the settings saved and loaded anew (Settings.Load, then InitAfterLoad), as the program
        // quits and starts, Get elevation takes its heights from the picked model again.
        [Fact]
        public async Task PickedElevationModelIsStillPickedAfterARestart()
        {
            var file = Path.Combine(dir, "Kept relief.gmg");
            MapViewTests.WriteGmg(file, 11.39, 47.27, 0.001, 30, 30, (row, col) => 1000);
            await program.OnUi(async () =>
            {
                StoreRelief(file);
                var options = new SylaNor.Maps.Dems.GetElevationButton().Children.OfType<Button>().ElementAt(1);
                try
                {
                    await PickRelief(options, "Kept relief");
                    QvxApp.SaveSettings();
                    DemTools.LocalDems = null;
                    var load = typeof(global::BelviVo.Settings.Settings).GetMethod("Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    ((global::BelviVo.Settings.Settings)load.Invoke(null, new object[] { File.ReadAllText(QvxApp.QvxIni) })).InitAfterLoad();
                    Assert.Equal(file, DemTools.ActiveDem?.LocalPath);
                }
                finally
                {
                    QvxApp.Settings.Maps.LocalDems = null;
                    QvxApp.Settings.InitAfterLoad();
                }
            });
        }

        // Get elevation from the online service (its host stood in for) gives the walk 900, 1000,
        // 1600, 1500 and 1500 m: the track's summary, and its statistics as stored, climb
        // 100 + 600 = 700 m and descend 100 m, no longer the 40 m and 34.5 m of its old heights.
        [Fact]
        public async Task GetElevationGivesTheTrackTheClimbAndDescentOfItsNewHeights()
        {
            TestServer.Instance.Hosts["dev.virtualearth.net"] = request => new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new System.Net.Http.StringContent("{\"resourceSets\":[{\"resources\":[{\"elevations\":[900,1000,1600,1500,1500]}]}]}")
            };
            try
            {
                await program.OnUi(async () =>
                {
                    var (tabs, track) = await ShowImportedWalk("Climbs");
                    var summary = tabs.SelectedPage.Children.OfType<Label>().First();
                    tabs.SelectedPage.Children.OfType<SylaNor.Maps.Dems.GetElevationButton>().Single().Children.OfType<Button>().First().PerformClick();
                    var stored = () => ((global::LanraVia.Db.Statistic.IStatistic)track.Viewmodel.GetTrack(track.Mark.Id)).Statistics;
                    for (var i = 0; i < 100 && stored().AltSumUp != 700; i++)
                        await Task.Delay(50);
                    Assert.EndsWith(" 700m 100m", summary.Text);
                    Assert.Equal((700.0, 100.0), (stored().AltSumUp, stored().AltSumDown));
                });
            }
            finally
            {
                TestServer.Instance.Hosts.TryRemove("dev.virtualearth.net", out _);
            }
        }

        // Unlicensed, the import refuses every file and says why.
        [Fact]
        public async Task UnlicensedImportDataImportsNothingAndNamesTheMissingLicence()
        {
            var gpx = Write("Refused.gpx", Gpx);
            string result = null;
            await program.OnUi(async () =>
            {
                QvxApp.CommandManager.UpdateAfterSelectionChanged(Selection.Empty, null, SelectionCreator.TreegridView);
                UserAnswers.NextFile(gpx);
                UserAnswers.NextDialog(d =>
                {
                    var text = Find<TextBoxReadonly>(d);
                    WaitIn(d, () => !string.IsNullOrEmpty(text.Text));
                    result = text.Text;
                });
                await ImportDialogs.ImportGps();
            });

            Assert.Contains(AppResources.AccountFunctionNoLicFound, result);
            Assert.False(File.Exists(Path.Combine(QvxApp.DbRoot, "Refused" + FileFormats.ERR_FILE_FORMAT)));
        }

        const string Nmea = "$GPGGA,080000,4715.000,N,01124.000,E,1,08,0.9,600.0,M,46.9,M,,*47\r\n$GPRMC,080000,A,4715.000,N,01124.000,E,000.0,000.0,010620,,,A*7C\r\n$GPRMC,080100,A,4715.060,N,01124.060,E,003.0,045.0,010620,,,A*7F\r\n";

        const string Itn = "1140000|4725000|Start|4|\r\n1141000|4726000|Hut|2|\r\n";

        const string Tcx = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<TrainingCenterDatabase xmlns=""http://www.garmin.com/xmlschemas/TrainingCenterDatabase/v2"">
  <Activities><Activity Sport=""Biking""><Id>2020-06-01T08:00:00Z</Id><Lap StartTime=""2020-06-01T08:00:00Z""><Track>
    <Trackpoint><Time>2020-06-01T08:00:00Z</Time><Position><LatitudeDegrees>47.25</LatitudeDegrees><LongitudeDegrees>11.4</LongitudeDegrees></Position></Trackpoint>
    <Trackpoint><Time>2020-06-01T08:01:00Z</Time><Position><LatitudeDegrees>47.251</LatitudeDegrees><LongitudeDegrees>11.401</LongitudeDegrees></Position></Trackpoint>
  </Track></Lap></Activity></Activities>
</TrainingCenterDatabase>";

        // The formats ImportManager tells by their endings, each read by its own reader.
        [Theory]
        [InlineData("log.nmea", Nmea, EnumsConsts.eDatatypes.Track)]
        [InlineData("trip.itn", Itn, EnumsConsts.eDatatypes.Route)]
        [InlineData("ride.tcx", Tcx, EnumsConsts.eDatatypes.Track)]
        public async Task ImportDataReadsEachFormatByItsEnding(string name, string content, EnumsConsts.eDatatypes kind)
        {
            var file = Write(name, content);
            var factory = new ImportManager(null);
            var read = await program.OnUi(() => factory.ImportFile(file, EnumsConsts.eDatatypes.Devicegps, null, null, true));

            Assert.True(read, factory.Error);
            var mark = Assert.Single(factory.ImportedMarks);
            Assert.Equal(kind, mark.Datatype);
            Assert.Equal(name, mark.Mark.Source);
        }

        // The Track tab's Join of the walk (08:00 to 08:30) and an NMEA log (08:40 to 08:41): the log
        // is a segment of its own, so the 10 min between them is neither moving nor paused time.
        [Fact]
        public async Task JoinKeepsAnImportedNmeaLogASegmentOfItsOwn()
        {
            const string log = "$GPRMC,084000,A,4715.720,N,01123.700,E,003.0,045.0,010620,,,A*7F\r\n$GPRMC,084100,A,4715.780,N,01123.640,E,003.0,045.0,010620,,,A*71\r\n";
            var marks = new Selection();
            foreach (var file in new[] { Write("Joined.gpx", Walk), Write("Joined.nmea", log) })
            {
                var factory = new ImportManager(null);
                Assert.True(await program.OnUi(() => factory.ImportFile(file, EnumsConsts.eDatatypes.Devicegps, null, null, true)));
                marks.AddRange(factory.ImportedMarks);
            }
            var joined = (Track)(await global::LanraVia.Geo.TrackProzessor.JoinTracksAsync(marks)).Mark;
            Assert.Equal(1860, joined.Statistics.TimeMoving);
            Assert.Equal(0, joined.Statistics.TimePaused);
        }

        // A FIT record's temperature is a signed byte, invalid at 0x7F: 0xFF is -1 °C.
        [Fact]
        public async Task ImportDataReadsAFitTemperatureOfMinusOneDegree()
        {
            var data = new List<byte> { 0x40, 0, 0, 20, 0, 3, 0, 4, 0x85, 1, 4, 0x85, 13, 1, 0x01, 0 };
            data.AddRange(BitConverter.GetBytes((int)(-22.95 / 180 * 2147483648)).Concat(BitConverter.GetBytes((int)(-43.21 / 180 * 2147483648))).Append((byte)0xFF));
            var file = Path.Combine(dir, "cold.fit");
            File.WriteAllBytes(file, new byte[] { 14, 0x10, 0, 0 }.Concat(BitConverter.GetBytes(data.Count)).Concat(".FIT\0\0"u8.ToArray()).Concat(data).ToArray());
            var factory = new ImportManager(null);
            Assert.True(await program.OnUi(() => factory.ImportFile(file, EnumsConsts.eDatatypes.Devicegps, null, null, true)), factory.Error);
            var point = (Trackpoint)((TrackEx)Assert.Single(factory.ImportedMarks)).Track.AllJoined().Single();
            Assert.Equal(-1, point.Temperature);
        }

        // A GPX 1.0 track of two segments, two points each, comes in whole: two segments.
        [Fact]
        public async Task ImportDataReadsEverySegmentOfAGpx10Track()
        {
            var file = Write("Segments.gpx", @"<gpx version=""1.0"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/0""><trk>
  <trkseg><trkpt lat=""47"" lon=""11"" /><trkpt lat=""47.001"" lon=""11.001"" /></trkseg>
  <trkseg><trkpt lat=""47.01"" lon=""11.01"" /><trkpt lat=""47.011"" lon=""11.011"" /></trkseg></trk></gpx>");
            var factory = new ImportManager(null);
            Assert.True(await program.OnUi(() => factory.ImportFile(file, EnumsConsts.eDatatypes.Devicegps, null, null, true)), factory.Error);
            var track = (TrackEx)Assert.Single(factory.ImportedMarks);
            Assert.Equal(new[] { (2, 47.0), (2, 47.01) }, track.Track.Select(s => (s.Count, s[0].Lat)));
        }

        // A GPX time with its zone, 08:00+05:00, is 03:00 UTC, the program's time, in Vienna as
        // anywhere: a track point's, a waypoint's and a route station's, in GPX 1.0 and 1.1.
        [Theory]
        [InlineData("1.0", "<trk><trkseg><trkpt lat=\"47\" lon=\"11\"><time>2021-07-03T08:00:00+05:00</time></trkpt></trkseg></trk>")]
        [InlineData("1.0", "<wpt lat=\"47\" lon=\"11\"><time>2021-07-03T08:00:00+05:00</time></wpt>")]
        [InlineData("1.0", "<rte><rtept lat=\"47\" lon=\"11\"><time>2021-07-03T08:00:00+05:00</time></rtept></rte>")]
        [InlineData("1.1", "<wpt lat=\"47\" lon=\"11\"><time>2021-07-03T08:00:00+05:00</time></wpt>")]
        [InlineData("1.1", "<rte><rtept lat=\"47\" lon=\"11\"><time>2021-07-03T08:00:00+05:00</time></rtept></rte>")]
        public async Task ImportDataReadsAGpxTimeWithItsZoneAsUtc(string version, string mark)
        {
            var file = Write("Zone.gpx", $@"<gpx version=""{version}"" creator=""test"" xmlns=""http://www.topografix.com/GPX/{version.Replace('.', '/')}"">" + mark + "</gpx>");
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Vienna");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var factory = new ImportManager(null);
                Assert.True(await program.OnUi(() => factory.ImportFile(file, EnumsConsts.eDatatypes.Devicegps, null, null, true)), factory.Error);
                var read = Assert.Single(factory.ImportedMarks);
                var point = read is TrackEx track ? track.Track.AllJoined().Single() : read is RouteEx route ? route.RWPs.Single() : (IMarkPoint)read.Mark;
                Assert.Equal(new DateTime(2021, 7, 3, 3, 0, 0), point.Datetime);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        // Import photos, behind the licence check: a photo with GPS Exif becomes a photo mark at
        // its place, in a new database under a table of its folder's name, as ImportPhotos does.
        [Fact]
        public async Task ImportPhotosMakesAMarkOfAPhotoAtItsGpsPlace()
        {
            var folder = Directory.CreateDirectory(Path.Combine(dir, "Summit")).FullName;
            var jpg = Path.Combine(folder, "view.jpg");
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.SkyBlue);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                    File.WriteAllBytes(jpg, data.ToArray());
            }
            var exif = new ExifFile(jpg);
            exif.SetCoordinate(new Coordinate(47.25, 11.4, 1800));
            exif.Save();

            await program.OnUi(async () =>
            {
                var import = new ImportManager(null);
                Assert.True(await import.ImportFile(jpg, EnumsConsts.eDatatypes.Photo, null, null, true), import.Error);
                Assert.NotNull(import.CreateNewMarkEx(Path.Combine(QvxApp.DbRoot, "Holidays"), DatabasesFolder, "Summit"));
            });

            var db = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == Path.Combine(QvxApp.DbRoot, "Holidays" + FileFormats.ERR_FILE_FORMAT));
            var photo = Assert.Single(db.GetMarks<Photo>());
            Assert.Equal("view", photo.Name);
            Assert.Equal(47.25, photo.Lat, 4);
            Assert.Equal(11.4, photo.Lon, 4);
            Assert.Equal("Summit", db.GetCategorie(photo.IdCat).Name);
        }

        // A camera's JPEG, its Exif block first: the orientation, a GPS IFD at 22°57'S 43°12'36"W
        // and a thumbnail (IFD1) in red; the photo itself is sky blue.
        static byte[] CameraJpeg(ushort orientation)
        {
            static byte[] Jpeg(int w, int h, SKColor colour)
            {
                using var b = new SKBitmap(w, h);
                b.Erase(colour);
                using var d = b.Encode(SKEncodedImageFormat.Jpeg, 90);
                return d.ToArray();
            }
            var thumb = Jpeg(40, 30, SKColors.Red);
            var t = new BinaryWriter(new MemoryStream());
            void Entry(ushort tag, ushort type, uint value) { t.Write(tag); t.Write(type); t.Write(type == 5 ? 3u : type == 2 ? 2u : 1u); t.Write(value); }
            t.Write("II*\0"u8); t.Write(8u);
            t.Write((ushort)2); Entry(0x112, 3, orientation); Entry(0x8825, 4, 38); t.Write(140u);
            t.Write((ushort)4); Entry(1, 2, 'S'); Entry(2, 5, 92); Entry(3, 2, 'W'); Entry(4, 5, 116); t.Write(0u);
            foreach (uint v in new uint[] { 22, 1, 57, 1, 0, 1, 43, 1, 12, 1, 36, 1 }) t.Write(v);
            t.Write((ushort)2); Entry(0x201, 4, 170); Entry(0x202, 4, (uint)thumb.Length); t.Write(0u); t.Write(thumb);
            var tiff = ((MemoryStream)t.BaseStream).ToArray();
            var photo = Jpeg(64, 48, SKColors.SkyBlue);
            int length = 8 + tiff.Length;
            return photo.Take(2).Concat(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }).Concat("Exif\0\0"u8.ToArray()).Concat(tiff).Concat(photo.Skip(2)).ToArray();
        }

        static async Task<Photo> ImportPhoto(string jpg)
        {
            var import = new ImportManager(null);
            Assert.True(await import.ImportFile(jpg, EnumsConsts.eDatatypes.Photo, null, null, true), import.Error);
            return (Photo)Assert.Single(import.ImportedMarks).Mark;
        }

        // Import photos of a camera's JPEG, whose Exif block holds a thumbnail: the photo comes at
        // its GPS place, with the thumbnail of its Exif block as its small pictures.
        [Fact]
        public async Task ImportPhotosReadsTheGpsPlaceAndTheThumbnailOfACamerasJpeg()
        {
            var jpg = Path.Combine(dir, "beach.jpg");
            File.WriteAllBytes(jpg, CameraJpeg(1));
            var photo = await program.OnUi(() => ImportPhoto(jpg));
            Assert.Equal(-22.95, photo.Lat, 6);
            Assert.Equal(-43.21, photo.Lon, 6);
            using (var thumb = SKBitmap.Decode(photo.Thumb128))
                Assert.True(thumb.GetPixel(thumb.Width / 2, thumb.Height / 2).Red > 200);
        }

        // Import photos of a camera's JPEG taken upright (orientation 6: turn 90° clockwise to
        // show), whose thumbnail has no orientation of its own: its small pictures stand upright.
        [Fact]
        public async Task ImportPhotosTurnsTheExifThumbnailOfAnUprightPhoto()
        {
            var jpg = Path.Combine(dir, "tower.jpg");
            File.WriteAllBytes(jpg, CameraJpeg(6));
            var photo = await program.OnUi(() => ImportPhoto(jpg));
            Assert.Equal(270, photo.PhotoDataEx.Rotation);
            using (var thumb = SKBitmap.Decode(photo.Thumb128))
                Assert.Equal((96, 128), (thumb.Width, thumb.Height));
        }

        // Export photos (the photo export dialog): a photo is written with the longer side picked,
        // and the photo list's thumbnail size stays as it was.
        [Fact]
        public async Task ExportPhotosWritesAPhotoResizedToTheSizePicked()
        {
            var jpg = Path.Combine(dir, "wide.jpg");
            using (var bitmap = new SKBitmap(3000, 2000))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                File.WriteAllBytes(jpg, data.ToArray());
            var output = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var photos = QvxApp.Settings.PhotoSettings;
            var thumbs = photos.ListThumbnailSize;
            await program.OnUi(async () =>
            {
                var import = new ImportManager(null);
                Assert.True(await import.ImportFile(jpg, EnumsConsts.eDatatypes.Photo, null, null, true), import.Error);
                import.CreateNewMarkEx(Path.Combine(QvxApp.DbRoot, "Wide"), DatabasesFolder, "Wide");
                var db = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == Path.Combine(QvxApp.DbRoot, "Wide" + FileFormats.ERR_FILE_FORMAT));
                UserAnswers.NextFolder(output);
                UserAnswers.NextDialog(d =>
                {
                    var buttons = d.Children.OfType<Imaging.ActionButton>().ToList();
                    buttons[0].PerformClick();
                    Find<OptionPicker<int>>(d).SelectedItem = 512;
                    buttons.Single(b => b.Text == AppResources.Export).PerformClick();
                    WaitIn(d, () => d.Children.OfType<Label>().Any(l => l.Text == AppResources.TextDone));
                });
                await QvxPhotos.ExportPhotos.ShowDialog(new Selection(db.GetMarks<Photo>().Select(p => DbHelper.NewMarkEx(p, db))), null);
            });
            var picked = (photos.ListThumbnailSize, photos.ExportSize);
            (photos.ListThumbnailSize, photos.ExportSize) = (thumbs, 0);
            using (var written = SKBitmap.Decode(Assert.Single(Directory.GetFiles(output))))
                Assert.Equal((512, 341), (written.Width, written.Height));
            Assert.Equal((thumbs, 512), picked);
        }

        // Assign coordinates (the photo viewer's menu), given a photo with a place, puts the others
        // on the track shown in the map at their times less the time difference the user sets.
        [Fact]
        public async Task AssignCoordinatesPutsAPhotoOnTheShownTrackAtItsTime()
        {
            // The camera's clock was 10 s ahead: the photo was taken at 09:40:23, 0.3 of the way to the last point.
            var loose = await AssignCoordinatesAlongTheWalk(9, 33, dialog => dialog.Children.OfType<LabelNumericStepper>().Single().Value = 10);
            Assert.Equal(-22.9, loose.Lat, 5);
            Assert.Equal(-43.1677, loose.Lon, 5);
        }

        // Assign coordinates, given a photo with a place whose time is a track point's (the camera's
        // clock right, or its time zone set in the Photos settings), places the others on the track
        // shown as it opens, with no time difference to set.
        [Fact]
        public async Task AssignCoordinatesPlacesThePhotosAsItOpens()
        {
            var loose = await AssignCoordinatesAlongTheWalk(12, 23, dialog => { });
            // 12:40:23 is 0.3 of the way from the point at 12:40:20 to the one at 12:40:30.
            Assert.Equal(-22.9, loose.Lat, 5);
            Assert.Equal(-43.1677, loose.Lon, 5);
        }

        // The photo with a place (at hour:40:20, a track point's place) and the loose one (taken at
        // hour:40:second) given to Assign coordinates, a walk of four points ten seconds apart along
        // 22.9 S shown in the map; the dialog is set as asked and closed. Returns the loose photo.
        async Task<Photo> AssignCoordinatesAlongTheWalk(int hour, int second, Action<Window> set)
        {
            var vm = ExportSendMarks.Database(dir);
            var table = vm.GetOrCreateCategorie("Photos", EnumsConsts.eDatatypes.Photo, out _).Id;
            var anchor = new Photo { Name = "anchor", IdCat = table, Lat = -22.9, Lon = -43.168, Datetime = new DateTime(2021, 7, 14, hour, 40, 20) };
            var loose = new Photo { Name = "loose", IdCat = table, Datetime = new DateTime(2021, 7, 14, hour, 40, second) };
            await program.OnUi(async () =>
            {
                var walk = new TrackEx(new Track { Name = "Walk", IdCat = vm.GetOrCreateCategorie("Walks", EnumsConsts.eDatatypes.Track, out _).Id }, vm);
                for (int i = 0; i < 4; i++)
                    walk.Track.AddPoint(new Trackpoint { Lat = -22.9, Lon = -43.17 + i * 0.001, Datetime = new DateTime(2021, 7, 14, hour, 40, i * 10), Fp = i == 0 });
                await walk.Save(true);
                QvxApp.MapsManager.Active.ShowInMap(new Selection(walk), global::BelviVo.Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);
                Until(() => QvxApp.MapsManager.Active.GetLoadedMarks(EnumsConsts.eDatatypes.Track).Contains(walk));
                await QvxPhotos.AssignCoordinates.ShowDialog(new Selection(new IMarkEx[] { new PhotoEx(anchor, vm), new PhotoEx(loose, vm) }));
                var dialog = Application.Instance.Windows.Last(w => w.Title == AppResources.PhotoAssign2);
                set(dialog);
                dialog.Close();
            });
            return loose;
        }

        // The program runs until done says so (a window's work that goes on after it is shown).
        static void Until(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (!done() && DateTime.UtcNow < until)
            {
                Application.Instance.RunIteration();
                Thread.Sleep(10);
            }
        }

        static Button StartButton(Window form) => form.Children.OfType<ButtonWithProgress>().First().Children.OfType<Button>().First();

        const string TagMapping = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<tag-mapping default-zoom-appear=""16"" xmlns=""http://mapsforge.org/tag-mapping"">
  <pois><osm-tag key=""amenity"" value=""cafe"" zoom-appear=""15"" /></pois>
  <ways><osm-tag key=""highway"" value=""primary"" zoom-appear=""8"" /></ways>
</tag-mapping>";

        const string Theme = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1"" map-background=""#f8f8f8"">
  <rule e=""way"" k=""highway"" v=""primary""><line stroke=""#ff0000"" stroke-width=""1.5"" /></rule>
</rendertheme>";

        const string Osm = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<osm version=""0.6"" generator=""test"">
  <node id=""1"" lat=""49.0"" lon=""8.0"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"" />
  <node id=""2"" lat=""49.01"" lon=""8.01"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"" />
  <node id=""3"" lat=""49.005"" lon=""8.005"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"">
    <tag k=""amenity"" v=""cafe"" /><tag k=""name"" v=""Cafe Rosa"" />
  </node>
  <way id=""10"" version=""1"" timestamp=""2020-01-01T00:00:00Z"" changeset=""1"" uid=""1"" user=""t"" visible=""true"">
    <nd ref=""1"" /><nd ref=""2"" /><tag k=""highway"" v=""primary"" /><tag k=""name"" v=""Main Street"" />
  </way>
</osm>";

        // Create a map set: the .osm file chosen, the dialog's start compiles it with the installed
        // render theme and tag mapping into a Cyterix map in the maps folder.
        [Fact]
        public async Task CreateMapSetCompilesAnOsmFileIntoACyterixMap()
        {
            var themes = QvxApp.RenderThemesDir;
            File.WriteAllText(Path.Combine(themes, "m-atlas-1.0.6.4.xml"), Theme);
            File.WriteAllText(Path.Combine(themes, "openstreetmap.xml"), TagMapping);
            var osm = Write("Tiny.osm", Osm);
            await program.OnUi(async () =>
            {
                UserAnswers.NextFile(osm);
                await CompilerUi.CompileMapAsync();
                var form = Application.Instance.Windows.OfType<FormEx>().Last(w => w.Title == AppResources.CyterixNew);
                // The user picks the tag mapping and the render theme.
                var pickers = form.Children.OfType<OptionPicker<string>>().ToList();
                pickers[0].SelectedItem = Path.Combine(themes, "openstreetmap.xml");
                pickers[1].SelectedItem = Path.Combine(themes, "m-atlas-1.0.6.4.xml");
                var start = StartButton(form);
                start.PerformClick();
                Until(() => start.Enabled);
                form.Close();
            });

            var file = Path.Combine(QvxApp.MapsRoot, "Tiny.cyterix");
            using (var map = new VectorMap(new SQLiteConnectionEx(file)))
            {
                map.OpenForRead();
                // The label keys are hidden strings (lyn.QeBC(9638)): the map carries no names.
                var street = Assert.Single(map.GetLinesInArea(50, 48, 9, 7, 32, false));
                Assert.Equal(2, street.LatLons.Count);
                Assert.Equal("highway=primary", map.GetStyle(street.StyleId).Tags);
                Assert.Equal("amenity=cafe", map.GetStyle(Assert.Single(map.GetPoisInArea(50, 48, 9, 7, 32)).StyleId).Tags);
                Assert.Contains("m-atlas-1.0.6.4", map.GetAllRenderThemeNames());
            }
        }
    
        // Create a map project (routing): the dialog estimates the work for the chosen file and
        // its start hands the car profile to the routing compiler, here its stand-in, which
        // writes nothing.
        [Fact]
        public async Task CreateMapProjectHandsTheFileToTheRoutingCompiler()
        {
            var osm = Write("Tiny.osm", Osm);
            string result = null;
            await program.OnUi(async () =>
            {
                UserAnswers.NextFile(osm);
                await CompilerUi.CompileRoutingAsync();
                var form = Application.Instance.Windows.OfType<FormEx>().Last(w => w.Title == AppResources.QmrNew);
                var start = StartButton(form);
                Assert.True(start.Enabled);
                start.PerformClick();
                Until(() => start.Enabled);
                result = form.Children.OfType<TextBoxReadonly>().First().Text;
                form.Close();
            });

            Assert.Contains("Tiny.osm: no routing compiler here", result);
            Assert.Empty(Directory.GetFiles(QvxApp.RoutingRoot, "Tiny*"));
        }
    
        // Export a map: each format has its destination, whose head holds the file picker of its
        // kind (the export itself runs over the map window: MapViewTests).
        [Theory]
        [InlineData(MapExportFormat.Raster_Png_32, "ImageDest", FileDialogPurpose.ExportMapPng)]
        [InlineData(MapExportFormat.Raster_Jpg, "ImageDest", FileDialogPurpose.ExportMapJpg)]
        [InlineData(MapExportFormat.Raster_Cyterix, "CyterixDest", FileDialogPurpose.ExportMapCyterix)]
        [InlineData(MapExportFormat.Raster_Qmz, "QmzDest", FileDialogPurpose.ExportMapQmz)]
        public async Task ExportMapGivesEachFormatItsDestinationAndFilePicker(MapExportFormat format, string destination, FileDialogPurpose purpose)
        {
            await program.OnUi(() =>
            {
                var dest = MapExportWorker.ProduceDestination(new MapExportParameter { Format = format });
                Assert.Equal(destination, dest.GetType().Name);
                // As the export dialog (MapExportControl) does before it shows the head.
                dest.ParameterChangedAction = () => { };
                var head = (Container)dest.ParameterControl;
                Assert.Equal(purpose, head.Children.OfType<SaveFilePickerControl>().Single().Purpose);
            });
        }

        // The export's pages may hold no more pixels than the strictest of the shown maps allows.
        [Fact]
        public void ExportMapRefusesMorePixelsThanItsLimit()
        {
            var page = new Preparation.Page { out_pixel_w = 20000, out_pixel_h = 20001 };
            var prepare = new Preparation { Limits = Limits.WebtileLimits, Pages = new List<Preparation.Page> { page } };

            Assert.False(prepare.CheckLimits());
            page.out_pixel_h = 20000;
            Assert.True(prepare.CheckLimits());
            prepare.Limits = Limits.QbrLimits;
            Assert.False(prepare.CheckLimits());
        }
    }
}
