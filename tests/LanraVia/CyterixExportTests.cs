/*
 * Marks are written into a vector map file through VectorMap and then read back with a second
 * VectorMap on the same file, to check labels, coordinates, styles, icons and ids. Writing runs
 * CreateNewWithMarkex, then the Add calls, then FinalizeNewMapWithMarkex, before the connection is
 * disposed; reading starts with OpenForRead. Each test works in its own temporary directory, made
 * by the constructor and deleted by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using LanraVia;
using LanraVia.Cyterix;
using LanraVia.Db;
using SQLite;
using Xunit;

namespace Tests.LanraVia
{
    public class CyterixExportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the Guid gives every test a directory of
        /// its own.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cyterix-export-" + Guid.NewGuid().ToString("N"));

        public CyterixExportTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // A failing delete is ignored so that cleanup cannot fail a test that passed.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        [Fact]
        public void MarksBecomeAVectorMapDrawnInTheirOwnStyle()
        {
            var file = Path.Combine(_dir, "marks.cyterix");
            var red = HelperX.Argb2Color(255, 255, 0, 0);
            // Flagstyle 2: without labels.
            var hut = new Waypoint { Name = "Hut", Lat = 47.5, Lon = 11.1, Symbol = "hut", Flagstyle = 2 };
            var tour = new TrackEx(new Track { Name = "Tour", Color1 = red, Size1 = 300, Color2 = -1, Flagstyle = 2 }, null);
            tour.Track.AddPoint(new Trackpoint { Lat = 47.5, Lon = 11.1 });
            tour.Track.AddPoint(new Trackpoint { Lat = 47.51, Lon = 11.12 });
            tour.Track.AddPoint(new Trackpoint { Lat = 47.52, Lon = 11.1 });

            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.CreateNewWithMarkex(new MapItem { Name = "marks", Info = "", Source = "QV", Flags = 1, Datetime = DateTime.UtcNow, Layer = 99, Url = "marks.cyterix" });
                // The bytes handed in here as the hut's icon are expected back unchanged from the
                // theme below.
                vm.AddWaypoint(hut, new byte[] { 1, 2, 3 }, 5);
                vm.AddMarkex(tour, 0);
                // The map is finalized while this connection is still open; the check below reads
                // the same file through a new connection.
                vm.FinalizeNewMapWithMarkex((m, s, p) => true);
            }

            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.OpenForRead();
                var poi = vm.GetPoisByLabel("Hut").Single();
                // Lat is compared as a float, so only four decimals are checked.
                Assert.Equal(47.5f, poi.Lat, 4);
                var line = vm.GetLinesByLabel("Tour").Single();
                Assert.Equal(3, line.LatLons.Count);

                // The theme is built from the styles stored in the file, then the stored render
                // theme of the map named "marks" is picked.
                var theme = new RenderThemeEx(vm.GetAllStyles());
                theme.SetRenderTheme(vm.GetRenderTheme("marks", true));
                var style = Assert.Single(theme.GetStyleRender(line).Styles);
                Assert.Equal(red, style.Color);
                // The tour's Size1 of 300 is expected to be drawn at a size of 3 × 2.8.
                Assert.Equal(3 * 2.8f, style.Size, 3);
                Assert.Equal(new byte[] { 1, 2, 3 }, theme.GetStyleIconPoi(poi));
            }
        }

        // A map of a hut and a tour, extended by an inn: the inn takes an id that the tour's line
        // does not hold.
        [Fact]
        public void MarksAddedToAnExistingMapTakeIdsNoLineHas()
        {
            var file = Path.Combine(_dir, "extend.cyterix");
            var map = new MapItem { Name = "extend", Info = "", Source = "QV", Flags = 1, Datetime = DateTime.UtcNow, Layer = 99, Url = "extend.cyterix" };
            var tour = new TrackEx(new Track { Name = "Tour", Color1 = -1, Color2 = -1, Flagstyle = 2 }, null);
            tour.Track.AddPoint(new Trackpoint { Lat = 47.5, Lon = 11.1 });
            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.CreateNewWithMarkex(map);
                vm.AddWaypoint(new Waypoint { Name = "Hut", Lat = 47.5, Lon = 11.1, Symbol = "hut", Flagstyle = 2 }, new byte[] { 1 });
                vm.AddMarkex(tour);
                vm.FinalizeNewMapWithMarkex((m, s, p) => true);
            }

            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                // With false the existing file is extended: the Tour line written before is still
                // found below.
                vm.CreateNewWithMarkex(map, false);
                vm.AddWaypoint(new Waypoint { Name = "Inn", Lat = 47.6, Lon = 11.2, Symbol = "hut", Flagstyle = 2 }, new byte[] { 1 });
            }

            using (var vm = new VectorMap(new SQLiteConnectionEx(file)))
            {
                vm.OpenForRead();
                // Equal ids here would mean the inn took an id the tour's line already holds.
                Assert.NotEqual(vm.GetLinesByLabel("Tour").Single().Id, vm.GetPoisByLabel("Inn").Single().Id);
            }
        }
    }
}
