using System;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Geo;
using Xunit;

namespace Tests.LanraVia
{
    public class GeoTests
    {
        // Two areas side by side, overlapping by a tenth of a degree, make one area of both.
        [Fact]
        public void UnionOfTwoAreasCoversBoth()
        {
            var union = new LocationArea(49.2, 8.0, 49.0, 8.3).Union(new LocationArea(49.1, 8.2, 48.9, 8.5));

            Assert.Equal(new[] { 49.2, 48.9, 8.0, 8.5 }, union.Values4);
        }
    }
}
