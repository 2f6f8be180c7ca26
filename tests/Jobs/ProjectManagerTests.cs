using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Planning;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using SkiaSharp;
using Tests.Start;
using Xunit;

namespace Tests.Jobs
{
    // The project manager panel (View › Theme) beside the map window the program opened at its
    // start: the rows of the marks shown in the map, their checkboxes, the highlight of the
    // selection, the saving of a project and the rows' context menu.
    [Collection("Program")]
    public class ProjectManagerTests
    {
        readonly ProgramFixture program;

        public ProjectManagerTests(ProgramFixture program) => this.program = program;

        static MapControlWithToolbar MapWindow => QvxApp.MapsManager.Active;

        static ListPresenter Tree => ProjectManagerControl.Instance.Children.OfType<ListPresenter>().Single();

        static async Task Until(Func<bool> done, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!done())
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException(what);
                await Task.Delay(20);
            }
        }

        static IEnumerable<PmTreeGridItem> Rows(IEnumerable<ITreeGridItem> items)
            => items.OfType<PmTreeGridItem>().SelectMany(i => new[] { i }.Concat(Rows(i.Children.OfType<ITreeGridItem>())));

        // The panel open and its row of the mark, once the panel lists it (it lists the map
        // windows' marks anew as a map window is activated).
        static async Task<PmTreeGridItem> Row(IMarkEx mark)
        {
            ProjectManagerControl.InstanceChange(true);
            PmTreeGridItem row = null;
            await Until(() =>
            {
                MapWindow.ActiveChanged(true);
                return (row = Rows(Tree.Root().OfType<ITreeGridItem>()).FirstOrDefault(r => r.MarkEx == mark)) != null;
            }, "the panel lists " + mark.Mark.Name);
            return row;
        }

        // The track shown in the map window, 10 N, 20 E in the window's centre, a hundredth of a
        // degree a pixel.
        async Task ShowAt10N20E(TrackEx track)
        {
            var map = QvxApp.MapsManager.GetCurrentMapControlQvx();
            await program.OnUi(() =>
            {
                map.Center = new Coordinate(10, 20);
                map.AltWorld *= (float)(0.01 / map.ResolutionDegreePerPixel);
                MapWindow.ShowInMap(new Selection(track), MapSettings.ShowInMapParameters.JustAddToMapCurrent);
            });
        }

        static readonly SKColor Magenta = new SKColor(255, 0, 255);

        // A magenta track along 10 N from 19 E to 21 E, in a database of the test's own.
        static async Task<TrackEx> Track10N(ViewModel vm, string name)
        {
            var track = new TrackEx(new Track { Name = name, Color1 = HelperX.Argb2Color(255, 255, 0, 255), IdCat = vm.GetOrCreateCategorie("Walks", EnumsConsts.eDatatypes.Track, out _).Id }, vm);
            for (int i = 0; i < 5; i++)
                track.AppendPoint(new Coordinate(10, 19 + i * 0.5, 0), i == 0, 0);
            await track.Save(true);
            return track;
        }

        static ViewModel Database() => QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(Directory.CreateTempSubdirectory("pm-").FullName, "Trips.qvf"));

        // How many pixels of the column 40 pixels right of the frame's centre are magenta, within 30
        // pixels above and below the centre.
        static int MagentaAcross(SKBitmap f)
            => Enumerable.Range(f.Height / 2 - 30, 60).Count(y => f.GetPixel(f.Width / 2 + 40, y) == Magenta);

        // Marks taken from the map again, as Edit › Remove from map does.
        static void RemoveFromMap(params IMarkEx[] marks)
        {
            QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(marks), QvxApp.XplorerManager.Active.ListControl.Children.OfType<GridView>().First(), SelectionCreator.GridView);
            QvxApp.CommandManager.RemoveFromMapCommand.Execute();
        }

        // The row's cell as the panel's tree makes it for a row: its checkbox.
        static CheckBox CheckBoxOf(PmTreeGridItem row)
        {
            var cell = (CustomCell)Tree.Columns[0].DataCell;
            var control = (Control)typeof(CustomCell).GetMethod("OnCreateCell", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cell, new object[] { new CellEventArgs(Tree, cell, 0, row, CellStates.None) });
            control.DataContext = row;
            return ((StackLayout)control).Items.Select(i => i.Control).OfType<CheckBox>().Single();
        }

        // A track shown in the map window: its row's checkbox, ticked, is taken off and the map
        // window no longer shows the track; ticked again, it shows it again.
        [Fact]
        public async Task UntickingALayersRowHidesItsTrackInTheMapAndTickingShowsIt()
        {
            var vm = Database();
            var track = await program.OnUi(() => Track10N(vm, "Track " + Guid.NewGuid().ToString("N").Substring(0, 6)));
            await ShowAt10N20E(track);
            try
            {
                (await MapViewTests.UntilShown(f => MagentaAcross(f) > 0, "the track")).Dispose();
                var box = await program.OnUi(async () => CheckBoxOf(await Row(track)));
                Assert.True(box.Visible);
                Assert.True(box.Checked);

                await program.OnUi(() => box.Checked = false);
                (await MapViewTests.UntilShown(f => MagentaAcross(f) == 0, "the map without the track")).Dispose();
                Assert.True(track.Hidden);
                await program.OnUi(() => box.Checked = true);
                (await MapViewTests.UntilShown(f => MagentaAcross(f) > 0, "the track again")).Dispose();
            }
            finally
            {
                await program.OnUi(() => { RemoveFromMap(track); ProjectManagerControl.InstanceChange(false); });
            }
        }

        // With "highlight selected in map" on, the track's row selected in the panel draws the
        // track half as wide again (6 pixels, then 9); the row no longer selected, as before.
        [Fact]
        public async Task SelectingATracksRowWithHighlightOnWidensItsLineInTheMap()
        {
            var vm = Database();
            var track = await program.OnUi(() => Track10N(vm, "Track " + Guid.NewGuid().ToString("N").Substring(0, 6)));
            var highlight = QvxApp.Settings.Maps.PMHighlightSelectedInMap;
            await ShowAt10N20E(track);
            try
            {
                (await MapViewTests.UntilShown(f => MagentaAcross(f) == 6, "the track")).Dispose();
                await program.OnUi(async () =>
                {
                    // What the panel's highlight button sets.
                    QvxApp.Settings.Maps.PMHighlightSelectedInMap = true;
                    var row = await Row(track);
                    Tree.SelectedItem = row;
                });
                (await MapViewTests.UntilShown(f => MagentaAcross(f) == 9, "the track highlighted")).Dispose();
                await program.OnUi(() => Tree.SelectedItem = null);
                (await MapViewTests.UntilShown(f => MagentaAcross(f) == 6, "the track no longer highlighted")).Dispose();
            }
            finally
            {
                await program.OnUi(() => { QvxApp.Settings.Maps.PMHighlightSelectedInMap = highlight; RemoveFromMap(track); ProjectManagerControl.InstanceChange(false); });
            }
        }

        // The panel menu's Save (it needs a licence: the test runs its handler as the menu entry
        // does).
        static Task SaveProject() => (Task)typeof(ProjectManagerControl).GetMethod("SaveProject_clicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ProjectManagerControl.Instance, null);

        // Two tracks of a database in the map window saved as a new project (its details window
        // named and closed with Save); then the second track's row unticked and the project saved
        // again: it reopens with the first track shown and the second hidden.
        [Fact]
        public async Task AProjectSavedAgainReopensAsItWasSaved()
        {
            var vm = Database();
            var id = Guid.NewGuid().ToString("N").Substring(0, 6);
            var (shown, hidden) = await program.OnUi(async () => (await Track10N(vm, "Shown " + id), await Track10N(vm, "Hidden " + id)));
            await program.OnUi(() => MapWindow.ShowInMap(new Selection(new IMarkEx[] { shown, hidden }), MapSettings.ShowInMapParameters.JustAddToMapCurrent));
            try
            {
                var project = await program.OnUi(async () =>
                {
                    var row = await Row(hidden);
                    ProjectManagerControl.CurrentProject = null;
                    var before = Application.Instance.Windows.ToList();
                    await SaveProject();
                    var form = Application.Instance.Windows.OfType<Form>().Except(before).Single(f => f.Content is DetailsControl);
                    var details = (DetailsControl)form.Content;
                    var name = details.Children.OfType<TextBox>().First();
                    name.Text = "Trip " + id;
                    UserAnswers.NextButton(DialogResult.Yes);
                    form.Close();
                    await Until(() => ProjectManagerControl.CurrentProject != null, "the project saved");

                    row.Visible = false;
                    await SaveProject();
                    return ProjectManagerControl.CurrentProject;
                });

                var reopened = new ProjectEx((Project)project.Mark, project.Viewmodel, QvxApp.DatabaseFactory);
                Assert.Equal("Trip " + id, reopened.Mark.Name);
                var marks = reopened.GetMarks(0);
                Assert.False(marks.Single(m => m.Mark.Name == "Shown " + id).Hidden);
                Assert.True(marks.Single(m => m.Mark.Name == "Hidden " + id).Hidden);
            }
            finally
            {
                await program.OnUi(() => { ProjectManagerControl.CurrentProject = null; RemoveFromMap(shown, hidden); ProjectManagerControl.InstanceChange(false); });
            }
        }

        // While a new track is planned (the map's append tool on), the context menu of the row of
        // a database's waypoint offers to use the waypoint with the tool once.
        [Fact]
        public async Task ARowsContextMenuOffersTheActiveToolOnce()
        {
            var vm = Database();
            var hut = new WaypointEx(new Waypoint { Name = "Hut " + Guid.NewGuid().ToString("N").Substring(0, 6), Lat = 10, Lon = 20.5, IdCat = vm.GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _).Id }, vm);
            await program.OnUi(async () =>
            {
                await hut.Save(true);
                TourPlanning.PlanNewTrackCommand.Checked = true;
                try
                {
                    await Until(() => TrackPlanningControl.Instance.MarkEx?.Viewmodel != null && TrackPlanningControl.Instance.MarkEx.Mark.Id != 0, "the planner's new track stored");
                    MapWindow.ShowInMap(new Selection(hut), MapSettings.ShowInMapParameters.JustAddToMapCurrent);
                    var row = await Row(hut);
                    Tree.SelectedItem = row;
                    typeof(ContextMenu).GetMethod("OnOpening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tree.ContextMenu, new object[] { EventArgs.Empty });

                    var use = Tree.ContextMenu.Items.Where(i => i.Text != null && i.Text.Replace(Helper._NoEntrySign, "").StartsWith(AppResources.DrawAddPoints)).ToList();
                    Assert.Contains(hut.Mark.Name, Assert.Single(use).Text);
                }
                finally
                {
                    TourPlanning.PlanNewTrackCommand.Checked = false;
                    await Until(() => TrackPlanningControl.Instance.MarkEx == null, "the planner closed");
                    RemoveFromMap(hut);
                    ProjectManagerControl.InstanceChange(false);
                }
            });
        }
    }
}
