using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.DragDrop;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Live.Cloud;
using LanraVia.Localization;
using Tests.Start;
using Xunit;
using ZensaLix.Usb;

namespace Tests.Jobs
{
    // Panels and dialogs: the explorer with its details editors, the settings dialog, the
    // connections (databases, FTP import, clouds) and GPS devices over USB.
    [Collection("Program")]
    public class PanelsTests
    {
        readonly ProgramFixture program;

        public PanelsTests(ProgramFixture program) => this.program = program;

        // A marks database of the test's own, in a folder of its own: a track table with a track
        // of five points climbing 40 m, a route table with a route of three points and a waypoint
        // table.
        static async Task<(ViewModel vm, TrackEx track, RouteEx route)> MakeTrips()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("panels-").FullName, "Trips.qvf");
            var vm = QvxApp.DatabaseFactory.OpenDatabase(path);
            var track = new TrackEx(new Track { Name = "Ridge walk", IdCat = vm.GetOrCreateCategorie("Walks", EnumsConsts.eDatatypes.Track, out _).Id }, vm);
            for (int i = 0; i < 5; i++)
                track.AppendPoint(new Coordinate(47.25 + i * 0.001, 11.4, 1000 + i * 10), i == 0, 0);
            await track.Save(true);
            var route = new RouteEx(new Route { Name = "Lake tour", Profile = global::LanraVia.Navi.Profiles.Profile.CreateOffroadProfile, IdCat = vm.GetOrCreateCategorie("Tours", EnumsConsts.eDatatypes.Route, out _).Id }, vm)
            {
                RWPs = new List<RouteWaypoint> { new RouteWaypoint { Name = "Harbour", Lat = 47.0, Lon = 11.0 }, new RouteWaypoint { Name = "Beach", Lat = 47.01, Lon = 11.02 }, new RouteWaypoint { Name = "Mill", Lat = 47.02, Lon = 11.05 } }
            };
            await route.Save(true);
            vm.GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _);
            return (vm, track, route);
        }

        static async Task<T> Until<T>(Func<T> value, Func<T, bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            T v = value();
            while (!done(v) && DateTime.UtcNow < until)
            {
                await Task.Delay(50);
                v = value();
            }
            return v;
        }

        // Without a licence the commands that the map window and the explorer make after the
        // start are greyed and marked as the main window's are: the map toolbar's snap, enter
        // coordinate and append points, the explorer's active table and import.
        [Fact]
        public async Task UnlicensedTheMapWindowsAndTheExplorersGatedCommandsAreDisabledAndMarked()
        {
            await program.OnUi(() =>
            {
                var draw = QvxApp.MapsManager.GetCurrentMapControlQvx().DrawInMap;
                T Tool<T>(string name) => (T)typeof(SylaNor.Maps.World.Draw.DrawManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(draw);
                foreach (var check in new[] { Tool<CheckButtonEx>("DrawMagnetCommand"), Tool<CheckButtonEx>("DrawEnterCoordinateCommand") })
                {
                    Assert.False(QvxApp.ActualVersion.tBxI(check.Allowed));
                    Assert.False(check.Enabled);
                    Assert.False(check.Button.Enabled);
                    Assert.StartsWith(kG.lyn.QeBC(10702), check.MenuText);
                }
                var x = QvxApp.XplorerManager.Active;
                foreach (var command in new[] { Tool<StatusButtonEx>("DrawAppendCommand"), x.ActiveTableCommand, x.ImportCommand })
                {
                    Assert.False(QvxApp.ActualVersion.tBxI(command.Allowed));
                    Assert.False(command.Enabled);
                    Assert.False(command.Button.Enabled);
                    // The append tool has no text, only its tooltip.
                    Assert.StartsWith(Helper._NoEntrySign, command.MenuText ?? command.ToolTip);
                }
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task ExplorerTreeListsConnectionsAndADatabasesTablesWhoseDetailsShowTheTable()
        {
            await program.OnUi(async () =>
            {
                var (vm, _, _) = await MakeTrips();
                // The explorer the start opened: the program's databases folder and the GPS devices.
                var x = QvxApp.XplorerManager.Active;
                var tree = (ListPresenter)x.TreeControl.Content;
                var top = tree.Root().OfType<ListPresenterItem>().ToList();
                Assert.Contains(top, i => i is Folder && i.Mark.Source == QvxApp.DbRoot);
                Assert.Contains(top, i => i is GpsDeviceList);

                // A database as a node of the tree, as the device databases are added to it.
                var db = new global::BelviVo.UI.Xplorer.Database(new FileItem { Source = vm.Path, Name = "Trips", Properties = QvxApp.FileOperations.GetFileProperties(vm.Path) });
                QvxApp.ConnectionManager.AddTreeItem(db);
                Assert.True(await x.TreeControl.ExpandAndSelect(db.Uid, null, true));
                Assert.Same(db, tree.SelectedItem);

                var grid = x.ListControl.Children.OfType<GridView>().Single();
                var rows = await Until(() => grid.DataStore?.Cast<ListPresenterGridItem>().Select(r => r.Mark.Name).ToList() ?? new List<string>(), r => r.Count >= 3);
                Assert.Equal(new[] { "Huts", "Tours", "Walks" }, rows.OrderBy(n => n));
                Assert.Equal(new[] { "Huts", "Tours", "Walks" }, (await Until(() => db.Children.OfType<Table>().ToList(), t => t.Count >= 3)).Select(t => t.Mark.Name).OrderBy(n => n));

                // The first row is shown in the details: its name and the table's pages.
                Assert.Equal(new[] { 0 }, grid.SelectedRows);
                var first = ((ListPresenterGridItem)grid.DataStore.First()).Mark.Name;
                var details = x.DetailsControl;
                Assert.Equal(first, await Until(() => details.Children.OfType<LabelTextbox>().First().Text, t => t == first));
                var pages = details.Children.OfType<TabControl>().First().Pages;
                Assert.Equal(new[] { typeof(InfoControl), typeof(LinksControl) }, pages.Select(p => p.GetType()));
            });
        }

        // The explorer toolbar's show-tables menu lists the default tables that exist, the maps
        // one from the maps database, and jumps to the one picked; opening it creates no table.
        [Fact]
        public async Task ShowTablesMenuListsTheDefaultTablesThatExistAndJumpsToTheOnePicked()
        {
            await program.OnUi(async () =>
            {
                var marks = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.Poi);
                var mapsdb = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.Map);
                string Tables() => string.Join(", ", marks.GetCategories().Concat(mapsdb.GetCategories()).Select(c => c.Name + "/" + c.Datatype));
                var before = Tables();
                var tracks = marks.GetCategories(EnumsConsts.eDatatypes.Track).First();
                var x = QvxApp.XplorerManager.Active;
                // The databases folder lists no files here (its file pattern is a hidden string),
                // so the marks database is added to the tree as the device databases are.
                QvxApp.ConnectionManager.AddTreeItem(new global::BelviVo.UI.Xplorer.Database(new FileItem { Source = marks.Path, Name = "Marks", Properties = QvxApp.FileOperations.GetFileProperties(marks.Path) }));
                List<string> listed = null;
                var pick = DbHelper.DatatypesToString(EnumsConsts.eDatatypes.Track) + ": " + tracks.Name;
                Eto.Mac.Forms.UserAnswers.NextMenu(menu =>
                {
                    listed = menu.Items.Select(i => i.Text).ToList();
                    menu.Items.Single(i => i.Text == pick).PerformClick();
                });
                try
                {
                    x.ShowTablesCommand.Execute();
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                }
                Assert.Equal(before, Tables());
                Assert.Equal(DbHelper.DatatypesToString(EnumsConsts.eDatatypes.Map) + ": " + mapsdb.GetCategories(EnumsConsts.eDatatypes.Map).First().Name, listed.Last());
                var tree = (ListPresenter)x.TreeControl.Content;
                var picked = await Until(() => tree.SelectedItem as ListPresenterItem, i => i?.Mark is Categorie);
                Assert.Equal(tracks.Id, picked.Mark.Id);
                Assert.Equal(marks.Path, picked.Viewmodel.Path);
            });
        }

        // A maps table's Add, "import single map from file": the MBTiles file picked becomes a map
        // of the table once its new details window is closed with Yes to saving.
        [Fact]
        public async Task AddToAMapsTableImportsAnMbtilesFileAsAMapOfTheTable()
        {
            var dir = Directory.CreateTempSubdirectory("maps-").FullName;
            var file = Path.Combine(dir, "Valley.mbtiles");
            using (var mbtiles = new SQLite.SQLiteConnection(file))
            {
                mbtiles.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
                mbtiles.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
                mbtiles.Execute("INSERT INTO metadata VALUES ('name', 'Valley'), ('minzoom', '10'), ('maxzoom', '12'), ('bounds', '11.0,47.0,11.5,47.5')");
            }
            await program.OnUi(async () =>
            {
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(dir, "Atlas.qvf"));
                var maps = new CatEx(vm.GetOrCreateCategorie("Maps", EnumsConsts.eDatatypes.Map, out _), vm);
                QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(maps), null, SelectionCreator.TreegridView);
                var before = Application.Instance.Windows.ToList();
                Eto.Mac.Forms.UserAnswers.NextDialog(d =>
                {
                    d.Children.OfType<RadioButton>().First().Checked = true;
                    d.DefaultButton.PerformClick();
                });
                Eto.Mac.Forms.UserAnswers.NextFile(file);
                // The import's dialog closes by itself once the file is read, or shows why not.
                string nothing = null;
                Eto.Mac.Forms.UserAnswers.NextDialog(d =>
                {
                    var text = d.Children.OfType<TextBoxReadonly>().First();
                    while (d.Visible && string.IsNullOrEmpty(text.Text))
                        Application.Instance.RunIteration();
                    nothing = text.Text;
                });
                try
                {
                    QvxApp.XplorerManager.Active.AddCommand.Execute();
                    var form = await Until(() => Application.Instance.Windows.OfType<Form>().Except(before).FirstOrDefault(f => f.Content is DetailsControl), f => f != null || nothing?.Length > 0);
                    Assert.Equal("", nothing);
                    // Named from the file's metadata; the user renames it and closes, saving it.
                    form.Children.OfType<TextBox>().Single(t => t.Text == "Valley").Text = "Green valley";
                    Eto.Mac.Forms.UserAnswers.NextButton(DialogResult.Yes);
                    form.Close();
                    var saved = await Until(() => vm.GetMaps(maps.Mark.Id), m => m.Count > 0);
                    Assert.Equal("Green valley", Assert.Single(saved).Name);
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                }
            });
        }

        // A map image of the user's own, a 400×300 PNG in a maps table: its calibration page
        // opens (the projections database it lists is made on first use), and the four corners
        // typed there as points, 47.5 N to 47.2 N and 11 E to 11.4 E, are stored with the map and
        // place it there.
        [Fact]
        public async Task CalibrationPointsTypedOnAMapImagesCalibrationPageAreStoredAndPlaceTheMap()
        {
            var dir = Directory.CreateTempSubdirectory("cali-").FullName;
            var file = Path.Combine(dir, "Plan.png");
            using (var bitmap = new SkiaSharp.SKBitmap(400, 300))
                File.WriteAllBytes(file, bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            await program.OnUi(async () =>
            {
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(dir, "Plans.qvf"));
                var map = global::SylaNor.Maps.Source.Cal.CalConverter.LoadMapItem(file);
                new global::SylaNor.Maps.Source.StandardRasterMapReader(file, 0).AutoCalibrate(map);
                map.IdCat = vm.GetOrCreateCategorie("Maps", EnumsConsts.eDatatypes.Map, out _).Id;
                var mapEx = new MapEx(map, vm);
                await mapEx.Save(true);

                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(mapEx));
                var tabs = details.Children.OfType<TabControl>().First();
                tabs.SelectedPage = tabs.Pages.OfType<CalibrationPage>().Single();
                var page = tabs.SelectedPage;
                var points = page.Children.OfType<GridView>().Single(g => g.Columns.Select(c => c.HeaderText).SequenceEqual(new[] { AppResources.ParameterLat, AppResources.ParameterLon, "X", "Y" }));
                var add = page.Children.OfType<Button>().Single(b => b.Text == AppResources.CaliAddpointEnterCoo);
                foreach (var (lat, lon, x, y) in new[] { ("47.5", "11", "0", "0"), ("47.5", "11.4", "400", "0"), ("47.2", "11", "0", "300"), ("47.2", "11.4", "400", "300") })
                {
                    add.PerformClick();
                    var point = points.DataStore.Last();
                    foreach (var (column, text) in new[] { lat, lon, x, y }.Select((t, i) => (points.Columns[i], t)))
                        ((TextBoxCell)column.DataCell).Binding.SetValue(point, text);
                }
                var stored = await Until(() => vm.GetMaps(map.IdCat).Single(), m => m.Calibration.IsCalibrated);
                Assert.True(stored.Calibration.IsCalibrated, stored.Calibration.ReasonIfCaliNotOk);
                var area = stored.Area();
                Assert.Equal((47.5, 11.0, 47.2, 11.4), (area.North, area.West, area.South, area.East));
            });
        }

        [Fact]
        public async Task AddRightAfterTheStartMakesADatabaseInTheStartsOwnFolder()
        {
            await program.OnUi(async () =>
            {
                // Back to no explorer, then the start's own step (View › Db/Map) opens it: nothing
                // is clicked in it, it has only the start's own selection, the databases folder.
                foreach (var old in QvxApp.XplorerManager.ToList())
                    QvxApp.XplorerManager.Close(old);
                var view = QvxApp.MainWindow.Menu.Items.OfType<ButtonMenuItem>().Single(m => m.Text.EndsWith(AppResources.MenuView));
                ((Command)view.Items.Single(i => i.Text.EndsWith($"{AppResources.TextDb}/{AppResources.MapPageTitle}")).Command).Execute();
                var x = QvxApp.XplorerManager.Active;

                var name = "Added" + Guid.NewGuid().ToString("N");
                Eto.Mac.Forms.UserAnswers.NextDialog(dialog =>
                {
                    dialog.Children.OfType<LabelTextbox>().First().Text = name;
                    dialog.DefaultButton.PerformClick();
                });
                try
                {
                    x.AddCommand.Execute();
                    Assert.True(await Until(() => File.Exists(Path.Combine(QvxApp.DbRoot, name + ".qvf")), e => e));
                }
                finally
                {
                    Eto.Mac.Forms.UserAnswers.Clear();
                }
            });
        }

        [Fact]
        public async Task DetailsEditorsShowAStoredTrackAndSaveItsChangedPointStyleAndLink()
        {
            await program.OnUi(async () =>
            {
                var (vm, track, _) = await MakeTrips();
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(track));
                var tabs = details.Children.OfType<TabControl>().First();
                Assert.Equal(new[] { typeof(InfoControl), typeof(LinksControl), typeof(StyleControl), typeof(XYControl), typeof(TrackDetailsControl), typeof(TrackpointsControl) },
                    tabs.Pages.Select(p => p.GetType()));

                // Each page builds when it is chosen.
                foreach (var page in tabs.Pages.ToList())
                {
                    tabs.SelectedPage = page;
                    Assert.True(page.Children.Count() > 1, page.Text);
                }
                tabs.SelectedPage = tabs.Pages.OfType<TrackpointsControl>().Single();
                var points = tabs.SelectedPage.Children.OfType<ListPresenter>().Single();
                Assert.Equal(new[] { 1000.0, 1010, 1020, 1030, 1040 }, points.Root().Cast<ListPresenterItem>().Select(p => ((Trackpoint)p.Mark).Alt));
                // A point picked there, its elevation changed in its properties: its details store it.
                var third = points.Root().Cast<ListPresenterItem>().ElementAt(2);
                points.SelectedItem = third;
                QvxApp.CommandManager.InfoCommand.Execute();
                var point = QvxApp.XplorerManager.InfoDialogs.GetInfo(third.MarkEx);
                point.Children.OfType<TextBox>().Single(t => t.Text == Units.ToStringAlt(1020)).Text = "1234";
                Assert.Equal(1234, await Until(() => vm.GetTrackPoints(track.Mark)[2].Alt, a => a == 1234));
                ((Form)point.Parent).Close();

                // The elevation profile: the diagram, drawn when its panel has a size, shows the
                // track in its colour.
                tabs.SelectedPage = tabs.Pages.OfType<XYControl>().Single();
                var graph = tabs.SelectedPage.Children.OfType<ImageView>().Single();
                ((Panel)graph.Parent).Size = new Eto.Drawing.Size(400, 300);
                tabs.SelectedPage.Children.OfType<TableLayout>().First().Size = new Eto.Drawing.Size(400, 340);
                var color = Eto.Drawing.Color.FromArgb(((Track)track.Mark).Color1);
                var bitmap = (Eto.Drawing.Bitmap)graph.Image;
                Assert.Contains(Enumerable.Range(0, bitmap.Width * bitmap.Height), i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width) == color);

                tabs.SelectedPage = tabs.Pages.OfType<StyleControl>().Single();
                var size = tabs.SelectedPage.Children.OfType<LabelNumericStepper>().First();
                Assert.Equal(100, size.Value);
                size.Value = 250;

                tabs.SelectedPage = tabs.Pages.OfType<LinksControl>().Single();
                await ((IDragDrop)tabs.SelectedPage).DropFiles(new[] { "/tmp/ridge-walk-photo.jpg" }, null);

                // Changes of a stored mark are saved by the details' timer.
                var stored = await Until(() => (Track)vm.GetMark(track.Mark.Id, EnumsConsts.eDatatypes.Track), t => t.Size1 == 250 && t.Links != null);
                Assert.Equal(250, stored.Size1);
                Assert.Equal("/tmp/ridge-walk-photo.jpg", Assert.Single(stored.Links).Address);
            });
        }

        // Two tracks picked together, the first showing its direction arrows, the second not: their
        // line width changed on the style page, each keeps its own arrows.
        [Fact]
        public async Task TracksStyledTogetherKeepTheirOwnArrows()
        {
            await program.OnUi(async () =>
            {
                var (vm, track, _) = await MakeTrips();
                ((Track)track.Mark).Flagstyle = (int)EnumsConsts.eFlagsStyle.DirectionArrows;
                await track.Save(true);
                var other = new TrackEx(new Track { Name = "Valley walk", IdCat = track.Mark.IdCat }, vm);
                for (int i = 0; i < 5; i++)
                    other.AppendPoint(new Coordinate(47.3 + i * 0.001, 11.4, 600), i == 0, 0);
                await other.Save(true);

                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(new IMarkEx[] { track, other }));
                var tabs = details.Children.OfType<TabControl>().First();
                tabs.SelectedPage = tabs.Pages.OfType<StyleControl>().Single();
                tabs.SelectedPage.Children.OfType<LabelNumericStepper>().First().Value = 250;

                var stored = await Until(() => (Track)vm.GetMark(track.Mark.Id, EnumsConsts.eDatatypes.Track), t => t.Size1 == 250);
                Assert.Equal(250, stored.Size1);
                Assert.Equal((int)EnumsConsts.eFlagsStyle.DirectionArrows, stored.Flagstyle & (int)EnumsConsts.eFlagsStyle.DirectionArrows);
            });
        }

        // A track's point speed of 10 m/s in the file imported (GPX 1.0's speed is in m/s, a FIT
        // record's speed field in mm/s) is 36 km/h, the unit of the program's point speeds.
        [Theory]
        [InlineData("ride.gpx")]
        [InlineData("ride.fit")]
        public async Task ImportedTrackKeepsTheSpeedOfItsPoints(string name)
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("speed-").FullName, name);
            if (name.EndsWith(".gpx"))
                File.WriteAllText(file, @"<gpx version=""1.0"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/0""><trk><trkseg><trkpt lat=""47"" lon=""11""><speed>10</speed></trkpt></trkseg></trk></gpx>");
            else
            {
                // A record message's definition (latitude and longitude in semicircles, speed),
                // then one record, after the 14-byte header.
                var data = new List<byte> { 0x40, 0, 0, 20, 0, 3, 0, 4, 0x85, 1, 4, 0x85, 6, 2, 0x84, 0 };
                data.AddRange(BitConverter.GetBytes((int)(47 / 180.0 * 2147483648)).Concat(BitConverter.GetBytes((int)(11 / 180.0 * 2147483648))).Concat(BitConverter.GetBytes((ushort)10000)));
                File.WriteAllBytes(file, new byte[] { 14, 0x10, 0, 0 }.Concat(BitConverter.GetBytes(data.Count)).Concat(".FIT\0\0"u8.ToArray()).Concat(data).ToArray());
            }
            var import = new global::BelviVo.Import.ImportManager(null);
            Assert.True(await program.OnUi(() => import.ImportFile(file, EnumsConsts.eDatatypes.Track, null, null, true)));
            Assert.Equal(36, ((TrackEx)Assert.Single(import.ImportedMarks)).Track.AllJoined().Single().Speed, 6);
        }

        // A waypoint's details with Gauss-Krueger picked in the settings: Munich's Marienplatz in
        // zone 4, E 4468513 N 5333354 by DHDN's 7-parameter transformation (EPSG:31468).
        [Fact]
        public async Task WaypointDetailsShowItsGaussKruegerCoordinate()
        {
            var text = await program.OnUi(async () =>
            {
                var (vm, _, _) = await MakeTrips();
                var wp = DbHelper.NewMarkEx(new Waypoint { Name = "Marienplatz", IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 48.137433, Lon = 11.575491 }, vm);
                await wp.Save(true);
                Coordinatesystems.Init(Units.eCoordinatesystem.Gauss_Krueger);
                try
                {
                    var details = QvxApp.XplorerManager.Active.DetailsControl;
                    await details.ShowDetails(new Selection(wp));
                    return details.Children.OfType<LabelCoordinatebox>().Single().Text;
                }
                finally
                {
                    Coordinatesystems.Init(QvxApp.Settings.Units.CoordinateUnits);
                }
            });
            var en = Coordinatesystems.ParseNumbers(text);
            Assert.True(Math.Abs(en[0] - 4468513) < 10 && Math.Abs(en[1] - 5333354) < 10, text);
        }

        // A waypoint on the Dead Sea's shore, 430.5 m below sea level, shows its altitude in its
        // details (whose save writes back what the box shows).
        [Fact]
        public async Task WaypointDetailsKeepAnAltitudeBelowSeaLevel()
        {
            await program.OnUi(async () =>
            {
                var (vm, _, _) = await MakeTrips();
                var wp = DbHelper.NewMarkEx(new Waypoint { Name = "Shore", IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 31.5, Lon = 35.5, Alt = -430.5 }, vm);
                await wp.Save(true);
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(wp));
                Assert.Equal("-430.5m", details.Children.OfType<LabelTextbox>().Single(b => b.Children.OfType<Label>().Any(l => l.Text == AppResources.ParameterAlt)).Text);
            });
        }

        [Fact]
        public async Task RoadbookOfAStoredRouteListsItsPoints()
        {
            await program.OnUi(async () =>
            {
                var (_, _, route) = await MakeTrips();
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(route));
                var tabs = details.Children.OfType<TabControl>().First();
                tabs.SelectedPage = tabs.Pages.OfType<RoadbookControl>().Single();
                var stations = tabs.SelectedPage.Children.OfType<ListPresenter>().Single();
                Assert.Equal(new[] { "Harbour", "Beach", "Mill" }, stations.Root().Cast<ListPresenterItem>().Select(i => i.Mark.Name));
            });
        }

        // The route tab of two routes shown together sums them up in its status line: their
        // length and duration, and their five stations.
        [Fact]
        public async Task RouteTabOfTwoRoutesSumsThemUp()
        {
            await program.OnUi(async () =>
            {
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(Directory.CreateTempSubdirectory("panels-").FullName, "Tours.qvf"));
                var routes = await ExportSendMarks.Routes(vm, ("Alps", ExportSendMarks.Alps), ("Lakes", new[] { ("Bregenz", 47.50311, 9.7471), ("Lindau", 47.54612, 9.68431) }));
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(routes);
                var tabs = details.Children.OfType<TabControl>().First();
                tabs.SelectedPage = tabs.Pages.OfType<RouteControl>().Single();
                var status = tabs.SelectedPage.Children.OfType<ReportProgressControl>().First().Children.OfType<Label>().First().Text;
                var length = routes.Sum(r => ((Route)r.Mark).LengthMeters);
                Assert.Contains(Units.ToStringDist(length, false, true), status);
                Assert.EndsWith(" 5", status);
            });
        }

        // A station's coordinate typed into its properties, opened from the route tab's list of
        // stations (its context menu, Route statistic), in degrees and minutes: the route is
        // calculated anew through the moved station and stored with the new legs' length.
        [Fact]
        public async Task StationCoordinateTypedInItsPropertiesMovesTheStoredRoute()
        {
            await program.OnUi(async () =>
            {
                var (vm, _, route) = await MakeTrips();
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(route));
                var tabs = details.Children.OfType<TabControl>().First();
                // Shown, the route is calculated (offroad, 4,409 m), stored, and its roadbook shown.
                tabs.SelectedPage = tabs.Pages.OfType<RouteControl>().Single();
                await Until(() => vm.GetRoute(route.Mark.Id).LengthMeters, l => l > 0);
                tabs.SelectedPage = tabs.Pages.OfType<RouteControl>().Single();
                var stations = tabs.SelectedPage.Children.OfType<ListPresenter>().Single();
                stations.SelectedItem = stations.Root().Cast<ListPresenterItem>().Single(i => i.Mark.Name == "Beach");
                var before = Application.Instance.Windows.ToList();
                // The list's context menu, as the Mac opens it on a right click.
                typeof(ContextMenu).GetMethod("OnOpening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stations.ContextMenu, new object[] { EventArgs.Empty });
                stations.ContextMenu.Items.First(i => i.Text.StartsWith(AppResources.RouteStatistic)).PerformClick();
                var form = await Until(() => Application.Instance.Windows.OfType<Form>().Except(before).SingleOrDefault(), f => f != null);
                form.Children.OfType<LabelCoordinatebox>().Single().Text = "N 47° 01.800' E 11° 00.600'";

                var moved = new[] { new Coordinate(47.0, 11.0), new Coordinate(47.03, 11.01), new Coordinate(47.02, 11.05) };
                var stored = await Until(() => vm.GetRoute(route.Mark.Id), r => r.LengthMeters > 5000);
                Assert.Equal(moved.Select(c => (c.Latitude, c.Longitude)), new Segment(stored.Navitrack).Select(p => (Math.Round(p.Lat, 5), Math.Round(p.Lon, 5))));
                Assert.Equal(Calculations.CalcDistanceMeter(moved[0], moved[1]) + Calculations.CalcDistanceMeter(moved[1], moved[2]), stored.LengthMeters, 3);
                Assert.Equal((47.03, 11.01), vm.GetRouteWaypoints(stored).Where(w => w.Name == "Beach").Select(w => (Math.Round(w.Lat, 5), Math.Round(w.Lon, 5))).Single());
                form.Close();
            });
        }

        [Fact]
        public async Task SettingsDialogBuildsItsPagesAndSavesAChangedSetting()
        {
            var pages = new List<string>();
            var byName = new Dictionary<string, ITreeGridItem>();
            await program.OnUi(() =>
            {
                // The main toolbar's settings button; its command runs the dialog as the
                // program does where the edition allows it.
                var button = QvxApp.MainWindow.Children.OfType<StatusButton>().Single(b => b.ToolTip.EndsWith(AppResources.MainSettingsPageTitle + AppResources.More));
                Eto.Mac.Forms.UserAnswers.NextDialog(dialog =>
                {
                    var settings = dialog.Children.OfType<MainSettings>().Single();
                    var tree = settings.Children.OfType<TreeGridView>().Single();
                    var scroll = settings.Children.OfType<Scrollable>().Single();
                    void Open(ITreeGridStore<ITreeGridItem> items)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            tree.SelectedItem = items[i];
                            var name = (string)items[i].GetType().GetProperty("Name").GetValue(items[i]);
                            byName[name] = items[i];
                            if (scroll.Content is Container page && page.Children.Any())
                                pages.Add(name);
                            Open(((TreeGridItem)items[i]).Children);
                        }
                    }
                    Open((ITreeGridStore<ITreeGridItem>)tree.DataStore);

                    // The explorer's backup warning, on the general page, from 5 to 12 days.
                    tree.SelectedItem = ((ITreeGridStore<ITreeGridItem>)tree.DataStore)[0];
                    var days = scroll.Children.OfType<Label>().Single(l => l.Text == AppResources.SettingsXplorerBackupDays + ":");
                    ((Container)days.Parent).Children.OfType<NumericStepper>().Single().Value = 12;

                    // The line width of new tracks, on the page of the marks' default styles.
                    tree.SelectedItem = byName[AppResources.MarksDefault];
                    scroll.Children.OfType<EnumDropDown<DefaultStyles.StyleTypes>>().Single().SelectedValue = DefaultStyles.StyleTypes.Track;
                    scroll.Children.OfType<LabelNumericStepper>().First().Value = 300;

                    // The photo list's thumbnail size and the time zone of photos without one.
                    tree.SelectedItem = byName[AppResources.TextDbPhotos];
                    scroll.Children.OfType<OptionPicker<int>>().Single(p => p.Values.Contains(96)).SelectedItem = 96;
                    scroll.Children.OfType<NumericStepper>().Single(s => s.MinValue == -12).Value = 2;
                });
                button.Command.Execute(null);
            });

            Assert.Equal(new[] { AppResources.TextGeneral, AppResources.SettingUnits, AppResources.TextToolbar, AppResources.MapPageTitle, AppResources.Dashboard,
                AppResources.MarksDefault, "Rendering", AppResources.TextRendertheme, AppResources.TextSearch, "GPS-Live", AppResources.NaviPageTitle, AppResources.TextDbPhotos }, pages);
            Assert.Equal(12, QvxApp.Settings.XPlorer.BackupWarningDays);
            // Closing the dialog saved the settings.
            var saved = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(QvxApp.QvxIni));
            Assert.Equal(12, (int)saved["XPlorer"]["BackupWarningDays"]);
            Assert.Equal(300, (int)saved["Maps"]["UserStyles"]["Track"]["Size1"]);
            // Under the names the photo list and the photo import read; the export size is left.
            var photos = QvxApp.Settings.PhotoSettings;
            Assert.Equal((96, 2f, 0), (photos.ListThumbnailSize, photos.DefaultTimeZoneHours, photos.ExportSize));
            photos.DefaultTimeZoneHours = 0;
            // Loaded anew, as at the next start, the saved settings give new tracks that width.
            DefaultStyles.ResetUserStyles();
            await program.OnUi(() =>
            {
                var load = typeof(global::BelviVo.Settings.Settings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
                ((global::BelviVo.Settings.Settings)load.Invoke(null, new object[] { File.ReadAllText(QvxApp.QvxIni) })).InitAfterLoad();
                Assert.Equal(300, DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.Track).Size1);
                QvxApp.Settings.InitAfterLoad();
            });
        }

        // The GPS settings' serial port section shows its port search status once, beside the
        // auto-scan switch.
        [Fact]
        public async Task SerialPortSectionShowsItsStatusOnceBesideTheAutoScanSwitch()
        {
            await program.OnUi(() =>
            {
                var section = QvxApp.Settings.Gps.GetSerialPortSection();
                var status = Assert.Single(section.Children.OfType<ReportProgressControl>());
                // The second row: the auto-scan switch and the status.
                Assert.Contains(status, ((StackLayout)section.Items[1].Control).Children);
            });
        }

        [Fact]
        public async Task UnitsStoredInTheSettingsAreShownAfterARestart()
        {
            // A Settings.json of an earlier run in which miles, hectares and UTM were picked, loaded
            // as the program's start loads its own (Settings.Load, then InitAfterLoad).
            var ini = Path.Combine(Directory.CreateTempSubdirectory("units-").FullName, "Settings.json");
            File.WriteAllText(ini, "{\"Units\":{\"CoordinateUnits\":\"UTM\",\"GeneralUnits\":\"mile\",\"AreaUnits\":\"Hectar\"}}");
            await program.OnUi(() =>
            {
                var load = typeof(global::BelviVo.Settings.Settings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
                try
                {
                    ((global::BelviVo.Settings.Settings)load.Invoke(null, new object[] { File.ReadAllText(ini) })).InitAfterLoad();
                    Assert.Equal("200mi", 321868.8.ToStringDist());
                    // Speeds in miles an hour with them: 80.4672 km/h is 50 mph.
                    Assert.Equal("50mp/h", 80.4672.ToStringSpeed());
                    Assert.Equal("250ha", Units.ToStringArea(2.5));
                    Assert.Equal(Units.eCoordinatesystem.UTM, Coordinatesystems.Current.Id);
                }
                finally
                {
                    // The program's own settings again, for the other tests.
                    QvxApp.Settings.InitAfterLoad();
                }
            });
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task ConnectionsToAFolderAndAnFtpServerJoinTheExplorerAndTheFolderIsRemovedAgain()
        {
            // The FTP server that an FTP connection points at: the program's own, on this machine.
            var server = new ZensaLix.Cloud.FtpServer();
            var port = FreePort();
            server.Start(port, Directory.CreateTempSubdirectory("ftp-").FullName);
            try
            {
                await program.OnUi(async () =>
                {
                    var x = QvxApp.XplorerManager.Active;
                    var tree = (ListPresenter)x.TreeControl.Content;

                    var folder = Directory.CreateTempSubdirectory("connection-").FullName;
                    Eto.Mac.Forms.UserAnswers.NextFolder(folder);
                    QvxApp.ConnectionManager.AddFolderConnectionCommand.Execute();
                    var foldernode = tree.Root().OfType<Folder>().Single(f => f.Mark.Source == folder);
                    Assert.Contains(QvxApp.SettingsUser.Connections, c => c.Source == folder && c.Connectiontype == ConnectionType.directory);

                    Eto.Mac.Forms.UserAnswers.NextDialog(dialog =>
                    {
                        var fields = dialog.Children.OfType<LabelTextbox>().ToList();
                        fields[0].Text = "Boat";
                        fields[1].Text = "127.0.0.1";
                        fields[2].Text = port.ToString();
                        dialog.DefaultButton.PerformClick();
                    });
                    QvxApp.ConnectionManager.AddFtpConnectionCommand.Execute();
                    var ftpnode = tree.Root().OfType<ConnectionTreeitem>().Single(c => c.Mark.Name == "Boat");
                    Assert.Equal("127.0.0.1:" + port, ftpnode.Mark.Source);
                    Assert.Contains(QvxApp.SettingsUser.Connections, c => c.Name == "Boat" && c.Cloudprovider == Providers.Ftp);

                    // Shown in the list, the connection logs in to the server.
                    Assert.True(await x.TreeControl.ExpandAndSelect(ftpnode.Uid));
                    var service = (ICloudServices)((ConnectionEx)ftpnode.MarkEx).ExternalDataProvider;
                    Assert.Equal(ConnectionStatus.Connected, await Until(() => service.Status, s => s == ConnectionStatus.Connected));
                    Assert.True(ftpnode.Connected);

                    // Selected, a connection of the user's is the one the remove command removes.
                    Assert.True(await x.TreeControl.ExpandAndSelect(foldernode.Uid));
                    Assert.Same(foldernode, QvxApp.ConnectionManager.RemoveConnectionCommand.CommandParameter);
                    Eto.Mac.Forms.UserAnswers.NextButton(DialogResult.Ok);
                    QvxApp.ConnectionManager.RemoveConnectionCommand.Execute();
                    Assert.DoesNotContain(foldernode, tree.Root());
                    Assert.DoesNotContain(QvxApp.SettingsUser.Connections, c => c.Source == folder);

                    (tree.DataStore as TreeGridItemCollection).Remove(ftpnode);
                    QvxApp.SettingsUser.Connections.RemoveAll(c => c.Name == "Boat");
                });
            }
            finally
            {
                server.Stop();
                Eto.Mac.Forms.UserAnswers.Clear();
            }
        }

        [Fact]
        public async Task FtpUploadToTheFtpImportsServerOpensTheDatabaseItBringsAndOnlyReportsAGpx()
        {
            var port = FreePort();
            var folder = Directory.CreateTempSubdirectory("upload-").FullName;
            var upload = Path.Combine(folder, "Boat trips.qvf");
            var gpx = Path.Combine(folder, "Boat walk.gpx");
            File.WriteAllText(gpx, "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"test\"><wpt lat=\"47.1\" lon=\"8.2\"><name>Jetty</name></wpt></gpx>");
            var (vm, _, _) = await program.OnUi(MakeTrips);
            File.Copy(vm.Path, upload);
            var reports = new List<string>();
            await program.OnUi(() =>
            {
                Eto.Mac.Forms.UserAnswers.NextDialog(dialog =>
                {
                    // The server runs while the dialog is open: on the chosen port, into the
                    // databases folder.
                    dialog.Children.OfType<LabelTextbox>().Single(t => t.Label == AppResources.FtpPort).Text = port.ToString();
                    dialog.Children.OfType<CheckBox>().Single(c => c.Text == AppResources.FtpActivateServer).Checked = true;
                    foreach (var file in new[] { gpx, upload })
                    {
                        var sent = Task.Run(() => new ZensaLix.Cloud.FtpClient("127.0.0.1:" + port).Upload(file));
                        string report = null;
                        var until = DateTime.UtcNow.AddSeconds(20);
                        while (report == null && DateTime.UtcNow < until)
                        {
                            Application.Instance.RunIteration();
                            System.Threading.Thread.Sleep(20);
                            report = dialog.Children.OfType<Label>().Select(l => l.Text).FirstOrDefault(t => t?.Contains(Path.GetFileName(file)) == true);
                        }
                        Assert.True(sent.Result);
                        reports.Add(report);
                    }
                });
                QvxApp.ConnectionManager.FtpServerCommand.Execute();
            });
            var received = Path.Combine(QvxApp.DbRoot, "Boat trips.qvf");
            Assert.Equal(new[] { "File not matched" + Environment.NewLine + Path.Combine(QvxApp.DbRoot, "Boat walk.gpx"), "File added to Database: " + received }, reports);
            var opened = Assert.Single(QvxApp.DatabaseFactory.AllDbs, d => d.Path == received);
            Assert.Equal(new[] { "Huts", "Tours", "Walks" }, opened.GetCategories(true).Select(c => c.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task DropboxAndOneDriveConnectionsStopAtTheirSignIn()
        {
            await program.OnUi(async () =>
            {
                var connections = new[]
                {
                    new Connection { Name = "My Dropbox", Cloudprovider = Providers.DropBox },
                    new Connection { Name = "My OneDrive", Cloudprovider = Providers.OneDrive },
                };
                QvxApp.SettingsUser.Connections.AddRange(connections);
                // A new explorer panel shows the connections of the user's settings.
                var x = await QvxApp.XplorerManager.CreateNew(null);
                try
                {
                    var tree = (ListPresenter)x.TreeControl.Content;
                    foreach (var connection in connections)
                    {
                        var node = tree.Root().OfType<ConnectionTreeitem>().Single(c => c.Mark == connection);
                        Assert.True(await x.TreeControl.ExpandAndSelect(node.Uid));
                        // The sign-in stand-in never signs in: the connection reports it and shows
                        // as disconnected, with no databases.
                        Assert.False(await Until(() => node.Connected, c => !c));
                        var service = (ICloudServices)((ConnectionEx)node.MarkEx).ExternalDataProvider;
                        Assert.Equal(ConnectionStatus.Error, service.Status);
                        Assert.Contains("Sign-in is not available", service.StatusText);
                        Assert.Empty(x.ListControl.Children.OfType<GridView>().Single().DataStore ?? new object[0]);
                    }
                }
                finally
                {
                    QvxApp.XplorerManager.Close(x);
                    QvxApp.SettingsUser.Connections.RemoveAll(c => connections.Contains(c));
                }
            });
        }

        // A mounted drive, as DeviceDetecting names one: its folder and its name without /Volumes.
        class Drive : IDevice
        {
            public DeviceType Devicetype { get; set; } = DeviceType.DriveLetter;
            public object Source { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public async Task UsbDevicesFindNoDriveHereAndTheExplorersDeviceListStaysEmpty()
        {
            await program.OnUi(async () =>
            {
                // No drive is mounted under /Volumes here and the edition receives from no GPS.
                await QvxApp.DeviceManager.Refresh();
                Assert.Empty(await Until(() => QvxApp.DeviceManager.Providers, p => p != null));
                var x = QvxApp.XplorerManager.Active;
                var devices = ((ListPresenter)x.TreeControl.Content).Root().OfType<GpsDeviceList>().Single();
                Assert.True(await x.TreeControl.ExpandAndSelect(devices.Uid, null, true));
                Assert.Empty(devices.Children.OfType<ListPresenterTreeItem>());
            });
        }

        // A Garmin drive: its GPX folder, with or without a GarminDevice.xml that names the folder
        // files go to (NewFiles) apart from the one they come from (GPX), and the model.
        [Theory]
        [InlineData(false, "GPX", "/GARMIN")]
        [InlineData(true, "NewFiles", "eTrex 30")]
        public async Task GarminDriveTakesAStoredTrackAsGpxIntoItsUploadFolder(bool devicexml, string uploadfolder, string name)
        {
            var drive = Directory.CreateTempSubdirectory("garmin-drive-").FullName;
            var garmin = Directory.CreateDirectory(Path.Combine(drive, "Garmin")).FullName;
            Directory.CreateDirectory(Path.Combine(garmin, "GPX"));
            Directory.CreateDirectory(Path.Combine(garmin, "NewFiles"));
            if (devicexml)
                File.WriteAllText(Path.Combine(garmin, "GarminDevice.xml"), @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Device xmlns=""http://www.garmin.com/xmlschemas/GarminDevice/v2"">
  <Model><PartNumber>006-B1187-00</PartNumber><Description>eTrex 30</Description></Model>
  <MassStorageMode>
    <DataType><Name>GPSData</Name>
      <File><Location><Path>Garmin/GPX</Path><FileExtension>GPX</FileExtension></Location><TransferDirection>OutputFromUnit</TransferDirection></File>
      <File><Location><Path>Garmin/NewFiles</Path><FileExtension>GPX</FileExtension></Location><TransferDirection>InputToUnit</TransferDirection></File>
    </DataType>
  </MassStorageMode>
</Device>");
            await program.OnUi(async () =>
            {
                var (_, track, _) = await MakeTrips();
                // What DeviceManager does with a drive once the edition lets it send and receive.
                var device = new GarminGpx(new Drive { Source = drive, Name = "/GARMIN" }, QvxApp.FileOperations);
                var capabilities = await device.CheckCapabilities();
                Assert.True(capabilities.HasFlag(Capabilities.Waypoint | Capabilities.Route | Capabilities.Track));
                Assert.Equal(name, device.Name);

                await device.Send(new List<IMarkEx> { track });
                var sent = Assert.Single(Directory.GetFiles(Path.Combine(garmin, uploadfolder)));
                Assert.StartsWith(QvxApp.OemConfig.AppName + "_", Path.GetFileName(sent));
                var gpx = System.Xml.Linq.XDocument.Load(sent).Root;
                var ns = gpx.Name.Namespace;
                var trk = gpx.Element(ns + "trk");
                Assert.Equal("Ridge walk", trk.Element(ns + "name").Value);
                Assert.Equal(new[] { "1000", "1010", "1020", "1030", "1040" }, trk.Descendants(ns + "trkpt").Select(p => p.Element(ns + "ele").Value));

                // Receiving imports the drive's GPX files, which the edition's import refuses.
                Assert.Empty(await device.Receive());
            });
        }

        // Back up a GPS device (Tools › Backup, or the device's context menu) on a Garmin drive
        // without a GarminDevice.xml: its GPX files, received as the device's node receives them
        // once licensed (the import's alwaysallow), are copied into a database of the program's.
        [Fact]
        public async Task BackupOfAGarminDriveImportsItsGpxDataIntoADatabase()
        {
            var drive = Directory.CreateTempSubdirectory("garmin-backup-").FullName;
            var gpx = Path.Combine(Directory.CreateDirectory(Path.Combine(drive, "Garmin", "GPX")).FullName, "Current.gpx");
            File.WriteAllText(gpx, @"<gpx version=""1.1"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/1""><wpt lat=""47.25"" lon=""11.4""><name>Summit</name></wpt></gpx>");
            string received = null;
            await program.OnUi(async () =>
            {
                var garmin = new GarminGpx(new Drive { Source = drive, Name = "/GARMIN" }, QvxApp.FileOperations);
                await garmin.CheckCapabilities();
                // The device's node as GpsDeviceList and GpsMarksGridItem make it.
                var device = new GpsDevice(garmin, QvxApp.MapCacheRoot);
                var factory = new global::BelviVo.Import.ImportManager(null);
                Assert.True(await factory.ImportFile(gpx, EnumsConsts.eDatatypes.Devicegps, null, null, true));
                garmin.DataAsTempViewmodel = QvxApp.DatabaseFactory.CreateSaveTempDb(received = device.Source, factory.ImportedMarks);
                QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(new GpsDeviceEx(device) { Viewmodel = garmin.DataAsTempViewmodel }), null, SelectionCreator.TreegridView);

                await global::BelviVo.Import.ImportDialogs.ImportFromDevice(QvxApp.CommandManager.Selection);
            });

            var backup = QvxApp.DatabaseFactory.AllDbs.Single(d => d.Path == Path.Combine(QvxApp.DbRoot, Path.GetFileName(received)));
            Assert.Equal("Summit", Assert.Single(backup.GetWaypoints()).Name);
        }
    }
}
