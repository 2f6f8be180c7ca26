/*
 * Tests the NMEA importer and sentence parser on standard GGA, RMC and GSA sentences. A log
 * becomes a named track holding only valid fixes. Single sentences report their type and fix
 * state.
 */
using System;
using System.IO;
using System.Text;
using LanraVia.Geo;
using LanraVia.Gps;
using Xunit;

namespace Tests.LanraVia
{
    public class NmeaTests
    {
        const string Log =
            "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47\r\n" +
            "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A\r\n" +
            "$GPRMC,123520,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*00\r\n" +
            "$GPRMC,123521,V,,,,,,,230394,,*38\r\n";

        [Fact]
        public void NmeaLogBecomesATrackOfItsValidPositions()
        {
            var track = NMEA.Import(new MemoryStream(Encoding.ASCII.GetBytes(Log)), "drive");

            Assert.Equal("drive", track.Mark.Name);
            // The line with a wrong checksum and the one without a fix give no point.
            var point = Assert.Single(track.Track.GetList());
            // 4807.038,N is 48° plus 7.038 minutes, giving 48.1173. 01131.000,E is 11 + 31/60,
            // giving 11.516667.
            Assert.Equal(48.1173, point.Lat, 4);
            Assert.Equal(11.516667, point.Lon, 5);
            Assert.Equal(545.4, point.Alt, 3);
            // RMC speed is in knots (22.4), and the point holds it times 1.852, in km/h.
            Assert.Equal(22.4 * 1.852, point.Speed, 3);
            Assert.Equal(84.4, point.Course, 3);
            // Date 230394 and time 123519 give 23 March 1994, 12:35:19 UTC. The altitude 545.4
            // comes from the GGA line with the same time.
            Assert.Equal(new DateTime(1994, 3, 23, 12, 35, 19, DateTimeKind.Utc), point.Datetime.ToUniversalTime());
        }

        [Fact]
        public void ReceiverReportsAFixBeforeAPosition()
        {
            var c = new Coordinate();

            Assert.True(NMEA.IsNmea("$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39"));
            Assert.False(NMEA.IsNmea("hello"));
            Assert.Equal(NMEA.eStatus.GpsFix, NMEA.ParseCoo(c, "$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39", out var sentence, true));
            Assert.Equal("GSA", sentence);
            // The 3 after A in the GSA sentence is its fix mode, read as Fix3D.
            Assert.Equal(Fix.Fix3D, c.More.Fix);
            Assert.Equal(NMEA.eStatus.NoFix, NMEA.ParseCoo(c, "$GPRMC,123521,V,,,,,,,230394,,*38", out _, true));
        }
    }
}
