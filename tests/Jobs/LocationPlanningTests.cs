using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Planning;
using BelviVo.UI;
using BelviVo.UI.Maps.Dialogs;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Localization;
using Microsoft.Win32.SafeHandles;
using SylaNor.Maps.Export;
using Tests.Start;
using Xunit;
using ZensaLix.Usb;

namespace Tests.Jobs
{
    // My location, planning and social jobs in the started program. GPS positions come from the
    // location simulator (offered once simulation is on) or from an NMEA receiver on a pseudo
    // terminal, and the map window centres on them; the online services are answered by the
    // tests' server, standing in for their hosts.
    [Collection("Program")]
    public class LocationPlanningTests
    {
        readonly ProgramFixture program;

        public LocationPlanningTests(ProgramFixture program) => this.program = program;

        static global::BelviVo.Gps.MyLocationManager Location => QvxApp.MyLocationManager;

        // Waits on the UI thread (its loop runs meanwhile) until the condition holds.
        static async Task Until(Func<bool> condition, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException(what);
                await Task.Delay(20);
            }
        }

        // What the headless platform prints while it is in use: the windows and message boxes
        // shown.
        sealed class Shown : TextWriter
        {
            readonly TextWriter console = Console.Out;
            readonly StringBuilder text = new StringBuilder();

            public Shown() => Console.SetOut(this);

            public override Encoding Encoding => console.Encoding;

            public override void Write(char value)
            {
                lock (text)
                    text.Append(value);
                console.Write(value);
            }

            public IEnumerable<string> MessageBoxes
            {
                get
                {
                    lock (text)
                        return text.ToString().Split('\n').Where(l => l.StartsWith("[MessageBox] ")).ToList();
                }
            }

            protected override void Dispose(bool disposing)
            {
                Console.SetOut(console);
                base.Dispose(disposing);
            }
        }

        static Window Window(string title) => Application.Instance.Windows.FirstOrDefault(w => w.Title == title && w.Visible);

        static IEnumerable<Control> Controls(Control container) => ((Container)container).Children;

        // The device list offers the location simulator as a receiver.
        static async Task SimulatorOffered()
        {
            QvxApp.Settings.Gps.LocationSimulatorStart = "";
            QvxApp.AccountManager.CreateSimulationAccounts();
            await QvxApp.DeviceManager.Refresh();
        }

        // The open location simulator sends the position typed as its start, once.
        static async Task SimulatorSends(string position)
        {
            await Until(() => Window("Location Simulator") != null, "the location simulator opens");
            var simulator = Controls(Window("Location Simulator").Content).ToList();
            simulator.OfType<LabelTextbox>().Single(b => Controls(b).OfType<Label>().Any(l => l.Text == "Start:")).Text = position;
            simulator.OfType<Button>().Single(b => b.Text == "RUN ONCE").PerformClick();
            await Until(() => Location.HasLocation, "a position");
        }

        // GPS on with the location simulator as the receiver, at the position given.
        static async Task SimulatedGpsAt(string position)
        {
            await SimulatorOffered();
            Location.GpsOnlineCommand.Execute();
            await SimulatorSends(position);
        }

        static async Task GpsOff()
        {
            Location.StopGpsCommand.Execute();
            await Until(() => !Location.IsActive && Window("Location Simulator") == null, "GPS off");
        }

        [Fact]
        public async Task GpsOnWithTheLocationSimulatorLogsMyLocationShowsTheLogAndKeepsItWhenSwitchedOff()
        {
            await program.OnUi(async () =>
            {
                QvxApp.Settings.Gps.TracklogSaveInDb = true;
                try
                {
                    await SimulatedGpsAt("49.5 8.25");

                    Assert.True(Location.IsActive);
                    Assert.Equal(49.5, Location.Location.Latitude, 6);
                    Assert.Equal(8.25, Location.Location.Longitude, 6);
                    // The position is logged in the track log database.
                    var log = Location.TrackLog;
                    Assert.Same(QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.TrackLogDb), log.Viewmodel);
                    var point = Assert.Single(log.Viewmodel.GetTrackPoints(log.Viewmodel.GetTrack(log.Mark.Id)));
                    Assert.Equal(49.5, point.Lat, 6);
                    Assert.Equal(8.25, point.Lon, 6);

                    // Show in map, switched on in the settings' GPS page, shows the log in the map.
                    QvxApp.Settings.SettingsControlTab = 600;
                    Eto.Mac.Forms.UserAnswers.NextDialog(d => Controls(d).OfType<CheckBox>().Single(c => c.Text == AppResources.TextShowInMap).Checked = true);
                    QvxApp.MainWindow.Children.OfType<StatusButton>().Single(b => b.ToolTip.EndsWith(AppResources.MainSettingsPageTitle + AppResources.More)).Command.Execute(null);
                    var map = (global::LanraVia.Maps.IMapControlQvm3)typeof(global::BelviVo.UI.Maps.MapControlWithToolbar).GetField("_mapControlQvm3", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(QvxApp.MapsManager.Active);
                    await Until(() => map.ContainsMark(log), "the track log in the map");

                    await GpsOff();
                    Assert.False(Location.HasLocation);
                    Assert.Equal(49.5, QvxApp.Settings.Gps.LastLocLat, 6);
                    Assert.Equal(8.25, QvxApp.Settings.Gps.LastLocLon, 6);
                }
                finally
                {
                    QvxApp.Settings.Gps.TracklogSaveInDb = QvxApp.Settings.Gps.TracklogShowInMap = false;
                    if (Location.IsActive)
                        await GpsOff();
                }
            });
        }

