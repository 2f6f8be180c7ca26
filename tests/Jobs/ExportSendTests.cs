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
    }
}
