using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer.Dialogs;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using LanraVia.NetDrop;
using BelviVo.Import;
using LanraVia.Xml;
using Tests.Start;
using Xunit;
using ZensaLix.Usb;

namespace Tests.Jobs
{
    // Marks in a database of the test's own, made as the explorer's "new database" makes one (a
    // .qvf opened through the database factory, a table of the kind) and read back as the explorer
    // lists a table.
    static class ExportSendMarks
    {
        public static ViewModel Database(string folder) => QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(folder, "Tours.qvf"));

        // Each route offroad through its stations, calculated and saved as the route planner does.
        public static async Task<Selection> Routes(ViewModel viewmodel, params (string Name, (string Name, double Lat, double Lon)[] Stations)[] routes)
        {
            var table = viewmodel.GetOrCreateCategorie("Tours", EnumsConsts.eDatatypes.Route, out _);
            foreach (var r in routes)
            {
                var route = new RouteEx(new Route { Name = r.Name, Info = "", IdCat = table.Id, Profile = Profile.CreateOffroadProfile }, viewmodel);
                foreach (var s in r.Stations)
                    route.AddRouteWp(new RouteWaypoint { Name = s.Name, Lat = s.Lat, Lon = s.Lon }, false);
                await route.CalculateAsync(null);
                await route.Save(true);
            }
            return new Selection(viewmodel.GetRoutes(table.Id).Select(m => DbHelper.NewMarkEx(m, viewmodel)));
        }

