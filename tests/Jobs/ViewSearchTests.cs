using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Search;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using LanraVia.Cyterix;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Portal;
using LanraVia.Search;
using SQLite;
using SylaNor.Maps;
using SylaNor.Maps.Source;
using Tests.Start;
using Xunit;

namespace Tests.Jobs
{
    // The View menu (layouts, project manager and search panels) and the search in the program's
    // own databases, in the started program, beside the map window it opened at its start.
    [Collection("Program")]
    public class ViewSearchTests
    {
        readonly ProgramFixture program;

        public ViewSearchTests(ProgramFixture program) => this.program = program;

        // The map window's view, which the search panel hands its worker.
        static IMapControlQvm3 MapWindowControl => (IMapControlQvm3)typeof(MapControlWithToolbar).GetField("_mapControlQvm3", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(QvxApp.MapsManager.Active);

        static FourSplitterLayout Layout => QvxApp.MainWindow.Children.OfType<FourSplitterLayout>().Single();

        static bool Visible(MainWindowLayoutPosition position) => Layout.GetPanelFromPosition(position).Visible;

        // A command of the View menu, found by its text as the menu shows it (⛔ while unlicensed).
        static Command ViewMenuCommand(string text)
        {
            var view = QvxApp.MainWindow.Menu.Items.OfType<ButtonMenuItem>().Single(m => m.Text.EndsWith(AppResources.MenuView));
            return (Command)view.Items.Single(i => i.Text.Replace(Helper._NoEntrySign, "") == text).Command;
        }

        // A check button of the View menu (the project manager's and the search's).
        static CheckCommand CheckCommand(string text)
        {
            var view = QvxApp.MainWindow.Menu.Items.OfType<ButtonMenuItem>().Single(m => m.Text.EndsWith(AppResources.MenuView));
            return (CheckCommand)view.Items.Single(i => i.Text.EndsWith(text)).Command;
        }

        [Fact]
        public async Task LayoutCommandsShowTheDatabaseTheMapOrBothAndNextGoesRound()
        {
            await program.OnUi(() =>
            {
                var db = ViewMenuCommand(AppResources.TextDb);
                var map = ViewMenuCommand(AppResources.MapPageTitle);
                var both = ViewMenuCommand($"{AppResources.TextDb}/{AppResources.MapPageTitle}");
                var next = ViewMenuCommand("Layout Next");
                try
                {
                    map.Execute();
                    Assert.False(Visible(MainWindowLayoutPosition.CenterLeft));
                    db.Execute();
                    Assert.True(Visible(MainWindowLayoutPosition.CenterLeft));
                    Assert.False(Visible(MainWindowLayoutPosition.CenterRight));
                    // The database panel shows the explorer.
                    Assert.IsType<global::BelviVo.UI.Xplorer.XplorerControlWithToolbar>(Layout.GetPanelFromPosition(MainWindowLayoutPosition.CenterLeft).Content);

                    // Next goes from the database to the map, to both, to the database again.
                    next.Execute();
                    Assert.False(Visible(MainWindowLayoutPosition.CenterLeft));
                    next.Execute();
                    Assert.True(Visible(MainWindowLayoutPosition.CenterLeft));
                    next.Execute();
                    Assert.True(Visible(MainWindowLayoutPosition.CenterLeft));
                    next.Execute();
                    Assert.False(Visible(MainWindowLayoutPosition.CenterLeft));

                    // The map panel shows the map window that the program opened at its start.
                    Assert.True(Visible(MainWindowLayoutPosition.CenterRight));
                    Assert.Contains(QvxApp.MapsManager.Active, Layout.GetPanelFromPosition(MainWindowLayoutPosition.CenterRight).Children);
                }
                finally
                {
                    both.Execute();
                }
                Assert.True(Visible(MainWindowLayoutPosition.CenterLeft));
            });
        }

        [Fact]
        public async Task ProjectManagerAndSearchPanelsOpenOnTheRightAndStayInTheSavedLayout()
        {
            await program.OnUi(() =>
            {
                var right = Layout.GetPanelFromPosition(MainWindowLayoutPosition.Right);
                try
                {
                    // What the check buttons Theme (project manager) and Search run when clicked.
                    ProjectManagerControl.InstanceChange(true);
                    MultiSearchControl.SetActive(true);

                    Assert.True(right.Visible);
                    var panels = right.Children.Where(c => c is ProjectManagerControl || c is MultiSearchControl).ToList();
                    Assert.Equal(2, panels.Count);
                    Assert.Same(ProjectManagerControl.Instance, panels.OfType<ProjectManagerControl>().Single());
                    // The search panel shows its options and the text to search for.
                    var search = panels.OfType<MultiSearchControl>().Single();
                    Assert.Contains(search.Children.OfType<Label>(), l => l.Text == AppResources.FindWhat);
                    Assert.Single(search.Children.OfType<TextBox>());
                    Assert.True(CheckCommand(AppResources.TextTheme).Checked);
                    Assert.True(CheckCommand(AppResources.TextSearch).Checked);

                    // The layout saved at quitting reopens both at the next start.
                    var saved = new MainWindowLayout();
                    Layout.SaveSplitterPositionsToSettings(ref saved);
                    Assert.Equal(new[] { nameof(MultiSearchControl), nameof(ProjectManagerControl) },
                        saved.ContainerContent.Where(c => c.Position == MainWindowLayoutPosition.Right).Select(c => c.Type).OrderBy(t => t));

                    MultiSearchControl.SetActive(false);
                    Assert.True(right.Visible);
                    Assert.False(CheckCommand(AppResources.TextSearch).Checked);
                }
                finally
                {
                    MultiSearchControl.SetActive(false);
                    ProjectManagerControl.InstanceChange(false);
                }
                Assert.False(right.Visible);
                Assert.False(CheckCommand(AppResources.TextTheme).Checked);
            });
        }

        // The search panel's search (View › Search): what to find picked, the text typed and its
        // search button clicked (with the filters and radius in km picked); the results once it
        // has finished, searched with the map window.
        static async Task<SearchResults> PanelSearch(SearchParameter.eWhat what, string text, SearchParameter.eFilter filter = SearchParameter.eFilter.Name | SearchParameter.eFilter.Info, double km = 1)
        {
            SearchResults results = null;
            void Finished(object sender, SearchResults found) => results = found;
            MultiSearchControl.SetActive(true);
            var panel = MultiSearchControl.InstanceCreate;
            panel.OnSearchFinished += Finished;
            try
            {
                panel.Children.OfType<OptionPicker<SearchParameter.eWhat>>().Single().SelectedItem = what;
                panel.Children.OfType<FlagsPicker<SearchParameter.eFilter>>().Single().Value = filter;
                panel.Children.OfType<LabelNumericStepper>().Single().Value = km;
                panel.Children.OfType<TextBox>().Single().Text = text;
                panel.Children.OfType<HDButton>().Single().PerformClick();
                var until = DateTime.UtcNow.AddSeconds(20);
                while (results == null && DateTime.UtcNow < until)
                    await Task.Delay(20);
                return results;
            }
            finally
            {
                panel.OnSearchFinished -= Finished;
                MultiSearchControl.SetActive(false);
            }
        }

        // Also a name with an apostrophe, typed as it is.
        [Theory]
        [InlineData("Hut ")]
        [InlineData("Hut O'Brien ")]
        public async Task SearchInMyDataFindsTheMarksStoredInTheProgramsDatabases(string prefix)
        {
            var name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            var result = await program.OnUi(async () =>
            {
                // A database of the user's, made as the explorer's new-database dialog makes it.
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Search " + name + Filetypes.Qvf), false, EnumsConsts.eDatatypes.None, false);
                var wpex = DbHelper.NewMarkEx(new Waypoint { Name = name, IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 47.25, Lon = 11.4 }, vm);
                await wpex.Save(true);

                return await PanelSearch(SearchParameter.eWhat.MyDataSmart, name.Substring(0, prefix.Length + 3).ToLower());
            });

            var found = Assert.Single(result.Marks, m => m.Mark.Name.StartsWith("Hut "));
            Assert.Equal(name, found.Mark.Name);
            Assert.Equal(47.25, ((IMarkPoint)found.Mark).Coordinate.Latitude, 6);
        }

        // Waypoints found around the map cursor, sorted by a click on the distance column's
        // header, come nearest first (0.009° of latitude is 1 km); the next search, by name only,
        // shows their locations in place of distances.
        [Fact]
        public async Task ResultsSortedByDistanceComeNearestFirst()
        {
            var name = "Spring " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var (order, distanceShown, locationShown) = await program.OnUi(async () =>
            {
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Search " + name + Filetypes.Qvf), false, EnumsConsts.eDatatypes.None, false);
                foreach (var km in new[] { "13.5", "0.9", "2.7" })
                    await DbHelper.NewMarkEx(new Waypoint { Name = name + " " + km, IdCat = vm.GetOrCreateCategorieId("Springs", EnumsConsts.eDatatypes.Waypoint), Lat = -45 + double.Parse(km) * 0.009, Lon = 170 }, vm).Save(true);
                MapWindowControl.CursorLocation = new Coordinate(-45, 170);
                await PanelSearch(SearchParameter.eWhat.Waypoints, name, SearchParameter.eFilter.Cursor, 30);

                var list = MultiSearchControl.InstanceCreate.Children.OfType<ListPresenter>().Single();
                typeof(Grid).GetMethod("OnColumnHeaderClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new GridColumnEventArgs(list.Columns.Single(c => c.ID == "Distance")) });
                var sorted = ((TreeGridItemCollection)list.DataStore).OfType<ListPresenterItem>().Select(i => i.Mark.Name.Substring(name.Length + 1)).ToList();
                await PanelSearch(SearchParameter.eWhat.Waypoints, name, SearchParameter.eFilter.Name);
                return (sorted, list.Columns.Single(c => c.ID == "Distance").Visible, list.Columns.Single(c => c.ID == "Location").Visible);
            });
            Assert.Equal(new[] { "0.9", "2.7", "13.5" }, order);
            Assert.False(distanceShown);
            Assert.True(locationShown);
        }

        // Photos found around the map cursor, in each of two databases, with their distances; a
        // photo 50 km away is not found.
        [Fact]
        public async Task PhotosAroundTheCursorAreFoundInEachDatabase()
        {
            var name = "Pic " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var rows = await program.OnUi(async () =>
            {
                foreach (var db in new[] { "A", "B" })
                {
                    var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, $"Search {name} {db}{Filetypes.Qvf}"), false, EnumsConsts.eDatatypes.None, false);
                    foreach (var (lat, far) in new[] { (12.0027, ""), (12.45, " far") })
                        await DbHelper.NewMarkEx(new Photo { Name = $"{name} {db}{far}", IdCat = vm.GetOrCreateCategorieId("Photos", EnumsConsts.eDatatypes.Photo), Lat = lat, Lon = -61.75, Path = "/photos", Filename = db + far + ".jpg" }, vm).Save(true);
                }
                MapWindowControl.CursorLocation = new Coordinate(12, -61.75);
                await PanelSearch(SearchParameter.eWhat.Photos, name, SearchParameter.eFilter.Cursor, 1);
                var list = MultiSearchControl.InstanceCreate.Children.OfType<ListPresenter>().Single();
                var distance = (PresenterExtensions.PresenterGridColumn)list.Columns.Single(c => c.ID == "Distance");
                return ((TreeGridItemCollection)list.DataStore).OfType<ListPresenterItem>().Select(i => i.Mark.Name.Substring(name.Length + 1) + " " + distance.GetText(i)).OrderBy(r => r).ToList();
            });
            Assert.Equal(new[] { "A 0.30km N", "B 0.30km N" }, rows);
        }

