/*
 * Round-trips marks through a throwaway SQLite marks file. Each test opens a ViewModel on a fresh
 * temp path, writes waypoints and tracks, and checks what the same or a reopened ViewModel
 * returns. xUnit builds a new instance per test, so Dispose removes each test's file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;
using SQLite;
using Xunit;

namespace Tests.LanraVia
{
    public class MarksDatabaseTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test instance a file of its own.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "marks_" + Guid.NewGuid().ToString("N") + ".qvf");

        private ViewModel Open()
        {
            return new ViewModel(new SQLiteConnectionEx(_path), _path, Path.GetFileNameWithoutExtension(_path), EnumsConsts.eDatatypes.None);
        }

        public void Dispose()
        {
            if (File.Exists(_path))
                File.Delete(_path);
        }

        [Fact]
        public async Task WaypointAndTrackSavedThroughTheirWrappersAreReadBack()
        {
            var vm = Open();
            var wpex = DbHelper.NewMarkEx(new Waypoint { Name = "Hut", IdCat = vm.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 47.25, Lon = 11.4, Alt = 1800 }, vm);
            await wpex.Save(true);
            var trex = new TrackEx(new Track { Name = "Walk", IdCat = vm.GetOrCreateCategorieId(typeof(Track)) }, vm);
            // The points are 0.001° apart in latitude, and only the first passes true. The last
            // lies at 47.252, which the reopened track reads back at index 2.
            for (int i = 0; i < 3; i++)
                trex.AppendPoint(new Coordinate(47.25 + i * 0.001, 11.4), i == 0, 0);
            await trex.Save(true);
            // Disposing before reopening makes the second ViewModel see only what reached the
            // file.
            vm.Dispose();

            var reopened = Open();
            Assert.False(reopened.CantUse, reopened.CantUseReason);
            var wp = Assert.Single(reopened.GetWaypoints());
            Assert.Equal("Hut", wp.Name);
            Assert.Equal(1800, wp.Coordinate.Altitude);
            Assert.Equal("Huts", reopened.GetCategorie(wp.IdCat).Name);
            var track = new TrackEx(Assert.Single(reopened.GetTracks()), reopened);
            Assert.Equal(3, track.Track.CountPoints);
            Assert.Equal(47.252, track.Track.GetPoint(2).Lat, 6);
            reopened.Dispose();
        }

        [Fact]
        public void DeletedMarkGoesToTheTrashAndComesBackUntilDeletedForGood()
        {
            var vm = Open();
            var wp = new Waypoint { Name = "Spring", IdCat = vm.GetOrCreateCategorieId("Water", EnumsConsts.eDatatypes.Waypoint) };
            vm.SaveMark(wp);
            var selection = new Selection(new WaypointEx(wp, vm));

            // DeleteMode.Delete hides the waypoint but keeps it restorable. Force later removes it
            // entirely, so GetMark returns null.
            selection.Delete(DeleteMode.Delete);
            Assert.Empty(vm.GetWaypoints());
            selection.Restore();
            Assert.Single(vm.GetWaypoints());

            selection.Delete(DeleteMode.Force);
            Assert.Empty(vm.GetWaypoints());
            Assert.Null(vm.GetMark(wp.Id, EnumsConsts.eDatatypes.Waypoint));
            vm.Dispose();
        }
    }
}