        // A pseudo terminal: the program opens its end (Name) as a serial port, the test writes
        // what the receiver sends into the other.
        sealed class Pty : IDisposable
        {
            [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
            [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
            [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
            [DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buf, IntPtr len);

            readonly FileStream master;

            public string Name { get; }

            public Pty()
            {
                var fd = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
                Assert.True(fd >= 0 && grantpt(fd) == 0 && unlockpt(fd) == 0, "no pseudo terminal");
                var name = new byte[128];
                Assert.Equal(0, ptsname_r(fd, name, (IntPtr)name.Length));
                Name = Encoding.ASCII.GetString(name).TrimEnd('\0');
                master = new FileStream(new SafeFileHandle((IntPtr)fd, true), FileAccess.ReadWrite, 1);
            }

            // Sends the sentences again and again, as a receiver does, until cancelled.
            public async Task Send(string sentences, CancellationToken stop)
            {
                var bytes = Encoding.ASCII.GetBytes(sentences);
                while (!stop.IsCancellationRequested)
                {
                    await Task.Run(() => { master.Write(bytes); master.Flush(); });
                    await Task.Delay(100);
                }
            }

            public void Dispose() => master.Dispose();
        }

        class SerialDevice : IDevice
        {
            public DeviceType Devicetype { get; set; } = DeviceType.Serial;
            public object Source { get; set; }
            public string Name { get; set; }
        }

        // The device list keeps one receiver per serial port, whatever baud rate it is given.
        [Theory]
        [InlineData("/dev/ttyUSB0,9600", "/dev/ttyUSB0", false)]
        [InlineData("/dev/ttyUSB0", "/dev/ttyUSB0,4800,100", false)]
        [InlineData("/dev/ttyUSB1,9600", "/dev/ttyUSB0,9600", true)]
        public void OneNmeaReceiverAPort(string taken, string offered, bool added)
        {
            var listed = new List<IGpsDataProvider> { new NMEAReceiver(new SerialDevice { Name = taken }) };

            Assert.Equal(added, NMEAReceiver.CheckNoDoubleCom(listed, new NMEAReceiver(new SerialDevice { Name = offered })));
        }

        // The device list offers an NMEA receiver only to a licensed edition (the NMEA check is
        // behind GpsOnline, and Linux names no port as a Mac's USB receiver): the test makes the
        // receiver the list would make for the port, and switches it on as MyLocationManager does.
        [Fact]
        public async Task NmeaReceiverOnASerialPortAnswersTheProbeAndReportsItsFixes()
        {
            using var pty = new Pty();
            using var stop = new CancellationTokenSource();
            var sending = pty.Send(
                "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n" +
                "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A\r\n", stop.Token);
            var receiver = new NMEAReceiver(new SerialDevice { Source = pty.Name + ",9600", Name = pty.Name });
            try
            {
                Assert.Equal(Capabilities.Online, await receiver.CheckCapabilities());
                Assert.Equal($"NMEA device {pty.Name} active", receiver.Name);

                var fix = new TaskCompletionSource<Coordinate>(TaskCreationOptions.RunContinuationsAsynchronously);
                receiver.OnGpsLocationChanged += c => fix.TrySetResult(new Coordinate(c.Latitude, c.Longitude) { Speed = c.Speed });
                receiver.GpsOnlineActive = true;
                var position = await fix.Task.WaitAsync(TimeSpan.FromSeconds(20));

                Assert.Equal(48.1173, position.Latitude, 4);
                Assert.Equal(11.516667, position.Longitude, 5);
                Assert.Equal(22.4 * 1.852, position.Speed, 3);
            }
            finally
            {
                receiver.GpsOnlineActive = false;
                stop.Cancel();
                await sending;
            }
        }

        // The save button of a mark's details (in a planning panel or an info window).
        static Command SaveButton(Control details) =>
            Controls(details).OfType<StatusButton>().Select(b => b.Command).OfType<StatusButtonEx>()
                .Single(c => c.ToolTip.EndsWith(AppResources.AppBarSaveText));

        [Fact]
        public async Task ManOverboardStoresAWaypointAtMyLocation()
        {
            await program.OnUi(async () =>
            {
                var mine = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.TrackLogDb);
                var before = mine.GetWaypoints().Count;
                try
                {
                    await SimulatedGpsAt("50.25 7.5");
                    var number = QvxApp.Settings.Gps.MobNameNextNumber;

                    using var shown = new Shown();
                    Location.MOBCommand.Execute();
                    // The new waypoint opens in its details, to be saved as the user names it.
                    var title = DbHelper.SaveAsNewString(new Selection(new WaypointEx(new Waypoint(), mine)));
                    await Until(() => Window(title) != null, "the new waypoint's details");
                    var details = Window(title);
                    SaveButton(details.Content).Execute();
                    await Until(() => mine.GetWaypoints().Count > before, "the waypoint stored");

                    var mob = mine.GetWaypoints().Last();
                    Assert.Equal(50.25, mob.Lat, 6);
                    Assert.Equal(7.5, mob.Lon, 6);
                    Assert.Equal(AppResources.MyLocation, mine.GetCategorie(mob.IdCat).Name);
                    // Nothing went wrong after the save.
                    Assert.Empty(shown.MessageBoxes);
                    details.Close();
                }
                finally
                {
                    if (Location.IsActive)
                        await GpsOff();
                }
            });
        }

        [Fact]
        public async Task CentreOnLocationSaysSoWhenGpsIsOff()
        {
            await program.OnUi(async () =>
            {
                try
                {
                    using (var shown = new Shown())
                    {
                        Location.CenterLocatonCommand.Execute();
                        Assert.Contains(shown.MessageBoxes, m => m.Contains(AppResources.GpsNotFound));
                    }
                    await SimulatedGpsAt("49 8");
                    using (var shown = new Shown())
                    {
                        // With a position there is nothing to say: the map window centres on it
                        // (where the view's centre is not nearer than 5% of its height already).
                        var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
                        map.Center = new Coordinate(20, 20);
                        var here = Location.Location;
                        Location.CenterLocatonCommand.Execute();
                        Assert.Empty(shown.MessageBoxes);
                        var view = map.CurrentMapDetail;
                        Assert.True(Calculations.CalcDistanceDegree(map.Center, here) <= view.Height * 0.05, view + " " + here);
                    }
                }
                finally
                {
                    if (Location.IsActive)
                        await GpsOff();
                }
            });
        }

        // With the map oriented to the next station and no navigation started since the start
        // (no navigation manager yet), centre on location still centres the map window on it.
        [Fact]
        public async Task CentreOnLocationWithTheNextStationUpAndNoNavigationCentresTheMap()
        {
            var navi = typeof(global::BelviVo.Gps.MyLocationManager).GetField("_naviManager", BindingFlags.NonPublic | BindingFlags.Instance);
            await program.OnUi(async () =>
            {
                var before = navi.GetValue(Location);
                var orientation = QvxApp.Settings.Gps.MapOrientation;
                navi.SetValue(Location, null);
                QvxApp.Settings.Gps.MapOrientation = global::LanraVia.Navi.MapOrientation.NextStationUp;
                try
                {
                    await SimulatedGpsAt("49 8");
                    var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
                    map.Center = new Coordinate(20, 20);
                    Location.CenterLocatonCommand.Execute();
                    Assert.True(Calculations.CalcDistanceDegree(map.Center, Location.Location) <= map.CurrentMapDetail.Height * 0.05, map.Center.ToString());
                }
                finally
                {
                    QvxApp.Settings.Gps.MapOrientation = orientation;
                    if (Location.IsActive)
                        await GpsOff();
                    if (before != null)
                        navi.SetValue(Location, before);
                }
            });
        }

        // The route that the tests' server answers for the online router: from the start (49 N,
        // 8 E) by way of (49.005, 8.01) to the Hut, 1833 m in 2 minutes.
        const string RouteToTheHut = "{\"paths\":[{\"distance\":1833,\"time\":120000,\"points\":{\"coordinates\":[[8.0,49.0],[8.01,49.005],[8.02,49.01]]},"
            + "\"instructions\":[{\"distance\":1833,\"time\":120000,\"sign\":0,\"interval\":[0,2],\"text\":\"Continue\"},{\"distance\":0,\"time\":0,\"sign\":4,\"interval\":[2,2],\"text\":\"Arrive at destination\"}]}]}";

        // The black (text) pixels of the map window's top strip, where the navigation panel tells
        // its instructions.
        static string Instructions(SkiaSharp.SKBitmap frame)
            => string.Concat(frame.Pixels.Take(frame.Width * 70).Select(c => c.Red < 60 && c.Green < 60 && c.Blue < 60 ? '#' : '.'));

        // Navigation runs in the map window. The navigation commands and the route dialog's save
        // need a licence (Navi, WriteableDbs), and the dialog calculates the route offroad as a
        // quick sketch without an account for its online router: the test runs what they run once
        // allowed (the commands, the router asked online, here the tests' server, and the save).
        // The map window then shows the navigation panel, whose instructions follow the position.
        [Fact]
        public async Task StartNavigationSwitchesGpsOnAndNavigatesToTheSelectedWaypointInTheMapWindow()
        {
            using var router = new StandIn("graphhopper.com") { Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(RouteToTheHut) } };
            await program.OnUi(async () =>
            {
                try
                {
                    await SimulatorOffered();
                    Location.StartNaviCommand.Execute();
                    await SimulatorSends("49 8");
                    Assert.True(Location.IsActive);

                    var hut = new WaypointEx(new Waypoint { Name = "Hut", Lat = 49.01, Lon = 8.02 }, null);
                    DefaultTables.AssignDefaultViewmodelAndCat(hut);
                    await hut.Save(true);
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(hut), null, SelectionCreator.GridView);
                    string title = null, name = null, hint = null;
                    RouteEx route = null;
                    Eto.Mac.Forms.UserAnswers.NextDialog(d =>
                    {
                        title = d.Title;
                        hint = Controls(d.Content).OfType<Label>().Select(l => l.Text).FirstOrDefault(t => t?.Contains(string.Format(AppResources.NaviStartHint, "")) ?? false);
                        var details = Controls(d.Content).OfType<global::BelviVo.UI.Xplorer.DetailsControl>().Single();
                        object Field(string field) => typeof(global::BelviVo.UI.Xplorer.DetailsControl).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(details);
                        // The active route's dialog: its save button is the labelled action that starts navigation.
                        name = ((StatusButtonEx)Field("_saveButton")).Button.Text;
                        var selection = (Selection)Field("_selection");
                        route = (RouteEx)selection.MarkExFirstItem;
                        // The dialog's own calculation, then the online one and the save.
                        void WaitIn(Func<bool> done)
                        {
                            for (var until = DateTime.UtcNow.AddSeconds(20); !done() && DateTime.UtcNow < until; Thread.Sleep(10))
                                Application.Instance.RunIteration();
                        }
                        WaitIn(() => selection.Dirty);
                        var online = route.CalculateAsync(null, false);
                        WaitIn(() => online.IsCompleted);
                        ((Command)Field("_saveButton")).Execute();
                        WaitIn(() => QvxApp.MapsManager.Active.GetLoadedMarks(EnumsConsts.eDatatypes.Route).Contains(route));
                    });
                    Location.GotoSelectionCommand.Execute();
                    await Until(() => title != null, "the navigation route");

                    Assert.Equal(AppResources.Properties + "\t" + DbHelper.DatatypeToString(EnumsConsts.eDatatypes.Route), title);
                    Assert.Equal(global::LanraVia.hxK.QvPqW + "(181598)Hut", name);
                    Assert.NotNull(hint);
                    // The route from my location is in the map window, navigated from its start.
                    Assert.StartsWith("https://graphhopper.com/api/1/route?point=49.00000,8.00000&point=49.01000,8.02000", Assert.Single(router.Requests).Url);
                    Assert.Contains(route, QvxApp.MapsManager.Active.GetLoadedMarks(EnumsConsts.eDatatypes.Route));
                    await Until(() => route.Navi.Status.NextDirectionText == "Continue", "the first instruction");
                    Assert.Equal(global::BelviVo.UI.StatusButton.eStatus.Active, Location.StartNaviCommand.Button.Status);
                    string start;
                    using (var frame = await MapViewTests.UntilShown(f => Instructions(f).Contains('#'), "the navigation panel"))
                        start = Instructions(frame);

                    // Half-way there, at 20 km/h, the last instruction is 900 m ahead.
                    Controls(Window("Location Simulator").Content).OfType<global::BelviVo.UI.Controls.LabelSlider>().Single().Value = 20;
                    await SimulatorSends("49.005 8.01");
                    await Until(() => route.Navi.Status.NextDirectionText == "Arrive at destination", "the next instruction");
                    Assert.InRange(route.Navi.Status.NextDistMeter, 900, 935);
                    (await MapViewTests.UntilShown(f => Instructions(f) != start, "the new instructions")).Dispose();
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                    if (Location.IsActive)
                        await GpsOff();
                }
            });
        }

