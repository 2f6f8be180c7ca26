using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using SylaNor.Maps;
using Tests.Start;
using Xunit;
using ShowInMapParameters = BelviVo.Settings.MapSettings.ShowInMapParameters;

namespace Tests.Jobs
{
    // The map window's own buttons (UI/Maps/MapControlWithToolbar): its map button's menu and
    // the cursor commands, in a second map window.
    [Collection("Program")]
    public class MapWindowTests : IDisposable
    {
        readonly ProgramFixture program;

        public MapWindowTests(ProgramFixture program) => this.program = program;

        public void Dispose() => UserAnswers.Clear();

        static async Task Until(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!done() && DateTime.UtcNow < until)
                await Task.Delay(20);
        }

        static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        static IMapControlQvm3 Map(MapControlWithToolbar window) => Field<IMapControlQvm3>(window, "_mapControlQvm3");

        static IMarkEx Basemap(MapControlWithToolbar window) => ((IMapControlQvx1)Map(window).PerformCommand(MapHelpers.Commands.GetIMapControlQvx1)).Layer.Basemap?.MarkEx;

        static List<DetailsControl> DetailWindows => Field<List<DetailsControl>>(QvxApp.XplorerManager.InfoDialogs, "_allDetailInfos");

        // The map button's New map window (a licensed edition's; what it runs once allowed), from a
        // window on the empty world: the new window has the empty world as its base map, its own
        // map button opens the menu, and the menu's Close map window closes it again.
        [Fact]
        public async Task NewMapWindowHasABaseMapAndItsMapButtonsMenuClosesIt()
        {
            var first = QvxApp.MapsManager.Active;
            await program.OnUi(() => first.ShowInMap(new Selection(StandardMaps.EmptyWorld), ShowInMapParameters.ReplaceMainmapCurrent));
            await Until(() => Basemap(first) != null && StandardMaps.IsEmptyWorld(Basemap(first).Mark));
            await program.OnUi(() =>
            {
                UserAnswers.NextMenu(m => m.Items.Single(i => i.Text.EndsWith(AppResources.TextNewMapWindow)).Command.Execute(null));
                Field<Button>(first, "_mapButton").PerformClick();
            });
            await Until(() => QvxApp.MapsManager.Count == 2);
            var second = QvxApp.MapsManager.Last();
            try
            {
                Assert.NotSame(first, second);
                Assert.True(StandardMaps.IsEmptyWorld(Basemap(second)?.Mark ?? new MapItem()));

                List<string> items = null;
                await program.OnUi(() =>
                {
                    UserAnswers.NextMenu(m =>
                    {
                        items = m.Items.Select(i => i.Text).ToList();
                        m.Items.Single(i => i.Text == AppResources.TextCloseMapWindow).PerformClick();
                    });
                    Field<Button>(second, "_mapButton").PerformClick();
                });
                Assert.Contains(items, i => i.EndsWith(AppResources.TextNewMapWindow));
                Assert.DoesNotContain(second, QvxApp.MapsManager);
                Assert.Same(first, QvxApp.MapsManager.Active);
            }
            finally
            {
                if (QvxApp.MapsManager.Contains(second))
                    await program.OnUi(() => QvxApp.MapsManager.Close(second));
            }
        }

