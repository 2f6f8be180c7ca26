/*
 * Checks that Filetypes.MatchContent accepts dropped paths only when each one, by its extension,
 * holds the target table's kind of data. GPX and NMEA fit a track list, a map or SVG file does
 * not, and a map fits a map list.
 */
using System.Collections.Generic;
using LanraVia.Files;
using Xunit;
using static LanraVia.Db.EnumsConsts;

namespace Tests.LanraVia
{
    public class FiletypesTests
    {
        [Fact]
        public void DroppedFilesFitATableOnlyWhenEachHoldsItsKindOfData()
        {
            var tracks = new List<eDatatypes> { eDatatypes.Track };
            Assert.True(Filetypes.MatchContent(new[] { "/trips/alps.gpx", "/trips/log.NMEA" }, tracks));
            Assert.False(Filetypes.MatchContent(new[] { "/trips/alps.gpx", "/maps/alps.map" }, tracks));
            Assert.False(Filetypes.MatchContent(new[] { "/symbols/flag.svg" }, tracks));
            Assert.True(Filetypes.MatchContent(new[] { "/maps/alps.map" }, new List<eDatatypes> { eDatatypes.Map }));
        }
    }
}