        public static async Task<Selection> Waypoints(ViewModel viewmodel, params Waypoint[] waypoints)
        {
            var table = viewmodel.GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _);
            foreach (var w in waypoints)
            {
                w.IdCat = table.Id;
                await new WaypointEx(w, viewmodel).Save(true);
            }
            return new Selection(viewmodel.GetWaypoints(table.Id).Select(m => DbHelper.NewMarkEx(m, viewmodel)));
        }

        public static readonly (string, double, double)[] Alps = { ("Munich", 48.13743, 11.57549), ("Garmisch", 47.49209, 11.09576), ("Innsbruck", 47.26921, 11.40410) };

        // The Edit menu's Export with the selection as the explorer sets it: the export dialog is
        // filled in by the test (its file picker answered with the file) and its Export button
        // clicked; returns once the export has ended (the button is enabled again).
        public static async Task ExportThroughTheDialog(ProgramFixture program, Func<Task<Selection>> marks, string file, Action<List<Control>> fill)
        {
            Button export = null;
            await program.OnUi(async () =>
            {
                QvxApp.CommandManager.UpdateAfterSelectionChanged(await marks(), null, SelectionCreator.ListControl);
                UserAnswers.NextFile(file);
                UserAnswers.NextDialog(dialog =>
                {
                    var controls = dialog.Children.ToList();
                    controls.OfType<SaveFilePickerControl>().Single().Children.OfType<Button>().Single().PerformClick();
                    fill(controls);
                    export = controls.OfType<ButtonWithEnableControl>().Single();
                    export.PerformClick();
                });
                QvxApp.CommandManager.ExportCommand.Execute();
            });
            for (var i = 0; i < 100 && !await program.OnUi(() => Task.FromResult(export.Enabled)); i++)
                await Task.Delay(100);
            await program.OnUi(() => QvxApp.CommandManager.UpdateAfterSelectionChanged(Selection.Empty, null, SelectionCreator.ListControl));
        }
    }

    [Collection("Program")]
    public class ExportSendTests : IDisposable
    {
        readonly ProgramFixture program;
        readonly string folder = Directory.CreateTempSubdirectory("exportsend-").FullName;
        ViewModel viewmodel;

        public ExportSendTests(ProgramFixture program) => this.program = program;

        public void Dispose()
        {
            UserAnswers.Clear();
            viewmodel?.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ExportCommandWritesTheSelectedRouteAsGpx()
        {
            var file = Path.Combine(folder, "alps.gpx");
            MarksExportFormat[] offered = null;
            await ExportSendMarks.ExportThroughTheDialog(program, () => ExportSendMarks.Routes(viewmodel = ExportSendMarks.Database(folder), ("Alps", ExportSendMarks.Alps)), file, controls =>
            {
                var formats = controls.OfType<OptionPicker<MarksExportFormat>>().Single();
                offered = formats.Values.ToArray();
                formats.SelectedItem = MarksExportFormat.GPX;
            });

            // Unlicensed, the edition offers GPX alone.
            Assert.Equal(new[] { MarksExportFormat.GPX }, offered);
            var reader = new GpxManager();
            using (var stream = File.OpenRead(file))
                await reader.Read(stream);
            // The route with its stations, and the line it was calculated along as a track.
            var route = Assert.Single(reader.Marks.OfType<RouteEx>());
            Assert.Equal("Alps", route.Mark.Name);
            Assert.Equal(new[] { "Munich", "Garmisch", "Innsbruck" }, route.RWPs.Select(p => p.Name));
            Assert.Equal(47.26921, route.RWPs[2].Lat, 5);
            Assert.Equal("Alps", Assert.Single(reader.Marks.OfType<TrackEx>()).Mark.Name);
        }

        // The times of a route's stations are written in UTC, as GPX has them: stored, a time
        // has no kind, and was written without its Z, which another program reads as its own
        // zone's time.
        [Fact]
        public async Task ExportWritesTheTimesOfARoutesStationsInUtc()
        {
            var file = Path.Combine(folder, "timed.gpx");
            await ExportSendMarks.ExportThroughTheDialog(program, async () =>
            {
                viewmodel = ExportSendMarks.Database(folder);
                var route = new RouteEx(new Route { Name = "Lake tour", Info = "", IdCat = viewmodel.GetOrCreateCategorieId("Tours", EnumsConsts.eDatatypes.Route), Profile = Profile.CreateOffroadProfile }, viewmodel);
                route.AddRouteWp(new RouteWaypoint { Name = "Harbour", Lat = 47.3, Lon = 11.5, Datetime = new DateTime(2021, 7, 3, 8, 0, 0, DateTimeKind.Utc) }, false);
                route.AddRouteWp(new RouteWaypoint { Name = "Beach", Lat = 47.31, Lon = 11.52, Datetime = new DateTime(2021, 7, 3, 8, 30, 0, DateTimeKind.Utc) }, false);
                await route.CalculateAsync(null);
                await route.Save(true);
                return new Selection(viewmodel.GetRoutes().Select(m => DbHelper.NewMarkEx(m, viewmodel)));
            }, file, controls => controls.OfType<OptionPicker<MarksExportFormat>>().Single().SelectedItem = MarksExportFormat.GPX);

            var times = System.Xml.Linq.XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == "time").Select(e => e.Value);
            Assert.Equal(new[] { "2021-07-03T08:00:00Z", "2021-07-03T08:30:00Z" }, times);
        }

        // What the Edit menu's Send runs once the edition allows it: no GPS device, cloud or NetDrop listener is here, so the
        // dialog offers no destination and says why.
        [Fact]
        public async Task SendWithNothingAttachedOffersNoDestinationAndSaysWhy()
        {
            OptionPicker<IExternalDataProvider> destinations = null;
            string status = null;
            await program.OnUi(async () =>
            {
                var huts = await ExportSendMarks.Waypoints(viewmodel = ExportSendMarks.Database(folder), new Waypoint { Name = "Hut", Lat = 47.4, Lon = 11.1 });
                UserAnswers.NextDialog(dialog =>
                {
                    var controls = dialog.Children.ToList();
                    destinations = controls.OfType<OptionPicker<IExternalDataProvider>>().Single();
                    status = controls.OfType<ReportProgressControl>().Single().Children.OfType<Label>().Single().Text;
                });
                ExternalData.ShowSendDialog(huts);
            });

            Assert.Empty(destinations.Values);
            Assert.StartsWith(string.Format(AppResources.SendNoDeviceFound, DbHelper.DatatypesToString(EnumsConsts.eDatatypes.Waypoint)), status);
            Assert.EndsWith(AppResources.NetdropNotActiveMessage, status);
        }

        // A selection another device sends over NetDrop (no network here to carry it): the package
        // as DropPackage.CreateSendSelection makes it, but without its sender's address (looked up
        // through a socket towards a fixed public address), as it comes off the wire, imported by
        // the receiving program into the default table of its kind, here a table of the test's
        // own made the default as the explorer does.
        [Fact]
        public async Task ASelectionReceivedOverNetDropIsStoredInTheDefaultTable()
        {
            var package = new DropPackage
            {
                PackageType = DropPackage.ePackageType.Selection,
                Name = "phone",
                SelectionJson = new Selection(new WaypointEx(new Waypoint { Name = "Hut", Info = "beds", Lat = 47.4, Lon = 11.1 })).ToJson()
            }.Serialze();
            string result = null;
            List<Waypoint> stored = null;
            await program.OnUi(async () =>
            {
                viewmodel = ExportSendMarks.Database(folder);
                var table = new CatEx(viewmodel.GetOrCreateCategorie("Received", EnumsConsts.eDatatypes.Waypoint, out _), viewmodel);
                var before = DefaultTables.SetNewDefaultTable(table);
                try
                {
                    result = await new NetDropWorkerQvx(new DropSettings()).DoImport(DropPackage.Deserialize(package));
                }
                finally
                {
                    DefaultTables.SetNewDefaultTable(before);
                }
                // The import saves the received marks in the background, as the program saves.
                var until = DateTime.UtcNow.AddSeconds(20);
                while ((stored = viewmodel.GetWaypoints(table.Mark.Id)).Count == 0 && DateTime.UtcNow < until)
                    await Task.Delay(20);
            });

            Assert.StartsWith(string.Format(AppResources.ImportSuccessful, "Hut"), result);
            var hut = Assert.Single(stored);
            Assert.Equal("beds", hut.Info);
            Assert.Equal(47.4, hut.Lat, 5);
        }

        // A Garmin GPS as its drive shows when mounted: Garmin/GarminDevice.xml naming its GPX folder.
        class GarminDrive : IDevice
        {
            public DeviceType Devicetype { get; set; } = DeviceType.DriveLetter;
            public object Source { get; set; }
            public string Name { get; set; } = "GARMIN";
        }

        // A Garmin drive's folder with its GPX folder, and where asked its GarminDevice.xml, an
        // eTrex 30's, naming that folder.
        string GarminDriveFolder(bool devicexml)
        {
            var drive = Path.Combine(folder, "GARMIN");
            Directory.CreateDirectory(Path.Combine(drive, "Garmin", "GPX"));
            if (devicexml)
                File.WriteAllText(Path.Combine(drive, "Garmin", "GarminDevice.xml"),
                    "<Device xmlns=\"http://www.garmin.com/xmlschemas/GarminDevice/v2\"><Model><Description>eTrex 30</Description></Model>"
                    + "<MassStorageMode><DataType><Name>GPSData</Name><File><Location><Path>Garmin/GPX</Path><FileExtension>GPX</FileExtension></Location>"
                    + "<TransferDirection>InputOutput</TransferDirection></File></DataType></MassStorageMode></Device>");
            return drive;
        }

        // Marks pasted onto a GPS device in the explorer are sent through the send dialog with that
        // device as its destination.
        [Fact]
        public async Task MarksSentToAGarminDriveLandInItsGpxFolder()
        {
            var drive = GarminDriveFolder(true);
            var sent = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            await program.OnUi(async () =>
            {
                var huts = await ExportSendMarks.Waypoints(viewmodel = ExportSendMarks.Database(folder),
                    new Waypoint { Name = "Hut", Lat = 47.4, Lon = 11.1 }, new Waypoint { Name = "Inn", Lat = 47.5, Lon = 11.2 });
                var garmin = new GarminGpx(new GarminDrive { Source = drive }, QvxApp.FileOperations);
                await garmin.CheckCapabilities();
                UserAnswers.NextDialog(dialog => dialog.Children.OfType<Button>().Single(b => b.Text == AppResources.TextSend).PerformClick());
                ExternalData.ShowSendDialog(huts, garmin, () => sent.SetResult(true));
            });
            await sent.Task.WaitAsync(TimeSpan.FromSeconds(30));

            var file = Assert.Single(Directory.GetFiles(Path.Combine(drive, "Garmin", "GPX"), "*.gpx"));
            using (var stream = File.OpenRead(file))
            {
                var reader = new GpxManager();
                await reader.Read(stream);
                Assert.Equal(new[] { "Hut", "Inn" }, reader.Marks.Select(m => m.Mark.Name).OrderBy(n => n));
                Assert.Equal(47.5, ((Waypoint)reader.Marks.Single(m => m.Mark.Name == "Inn").Mark).Lat, 5);
            }
        }

        // The send dialog of the Alps route with the Garmin drive picked, handed to answer.
        Task SendAlpsToGarmin(string drive, Action<Dialog> answer, Action sent = null) => program.OnUi(async () =>
        {
            var alps = await ExportSendMarks.Routes(viewmodel = ExportSendMarks.Database(folder), ("Alps", ExportSendMarks.Alps));
            var garmin = new GarminGpx(new GarminDrive { Source = drive }, QvxApp.FileOperations);
            await garmin.CheckCapabilities();
            UserAnswers.NextDialog(dialog =>
            {
                dialog.Children.OfType<OptionPicker<IExternalDataProvider>>().Single().SelectedItem = garmin;
                answer(dialog);
            });
            ExternalData.ShowSendDialog(alps, garmin, sent);
        });

        // An older Garmin drive, without a GarminDevice.xml: picked in the send dialog for a route,
        // it shows its Garmin options and takes the route with its stations.
        [Fact]
        public async Task ARouteSentToAGarminDriveWithoutItsDeviceXmlShowsTheGarminOptions()
        {
            var drive = GarminDriveFolder(false);
            var sent = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            GroupBox options = null;
            await SendAlpsToGarmin(drive, dialog =>
            {
                options = dialog.Children.OfType<GroupBox>().SingleOrDefault(g => g.Text == AppResources.GarminExportOptions);
                dialog.Children.OfType<Button>().Single(b => b.Text == AppResources.TextSend).PerformClick();
            }, () => sent.SetResult(true));
            await sent.Task.WaitAsync(TimeSpan.FromSeconds(30));

            Assert.NotNull(options);
            using (var stream = File.OpenRead(Assert.Single(Directory.GetFiles(Path.Combine(drive, "Garmin", "GPX"), "*.gpx"))))
            {
                var reader = new GpxManager();
                await reader.Read(stream);
                Assert.Equal(new[] { "Munich", "Garmisch", "Innsbruck" }, Assert.Single(reader.Marks.OfType<RouteEx>()).RWPs.Select(p => p.Name));
            }
        }
        // An eTrex 30's drive picked in the send dialog for a route: its Garmin options tell the
        // unit's limits, at most 50 route points and no shaping points between them.
        [Fact]
        public async Task TheGarminOptionsOfAnETrex30ShowItsRoutePointLimits()
        {
            var shown = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            await SendAlpsToGarmin(GarminDriveFolder(true), dialog =>
            {
                var options = dialog.Children.OfType<GroupBox>().Single(g => g.Text == AppResources.GarminExportOptions);
                shown.SetResult(options.Children.OfType<Label>().Select(l => l.Text).ToArray());
            });

            Assert.Contains(AppResources.TextMaxRoutepoints + " 50, " + AppResources.TextMaxShapingPoints + " 0", await shown.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }

        // A route that the online router answers with a line of 1,000 points, filled up for an
        // eTrex 30 (at most 50 route points) as a send with its route points filled up converts it:
        // the unit gets no more route points than it takes.
        [Fact]
        public async Task ARouteFilledUpForAGarminKeepsWithinItsRoutePoints()
        {
            var drive = GarminDriveFolder(true);
            var line = string.Join(",", Enumerable.Range(0, 1000).Select(i => FormattableString.Invariant($"[{8 + i * 0.0001},49]")));
            TestServer.Instance.Hosts["graphhopper.com"] = r => new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new System.Net.Http.StringContent("{\"paths\":[{\"distance\":7300,\"time\":600000,\"points\":{\"coordinates\":[" + line + "]},"
                    + "\"instructions\":[{\"distance\":7300,\"time\":600000,\"sign\":0,\"interval\":[0,999],\"text\":\"Continue\"},{\"distance\":0,\"time\":0,\"sign\":4,\"interval\":[999,999],\"text\":\"Arrive\"}]}]}")
            };
            List<string> points = null;
            try
            {
                await program.OnUi(async () =>
                {
                    viewmodel = ExportSendMarks.Database(folder);
                    var route = new RouteEx(new Route { Name = "Drive", Info = "", IdCat = viewmodel.GetOrCreateCategorieId("Tours", EnumsConsts.eDatatypes.Route), Profile = new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar) }, viewmodel);
                    route.AddRouteWp(new RouteWaypoint { Name = "Start", Lat = 49, Lon = 8 }, false);
                    route.AddRouteWp(new RouteWaypoint { Name = "End", Lat = 49, Lon = 8.0999 }, false);
                    Assert.Equal(1000, (await route.CalculateAsync(null, false)).ResultOk ? route.Track.First().Count : 0);
                    var garmin = new GarminGpx(new GarminDrive { Source = drive }, QvxApp.FileOperations);
                    await garmin.CheckCapabilities();
                    // The converted route is recalculated in the background; with the router gone that
                    // fails and leaves its points (the router here answers any route with Start and End
                    // alone, which would replace them).
                    TestServer.Instance.Hosts.TryRemove("graphhopper.com", out _);
                    var converted = (RouteEx)GarminHelper.ConvertRoute(route, true, garmin.Limits);
                    for (var i = 0; i < 500 && converted.IsBusyRecalc; i++)
                        await Task.Delay(20);
                    points = converted.RWPs.Select(p => p.Name).ToList();
                });
            }
            finally
            {
                TestServer.Instance.Hosts.TryRemove("graphhopper.com", out _);
            }

            Assert.InRange(points.Count, 40, 50);
            Assert.Equal(("Start", "End"), (points.First(), points.Last()));
        }
    }
}