/*
 * Builds offroad routes by joining waypoints with straight legs instead of using a road network.
 * CalcRoute runs from the constructor and again from CalcRouteAsync. It picks either every
 * waypoint or only stations, stamps each with its position, outgoing course and running distance,
 * and fills a new status with length and summary. ResultTrack lazily builds a Segment from those
 * waypoints through AddOrthodrome. During guidance, the first location creates a DirectionsOffroad
 * that shares the current status object and is then fed each fix. Roadbook profiles also
 * accumulate travelled distance. Because CalcRoute replaces _status and clears _directions,
 * guidance after a recalculation starts with a fresh helper and status.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using LanraVia.Localization;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System;

namespace LanraVia.Navi
{
    public class NaviOffroad : INavi, IDisposable
    {
        List<RouteWaypoint> _resultDirectons;
        Segment _resultTrack;
        /// <summary>
        /// Created on the first location after each calculation, bound to the status object current
        /// at that moment.
        /// </summary>
        IDirections _directions;
        IDirections _dirsRb;
        Action<NaviStatus> _action;
        bool _followtrack;
        bool _roadbook;
        /// <summary>
        /// Route length from the last calculation, passed on to DirectionsOffroad.
        /// </summary>
        double _totaldistmeter;
        /// <summary>
        /// Last fix seen by roadbook tracking. While its Latitude is zero, no distance is added for
        /// the next fix.
        /// </summary>
        Coordinate _prevLocation = new Coordinate();
        NaviStatus _status = new NaviStatus();
        readonly Segments _results;

        /// <summary>
        /// Calculates at once, so waypoints, status and length are ready before any location
        /// arrives. Follow-track and roadbook modes come from the route's Profile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaviOffroad(Route route, List<RouteWaypoint> rwps)
        {
            CalcRoute(rwps, route.Profile);
        }

        public Action<NaviStatus> StatusAction
        {
            get { return _action; }
            set { _action = value; }
        }

        public NaviStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Runs a complete calculation synchronously and returns the results through the ref
        /// parameters. The constructor already calculates once, and CalcRouteAsync runs CalcRoute
        /// again on the same list. Result returns at once because CalcRouteAsync contains no await.
        /// The summary is cleared, and the caller's profile has QuickCalc reset to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void QuickCalc(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress, ref NaviStatus status, ref List<RouteWaypoint> resultdirectons, ref Segment resulttrack)
        {
            var no = new NaviOffroad(new Route { Profile = profile }, rwps);
            status = no.CalcRouteAsync(rwps, profile, progress).Result;
            resultdirectons = no.ResultDirectons;
            resulttrack = no.ResultTrack;
            status.ResultSummary = "";
            profile.QuickCalc = false;
        }

        public OptionFlags Engine
        {
            get { return OptionFlags.EngineOffroad; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Profile> GetSupportedProfiles()
        {
            // Offers a single profile: the offroad engine combined with the shortest-vehicle flag.
            return new List<Profile>
            {
                new Profile(Engine | OptionFlags.EngineOffroad | OptionFlags.VehicleShortest),
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<MoreOptionFlags> GetSupportedOptions(Profile profile)
        {
            return new List<MoreOptionFlags>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<NaviStatus> CalcRouteAsync(List<RouteWaypoint> rwps, Profile profile, ReportProgressDelegate progress)
        {
            CalcRoute(rwps, profile);
            return _status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalcRoute(List<RouteWaypoint> rwps, Profile profile)
        {
            // Uses a new status object on each run. Clearing _resultTrack and _directions forces
            // both to be rebuilt from the new waypoints on next use.
            _status = new NaviStatus { ResultOk = false, ResultSummary = "" };
            _resultTrack = null;
            _directions = null;
            _followtrack = profile.HasOption(MoreOptionFlags.TempFollowTrack);
            _roadbook = profile.IsRoadbook;

            // In follow-track or roadbook mode, the caller's list object is used directly, so the
            // property writes below land on the caller's waypoints.
            if (_followtrack || _roadbook)
            {
                _resultDirectons = rwps;
            }
            else
            {
                _resultDirectons = RouteEx.JustStations(rwps);
            }

            // Every leg is a straight line, so each waypoint gets the Straight maneuver.
            foreach (var r in _resultDirectons)
            {
                r.ManeuverType = eManeuver.Straight;
            }

            if (_resultDirectons.Count == 0)
            {
                _status.ResultSummary = AppResources.TextEmpty;
            }
            else
            {
                double totaldist = 0;

                // Example: waypoints A, B and C with legs of 100 m and 250 m give A Pos 1, course
                // A to B, total 0. B gets Pos 2, course B to C, total 100. C gets Pos 3, course 0,
                // total 350.
                for (int i = 0; i < _resultDirectons.Count; i++)
                {
                    string info = null;
                    double course = 0;
                    double meters = 0;

                    // The last waypoint has no outgoing leg, so its course stays 0. The first has
                    // no incoming leg, so its meters stay 0.
                    if (i < _resultDirectons.Count - 1)
                    {
                        course = Calculations.CalcCourse(_resultDirectons[i].Coordinate, _resultDirectons[i + 1].Coordinate);
                    }
                    if (i > 0)
                    {
                        meters = Calculations.CalcDistanceMeter(_resultDirectons[i - 1].Coordinate, _resultDirectons[i].Coordinate);
                    }

                    totaldist += meters;
                    _resultDirectons[i].Pos = i + 1;
                    // Info is always null here, which clears any earlier text on the waypoint.
                    _resultDirectons[i].Info = info;
                    _resultDirectons[i].Course = course;
                    _resultDirectons[i].TotalMeters = totaldist;
                }

                _totaldistmeter = totaldist;
                _status.LengthMeters = totaldist;
                _status.CountPoints = _resultDirectons.Count;
                // Duration is not estimated and stays 0.
                _status.DurationSeconds = 0;

                // A single waypoint gets a record-count summary from DbHelper. Two or more show
                // total length and point count.
                if (_resultDirectons.Count == 1)
                {
                    _status.ResultSummary = DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, _resultDirectons.Count);
                }
                else
                {
                    _status.ResultSummary = $"{AppResources.TextLength} {Units.ToStringDist(_status.LengthMeters, false, false, false, false)},  RWPs {_status.CountPoints}";
                }
            }

            // ResultOk ends up true even for an empty list, where the summary carries TextEmpty.
            _status.ResultOk = true;

            // When CalcRoute runs from the constructor, StatusAction cannot have been set yet, so
            // no callback fires then.
            _action?.Invoke(_status);
        }

        public List<RouteWaypoint> ResultDirectons
        {
            get { return _resultDirectons; }
            set { _resultDirectons = value; }
        }

        public Segment ResultTrack
        {
            get
            {
                // Built once per calculation. With no waypoints, an empty Segment is cached and
                // returned.
                if (_resultTrack == null)
                {
                    _resultTrack = new Segment();

                    if (_resultDirectons != null)
                    {
                        foreach (var rw in _resultDirectons)
                        {
                            _resultTrack.AddOrthodrome(rw);
                        }
                    }
                }

                return _resultTrack;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaviStatus ProcessNewLocation(Coordinate newlocation)
        {
            // The helper receives the current waypoints, the follow-track flag, the total length
            // and _status itself, which is the same object returned below.
            if (_directions == null)
            {
                _directions = new DirectionsOffroad(ResultDirectons, _followtrack, _totaldistmeter, _status);
            }

            _directions.NewLocation(newlocation);

            // Roadbook updates run after the directions update, so for roadbook profiles the
            // fields set there take precedence over anything the helper wrote.
            if (_roadbook)
            {
                RoadbookNewLocation(newlocation);
            }

            return _status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewLocation(Coordinate newlocation, Action<NaviStatus> locationaction)
        {
            // Follows the same sequence as ProcessNewLocation, but delivers the status to
            // locationaction, which must not be null.
            if (_directions == null)
            {
                _directions = new DirectionsOffroad(ResultDirectons, _followtrack, _totaldistmeter, _status);
            }

            _directions.NewLocation(newlocation);

            if (_roadbook)
            {
                RoadbookNewLocation(newlocation);
            }

            locationaction(_status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RoadbookNewLocation(Coordinate newlocation)
        {
            // Skips adding distance for the first fix. Example: three fixes 50 m and then 30 m
            // apart leave DistanceTravelledRoadbookMeter at 80, starting from the status's initial
            // value of zero.
            if (_prevLocation.Latitude != 0)
            {
                double dist = Calculations.CalcDistanceMeter(_prevLocation, newlocation);
                _status.DistanceTravelledRoadbookMeter += dist;
            }

            _prevLocation = newlocation;

            _status.SymbolRotation = newlocation.Course;
            _status.Symbol = eManeuver.CompassGrey;
            _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed, false, false);
            _status.NextInfo2 = $"{Units.ToStringDist00(_status.DistanceTravelledRoadbookMeter)}{Units.DistText}";
            _status.NextInfo3 = Units.ToStringCourse(newlocation.Course);
            // Prefixes whatever NextDirectionText currently holds with "next", then appends the
            // altitude text.
            _status.NextDirectionText = "next " + _status.NextDirectionText + ",  alt " + Units.ToStringAlt(newlocation.Altitude, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAlternativeRoute(int index)
        {
        }

        public Segments AlternativeSegments
        {
            get { return _results; }
        }
    }
}