        // The map button's Remove all from map, pressed in a window other than the active one,
        // empties the window whose button was pressed; the other keeps its marks.
        [Fact]
        public async Task MapButtonsRemoveAllFromMapEmptiesItsOwnWindow()
        {
            IMarkEx Hut(string name, double lon) => new WaypointEx(new Waypoint { Name = name, Lat = 47, Lon = lon }, null);
            var first = QvxApp.MapsManager.Active;
            MapControlWithToolbar second = null;
            await program.OnUi(async () =>
            {
                first.ShowInMap(new Selection(StandardMaps.EmptyWorld), ShowInMapParameters.ReplaceMainmapCurrent);
                first.ShowInMap(new Selection(Hut("Cedar Hut", 11)), ShowInMapParameters.JustAddToMapCurrent);
                second = await QvxApp.MapsManager.CreateNew();
                second.ShowInMap(new Selection(new[] { Hut("Alder Hut", 12), Hut("Birch Hut", 13) }), ShowInMapParameters.JustAddToMapCurrent);
                QvxApp.MapsManager.Active = second;
            });
            string[] Names(MapControlWithToolbar w) => w.GetLoadedMarks(EnumsConsts.eDatatypes.Waypoint).Select(m => m.Mark.Name).OrderBy(n => n).ToArray();
            await Until(() => Names(first).Length == 1 && Names(second).Length == 2);
            try
            {
                Assert.Equal(new[] { "Cedar Hut" }, Names(first));
                await program.OnUi(() =>
                {
                    UserAnswers.NextMenu(m => m.Items.Single(i => i.Text == AppResources.TextRemoveAllFromMap).PerformClick());
                    Field<Button>(first, "_mapButton").PerformClick();
                });
                await Until(() => Names(first).Length == 0 || Names(second).Length == 0);
                Assert.Empty(Names(first));
                Assert.Equal(new[] { "Alder Hut", "Birch Hut" }, Names(second));
                Assert.Same(first, QvxApp.MapsManager.Active);
            }
            finally
            {
                await program.OnUi(() => QvxApp.MapsManager.Close(second));
            }
        }

        // A project whose map window was saved showing the globe (a project opened, or the session
        // restored at start) opens that window as the globe with its Globe button checked, and
        // leaves the setting for new map windows as the user left it.
        [Fact]
        public async Task AProjectSavedShowingTheGlobeOpensItsMapWindowAsTheGlobe()
        {
            var window = QvxApp.MapsManager[0];
            var project = ProjectManagerControl.CurrentProject;
            var globe = QvxApp.Settings.Maps.ShowInMap.Globe;
            ProjectEx Saved(Worldmodes mode) => new ProjectEx(new Project { Name = "Globe" }, null, new List<ProjectItem> { new ProjectItem { MapwindowIndex = 0, Coordinate = Map(window).Center, Alt = Map(window).AltWorld, Worldmode = mode } }, QvxApp.DatabaseFactory);
            try
            {
                await program.OnUi(() => QvxApp.MapsManager.CreateProject(Saved(Worldmodes.Globe)));
                Assert.Equal(Worldmodes.Globe, Map(window).Worldmode);
                Assert.True(window.Globe3DCheckButton.Checked);
                Assert.Equal(globe, QvxApp.Settings.Maps.ShowInMap.Globe);
            }
            finally
            {
                await program.OnUi(async () =>
                {
                    await QvxApp.MapsManager.CreateProject(Saved(Worldmodes.Flat));
                    ProjectManagerControl.CurrentProject = project;
                    QvxApp.Settings.Maps.ShowInMap.Globe = globe;
                });
            }
        }

        // Save cursor as waypoint (the toolbar's, a licensed edition's; what it runs) in a new map
        // window: with no cursor set it opens nothing; with the cursor where a click puts it, it
        // opens the new waypoint there.
        [Fact]
        public async Task SaveCursorAsWaypointOpensTheNewWaypointOnlyOnceACursorIsSet()
        {
            await program.OnUi(async () =>
            {
                var window = await QvxApp.MapsManager.CreateNew();
                var before = DetailWindows.Count;
                try
                {
                    window.SaveCursorCommand.Execute();
                    Assert.Equal(before, DetailWindows.Count);

                    Map(window).CursorLocation = new Coordinate(46.5, 8.25);
                    window.SaveCursorCommand.Execute();
                    var details = Assert.Single(DetailWindows.Skip(before));
                    var waypoint = (IMarkPoint)Field<Selection>(details, "_selection").MarkFirstItem;
                    Assert.Equal((46.5, 8.25), (waypoint.Coordinate.Latitude, waypoint.Coordinate.Longitude));
                    UserAnswers.NextButton(DialogResult.No);
                    ((Form)details.Parent).Close();
                }
                finally
                {
                    QvxApp.MapsManager.Close(window);
                }
            });
        }
    }
}