        // Unlicensed, the route dialog sketches the route offroad: two points, my location and the
        // waypoint. Along it, the distance left falls and the waypoint is reached.
        [Fact]
        public async Task NavigationAlongTheTwoPointSketchCountsDownAndArrives()
        {
            await program.OnUi(async () =>
            {
                try
                {
                    var route = await NavigatingToTheHut(false, 20);
                    var whole = route.Navi.Status.DestDistMeter;
                    foreach (var (at, part) in new[] { ("49.0025 8.005", 0.75), ("49.005 8.01", 0.5), ("49.0075 8.015", 0.25) })
                    {
                        var left = route.Navi.Status.DestDistMeter;
                        await SimulatorSends(at);
                        await Until(() => route.Navi.Status.DestDistMeter != left, "the distance left updated");
                        Assert.InRange(route.Navi.Status.DestDistMeter, part * whole - 10, part * whole + 10);
                    }
                    await SimulatorSends("49.01 8.02");
                    await Until(() => route.Navi.Status.Arrived, "the waypoint reached");
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                    if (Location.IsActive)
                        await GpsOff();
                }
            });
        }

        // A route of four legs with a turn at each corner, as the online router answers it: east
        // along A (729 m, 600 s), north along B (556 m, 40 s), east along C (729 m, 30 s), north
        // along D (556 m, 20 s) to the Hut; its points are the corners (step 1) or the corners and
        // each leg's middle (step 2).
        static string RouteWithTurns(int step)
        {
            var corners = new[] { (8.0, 49.0), (8.01, 49.0), (8.01, 49.005), (8.02, 49.005), (8.02, 49.01) };
            var points = corners.Take(1).Concat(corners.Zip(corners.Skip(1), (a, b) => step == 1 ? new[] { b } : new[] { ((a.Item1 + b.Item1) / 2, (a.Item2 + b.Item2) / 2), b }).SelectMany(p => p));
            var legs = new[] { (729, 600, 0, "Continue onto A"), (556, 40, -2, "Turn left onto B"), (729, 30, 2, "Turn right onto C"), (556, 20, -2, "Turn left onto D"), (0, 0, 4, "Arrive at destination") };
            return "{\"paths\":[{\"distance\":2570,\"time\":690000,\"points\":{\"coordinates\":[" + string.Join(",", points.Select(p => FormattableString.Invariant($"[{p.Item1},{p.Item2}]"))) + "]},\"instructions\":["
                + string.Join(",", legs.Select((l, i) => $"{{\"distance\":{l.Item1},\"time\":{l.Item2 * 1000},\"sign\":{l.Item3},\"interval\":[{i * step},{Math.Min(i + 1, 4) * step}],\"text\":\"{l.Item4}\"}}")) + "]}]}";
        }