        // A coordinate searched for takes the map window there, its centre and its cursor (no
        // address is found for it, the address service being out of reach).
        [Fact]
        public async Task SearchForACoordinateTakesTheMapWindowThere()
        {
            await program.OnUi(async () =>
            {
                await PanelSearch(SearchParameter.eWhat.Coordinates, "47.25 11.4");
                var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
                Assert.Equal(47.25, map.Center.Latitude, 6);
                Assert.Equal(11.4, map.Center.Longitude, 6);
                Assert.Equal(47.25, map.GeoCursor.Latitude, 6);
            });
        }

        // A coordinate typed in degrees: south or west of 0 with a minus sign before a 0 degree,
        // and while a metric grid is picked in the settings (Bern).
        [Theory]
        [InlineData(Units.eCoordinatesystem.WGS84, "-0 30.000 -78 30.000", -0.5, -78.5)]
        [InlineData(Units.eCoordinatesystem.Swiss_Grid, "46.95108 7.43864", 46.95108, 7.43864)]
        public async Task SearchForDegreesTakesTheMapWindowThere(Units.eCoordinatesystem system, string text, double lat, double lon)
        {
            var center = await program.OnUi(async () =>
            {
                Coordinatesystems.Init(system);
                try
                {
                    await PanelSearch(SearchParameter.eWhat.Coordinates, text);
                }
                finally
                {
                    Coordinatesystems.Init(QvxApp.Settings.Units.CoordinateUnits);
                }
                return QvxApp.MapsManager.GetCurrentMapControlQvx().Center;
            });
            Assert.Equal(lat, center.Latitude, 6);
            Assert.Equal(lon, center.Longitude, 6);
        }

