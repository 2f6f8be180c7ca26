/*
 * Checks GpxManager both ways: a waypoint and a track exported to a memory stream and read back
 * keep their names, positions, heights and times, and GPX text read from a stream yields route and
 * track marks. Each read is awaited, and Error must be null before Marks is inspected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Xml;
using Xunit;

namespace Tests.LanraVia
{
    public class GpxManagerTests
    {
        [Fact]
        public async Task WaypointAndTrackWrittenAsGpxReadBack()
        {
            var summit = new Waypoint { Name = "Summit", Info = "cross", Lat = 47.421129, Lon = 10.985281, Alt = 2962, Datetime = new DateTime(2024, 7, 1, 8, 30, 0, DateTimeKind.Utc) };
            var ascent = new TrackEx(new Track { Name = "Ascent", Info = "" }, null);
            ascent.Track.AddPoint(new Trackpoint { Lat = 47.40, Lon = 10.98, Alt = 1500, Datetime = new DateTime(2024, 7, 1, 5, 0, 0, DateTimeKind.Utc), Fp = true });
            ascent.Track.AddPoint(new Trackpoint { Lat = 47.41, Lon = 10.99, Alt = 2100, Datetime = new DateTime(2024, 7, 1, 6, 0, 0, DateTimeKind.Utc) });

            using var stream = new MemoryStream();
            // Export takes the waypoint and the track, each wrapped as an IMarkEx, and returns how
            // many marks it wrote; here that is both of them.
            var written = new GpxManager().Export(stream, new List<IMarkEx> { new WaypointEx(summit, null), ascent }, "tests", false);
            Assert.Equal(2, written);

            // Export leaves the stream at its end, so without this rewind Read would start past
            // the written GPX and find nothing to parse.
            stream.Position = 0;
            var reader = new GpxManager();
            await reader.Read(stream);
            Assert.Null(reader.Error);
            Assert.Equal(2, reader.Marks.Count);

            var wp = (Waypoint)reader.Marks.OfType<WaypointEx>().Single().Mark;
            Assert.Equal("Summit", wp.Name);
            Assert.Equal("cross", wp.Info);
            Assert.Equal(47.421129, wp.Lat, 6);
            Assert.Equal(10.985281, wp.Lon, 6);
            Assert.Equal(2962, wp.Alt, 3);
            // The read-back time is compared after ToUniversalTime, so the check holds whatever
            // DateTimeKind the reader gives the value.
            Assert.Equal(summit.Datetime, wp.Datetime.ToUniversalTime());

            var track = reader.Marks.OfType<TrackEx>().Single();
            Assert.Equal("Ascent", track.Mark.Name);
            // The track holds segments, and each segment is a sequence of points; flattening them
            // yields the two points in written order, checked by their heights, 1500 then 2100.
            var points = track.Track.SelectMany(s => s).Cast<Trackpoint>().ToList();
            Assert.Equal(new[] { 1500.0, 2100.0 }, points.Select(p => p.Alt));
            Assert.Equal(47.41, points[1].Lat, 6);
            Assert.Equal(new DateTime(2024, 7, 1, 6, 0, 0, DateTimeKind.Utc), points[1].Datetime.ToUniversalTime());
        }

        [Fact]
        public async Task RouteReadFromGpxGetsTheOffroadProfile()
        {
            const string gpx = "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"tests\" xmlns=\"http://www.topografix.com/GPX/1/1\">"
                + "<rte><name>Hut tour</name><rtept lat=\"47.40\" lon=\"10.98\"><name>Start</name></rtept>"
                + "<rtept lat=\"47.42\" lon=\"10.99\"><name>Hut</name></rtept></rte></gpx>";
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(gpx));
            var reader = new GpxManager();
            await reader.Read(stream);

            Assert.Null(reader.Error);
            var route = reader.Marks.OfType<RouteEx>().Single();
            Assert.Equal("Hut tour", route.Mark.Name);
            Assert.NotNull(route.Profile);
            // Only route points with a name are compared, so any unnamed entries in RWPs stay out
            // of the check.
            Assert.Equal(new[] { "Start", "Hut" }, route.RWPs.Where(r => !string.IsNullOrEmpty(r.Name)).Select(r => r.Name));
        }

        [Theory]
        [InlineData("1.0", "http://www.topografix.com/GPX/1/0")]
        [InlineData("1.1", "http://www.topografix.com/GPX/1/1")]
        public async Task RouteWithNoPointsLeavesTheFollowingTrackImported(string version, string ns)
        {
            // The empty rte comes before the trk, so the track is found only if reading carries on
            // past a route that has no rtept.
            var gpx = $"<?xml version=\"1.0\"?><gpx version=\"{version}\" creator=\"tests\" xmlns=\"{ns}\">"
                + "<rte><name>Empty</name></rte><trk><name>Walk</name><trkseg><trkpt lat=\"47.40\" lon=\"10.98\"/>"
                + "<trkpt lat=\"47.41\" lon=\"10.99\"/></trkseg></trk></gpx>";
            var reader = new GpxManager();
            await reader.Read(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(gpx)));

            Assert.Null(reader.Error);
            Assert.Equal("Empty", reader.Marks.OfType<RouteEx>().Single().Mark.Name);
            Assert.Equal("Walk", reader.Marks.OfType<TrackEx>().Single().Mark.Name);
        }
    }
}
