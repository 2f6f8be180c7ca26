using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Search;
using BelviVo.UI;
using BelviVo.UI.Maps;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Search;
using Tests.Start;
using Xunit;

namespace Tests.Jobs
{
    // The View menu (layouts, project manager and search panels) and the search in the program's
    // own databases, in the started program. No map window opens here (no OpenGL), so the map
    // panel stays empty and the search's worker gets the map window the test stands in for.
    [Collection("Program")]
    public class ViewSearchTests
    {
        readonly ProgramFixture program;

        public ViewSearchTests(ProgramFixture program) => this.program = program;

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

        [Fact]
        public async Task SearchInMyDataFindsTheMarksStoredInTheProgramsDatabases()
        {
            var name = "Hut " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var result = await program.OnUi(async () =>
            {
                // A database of the user's, made as the explorer's new-database dialog makes it.
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Search " + name + Filetypes.Qvf), false, EnumsConsts.eDatatypes.None, false);
                var wpex = DbHelper.NewMarkEx(new Waypoint { Name = name, IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 47.25, Lon = 11.4 }, vm);
                await wpex.Save(true);

                // The search panel's search, as MultiSearchControl.SearchAsync runs it for "My data".
                var parameter = SearchParameter.MyDataSmartSearch;
                parameter.TextToSearch = name.Substring(0, 7).ToLower();
                var dbs = await QvxApp.ConnectionManager.GetDatabasesByWhereAsync(parameter.Where, null);
                var status = new ReportProgressControl(false, true, false);
                var worker = new Worker(DispatchProxy.Create<IMapControlQvm3, MapWindowStandIn>(), status, dbs, null, 0, null, null, QvxApp.MyLocationManager.Location, false);
                return (await worker.Run(parameter, false), worker.Results);
            });

            Assert.Equal(SearchParameter.eSearchResult.Ok, result.Item1);
            var found = Assert.Single(result.Item2.Marks, m => m.Mark.Name.StartsWith("Hut "));
            Assert.Equal(name, found.Mark.Name);
            Assert.Equal(47.25, ((IMarkPoint)found.Mark).Coordinate.Latitude, 6);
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
                var worker = new Worker(DispatchProxy.Create<IMapControlQvm3, MapWindowStandIn>(), status, null, null, 0, null, null, QvxApp.MyLocationManager.Location, false);
                return (await worker.Run(parameter, false), status.Children.OfType<Label>().First().Text);
            });

            Assert.Equal(SearchParameter.eSearchResult.InsufficentParameter, result.Item1);
            Assert.Equal(message, result.Item2);
        }
    }

    // Stands in for the map window beside the search panel (no OpenGL here): it shows no map,
    // no cursor and nothing loaded.
    public class MapWindowStandIn : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IMapControlQvm3.GetLoadedMarks) ? new List<IMarkEx>()
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
