/*
 * Checks coordinate formatting and parsing. Each selectable system must read back its own output
 * to within 2 m of the start point. Free search text must parse only when it reads as a
 * coordinate; hemisphere letters and comma decimals are accepted.
 */
using LanraVia.Geo;
using Xunit;

namespace Tests.LanraVia
{
    public class CoordinatesystemsTests
    {
        [Theory]
        [InlineData(Units.eCoordinatesystem.DDDDD)]
        [InlineData(Units.eCoordinatesystem.DDMMSS)]
        [InlineData(Units.eCoordinatesystem.UTM)]
        [InlineData(Units.eCoordinatesystem.MGRS)]
        [InlineData(Units.eCoordinatesystem.GaussKrueger3)]
        public void ShownCoordinateReadsBackToTheSamePlace(Units.eCoordinatesystem system)
        {
            var marienplatz = new Coordinate(48.137433, 11.575491);
            // Init switches a shared static display system, so the finally block restores DDMMM
            // for whatever runs next.
            Coordinatesystems.Init(system);
            try
            {
                var text = Units.ToStringCoo(marienplatz);
                Assert.True(Coordinatesystems.TryParse(text, out Coordinate back), text);
                Assert.True(Calculations.CalcDistanceMeter(marienplatz, back) < 2, text);
            }
            finally
            {
                Coordinatesystems.Init(Units.eCoordinatesystem.DDMMM);
            }
        }

        [Fact]
        public void SearchTextIsACoordinateOnlyWhenItReadsAsOne()
        {
            // S and E set the signs, so 33° 54.000' south becomes -33.9.
            Assert.True(Coordinatesystems.TryParse("S 33° 54.000' E 151° 12.000'", out Coordinate sydney));
            Assert.Equal(-33.9, sydney.Latitude, 6);
            Assert.Equal(151.2, sydney.Longitude, 6);
            Assert.True(Coordinatesystems.TryParse("48,1234 11,5678", out Coordinate decimalcommas));
            Assert.Equal(11.5678, decimalcommas.Longitude, 6);
            Assert.False(Coordinatesystems.TryParse("Berlin", out _));
            // A first value of 95 lies beyond any latitude, so the text has a coordinate's shape
            // but still fails to parse.
            Assert.False(Coordinatesystems.TryParse("95.0 11.0", out _));
        }
    }
}
