/*
 * Tests off-road navigation, which routes straight legs between stations. A shaping point flagged
 * RouteWPDontShow is left out. Leg lengths equal CalcDistanceMeter between stations, and live
 * positions become distances to the next station and to the destination.
 */
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using Xunit;

namespace Tests.LanraVia
{
    public class NaviOffroadTests
    {
        static RouteWaypoint Station(double lat, double lon) => new RouteWaypoint { Lat = lat, Lon = lon };

        [Fact]
        public void OffroadRouteGuidesAlongStraightLegsToTheNextStation()
        {
            var a = Station(49.0, 8.0);
            var b = Station(49.0, 8.1);
            var c = Station(49.1, 8.1);
            var shaping = Station(49.05, 8.05);
            shaping.Flags = (int)EnumsConsts.eFlags.RouteWPDontShow;
            var profile = new Profile(OptionFlags.EngineOffroad | OptionFlags.VehicleShortest);

            var navi = new NaviOffroad(new Route { Profile = profile }, new List<RouteWaypoint> { a, shaping, b, c });

            var leg1 = Calculations.CalcDistanceMeter(a.Coordinate, b.Coordinate);
            var leg2 = Calculations.CalcDistanceMeter(b.Coordinate, c.Coordinate);
            Assert.True(navi.Status.ResultOk);
            // Only the stations are routed.
            Assert.Equal(new[] { a, b, c }, navi.ResultDirectons);
            // The route length is the sum of both straight legs. b's TotalMeters is the distance
            // up to b, so it equals leg1.
            Assert.Equal(leg1 + leg2, navi.Status.LengthMeters, 3);
            Assert.Equal(leg1, b.TotalMeters, 3);
            // a to b runs due east along 49° latitude, so the course at a is about 90°.
            Assert.InRange(a.Course, 89, 91);

            // Driving east on the first leg: once past its start, guidance is to b.
            navi.ProcessNewLocation(new Coordinate(49.0, 8.02) { Course = 90, Speed = 36 });
            var here = new Coordinate(49.0, 8.03) { Course = 90, Speed = 36 };
            var status = navi.ProcessNewLocation(here);

            var tob = Calculations.CalcDistanceMeter(here, b.Coordinate);
            Assert.Equal(1, status.NextManeuverIndex);
            Assert.Equal(tob, status.NextDistMeter, 3);
            // The destination distance is what is left of the first leg, 0.07° of longitude to b,
            // plus all of leg2.
            Assert.Equal(tob + leg2, status.DestDistMeter, 3);
            Assert.Equal(eManeuver.CompassGreen, status.Symbol);
            Assert.False(status.Arrived);
        }
    }
}
