/*
 * Checks a Proj4 calibration with a UTM zone 32 definition. A WGS84 point is projected to metres
 * and back, and must land within a millionth of a degree of its start.
 */
using LanraVia.Maps.Projection;
using Xunit;

namespace Tests.LanraVia
{
    public class Proj4Tests
    {
        [Fact]
        public void UtmMapProjectsWgs84PointsAndBack()
        {
            var calibration = new CalibrationInfo { CalMode = CalMode.Proj4, ProjParams = "+proj=utm +zone=32 +ellps=WGS84 +datum=WGS84 +units=m +no_defs" };
            var projection = new Proj4(calibration);

            projection.LatLon2XY(48.137154, 11.576124, out var x, out var y);
            var back = projection.XY2LatLon(x, y);

            // Munich, Marienplatz: about 691600 E, 5334750 N in zone 32.
            Assert.InRange(x, 691400, 691800);
            Assert.InRange(y, 5334550, 5334950);
            // Comparing to six decimals allows about a tenth of a metre of drift in the round
            // trip.
            Assert.Equal(48.137154, back.Latitude, 6);
            Assert.Equal(11.576124, back.Longitude, 6);
        }
    }
}
