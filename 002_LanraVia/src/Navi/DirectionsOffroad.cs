/*
 * Tracks progress along a list of route waypoints by straight-line distance. On each GPS fix it
 * moves an index to the next waypoint and fills the shared NaviStatus with distances, bearing,
 * time estimates, a compass symbol and display texts. The constructor chooses how the index moves
 * and stores that choice as a delegate. Dist2Track searches for the nearest point of a track,
 * while Dist2Route steps from one waypoint to the next. NextCalc runs that delegate before it
 * computes any distance. State carries over between fixes in the status object, and for Dist2Route
 * also in d_meter_last.
 */
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Navi
{
    public class DirectionsOffroad : IDirections
    {
        /// <summary>
        /// Ordered waypoints. Each TotalMeters is subtracted from the route total, so it acts as
        /// the distance already covered when that waypoint is reached.
        /// </summary>
        List<RouteWaypoint> _maneuvers;
        public DirectionsOffroad(List<RouteWaypoint> maneuvers, bool followtrack, double totaldistmeter, NaviStatus status)
        {
            _maneuvers = maneuvers;
            _status = status;
            // The caller's NaviStatus instance is written to here and by every later fix, so the
            // caller sees all updates.
            _status.OffroadNavi = true;
            _status.TotalDistMeter = totaldistmeter;
            if (followtrack)
            {
                _distCalcProc = Dist2Track;
            }
            else
            {
                _distCalcProc = Dist2Route;
            }
        }

        NaviStatus _status;
        /// <summary>
        /// The index is passed by ref so that either strategy can move NextManeuverIndex in place.
        /// </summary>
        delegate void DistCalcDelegate(Coordinate curpos, ref int next_point);
        DistCalcDelegate _distCalcProc;
        /// <summary>
        /// These are fixed values: 50 m is the arrival radius, and false allows Dist2Route to skip
        /// a waypoint that lies behind.
        /// </summary>
        bool Q__Settings__assi_gpsonline__mustreachrwp = false;
        float Q__Settings__assi_gpsonline__arrivalrwp = 50;
        /// <summary>
        /// This is the last distance Dist2Route measured to the next waypoint. MaxValue means there
        /// is no earlier reading, so the first fix after a reset never counts as moving away.
        /// </summary>
        double d_meter_last = double.MaxValue;


        public void NewLocation(Coordinate newlocation)
        {
            // With an empty list there is nothing to navigate to, and the status is left
            // unchanged.
            if (_maneuvers?.Count == 0) return;

            NextCalc(newlocation);

            _status.Autozoom = 15;
            if (_status.Arrived)
            {
                _status.Symbol = eManeuver.Destination;
                _status.SymbolRotation = 0;
            }
            else
            {
                // Subtracting the heading from the bearing turns the symbol toward the next
                // waypoint relative to the direction of travel.
                _status.SymbolRotation = (_status.NextBearingDegree - newlocation.Course);
                var diff = Calculations.CalcAngleBetween(_status.NextBearingDegree, newlocation.Course);
                // A difference of 10 degrees shows green, 30 shows yellow and 120 shows red.
                if (diff < 20)
                    _status.Symbol = eManeuver.CompassGreen;
                else if (diff < 80)
                    _status.Symbol = eManeuver.CompassYellow;
                else
                    _status.Symbol = eManeuver.CompassRed;
            }
            _status.NextInfo1 = Units.ToStringSpeed(newlocation.Speed, false, false);
            _status.NextInfo2 = Units.ToStringDuration(_status.NextSeconds, true);
            _status.NextInfo3 = Units.ToStringDist(_status.NextDistMeter, false, true, false, false);
            // The destination text is hidden when the destination is no farther away than the next
            // waypoint.
            if (_status.DestDistMeter > _status.NextDistMeter)
            {
                _status.DestDistanceText = Units.ToStringDist(_status.DestDistMeter, false, true, false, false);
            }
            else
            {
                _status.DestDistanceText = string.Empty;
            }
            // DestSeconds is 0 at speeds of 1 or below, so the arrival text is cleared while the
            // vehicle is standing still.
            if (_status.DestSeconds > 0)
            {
                var destTime = System.DateTime.Now + System.TimeSpan.FromSeconds(_status.DestSeconds);
                _status.DestArrivalText = string.Format(Localization.AppResources.NaviTextArrival, Units.ToStringDuration(_status.DestSeconds, true), destTime.ToString("HH:mm"));
            }
            else
            {
                _status.DestArrivalText = string.Empty;
            }
            _status.DestArrivalTextShort = Units.ToStringDist(_status.DestDistMeter, false, true, false, false) + " " + Units.ToStringDuration(_status.DestSeconds, true);
        }

        void NextCalc(Coordinate mposcoo)
        {
            // The old index is kept so the code can detect when the strategy has moved past a
            // waypoint.
            int previous_next_point = _status.NextManeuverIndex;
            _distCalcProc(mposcoo, ref _status.NextManeuverIndex);
            _status.NextDistMeter = Calculations.CalcDistanceMeter(mposcoo, _maneuvers[_status.NextManeuverIndex].Coordinate);
            _status.NextBearingDegree = Calculations.CalcCourse(mposcoo, _maneuvers[_status.NextManeuverIndex].Coordinate);
            // Example: a total of 10000 m, with 4000 m covered up to the next waypoint and that
            // waypoint 300 m away, gives 6300 m to go.
            _status.DestDistMeter = _status.TotalDistMeter - _maneuvers[_status.NextManeuverIndex].TotalMeters + _status.NextDistMeter;
            if (mposcoo.Speed > 1)
            {
                // Speed is divided by 3.6, which treats it as km/h. At 36 km/h (10 m/s), 500 m
                // gives 50 s.
                _status.NextSeconds = (int)(_status.NextDistMeter / (mposcoo.Speed / 3.6));
                _status.DestSeconds = (int)(_status.DestDistMeter / (mposcoo.Speed / 3.6));
            }
            else
            {
                _status.NextSeconds = 0;
                _status.DestSeconds = 0;
            }

            if (previous_next_point < _status.NextManeuverIndex)
            {
                // The index has grown, so it is at least 1, and index-1 is the waypoint just
                // passed.
                _status.LastRwpPosPassed = _maneuvers[_status.NextManeuverIndex - 1].Pos;
            }

        }
        void Dist2Track(Coordinate curpos, ref int next_point)
        {
            int iMax = _maneuvers.Count - 1;
            // At the last point the code does no search. Arrived uses the NextDistMeter from the
            // previous fix, because NextCalc only updates it after this call returns.
            if (next_point == iMax)
            {
                _status.Arrived = _status.NextDistMeter < Q__Settings__assi_gpsonline__arrivalrwp;
                return;
            }
            // The search window starts 3 points back and spans 11 points. For an index of 20 the
            // window is 17..27, clipped to the list.
            int from = next_point - 3;
            HelperX.Clip(ref from, 0, iMax);
            int to = from + 10;
            HelperX.Clip(ref to, 0, iMax);

            int nextbest;
            while (true)
            {
                nextbest = -1;
                bool bFoundSomethingclose = false;
                double dmbest = double.MaxValue;
                double dtemp = 0;
                for (int i = from; i <= to; i++)
                {
                    dtemp = Calculations.CalcDistanceMeter(_maneuvers[i].Coordinate, curpos);
                    if (dtemp < dmbest)
                    {
                        dmbest = dtemp;
                        nextbest = i;
                    }

                    if (dtemp < 150)
                        bFoundSomethingclose = true;

                    // Once a point within 150 m has been found, a point over 2000 m away ends the
                    // scan early.
                    if ((bFoundSomethingclose && dtemp > 2000))
                        break;
                }
                // If no point in the window lies within 150 m, the next pass searches the whole
                // list once. After that pass to equals iMax, so the loop ends.
                if (bFoundSomethingclose || to >= iMax)
                    break;
                from = 0;
                to = iMax;
            }
            // The target is set 2 points ahead of the nearest point, so the bearing looks ahead
            // along the track. A nearest point of 22 gives 24.
            next_point = nextbest + 2;
            HelperX.Clip(ref next_point, 0, iMax);
        }

        void Dist2Route(Coordinate curpos, ref int next_point)
        {
            var dmeter_curpos_next_maneuver = Calculations.CalcDistanceMeter(_maneuvers[next_point].Coordinate, curpos);
            bool b_in_maneuver_surroundings = dmeter_curpos_next_maneuver < Q__Settings__assi_gpsonline__arrivalrwp;
            bool b_next_maneuveris_finaldestination = next_point == _maneuvers.Count - 1;

            // The distance has grown compared with the last fix, meaning the vehicle is moving
            // away from the next waypoint.
            var distincreased = dmeter_curpos_next_maneuver > d_meter_last;
            if (!distincreased)
            {
                d_meter_last = dmeter_curpos_next_maneuver;
                if (b_in_maneuver_surroundings && b_next_maneuveris_finaldestination)
                {
                    _status.Arrived = true;
                }
                else if (dmeter_curpos_next_maneuver < 5)
                {
                    next_point += 1;
                    d_meter_last = double.MaxValue;
                }
            }
            else
            {
                // A vehicle that moves away while still within 50 m has passed the waypoint. At
                // the destination the index stays where it is.
                if (b_in_maneuver_surroundings)
                {
                    if (!b_next_maneuveris_finaldestination)
                    {
                        next_point += 1;
                        d_meter_last = double.MaxValue;
                    }
                    return;
                }

                if (!b_next_maneuveris_finaldestination && !Q__Settings__assi_gpsonline__mustreachrwp)
                {
                    int inside = 0;
                    double dLat = _maneuvers[next_point].Coordinate.Latitude, dLong = _maneuvers[next_point].Coordinate.Longitude;
                    var dmeter_curpos_nextnext_maneuver = Calculations.CalcDistancePointLine(_maneuvers[next_point].Coordinate.Latitude, _maneuvers[next_point].Coordinate.Longitude, _maneuvers[next_point + 1].Coordinate.Latitude, _maneuvers[next_point + 1].Coordinate.Longitude, curpos.Latitude, curpos.Longitude, ref inside, ref dLat, ref dLong);
                    // If the vehicle is nearer the segment to the waypoint after next than half
                    // its distance to the next waypoint, and inside is 0, the next waypoint is
                    // skipped.
                    if (inside == 0 && dmeter_curpos_nextnext_maneuver < dmeter_curpos_next_maneuver / 2)
                    {
                        next_point += 1;
                        d_meter_last = double.MaxValue;
                        return;
                    }
                }

                // As a fallback, the whole list is searched for the nearest waypoint, which may
                // move the index backwards.
                double d_meter_best = double.MaxValue;
                for (int mi = 0; mi < _maneuvers.Count; mi++)
                {
                    var m = _maneuvers[mi];
                    var d = Calculations.CalcDistanceMeter(m.Coordinate, curpos);
                    if (d < d_meter_best)
                    {
                        d_meter_best = d;
                        next_point = mi;
                    }
                }
                d_meter_last = double.MaxValue;
            }

        }
    }
}