        // Navigation to the Hut along the route of turns (its step) that the router's stand-in
        // answers, as the test drives it; GPS is switched off at its end.
        Task NavigatingToTheHut(int step, Func<RouteEx, Task> drive) => program.OnUi(async () =>
        {
            using var router = new StandIn("graphhopper.com") { Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(RouteWithTurns(step)) } };
            try
            {
                await drive(await NavigatingToTheHut(true, 36));
            }
            finally
            {
                Eto.Mac.Forms.UserAnswers.Clear();
                if (Location.IsActive)
                    await GpsOff();
            }
        });

        // Navigation from 49 N, 8 E to the Hut selected, along its route calculated online (the
        // step behind the licence check) or sketched offroad, saved as the route dialog does; the
        // location simulator then drives at kmh.
        static async Task<RouteEx> NavigatingToTheHut(bool online, int kmh)
        {
            await SimulatorOffered();
            Location.StartNaviCommand.Execute();
            await SimulatorSends("49 8");
            var hut = new WaypointEx(new Waypoint { Name = "Hut", Lat = 49.01, Lon = 8.02 }, null);
            DefaultTables.AssignDefaultViewmodelAndCat(hut);
            await hut.Save(true);
            QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(hut), null, SelectionCreator.GridView);
            RouteEx route = null;
            Eto.Mac.Forms.UserAnswers.NextDialog(d =>
            {
                var details = Controls(d.Content).OfType<global::BelviVo.UI.Xplorer.DetailsControl>().Single();
                object Field(string field) => typeof(global::BelviVo.UI.Xplorer.DetailsControl).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(details);
                var selection = (Selection)Field("_selection");
                void WaitIn(Func<bool> done)
                {
                    for (var until = DateTime.UtcNow.AddSeconds(20); !done() && DateTime.UtcNow < until; Thread.Sleep(10))
                        Application.Instance.RunIteration();
                }
                WaitIn(() => selection.Dirty);
                if (online)
                {
                    var calculated = ((RouteEx)selection.MarkExFirstItem).CalculateAsync(null, false);
                    WaitIn(() => calculated.IsCompleted);
                }
                ((Command)Field("_saveButton")).Execute();
                route = (RouteEx)selection.MarkExFirstItem;
            });
            Location.GotoSelectionCommand.Execute();
            await Until(() => route?.Navi?.Status.DestDistMeter > 0 && (!online || route.Navi.Status.NextDirectionText == "Continue onto A"), "navigation");
            Controls(Window("Location Simulator").Content).OfType<global::BelviVo.UI.Controls.LabelSlider>().Single().Value = kmh;
            return route;
        }

        // The location simulator sends the position, and navigation takes it.
        static async Task DrivenTo(RouteEx route, string position)
        {
            var left = route.Navi.Status.DestDistMeter;
            await SimulatorSends(position);
            await Until(() => route.Navi.Status.DestDistMeter != left, "navigation at " + position);
        }

        // Along a route whose every point is a turn, northwards on B, the next instruction is the
        // turn at B's end, 0.002° of latitude (222 m) ahead, and the Hut 222 + 729 + 556 m away.
        [Fact]
        public async Task NavigationAlongARouteOfCornersTellsTheNextTurn()
        {
            await NavigatingToTheHut(1, async route =>
            {
                await DrivenTo(route, "49.003 8.01");

                Assert.Equal("Turn right onto C", route.Navi.Status.NextDirectionText);
                Assert.InRange(route.Navi.Status.NextDistMeter, 215, 230);
                Assert.InRange(route.Navi.Status.DestDistMeter, 1495, 1515);
            });
        }

        // Along B, 289 m before its end (0.0026° of latitude), the time left is the route's: the
        // rest of B at its pace (556 m in 40 s) and C and D, 21 + 30 + 20 s; it is shown with the
        // arrival time.
        [Fact]
        public async Task NavigationTellsTheTimeLeftAtThePaceOfEachLeg()
        {
            await NavigatingToTheHut(2, async route =>
            {
                await DrivenTo(route, "49.0024 8.01");

                Assert.InRange(route.Navi.Status.DestSeconds, 69, 72);
                Assert.NotEmpty(route.Navi.Status.DestArrivalText);
            });
        }

        // Off the route, 0.0027° of longitude (197 m) east of B, the route is lost (at the second
        // position off it), and the way back to it is due west, 197 m.
        [Fact]
        public async Task NavigationOffTheRouteShowsTheWayBackToIt()
        {
            await NavigatingToTheHut(2, async route =>
            {
                await DrivenTo(route, "49.00125 8.01");
                await DrivenTo(route, "49.0026 8.0127");
                await DrivenTo(route, "49.0027 8.0127");

                Assert.True(route.Navi.Status.LostRoute);
                Assert.InRange(route.Navi.Status.LostBackDist, 190, 204);
                Assert.InRange(route.Navi.Status.LostBackCourse, 265, 275);
            });
        }

        // A roadbook (a route of the offroad and roadbook engines, as a database may hold one)
        // counts the distance travelled in the units picked: from 49 N to 49.01 N, 1,111.2 m on
        // the program's sphere, is 0.69 mi (1 mi = 1,609.344 m).
        [Fact]
        public async Task RoadbookNavigationCountsTheDistanceTravelledInTheUnitsPicked()
        {
            await program.OnUi(() =>
            {
                var flags = global::LanraVia.Navi.Profiles.OptionFlags.EngineOffroad | global::LanraVia.Navi.Profiles.OptionFlags.EngineRoadbook | global::LanraVia.Navi.Profiles.OptionFlags.VehicleWalking;
                var route = new RouteEx(new Route { Name = "Roadbook", Profile = new global::LanraVia.Navi.Profiles.Profile(flags) }, null)
                {
                    RWPs = new List<RouteWaypoint> { new RouteWaypoint { Name = "Start", Lat = 49, Lon = 8 }, new RouteWaypoint { Name = "End", Lat = 49.02, Lon = 8 } }
                };
                Units.Init(Units.eUnits.mile);
                try
                {
                    route.Navi.ProcessNewLocation(new Coordinate(49, 8));
                    Assert.Equal("0.69mi", route.Navi.ProcessNewLocation(new Coordinate(49.01, 8)).NextInfo2);
                }
                finally
                {
                    QvxApp.Settings.InitAfterLoad();
                }
            });
        }

        // A host the program names, stood in for by the tests' server: it records each request
        // and answers it as told (refuses it, unless told otherwise).
        sealed class StandIn : IDisposable
        {
            readonly string host;
            readonly List<(HttpMethod Method, string Url, string Body)> requests = new List<(HttpMethod, string, string)>();

            public StandIn(string host)
            {
                this.host = host;
                TestServer.Instance.Hosts[host] = Receive;
            }

            public Func<HttpRequestMessage, HttpResponseMessage> Answer { get; set; } =
                r => new HttpResponseMessage(HttpStatusCode.Forbidden) { Content = new StringContent("refused") };

            public List<(HttpMethod Method, string Url, string Body)> Requests
            {
                get
                {
                    lock (requests)
                        return requests.ToList();
                }
            }

            HttpResponseMessage Receive(HttpRequestMessage request)
            {
                lock (requests)
                    requests.Add((request.Method, request.RequestUri.ToString(), request.Content?.ReadAsStringAsync().Result));
                var answer = Answer(request);
                answer.RequestMessage = request;
                return answer;
            }

            public void Dispose() => TestServer.Instance.Hosts.TryRemove(host, out _);
        }

        // Switches a planning mode on from its menu item and gives its planner once it has its
        // new mark.
        static async Task<T> Planning<T>(CheckCommand command, Func<T> planner) where T : ITourPlanner
        {
            command.Checked = true;
            // The planner shows its new mark at once and stores it a moment later.
            await Until(() => planner().MarkEx?.Viewmodel != null && planner().MarkEx.Mark.Id != 0, "the planner's new mark stored");
            return planner();
        }

        static async Task EndPlanning<T>(CheckCommand command, T planner) where T : ITourPlanner
        {
            command.Checked = false;
            await Until(() => planner.MarkEx == null, "the planner closed");
        }

        // The map window shows 49 N, 8 E, a thousandth of a degree a pixel.
        static void MapAt49N8E()
        {
            var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
            map.Center = new Coordinate(49, 8);
            map.AltWorld *= (float)(0.001 / map.ResolutionDegreePerPixel);
        }

        // A click in the map window, as AppKit gives it to the map's view (the event's location set
        // as AppKit sets it): x and y pixels right of and above the view's centre; the map handles
        // it on its own, until done.
        static async Task ClickInMap(int x, int y, Func<bool> done)
        {
            var (view, click) = MapEvent(x, y);
            view.MouseDown(click);
            view.MouseUp(click);
            await Until(done, "the click handled");
        }

        static (AppKit.NSOpenGLView, AppKit.NSEvent) MapEvent(int x, int y)
        {
            var view = ObjCRuntime.Runtime.GetNSObject<AppKit.NSOpenGLView>(QvxApp.MapsManager.Active.Children.OfType<NativeControlHost>().Single().NativeHandle);
            var e = new AppKit.NSEvent();
            typeof(AppKit.NSEvent).GetProperty(nameof(e.LocationInWindow)).SetValue(e, new CoreGraphics.CGPoint(view.Frame.X + view.Frame.Width / 2 + x, view.Frame.Y + view.Frame.Height / 2 + y));
            return (view, e);
        }

        // The mouse moved in the map window, as AppKit stamps its moves (the view takes one in
        // 50 ms); the map looks for what lies under it, until done.
        static double movedAt;

        internal static async Task MoveInMap(int x, int y, Func<bool> done)
        {
            var (view, move) = MapEvent(x, y);
            typeof(AppKit.NSEvent).GetProperty(nameof(move.Timestamp)).SetValue(move, movedAt += 1);
            view.MouseMoved(move);
            await Until(done, "the move handled");
        }

        // The map window shows the colour x pixels right of its centre.
        static async Task Drawn(int x, int argb, string what)
            => (await MapViewTests.UntilShown(f => f.GetPixel(f.Width / 2 + x, f.Height / 2) == new SkiaSharp.SKColor((uint)argb), what)).Dispose();

        [Fact]
        public async Task PlanNewRouteStoresTheRouteAndCalculatesItsLegsOffroadWithoutALicence()
        {
            using var network = new StandIn("graphhopper.com");
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
                var route = (RouteEx)planner.MarkEx;
                var stored = route.Viewmodel.GetRoute(route.Mark.Id);
                Assert.Equal(AppResources.TextNewRoute, stored.Name);

                // The user clicks the stations in the map window, each calculated as it is added.
                MapAt49N8E();
                bool Calculated(int stations) => planner.MarkEx is RouteEx r && RouteEx.JustStations(r.RWPs).Count == stations && !r.IsBusyRecalc && r.Navi.Status.ResultOk;
                await ClickInMap(0, 0, () => Calculated(1));
                await ClickInMap(100, 0, () => Calculated(2));
                route = (RouteEx)planner.MarkEx;

                // No licence covers the route's profile, so the legs are calculated offroad,
                // straight from station to station, and nothing goes online.
                var stations = RouteEx.JustStations(route.RWPs);
                Assert.Equal(new[] { (49.0, 8.0), (49.0, 8.1) }, stations.Select(r => (Math.Round(r.Lat, 5), Math.Round(r.Lon, 5))));
                Assert.Equal(Calculations.CalcDistanceMeter(stations[0].Coordinate, stations[1].Coordinate), route.LengthMeter, 3);
                Assert.Empty(network.Requests);
                // Stored, and drawn between them.
                Assert.Equal(2, RouteEx.JustStations(route.Viewmodel.GetRouteWaypoints(route.Mark)).Count);
                await Drawn(10, ((IMarkStyle)route.Mark).Color1, "the route");

                // Once a licence allowed it, the route's router, online, is asked for the
                // legs; the refusal is what the route reports.
                var online = await route.CalculateAsync(null, false);
                Assert.False(online.ResultOk);
                var request = Assert.Single(network.Requests);
                Assert.StartsWith("https://graphhopper.com/api/1/route?point=49.00000,8.00000&point=49.00000,8.10000", request.Url);
                Assert.Contains("403", online.ResultSummary);

                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
                Assert.NotNull(route.Viewmodel.GetRoute(route.Mark.Id));
            });
        }

        // A new route of the stations given, calculated offroad as they are added (unlicensed),
        // then set to an online router: its calculation is the step behind the licence check.
        static async Task<(RoutePlanningControl, RouteEx)> PlannedFor(global::LanraVia.Navi.Profiles.OptionFlags engine, params (double Lat, double Lon)[] stations)
        {
            var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
            for (int i = 0; i < stations.Length; i++)
            {
                await planner.AddPoint(new RouteWaypoint { Lat = stations[i].Lat, Lon = stations[i].Lon }, null, null);
                await Until(() => planner.MarkEx is RouteEx r && r.RWPs.Count == i + 1 && !r.IsBusyRecalc && r.Navi.Status.ResultOk, "the station added");
            }
            var route = (RouteEx)planner.MarkEx;
            route.Profile = new global::LanraVia.Navi.Profiles.Profile(engine | global::LanraVia.Navi.Profiles.OptionFlags.VehicleCar) { MoreOptions = global::LanraVia.Navi.Profiles.MoreOptionFlags.AlternativeRoutes };
            return (planner, route);
        }

        static string TomTomRoute(int meters, int seconds) =>
            "{\"summary\":{\"lengthInMeters\":" + meters + ",\"travelTimeInSeconds\":" + seconds + "},\"legs\":[{\"points\":[{\"latitude\":49.0,\"longitude\":8.0},{\"latitude\":49.06,\"longitude\":8.0}]}],"
            + "\"guidance\":{\"instructions\":[{\"routeOffsetInMeters\":0,\"travelTimeInSeconds\":0,\"point\":{\"latitude\":49.0,\"longitude\":8.0},\"instructionType\":\"LOCATION_DEPARTURE\",\"maneuver\":\"DEPART\",\"message\":\"Leave\"},"
            + "{\"routeOffsetInMeters\":" + meters + ",\"travelTimeInSeconds\":" + seconds + ",\"point\":{\"latitude\":49.06,\"longitude\":8.0},\"instructionType\":\"LOCATION_ARRIVAL\",\"maneuver\":\"ARRIVE\",\"message\":\"Arrive\"}]}}";

        // TomTom asked for alternatives answers the route and another: the route stored is the
        // first, with its length and duration.
        [Fact]
        public async Task PlanNewRouteWithTomTomStoresTheLengthAndDurationOfTheRouteNotOfItsAlternative()
        {
            using var router = new StandIn("api.tomtom.com")
            {
                Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"routes\":[" + TomTomRoute(9000, 600) + "," + TomTomRoute(12000, 700) + "]}") }
            };
            await program.OnUi(async () =>
            {
                var (planner, route) = await PlannedFor(global::LanraVia.Navi.Profiles.OptionFlags.EngineTomTom, (49.0, 8.0), (49.06, 8.0));

                Assert.True((await route.CalculateAsync(null, false)).ResultOk);
                await route.Save(true);

                var stored = route.Viewmodel.GetRoute(route.Mark.Id);
                Assert.Equal((9000.0, 600.0), (stored.LengthMeters, stored.DurationSeconds));
                Assert.Equal(9000, route.Viewmodel.GetRouteWaypoints(route.Mark).Last().TotalMeters);
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // OSRM's answer as the service gives it: one leg of three 1,100 m, 60 s pieces north from
        // 49 N, 8 E, in a depart step of two pieces, a turn of one and an arrive step repeating the
        // last point; the track stored counts the time to each point: 180 s at its end.
        [Fact]
        public async Task PlanNewRouteWithOsrmStoresTheTimeToEachPointOfTheTrack()
        {
            string Step(string type, int meters, int seconds, params double[] lats) =>
                "{\"distance\":" + meters + ",\"duration\":" + seconds + ",\"name\":\"\",\"maneuver\":{\"type\":\"" + type + "\",\"modifier\":\"left\",\"location\":" + FormattableString.Invariant($"[8.0,{lats[0]}]") + "},"
                + "\"geometry\":{\"type\":\"LineString\",\"coordinates\":[" + string.Join(",", lats.Select(l => FormattableString.Invariant($"[8.0,{l}]"))) + "]}}";
            var answer = "{\"code\":\"Ok\",\"routes\":[{\"distance\":3300,\"duration\":180,\"legs\":[{\"distance\":3300,\"duration\":180,\"steps\":["
                + Step("depart", 2200, 120, 49.0, 49.01, 49.02) + "," + Step("turn", 1100, 60, 49.02, 49.03) + "," + Step("arrive", 0, 0, 49.03, 49.03)
                + "],\"annotation\":{\"distance\":[1100,1100,1100],\"duration\":[60,60,60]}}]}]}";
            using var router = new StandIn("localhost") { Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer) } };
            await program.OnUi(async () =>
            {
                var (planner, route) = await PlannedFor(global::LanraVia.Navi.Profiles.OptionFlags.EngineOSRM, (49.0, 8.0), (49.03, 8.0));
                var status = await route.CalculateAsync(null, false);
                Assert.True(status.ResultOk, status.Error?.Message ?? status.ResultSummary);
                await route.Save(true);

                var track = new Segment(route.Viewmodel.GetRoute(route.Mark.Id).Navitrack);
                Assert.Equal(new[] { 0.0, 60, 120, 180, 180 }, track.Select(p => Math.Round(p.TotalSeconds)));
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // Google's directions as XML, a route of one leg along Google's example polyline:
        // (38.5, -120.2), (40.7, -120.95), (43.252, -126.453).
        static string GoogleDirections(params int[] meters) => "<DirectionsResponse><status>OK</status>" + string.Concat(meters.Select(m =>
            "<route><leg><step><html_instructions>Head north</html_instructions><polyline><points>_p~iF~ps|U_ulLnnqC_mqNvxq`@</points></polyline>"
            + $"<distance><value>{m}</value></distance><duration><value>{m / 10}</value></duration></step><distance><value>{m}</value></distance><duration><value>{m / 10}</value></duration></leg></route>"))
            + "</DirectionsResponse>";

        // Once the route panel's second alternative was picked, the next calculation by Google,
        // whose answer has one route, is stored.
        [Fact]
        public async Task PlanNewRouteWithGoogleCalculatesAgainAfterAnAlternativeWasPicked()
        {
            var answer = GoogleDirections(700000, 750000);
            using var router = new StandIn("maps.googleapis.com") { Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer) } };
            await program.OnUi(async () =>
            {
                var (planner, route) = await PlannedFor(global::LanraVia.Navi.Profiles.OptionFlags.EngineOnroadGoogle, (38.5, -120.2), (43.252, -126.453));
                Assert.Equal(2, (await route.CalculateAsync(null, false)).RoutesCount);
                route.SetAlternativeRoute(1);

                answer = GoogleDirections(710000);
                route.NeedRecalc = true;
                var again = await route.CalculateAsync(null, false);

                Assert.True(again.ResultOk, again.Error?.Message);
                await route.Save(true);
                Assert.Equal(710000, route.Viewmodel.GetRoute(route.Mark.Id).LengthMeters);
                Assert.Equal(new[] { (38.5, -120.2), (40.7, -120.95), (43.252, -126.453) }, new Segment(route.Viewmodel.GetRoute(route.Mark.Id).Navitrack).Select(p => (Math.Round(p.Lat, 5), Math.Round(p.Lon, 5))));
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // The planning panel lists the stations as they are clicked into the map window.
        [Fact]
        public async Task PlanNewRouteListsTheStationsInItsPanel()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
                MapAt49N8E();
                await ClickInMap(0, 100, () => planner.MarkEx is RouteEx r && r.RWPs.Count == 1 && !r.IsBusyRecalc && r.Navi.Status.ResultOk);
                await ClickInMap(100, 100, () => planner.MarkEx is RouteEx r && r.RWPs.Count == 2 && !r.IsBusyRecalc && r.Navi.Status.ResultOk);

                var stations = Controls((Control)planner).OfType<global::BelviVo.UI.Xplorer.ListPresenter>().Single(l => l.Columns[0].HeaderText == AppResources.NaviStations);
                await Until(() => stations.Root().Count == 2, "the stations listed");
                Assert.Equal(new[] { "001", "002" }, stations.Root().Cast<global::BelviVo.UI.Xplorer.ListPresenterItem>().Select(i => i.Mark.Name));
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // The map window's Insert tool (it needs a licence: the test switches it on as its button
        // does) on a route of three stations: a click on the second leg, then one beside it, puts
        // the new station there, between the second station and the third.
        [Fact]
        public async Task InsertOnTheSecondLegOfARoutePutsTheStationBetweenTheSecondAndTheThird()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
                MapAt49N8E();
                bool Calculated(int stations) => planner.MarkEx is RouteEx r && RouteEx.JustStations(r.RWPs).Count == stations && !r.IsBusyRecalc && r.Navi.Status.ResultOk;
                for (int i = 0; i < 3; i++)
                    await ClickInMap(-300 + 100 * i, 300, () => Calculated(i + 1));
                var route = (RouteEx)planner.MarkEx;

                var draw = QvxApp.MapsManager.GetCurrentMapControlQvx().DrawInMap;
                var tools = typeof(SylaNor.Maps.World.Draw.DrawManager);
                var insert = (SylaNor.Maps.World.Draw.IDrawInMap)tools.GetField("_drawInsert", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(draw);
                void Insert(bool on) => tools.GetMethod("Activate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(draw, new object[] { insert, on });
                Insert(true);
                // The click takes what the map found under the mouse, which it sets after its hit test.
                await MoveInMap(-150, 300, () => route.MouseHit?.LineIdx != null && FoundUnderMouse().Any(m => m is RouteEx && m.Mark.Id == route.Mark.Id));
                await ClickInMap(-150, 300, () => insert.CanUsePoint);
                await MoveInMap(-150, 330, () => true);
                await ClickInMap(-150, 330, () => Calculated(4));

                Assert.Equal(new[] { (49.3, 7.7), (49.3, 7.8), (49.33, 7.85), (49.3, 7.9) },
                    RouteEx.JustStations(route.Viewmodel.GetRouteWaypoints(route.Mark)).Select(r => (Math.Round(r.Lat, 5), Math.Round(r.Lon, 5))));
                Insert(false);
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // The map window's Move tool (it needs a licence: the test switches it on as its button
        // does) on a stored waypoint at 49.10 N, 7.90 E: a click on it, the mouse moved, a click
        // at 48.95 N, 8.05 E puts it there, in its database.
        [Fact]
        public async Task MoveToolPutsAWaypointWhereTheSecondClickIs()
        {
            await program.OnUi(async () =>
            {
                var (stored, under) = ShowStoredHut("Hut");
                var draw = QvxApp.MapsManager.GetCurrentMapControlQvx().DrawInMap;
                var tools = typeof(SylaNor.Maps.World.Draw.DrawManager);
                void Move(bool on) => tools.GetMethod("Activate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(draw, new[] { tools.GetField("_drawMove", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(draw), on });
                Move(true);

                await MoveUntil(-100, 100, under);
                await MoveInMap(-100, 100, () => draw.CursorName == AppResources.FindCursor);
                await ClickInMap(-100, 100, () => true);
                await MoveInMap(50, -50, () => !under());
                await MoveInMap(50, -50, () => true);
                await ClickInMap(50, -50, () => stored() != (49.1, 7.9));

                Assert.Equal((48.95, 8.05), stored());
                Move(false);
            });
        }

        // A waypoint stored at 49.10 N, 7.90 E and shown in the map window at 49 N, 8 E: where its
        // database has it, and whether the map finds it under the mouse.
        static (Func<(double, double)>, Func<bool>) ShowStoredHut(string name)
        {
            var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Hut" + Guid.NewGuid().ToString("N") + ".qvf"));
            var hut = new Waypoint { Name = name, IdCat = vm.GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _).Id, Lat = 49.10, Lon = 7.90 };
            vm.SaveMark(hut);
            MapAt49N8E();
            QvxApp.MapsManager.Active.ShowInMap(new Selection(new WaypointEx(hut, vm)), global::BelviVo.Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);
            return (() => { var w = (Waypoint)vm.GetMark(hut.Id, EnumsConsts.eDatatypes.Waypoint); return (Math.Round(w.Lat, 4), Math.Round(w.Lon, 4)); },
                () => FoundUnderMouse().Any(m => m is WaypointEx && m.Viewmodel == vm && m.Mark.Id == hut.Id));
        }

        // What the map window last found under the mouse (set once its hit test has ended).
        static List<IMarkEx> FoundUnderMouse()
        {
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            var under = world.GetType().GetField("_objectsUnderMouse", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(world);
            return (List<IMarkEx>)under.GetType().GetField("_found", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(under) ?? new List<IMarkEx>();
        }

        // The map finds what lies under the mouse after a move, once its layer has loaded it.
        static async Task MoveUntil(int x, int y, Func<bool> done)
        {
            for (var until = DateTime.UtcNow.AddSeconds(20); !done(); await Task.Delay(100))
            {
                Assert.True(DateTime.UtcNow < until, "the hut found under the mouse or not");
                await MoveInMap(x, y, () => true);
            }
        }

        // A right click on a stored waypoint at 49.10 N, 7.90 E in the map window opens a menu of
        // one entry, the map's Move (a licensed edition's: marked and disabled here); run as
        // allowed, it picks the waypoint up and a click at 48.95 N, 8.05 E puts it there. A
        // control-click on it there opens the menu again; a right click where it was, none.
        [Fact]
        public async Task RightClickOnAWaypointOffersToMoveIt()
        {
            await program.OnUi(async () =>
            {
                var (stored, under) = ShowStoredHut("Menu Hut");
                List<(string, bool)> shown = null;
                void RightClick(int x, int y, bool control, bool run = false)
                {
                    shown = null;
                    Eto.Mac.Forms.UserAnswers.NextMenu(m =>
                    {
                        shown = m.Items.Select(i => (i.Text, i.Enabled)).ToList();
                        if (run)
                            m.Items.Single().Command.Execute(null);
                    });
                    var (view, click) = MapEvent(x, y);
                    if (control)
                    {
                        typeof(AppKit.NSEvent).GetProperty(nameof(click.ModifierFlags)).SetValue(click, AppKit.NSEventModifierMask.ControlKeyMask);
                        view.MouseDown(click);
                        view.MouseUp(click);
                    }
                    else
                    {
                        view.RightMouseDown(click);
                        view.RightMouseUp(click);
                    }
                }
                try
                {
                    await MoveUntil(-100, 100, under);
                    RightClick(-100, 100, false, true);
                    await Until(() => shown != null, "the menu shown");
                    Assert.Equal(new[] { (Helper._NoEntrySign + AppResources.DrawMove, false) }, shown);
                    await MoveInMap(50, -50, () => !under());
                    await MoveInMap(50, -50, () => true);
                    await ClickInMap(50, -50, () => stored() != (49.1, 7.9));
                    Assert.Equal((48.95, 8.05), stored());

                    await MoveUntil(50, -50, under);
                    RightClick(50, -50, true);
                    await Until(() => shown != null, "the menu shown on a control-click");
                    Assert.Equal(new[] { (Helper._NoEntrySign + AppResources.DrawMove, false) }, shown);

                    await MoveUntil(-100, 100, () => !under());
                    RightClick(-100, 100, false);
                    bool after = false;
                    Application.Instance.AsyncInvoke(() => after = true);
                    await Until(() => after, "the right click handled");
                    Assert.Null(shown);
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                }
            });
        }

        // The Enter coordinate window (what its key C runs) while a new route is planned: the
        // coordinate typed and applied becomes the route's next station, as a click there does.
        // The route is planned in a new map window (what its New map window runs once allowed),
        // as the window shows the tools of the map window opened last.
        [Fact]
        public async Task EnterCoordinateAddsTheTypedPlaceAsTheNextStationOfANewRoute()
        {
            await program.OnUi(async () =>
            {
                var map = await QvxApp.MapsManager.CreateNew();
                try
                {
                    var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
                    MapAt49N8E();
                    bool Calculated(int stations) => planner.MarkEx is RouteEx r && RouteEx.JustStations(r.RWPs).Count == stations && !r.IsBusyRecalc && r.Navi.Status.ResultOk;
                    await ClickInMap(0, -200, () => Calculated(1));

                    var draw = QvxApp.MapsManager.GetCurrentMapControlQvx().DrawInMap;
                    var enter = (CheckButtonEx)typeof(SylaNor.Maps.World.Draw.DrawManager).GetField("DrawEnterCoordinateCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(draw);
                    enter.Checked = !enter.Checked;
                    var window = Window(QvLoc.Resources.Resources7.r0776);
                    Controls(window).OfType<TextBox>().Single().Text = "N49.05 E8.07";
                    var apply = Controls(window).OfType<Button>().Single();
                    Assert.True(apply.Enabled);
                    apply.PerformClick();
                    await Until(() => Calculated(2), "the station added");

                    var route = (RouteEx)planner.MarkEx;
                    Assert.Equal(new[] { (48.8, 8.0), (49.05, 8.07) }, RouteEx.JustStations(route.Viewmodel.GetRouteWaypoints(route.Mark)).Select(r => (Math.Round(r.Lat, 4), Math.Round(r.Lon, 4))));
                    enter.Checked = !enter.Checked;
                    await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
                }
                finally
                {
                    QvxApp.MapsManager.Close(map);
                }
            });
        }

        // A leg across the antimeridian heads the short way: from Suva (18.1416 S, 178.4419 E) to
        // Apia (13.8333 S, 171.7667 W) the rhumb line runs east-north-east, 65.4°, as its track.
        [Fact]
        public async Task PlanNewRouteAcrossTheAntimeridianHeadsTheShortWay()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewRouteCommand, () => RoutePlanningControl.Instance);
                MapAt49N8E();
                var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
                foreach (var (lat, lon, n) in new[] { (-18.1416, 178.4419, 1), (-13.8333, -171.7667, 2) })
                {
                    map.Center = new Coordinate(lat, lon);
                    await ClickInMap(0, 0, () => planner.MarkEx is RouteEx r && r.RWPs.Count == n && !r.IsBusyRecalc && r.Navi.Status.ResultOk);
                }

                var route = (RouteEx)planner.MarkEx;
                Assert.InRange(route.Viewmodel.GetRouteWaypoints(route.Mark).First().Course, 65.3, 65.5);
                await EndPlanning(TourPlanning.PlanNewRouteCommand, planner);
            });
        }

        // A round trip is made by the online router alone: without a licence the panel's Create
        // calculates offroad, which knows no round trip, so the start stays a plain station.
        [Fact]
        public async Task PlanRoundTripKeepsOneStartAndWithoutALicenceMakesNoRoundTrip()
        {
            using var network = new StandIn("graphhopper.com");
            await program.OnUi(async () =>
            {
                // The round trip router, as the user last chose it.
                QvxApp.Settings.Navi.RoundtripProfileFlags = (int)(global::LanraVia.Navi.Profiles.OptionFlags.EngineGraphhopper | global::LanraVia.Navi.Profiles.OptionFlags.VehicleCar);
                var planner = await Planning(TourPlanning.PlanNewRoundTripCommand, () => RouteRoundtripControl.Instance);
                var route = (RouteEx)planner.MarkEx;
                Assert.Equal(AppResources.TextNewRoundtrip, route.Viewmodel.GetRoute(route.Mark.Id).Name);

                await planner.AddPoint(new RouteWaypoint { Name = "S", Lat = 49.0, Lon = 8.0 }, null, null);
                await planner.AddPoint(new RouteWaypoint { Name = "T", Lat = 49.1, Lon = 8.1 }, null, null);
                route = (RouteEx)planner.MarkEx;
                Assert.Equal("T", Assert.Single(route.RWPs).Name);

                // The panel's round trip of 100 km (its default), in no given direction.
                var panel = Controls((Control)planner).OfType<LazyTabControl>().Single();
                panel.SelectTab(typeof(global::BelviVo.UI.Xplorer.RouteControl));
                Controls(panel).OfType<CheckBox>().Single(c => c.Text == AppResources.TextDirectionCardinal).Checked = false;
                Controls(panel).OfType<Button>().Single(b => b.Text == AppResources.TextCreate).PerformClick();
                await Until(() => route.Navi.Status.ResultOk && !route.RWPs[0].IsStartpointRoundtrip, "the calculation");

                var start = Assert.Single(route.RWPs);
                Assert.False(start.IsStartpointRoundtrip);
                Assert.Equal(0, route.LengthMeter);
                Assert.Empty(network.Requests);
                await EndPlanning(TourPlanning.PlanNewRoundTripCommand, planner);
            });
        }

        [Fact]
        public async Task PlanNewTrackCollectsItsPoints()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewTrackCommand, () => TrackPlanningControl.Instance);
                var track = (TrackEx)planner.MarkEx;
                Assert.Equal(AppResources.TextNewTrack, track.Viewmodel.GetTrack(track.Mark.Id).Name);

                await planner.AddPoint(new Trackpoint { Lat = 49.0, Lon = 8.0 }, null, null);
                await planner.AddPoint(new Trackpoint { Lat = 49.01, Lon = 8.01 }, null, null);

                Assert.Equal(new[] { 49.0, 49.01 }, ((TrackEx)planner.MarkEx).Track.GetList().Select(p => p.Lat));
                await EndPlanning(TourPlanning.PlanNewTrackCommand, planner);
                // A track with points stays.
                Assert.NotNull(track.Viewmodel.GetTrack(track.Mark.Id));
            });
        }

        // The planning panel's points tab lists the points as they are clicked into the map window
        // (far from the other tests' marks, as the track stays).
        [Fact]
        public async Task PlanNewTrackListsThePointsInItsPanel()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewTrackCommand, () => TrackPlanningControl.Instance);
                var track = (TrackEx)planner.MarkEx;
                Controls((Control)planner).OfType<LazyTabControl>().Single().SelectTab(typeof(global::BelviVo.UI.Xplorer.TrackpointsControl));
                var points = Controls((Control)planner).OfType<global::BelviVo.UI.Xplorer.ListPresenter>().Single();
                MapAt49N8E();
                QvxApp.MapsManager.GetCurrentMapControlQvx().Center = new Coordinate(-40, -100);
                await ClickInMap(0, 0, () => track.Track.GetList().Count == 1);
                await ClickInMap(100, 0, () => track.Track.GetList().Count == 2);

                await Until(() => points.Root().Count == 2, "the points listed");
                Assert.Equal(new[] { -100.0, -99.9 }, points.Root().Cast<global::BelviVo.UI.Xplorer.ListPresenterItem>().Select(i => Math.Round(((Trackpoint)i.Mark).Lon, 5)));
                await EndPlanning(TourPlanning.PlanNewTrackCommand, planner);
            });
        }

        // Edit › Undo after clicking points of a new track in the map window takes back the last
        // point, and only it. The clicks go below the other planners' marks, which stay on the map.
        [Fact]
        public async Task UndoTakesBackThePointLastClickedIntoANewTrack()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewTrackCommand, () => TrackPlanningControl.Instance);
                var track = planner.MarkEx;
                double[] Stored() => track.Viewmodel.GetTrackPoints(track.Mark).Select(p => Math.Round(p.Lon, 5)).ToArray();
                MapAt49N8E();
                await ClickInMap(0, -100, () => Stored().Length == 1);
                await ClickInMap(100, -100, () => Stored().Length == 2);

                QvxApp.UndoManager.UndoCommand.Execute();

                await Until(() => Stored().Length == 1, "the undo");
                Assert.Equal(new[] { 8.0 }, Stored());
                await EndPlanning(TourPlanning.PlanNewTrackCommand, planner);
            });
        }

        // Edit › Undo after a point was deleted from a track gives the track that point back, and
        // makes no copy of the track.
        [Fact]
        public async Task UndoGivesBackThePointDeletedFromATrack()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewTrackCommand, () => TrackPlanningControl.Instance);
                var track = planner.MarkEx;
                double[] Stored() => track.Viewmodel.GetTrackPoints(track.Mark).Select(p => Math.Round(p.Lon, 5)).ToArray();
                MapAt49N8E();
                for (int i = 0; i < 3; i++)
                    await ClickInMap(100 * i, -200, () => Stored().Length == i + 1);
                await EndPlanning(TourPlanning.PlanNewTrackCommand, planner);
                var tracks = track.Viewmodel.GetTracks().Count;

                // The middle point goes by the command of the map window's Delete points tool (a
                // tool that needs a licence).
                var middle = ((TrackEx)track).Track.GetList()[1];
                QvxApp.CommandManager.RemovePoints(new Selection(new TrackpointEx(middle, (TrackEx)track)));
                await Until(() => Stored().Length == 2, "the removal");
                QvxApp.UndoManager.UndoCommand.Execute();

                await Until(() => Stored().Length == 3, "the undo");
                Assert.Equal(new[] { 8.0, 8.1, 8.2 }, Stored());
                Assert.Equal(tracks, track.Viewmodel.GetTracks().Count);
            });
        }

        [Fact]
        public async Task PlanNewWaypointsShowsEachNewWaypointToBeSaved()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewWpsCommand, () => WpsPlanningControl.Instance);
                var database = planner.MarkEx.Viewmodel;

                await planner.AddPoint(new Waypoint { Name = "Spring", Lat = 49.0, Lon = 8.0 }, null, null);

                var shown = (WaypointEx)planner.MarkEx;
                Assert.Equal("Spring", shown.Mark.Name);
                Assert.Same(database, shown.Viewmodel);
                Assert.Contains(Controls((Control)planner).OfType<TextBox>(), t => t.Text == "Spring");
                await EndPlanning(TourPlanning.PlanNewWpsCommand, planner);
            });
        }

        [Fact]
        public async Task PlanNewDrawingStoresANewDrawing()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewDrawingCommand, () => DrawingPlanningControl.Instance);
                var drawing = planner.MarkEx;

                DrawingEx Stored() => new DrawingEx((Drawing)drawing.Viewmodel.GetMark(drawing.Mark.Id, EnumsConsts.eDatatypes.Drawing), drawing.Viewmodel);
                Assert.StartsWith(AppResources.TextNewDrawing, Stored().Mark.Name);

                // The user clicks its points in the map window: they are stored, and drawn.
                MapAt49N8E();
                await ClickInMap(0, 0, () => Stored().DREs.Sum(e => e.Segment.Count) == 1);
                await ClickInMap(100, 0, () => Stored().DREs.Sum(e => e.Segment.Count) == 2);
                var line = Assert.Single(Stored().DREs);
                Assert.Equal(new[] { 8.0, 8.1 }, line.Segment.Select(p => Math.Round(p.Coordinate.Longitude, 5)));
                await Drawn(50, line.Color1, "the drawing");
                await EndPlanning(TourPlanning.PlanNewDrawingCommand, planner);
            });
        }

        // Edit › Undo after clicking points of a new drawing in the map window takes back the last
        // point, and only it.
        [Fact]
        public async Task UndoTakesBackThePointLastClickedIntoANewDrawing()
        {
            await program.OnUi(async () =>
            {
                var planner = await Planning(TourPlanning.PlanNewDrawingCommand, () => DrawingPlanningControl.Instance);
                var drawing = planner.MarkEx;
                double[] Stored() => new DrawingEx((Drawing)drawing.Viewmodel.GetMark(drawing.Mark.Id, EnumsConsts.eDatatypes.Drawing), drawing.Viewmodel)
                    .DREs.SelectMany(e => e.Segment).Select(p => Math.Round(p.Lon, 5)).ToArray();
                MapAt49N8E();
                for (int i = 0; i < 3; i++)
                    await ClickInMap(-300 + 100 * i, 400, () => Stored().Length == i + 1);

                QvxApp.UndoManager.UndoCommand.Execute();

                await Until(() => Stored().Length == 2, "the undo");
                Assert.Equal(new[] { 7.7, 7.8 }, Stored());
                await EndPlanning(TourPlanning.PlanNewDrawingCommand, planner);
            });
        }

        // The tours are searched around the map window's place, in the planning panel's tour search;
        // with no tour portal open to the account here, it says that it has nothing to search.
        [Fact]
        public async Task DownloadToursSearchesFromThePlanningPanel()
        {
            await program.OnUi(async () =>
            {
                var left = QvxApp.MainWindow.Children.OfType<FourSplitterLayout>().Single().GetPanelFromPosition(MainWindowLayoutPosition.Left);
                TourPlanning.DownloadToursCommand.Checked = true;
                await Until(() => left.Visible && left.Content == DownloadToursControl.Instance, "the tours panel");

                var search = Controls(DownloadToursControl.Instance).OfType<global::BelviVo.Search.MultiSearchControl>().Single();
                global::LanraVia.Portal.SearchResults found = null;
                search.OnSearchFinished += (sender, results) => found = results;
                Controls(search).OfType<global::BelviVo.UI.Controls.HDButton>().Single().PerformClick();
                await Until(() => found != null, "the tour search");
                Assert.Empty(found.Marks);
                Assert.Contains(Controls(search).OfType<Label>(), l => l.Text == "No jobs, this combination of search-options is not supported.");

                TourPlanning.DownloadToursCommand.Checked = false;
                await Until(() => !left.Visible, "the panel closed");
            });
        }

        // Print map: its panel over the map window, printing the view's detail to a printer; the
        // printer's details are what the Mac platform's print settings lack here, so it says it
        // has no printer parameter and does not start.
        [Fact]
        public async Task PrintMapOpensItsPanelOverTheMapWindowAndLacksThePrinter()
        {
            var format = QvxApp.Settings.MapExportParameter.Format;
            await program.OnUi(async () =>
            {
                // The print editions print to a printer (the unlicensed one offers no output).
                QvxApp.Settings.MapExportParameter.Format = MapExportFormat.Printer;
                var left = QvxApp.MainWindow.Children.OfType<FourSplitterLayout>().Single().GetPanelFromPosition(MainWindowLayoutPosition.Left);
                TourPlanning.PrintMapCommand.Checked = true;
                try
                {
                    await Until(() => left.Visible && left.Content == PrintMapControl.Instance, "the print panel");
                    var print = Controls(PrintMapControl.Instance).OfType<MapExportControl>().Single();
                    var start = Controls(print).OfType<Button>().First();
                    Assert.Equal(AppResources.Start + " " + AppResources.TextPrint, start.Text);
                    await Until(() => Controls(print).OfType<TextBoxReadonly>().Any(t => t.Text == "no parameter"), "the printer lacking");
                    Assert.False(start.Enabled);
                }
                finally
                {
                    TourPlanning.PrintMapCommand.Checked = false;
                    QvxApp.Settings.MapExportParameter.Format = format;
                }
            });
        }

        [Fact]
        public async Task DownloadPackagesReportsThatThePackageServerRefuses()
        {
            using var network = new StandIn("server.example");
            try
            {
                await program.OnUi(async () =>
                {
                    string status = null;
                    Eto.Mac.Forms.UserAnswers.NextDialog(d =>
                        status = string.Join("|", Controls(Controls(d.Content).OfType<ReportProgressControl>().Single()).OfType<Label>().Select(l => l.Text)));
                    await global::BelviVo.Packages.DownloadControl.Show();
                    await Until(() => status != null, "the package dialog");

                    Assert.Contains("403", status);
                    Assert.Contains(network.Requests, r => r.Method == HttpMethod.Get && r.Url.EndsWith(".xml"));
                });
            }
            finally
            {
                Eto.Mac.Forms.UserAnswers.Clear();
            }
        }

        // The location sharing service's host: a placeholder, which the tests' server stands in for.
        const string LocationService = "your_location_sharing_host";

        // The share dialog's settings are bound by hidden names (placeholders here), so it cannot
        // open: sharing is switched on in the settings it edits, and each GPS fix is sent.
        [Fact]
        public async Task ShareMyLocationSendsEachFixAndKeepsTheRecordTheServiceGives()
        {
            using var network = new StandIn(LocationService)
            {
                Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"Id\":\"rec-7\"}") }
            };
            var live = QvxApp.Settings.Live;
            try
            {
                await program.OnUi(async () =>
                {
                    live.ShareMyUID = "";
                    live.ShareMyID = "me";
                    live.SharedKeys = "friends,family";
                    live.ShareIntervallSeconds = 60;
                    live.ShareMyLocation = true;
                    await SimulatedGpsAt("49.5 8.25");
                    await Until(() => live.ShareMyUID == "rec-7", "the record");

                    var sent = Assert.Single(network.Requests);
                    Assert.Equal(HttpMethod.Post, sent.Method);
                    Assert.Equal("https://your_location_sharing_host/api/locations", sent.Url);
                    Assert.Contains("\"Location\":\"49.50000,8.25000,", sent.Body);
                    Assert.Contains("\"Name\":\"me\"", sent.Body);
                    Assert.Contains("\"SharedWith\":\"friends,family\"", sent.Body);
                });
            }
            finally
            {
                live.ShareMyLocation = false;
                QvxApp.LiveManager.StopLocationSharing();
                await program.OnUi(async () =>
                {
                    if (Location.IsActive)
                        await GpsOff();
                });
            }
        }

        // A refused post keeps the position for the next try and the record as it was.
        [Fact]
        public async Task SharingRefusedByTheServiceSaysSo()
        {
            using var network = new StandIn(LocationService);
            var live = QvxApp.Settings.Live;
            try
            {
                await program.OnUi(async () =>
                {
                    live.ShareMyUID = "rec-1";
                    var said = new List<(string, global::LanraVia.eReportStatus)>();
                    var settings = live.Copy();
                    settings.ShareMyID = "me";
                    settings.SharedKeys = "friends";

                    var ok = await QvxApp.LiveManager.ShareLocation(new Coordinate(49, 8), settings, (m, st, p) => { said.Add((m, st)); return true; });

                    Assert.False(ok);
                    Assert.Equal("rec-1", live.ShareMyUID);
                    Assert.Equal(HttpMethod.Put, Assert.Single(network.Requests).Method);
                    Assert.Contains(said, m => m.Item2 == global::LanraVia.eReportStatus.Error && m.Item1.Contains(AppResources.TextShareFailed));
                });
            }
            finally
            {
                live.ShareMyUID = "";
            }
        }

        [Fact]
        public async Task SharedLocationsListsTheLocationsSharedUnderAKey()
        {
            using var network = new StandIn(LocationService)
            {
                Answer = r => new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("[{\"Id\":\"rec-9\",\"Name\":\"friend\",\"Location\":\"50.1,9.2,100\",\"Message\":\"on the way\"}]")
                }
            };
            try
            {
                await program.OnUi(async () =>
                {
                    GridView list = null;
                    Eto.Mac.Forms.UserAnswers.NextDialog(d =>
                    {
                        var shared = Controls(d.Content).ToList();
                        list = shared.OfType<GridView>().Single();
                        shared.OfType<LabelTextbox>().Single().Text = "friends";
                        shared.OfType<Button>().Single(b => b.Enabled && b.Text == global::BelviVo.Live.komzAofpoCmat.em0CIAOWLC).PerformClick();
                    });
                    QvxApp.LiveManager.SharedDialogCommand.Execute();
                    await Until(() => list?.DataStore?.Any() ?? false, "the shared locations");

                    Assert.Equal("https://your_location_sharing_host/api/locations?keys=friends", Assert.Single(network.Requests).Url);
                    var friend = ((global::BelviVo.Search.SearchTreeGridItem)list.DataStore.Single()).MarkEx;
                    Assert.Equal("friend", friend.Mark.Name);
                    Assert.Equal(50.1, ((Waypoint)friend.Mark).Lat, 6);
                    Assert.Equal(9.2, ((Waypoint)friend.Mark).Lon, 6);
                    Assert.Equal("on the way", ((Waypoint)friend.Mark).Info);
                    // Offered for the shared locations' table of the shared database.
                    Assert.Same(QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.Shared), friend.Viewmodel);
                });
            }
            finally
            {
                Eto.Mac.Forms.UserAnswers.Clear();
            }
        }

        // The service's answer to a query: one location shared by name, at the time given.
        static Func<HttpRequestMessage, HttpResponseMessage> SharedAt(string name, Func<string> at, Func<DateTime> updated)
            => r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent($"[{{\"Name\":\"{name}\",\"Location\":\"{at()}\",\"Updated\":\"{updated():yyyy-MM-ddTHH:mm:ssZ}\"}}]") };

        static DateTime WholeSecond(DateTime t) => t.AddTicks(-(t.Ticks % TimeSpan.TicksPerSecond));

        // In the map window a shared location is labelled with its name and age; the service
        // tells no speed, so the label tells none either.
        [Fact]
        public async Task SharedLocationIsLabelledWithItsNameAndAgeAndNoSpeed()
        {
            var updated = WholeSecond(DateTime.UtcNow.AddMinutes(-10));
            using var network = new StandIn(LocationService) { Answer = SharedAt("friend", () => "50.1,9.2", () => updated) };

            var friend = Assert.Single(await global::LanraVia.Live.LiveLocation.GetServer(global::LanraVia.Live.eLiveLocationServer.Azure, "friends").GetAllShared("friends", null));

            Assert.Equal("friend " + Units.ToStringAge(updated), new WaypointEx(friend, null).GetSharedLabel());
        }

        // A shared location whose track is kept (Save tracklog, in its details) adds each position
        // at the time the service gives for it, not at the time it was fetched.
        [Fact]
        public async Task SharedLocationTrackKeepsTheTimesOfItsPositions()
        {
            var (at, updated) = ("50.1,9.2", WholeSecond(DateTime.UtcNow.AddMinutes(-10)));
            using var network = new StandIn(LocationService) { Answer = SharedAt("walker", () => at, () => updated) };
            await program.OnUi(async () =>
            {
                var wp = Assert.Single(await global::LanraVia.Live.LiveLocation.GetServer(global::LanraVia.Live.eLiveLocationServer.Azure, "friends").GetAllShared("friends", null));
                wp.Flags |= (int)EnumsConsts.eFlags.SaveTracklog;
                var walker = (WaypointEx)DbHelper.NewMarkEx(wp);
                await QvxApp.DatabaseFactory.CheckStandardDbAndTable(walker, DefaultDbs.DbType.Shared, DefaultDbs.GetTable(DefaultDbs.TableType.LiveData));
                await walker.Save(true);
                var first = updated;
                (at, updated) = ("50.2,9.3", WholeSecond(DateTime.UtcNow.AddMinutes(-1)));
                await QvxApp.LiveManager.UpdateWaypoint(walker, null);

                var track = walker.SharedLocationTrackEx;
                var points = track.Viewmodel.GetTrackPoints(track.Viewmodel.GetTrack(track.Mark.Id));
                Assert.Equal(new[] { (50.1, first), (50.2, updated) }, points.Select(p => (p.Lat, p.Datetime)));
            });
        }
    }
}