        // The vector map search (What: Pois, Where: the Cyterix map in the map window) finds a
        // named peak of a map compiled from OSM data, at its coordinates, once the map window
        // shows the map (as MapSourceFactory.CreateMapControl's branch for vector maps does); so
        // does the default search (Places smart), which searches that map with my data.
        [Theory]
        [InlineData(SearchParameter.eWhat.Pois)]
        [InlineData(SearchParameter.eWhat.PlacesSmart)]
        public async Task VectorMapSearchFindsANamedPlaceOfTheMapShownInTheMapWindow(SearchParameter.eWhat what)
        {
            var dir = Directory.CreateTempSubdirectory("vecsearch-").FullName;
            string Write(string name, string text) { File.WriteAllText(Path.Combine(dir, name), text); return Path.Combine(dir, name); }
            var project = new global::CyterixCompiler.Project
            {
                Name = "peaks", Info = "test", LabelLanguages = new List<string> { "name" },
                Files = new[] { Write("peaks.osm", @"<osm version=""0.6"">
  <node id=""1"" lat=""-0.5"" lon=""0.3"" version=""1""><tag k=""natural"" v=""peak"" /><tag k=""name"" v=""Mount Test"" /></node>
  <node id=""2"" lat=""-1"" lon=""-1"" version=""1"" /><node id=""3"" lat=""1"" lon=""1"" version=""1"" />
  <way id=""10"" version=""1""><nd ref=""2"" /><nd ref=""3"" /><tag k=""highway"" v=""primary"" /></way>
</osm>") },
                Tagmapping = Write("mapping.xml", @"<tag-mapping xmlns=""http://mapsforge.org/tag-mapping"">
  <pois><osm-tag key=""natural"" value=""peak"" zoom-appear=""1"" /></pois><ways><osm-tag key=""highway"" value=""primary"" zoom-appear=""1"" /></ways>
</tag-mapping>"),
                Renderthemes = new List<string> { Write("theme.xml", @"<rendertheme xmlns=""http://mapsforge.org/renderTheme"" version=""1""><rule e=""node"" k=""natural"" v=""peak""><caption k=""name"" /></rule></rendertheme>") }
            };
            Assert.True(await project.Compile((m, s, p) => true, dir, dir));
            MapItem map;
            using (var vectorMap = new VectorMap(new SQLiteConnectionEx(project.DbFile, true, false)))
            {
                vectorMap.OpenForRead(null, null);
                map = vectorMap.Map;
            }
            map.Url = project.DbFile;
            var world = QvxApp.MapsManager.GetCurrentMapControlQvx();
            var layer = new CyterixReaderMultiSkia();
            var result = await program.OnUi(async () =>
            {
                layer.Init(null, world, world.ReportProgress);
                layer.AppendMarkWithoutResultSemaphore(new MapEx(map, null));
                world.AddLayers(layer);
                try
                {
                    return await PanelSearch(what, "Mount");
                }
                finally
                {
                    world.RemoveLayers(layer);
                    QvxApp.MapsManager.Active.ShowInMap(new Selection(StandardMaps.EmptyWorld), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
                }
            });

            var found = Assert.Single(result.Marks, m => m.Mark.Name == "Mount Test");
            Assert.Equal(-0.5, ((IMarkPoint)found.Mark).Coordinate.Latitude, 6);
            Assert.Equal(0.3, ((IMarkPoint)found.Mark).Coordinate.Longitude, 6);
        }

        // The online tour searches with the login the user stored (name and password split by a
        // tab): the server reads the search text and the password as typed.
        [Fact]
        public async Task TourSearchesSendTheStoredLoginAsTyped()
        {
            var queries = new System.Collections.Concurrent.ConcurrentQueue<string>();
            TestServer.Instance.Hosts["www.brateto.de"] = r =>
            {
                queries.Enqueue(r.RequestUri.Query);
                return new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.NotFound);
            };
            try
            {
                var center = new Coordinate(47.3, 11.4);
                await MultiSearch.AsyncSearchJob(new SearchJob(eSearchWhere.easyROUTES) { Phrase = "Sun & rain", Center = center, Radius_meter = 5000, UserId = "rider\tsun&rain+1" });
                await MultiSearch.AsyncSearchJob(new SearchJob(eSearchWhere.BratetoDB) { Key = "pois", PointsInArea = new LocationArea(center, 5000), UserId = "rider\tsun&rain+1" });
            }
            finally
            {
                TestServer.Instance.Hosts.TryRemove("www.brateto.de", out _);
            }

            var fields = queries.Select(q => System.Web.HttpUtility.ParseQueryString(q)).ToList();
            Assert.Equal("Sun & rain", fields[0]["searchText"]);
            Assert.All(fields, f => Assert.Equal(("rider", "sun&rain+1"), (f["username"], f["password"])));
        }

        // What the search panel's worker reports when it has nothing to search: text that is no
        // coordinate, an online place search (its portals are for the extended search, which an
        // account without premium does not have), a vector map search with no vector map shown.
        [Theory]
        [InlineData(SearchParameter.eWhat.Coordinates, SearchParameter.eWhere.None, "Coordinate parsing error, don't understand input")]
        [InlineData(SearchParameter.eWhat.PlaceOrAddress, SearchParameter.eWhere.OsmNominatim, "No jobs, this combination of search-options is not supported.")]
        [InlineData(SearchParameter.eWhat.Pois, SearchParameter.eWhere.CyterixCurrent, "Please load a cyterix-map in mapwindow first.")]
        public async Task SearchWithNothingToSearchSaysWhy(SearchParameter.eWhat what, SearchParameter.eWhere where, string message)
        {
            var result = await program.OnUi(async () =>
            {
                var parameter = new SearchParameter { What = what, Where = where, TextToSearch = "Innsbruck" };
                var status = new ReportProgressControl(false, true, false);
                var worker = new Worker(MapWindowControl, status, null, null, 0, null, null, QvxApp.MyLocationManager.Location, false);
                return (await worker.Run(parameter, false), status.Children.OfType<Label>().First().Text);
            });

            Assert.Equal(SearchParameter.eSearchResult.InsufficentParameter, result.Item1);
            Assert.Equal(message, result.Item2);
        }
    }
}
