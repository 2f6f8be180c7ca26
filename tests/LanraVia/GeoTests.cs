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

        // A route of three stations whose first leg of 740 m is cut into legs of at most 300 m:
        // the points put into the first leg lead to the second station, not to the third.
        [Fact]
        public void SubdividedRouteLeadsItsNewPointsToTheNextStation()
        {
            var stations = new List<RouteWaypoint> { new RouteWaypoint { Lat = 49.0, Lon = 8.0 }, new RouteWaypoint { Lat = 49.0, Lon = 8.01 }, new RouteWaypoint { Lat = 49.001, Lon = 8.01 } };
            var track = new Segment(stations);
            track.RecalcTrpIdx2RwpIdx(stations);

            track.SubDivideMaxDist(300);
            track.RecalcTrpIdx2RwpIdx(stations);

            Assert.Equal(5, track.Count);
            Assert.Equal(1, track.GetNextRwpIdx(2));
        }

        // A track from 10:00 to 10:10: a time before it gives its first position, one after it
        // its last.
        [Fact]
        public void PointInTimeOutsideTheTrackIsItsFirstOrLastPosition()
        {
            var track = new Segment();
            track.Add(new Trackpoint { Lat = 49.0, Lon = 8.0, Datetime = new DateTime(2020, 6, 1, 10, 0, 0, DateTimeKind.Utc) });
            track.Add(new Trackpoint { Lat = 49.0, Lon = 8.1, Datetime = new DateTime(2020, 6, 1, 10, 10, 0, DateTimeKind.Utc) });

            Assert.Equal(8.0, track.PointInTimeOnSegment(new DateTime(2020, 6, 1, 9, 55, 0, DateTimeKind.Utc)).Longitude, 6);
            Assert.Equal(8.1, track.PointInTimeOnSegment(new DateTime(2020, 6, 1, 10, 20, 0, DateTimeKind.Utc)).Longitude, 6);
        }
    }
}
