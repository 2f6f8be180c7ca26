/*
 * Exports a three-stop route through the TomTom ITN exporter to a temporary file, checks the
 * written lines and reads them back with the ITN reader; a second test shows that a lone waypoint
 * is refused before any file is made.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BelviVo.Export;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Xml;
using LanraVia.Navi.Profiles;
using Xunit;

namespace Tests.BelviVo.Export
{
    public class TomTomItnExportTests
    {
        [Fact]
        public async Task RouteIsWrittenAsItineraryAndReadBack()
        {
            var route = new RouteEx(new Route { Name = "Alps", Info = "", Profile = Profile.CreateOffroadProfile }, null);
            route.AddRouteWp(new RouteWaypoint { Name = "Munich", Lat = 48.13743, Lon = 11.57549 }, false);
            // The pipe is the ITN field separator, so the expected line shows it as a space.
            route.AddRouteWp(new RouteWaypoint { Name = "Garmisch|Partenkirchen", Lat = 47.49209, Lon = 11.09576 }, false);
            route.AddRouteWp(new RouteWaypoint { Name = "Innsbruck", Lat = 47.26921, Lon = 11.40410 }, false);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".itn");
            try
            {
                var exporter = new TomTomItnExporter(new MarksExportParameter { File = file, Format = MarksExportFormat.ITN_TomTom }, null);
                await exporter.Export(new Selection(route), null);

                // Lines read lon|lat|name|flag| with degrees times 100000 (11.57549 becomes
                // 1157549); splitting on CRLF with empty entries removed drops the tail after the
                // last line break.
                var lines = File.ReadAllText(file).TrimStart('\uFEFF').Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                // The first stop is expected with flag 4, the last with 2 and the one between with
                // 0.
                Assert.Equal(new[] { "1157549|4813743|Munich|4|", "1109576|4749209|Garmisch Partenkirchen|0|", "1140410|4726921|Innsbruck|2|" }, lines);

                var reader = new TomTomManager();
                using (var stream = File.OpenRead(file))
                    await reader.ReadItn(stream, file);
                var back = Assert.IsType<RouteEx>(Assert.Single(reader.Marks));
                Assert.Equal(3, back.RWPs.Count);
                Assert.Equal("Innsbruck", back.RWPs[2].Name);
                // Five decimals is what the 1/100000 integers keep.
                Assert.Equal(47.26921, back.RWPs[2].Lat, 5);
                Assert.Equal(11.57549, back.RWPs[0].Lon, 5);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task AnythingButOneRouteIsRefusedBeforeAFileIsMade()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".itn");
            var exporter = new TomTomItnExporter(new MarksExportParameter { File = file, Format = MarksExportFormat.ITN_TomTom }, null);
            var waypoint = new WaypointEx(new Waypoint { Name = "Hut", Lat = 47.4, Lon = 11.1 }, null);

            // ThrowsAsync wants exactly Exception; the file check below shows nothing was written
            // first.
            await Assert.ThrowsAsync<Exception>(() => exporter.Export(new Selection(waypoint), null));
            Assert.False(File.Exists(file));
        }
    }
}
