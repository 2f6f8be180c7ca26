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
