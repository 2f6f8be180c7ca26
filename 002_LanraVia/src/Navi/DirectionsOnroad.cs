/*
 * Tracks a moving position along a precomputed road route and writes turn-by-turn guidance into a
 * shared NaviStatus. The constructor prepares the track's cumulative distances, times and
 * trackpoint-to-maneuver mapping, and seeds the route totals. Each NewLocation call runs NextCalc,
 * which first snaps the position onto the track through dist2track_nav and then picks the upcoming
 * maneuver and the remaining distances and times. NewLocation then builds a spoken instruction
 * through SetAnweisungSpeech and Translate, checks whether an automatic recalculation is due, and
 * sets autozoom, display texts and the maneuver symbol. The last recalculation time and point are
 * static, so every instance shares them.
 */
using LanraVia.Localization;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanraVia.Navi
{
    /// <summary>
    /// Keeps the route geometry, the maneuver list and the NaviStatus together, and updates the
    /// status on every position fix.
    /// </summary>
    public class DirectionsOnroad : IDirections
    {
        /// <summary>
        /// Route points in driving order; each carries Lat, Lon, Course, and cumulative TotalMeters
        /// and TotalSeconds from the start, and NaviStatus.NextTrpIndex indexes into it.
        /// </summary>
        Segment _track;
        /// <summary>
        /// The last entry's TotalMeters and TotalSeconds are taken as the whole route's totals.
        /// </summary>
        List<RouteWaypoint> _maneuvers;
        NaviStatus _status;
        /// <summary>
        /// True only when the last track point has positive TotalSeconds; without it DestSeconds is
        /// always 0.
        /// </summary>
        bool _hasTime;
        int _minLevel;
        /// <summary>
        /// Off-route tolerance in meters, used three ways: to accept a point as near the track, to
        /// declare the route lost, and as the minimum movement before an automatic recalculation.
        /// </summary>
        float Q__Settings__assi_gpsonline__offroutemeter = 30f;
        /// <summary>
        /// Maneuver at NaviStatus.NextManeuverIndex; null until the first NextCalc, which
        /// NewLocation depends on to fill the direction text.
        /// </summary>
        RouteWaypoint _currentManeuver;
        /// <summary>
        /// Maneuver index at which the autozoom area width was last set; the width is cleared once
        /// a later maneuver is reached.
        /// </summary>
        int autozoommanoeverindex;
        /// <summary>
        /// Static, so the recalculation throttle holds across route instances.
        /// </summary>
        static DateTime _lastRecalcTime = default(DateTime);
        static Coordinate _lastRecalcPoint = new Coordinate();
        
        /// <summary>
        /// Road-abbreviation replacements, split from the resource text on first use.
        /// </summary>
        string[] _translate;

        /// <summary>
        /// Prepares the track once, so that NextCalc can read cumulative meters and seconds and
        /// find maneuvers through GetNextRwpIdx. Also clears the off-road flag on the shared
        /// status. A null or empty maneuver list leaves TotalDistMeter and TotalSeconds unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DirectionsOnroad(Segment track, List<RouteWaypoint> maneuvers, NaviStatus status)
        {
            _maneuvers = maneuvers;
            _track = track;
            _track.RecalcDistanceCourse();
            _track.RecalcTimes(_maneuvers);
            _track.RecalcTrpIdx2RwpIdx(_maneuvers);
            _status = status;
            _status.OffroadNavi = false;
            // On an empty track LastOrDefault gives null, the lifted comparison is false, and time
            // estimates stay off.
            _hasTime = _track.LastOrDefault()?.TotalSeconds > 0;
            if (_maneuvers?.Count > 0)
            {
                _status.TotalDistMeter = _maneuvers[_maneuvers.Count - 1].TotalMeters;
                _status.TotalSeconds = _maneuvers[_maneuvers.Count - 1].TotalSeconds;
            }
        }

        /// <summary>
        /// Per-fix entry point. The order matters: NextCalc sets NextTrpIndex, the current maneuver
        /// and the distances that speech, zoom and texts read afterwards. An empty track returns
        /// before any status is touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void NewLocation( Coordinate newlocation)
        {
            if (_track.Count == 0) return;

            this.NextCalc(newlocation);

            // Stores the snapped track index on the fix itself.
            newlocation.More.Pos = _status.NextTrpIndex;
            if (!_status.DontTalk)
            {
                // Speed is passed as km/h, matching the division by 3.6 in NextCalc.
                SetAnweisungSpeech((float)newlocation.Speed);
            }

            CheckNeedImmidiateAutoRecalc(newlocation);

            
            // Lowest allowed zoom depends on the remaining route length and is capped at 18.
            _status.MinAutozoom = TileLevel.GetTileLevelMeter(_status.DestDistMeter);
            
            if (_status.MinAutozoom > 18)
            {
                _status.MinAutozoom = 18;
            }

            double spd = newlocation.Speed;
            // Close to a maneuver (under 10 s) or at the first track point, zoom in tightly: 18
            // below 50 km/h, otherwise 17. Elsewhere zoom follows speed, e.g. 45 km/h gives 16 and
            // 120 km/h gives 14.
            if (_status.NextSeconds < 10 || _status.NextTrpIndex == 0)
            {
                _status.Autozoom = spd < 50 ? 18 : 17;
            }
            else
            {
                _status.Autozoom = spd < 10 ? 18 : spd < 30 ? 17 : spd < 60 ? 16 : spd < 110 ? 15 : spd < 190 ? 14 : 13;
            }

            // The speed-based zoom is raised to at least MinAutozoom.
            if (_status.Autozoom < _status.MinAutozoom)
            {
                _status.Autozoom = _status.MinAutozoom;
            }

            // The area width is set once per approach, e.g. 60 m to go gives max(120, 150) = 150,
            // and 100 m gives 200. It is cleared after moving on to a later maneuver above 5 km/h,
            // or when the route is lost.
            if (_status.NextSeconds < 10)
            {
                if (_status.AutozoomAreaWidth == 0)
                {
                    _status.AutozoomAreaWidth = Math.Max(_status.NextDistMeter * 2, 150);
                    autozoommanoeverindex = _status.NextManeuverIndex;
                }
            }
            else if ((newlocation.Speed > 5 && _status.NextManeuverIndex > autozoommanoeverindex) || _status.LostRoute)
            {
                _status.AutozoomAreaWidth = 0;
            }


            _status.RoundaboutExit = _maneuvers[_status.NextManeuverIndex].ManeuverRoundaboutExit;
            _status.NextDirectionText = _currentManeuver.Info;
            _status.NextInfo1 = Geo.Units.ToStringSpeed(newlocation.Speed, false, false);
            _status.NextInfo2 = Geo.Units.ToStringDuration(_status.NextSeconds, true);
            _status.NextInfo3 = Geo.Units.ToStringDist(_status.NextDistMeter, false, true, false, false);

            // The destination distance text appears only when the destination is farther away than
            // the next maneuver.
            if (_status.DestDistMeter > _status.NextDistMeter)
                _status.DestDistanceText =  Geo.Units.ToStringDist(_status.DestDistMeter, false, true, false, false);
            else
                _status.DestDistanceText = string.Empty ;

            // Replacing "{0} " with "{0}\n" puts the duration and the arrival clock time on
            // separate lines. The clock time is now plus DestSeconds, formatted as HH:mm.
            if (_status.DestSeconds > 0)
            {
                var ArriveDateTime = DateTime.Now + TimeSpan.FromSeconds(_status.DestSeconds);
                _status.DestArrivalText = string.Format(AppResources.NaviTextArrival.Replace("{0} ", "{0}\n"), Geo.Units.ToStringDuration(_status.DestSeconds, true), ArriveDateTime.ToString("HH:mm"));
            }
            else
                _status.DestArrivalText =  string.Empty ;
            _status.DestArrivalTextShort = Geo.Units.ToStringDist(_status.DestDistMeter, false, true, false, false) + " " + Geo.Units.ToStringDuration(_status.DestSeconds, true);

            // Before the first maneuver a grey compass points toward it relative to the heading,
            // e.g. bearing 90 with course 30 gives a rotation of 60.
            if (_status.NextManeuverIndex == 0)
            {
                _status.Symbol = eManeuver.CompassGrey;
                _status.SymbolRotation = Geo.Calculations.CalcCourse(newlocation, _maneuvers[0].Coordinate) - newlocation.Course;
            }
            else
            {
                _status.Symbol = _currentManeuver.ManeuverType;
                _status.SymbolRotation = 0;
            }
        }


        /// <summary>
        /// Raises NeedImmidiateRecalc at most once per throttle window, and only while the route is
        /// lost. The flag is cleared first, so it lasts for a single fix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckNeedImmidiateAutoRecalc(Coordinate pos)
        {
            _status.NeedImmidiateRecalc = false;
            try
            {
                if (!_status.LostRoute) return;
                var t = (DateTime.Now - _lastRecalcTime).TotalSeconds;
                var dist = Calculations.CalcDistanceMeter(pos, _lastRecalcPoint);
                // Average speed since the last recalculation, in m/s times 3.6 = km/h. For
                // example, 50 m in 10 s gives 18 km/h, which passes all three checks below.
                var speed = t == 0 ? 0 : dist / t * 3.6;

                // A recalculation is skipped when nearly stationary (under 3 km/h) for less than
                // 120 s, when less than 6 s have passed, or when the position has moved less than
                // the off-route tolerance.
                if (speed < 3 && t < 120) return;
                if (t < 6) return;
                if (dist < this.Q__Settings__assi_gpsonline__offroutemeter) return;
                

                _status.NeedImmidiateRecalc = true;
                // The static time and point are updated only when a recalculation is requested, so
                // the next check measures from here.
                _lastRecalcTime = DateTime.Now;
                _lastRecalcPoint = pos;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Snaps the position unless the trip has already arrived, then resolves the next maneuver
        /// and derives distance and time to it and to the destination. Once Arrived is set,
        /// NextTrpIndex no longer moves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void NextCalc(Coordinate mposcoo)
        {
            bool isveryfirst = false;
            if (_status.Arrived == false)
            {
                this.dist2track_nav(mposcoo, ref isveryfirst);
            }

            int extra = 0;
            int nextrwp;
            double dist2nextrouting;
            while (true)
            {
                // Maneuver for the snapped point, clamped into the maneuver list. Each retry looks
                // one track point further ahead.
                nextrwp = _track.GetNextRwpIdx(_status.NextTrpIndex + extra);
                HelperX.Clip(ref nextrwp, 0, _maneuvers.Count - 1);

                // A position at the track start resets the whole status to maneuver 0.
                if (isveryfirst)
                {
                    _status.Clear();
                    _status.NextManeuverIndex = 0;
                    _status.LastRwpPosPassed = 0;
                    _currentManeuver = _maneuvers[0];
                }
                else if (_status.NextManeuverIndex != nextrwp || _currentManeuver == null)
                {
                    if (_currentManeuver != null && _currentManeuver.Pos > 0)
                    {
                        _status.LastRwpPosPassed = _currentManeuver.Pos;
                    }

                    _status.Clear();
                    _status.NextManeuverIndex = nextrwp;
                    _currentManeuver = _maneuvers[nextrwp];
                }

                dist2nextrouting = Calculations.CalcDistanceMeter(new Coordinate(_track[_status.NextTrpIndex].Lat, _track[_status.NextTrpIndex].Lon), mposcoo);
                // Cumulative meters of the maneuver, minus cumulative meters of the snapped point,
                // plus the straight distance to that point. For example, 1200 minus 1000 plus 40
                // gives 240 m.
                _status.NextDistMeter = _currentManeuver.TotalMeters - _track[_status.NextTrpIndex].TotalMeters + dist2nextrouting;

                // A negative value means the maneuver lies behind the snapped point; lookahead
                // stops after 3 extra points and keeps whatever value it has.
                if (!(_status.NextDistMeter < 0) || extra >= 3)
                    break;


                extra++;
            }


            _status.DestDistMeter = _status.TotalDistMeter - _track[_status.NextTrpIndex].TotalMeters + dist2nextrouting;

            // At 36 km/h, 240 m gives 240 / 10 = 24 s. When stationary, or at a point whose
            // cumulative meters are 0, the estimate falls back to 60 s.
            if (mposcoo.Speed > 1 && _track[_status.NextTrpIndex].TotalMeters > 0)
            {
                _status.NextSeconds = (int)(_status.NextDistMeter / (mposcoo.Speed / 3.6));
            }
            else
            {
                _status.NextSeconds = 60;
            }
            

            if (_hasTime)
            {
                _status.DestSeconds = _status.TotalSeconds - _track[_status.NextTrpIndex].TotalSeconds;
                // A value that TimeSpan cannot represent is replaced by 0, so the later duration
                // formatting receives a usable number.
                try
                {
                    TimeSpan.FromSeconds(_status.DestSeconds);
                }
                catch (Exception)
                {
                    _status.DestSeconds = 0;
                }
            }
            else
            {
                _status.DestSeconds = 0;
            }

            // Arrival requires a destination maneuver and less than 100 m left along the route.
            if (_currentManeuver.ManeuverType == eManeuver.Destination && _status.DestDistMeter < 100)
            {
                _status.Arrived = true;
            }
        }
        
        
        /// <summary>
        /// Snaps the position onto the track and sets NextTrpIndex, LostRoute and the
        /// wrong-direction flag. It first finds the nearest track point, then the nearest segment
        /// around it. Any exception is swallowed and leaves the status as it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void dist2track_nav(Coordinate curpos, ref bool isveryfirst)
        {
            try
            {
                if (_track.Count == 0) return;
                int idx2, idx1;
                int No_of_track_points = _track.Count - 1;

                // The first search window runs from one point before the current index to ten
                // points after it, 11 points in all, clipped to the track.
                int start1 = _status.NextTrpIndex - 1;
                HelperX.Clip(ref start1, 0, No_of_track_points);
                int stop1 = start1 + 10;
                HelperX.Clip(ref stop1, 0, No_of_track_points);

                int minidx;
                double G4_i16BestDistanceMeter;
                double curdist;
                bool withinrange;

                while (true) // wird in zweiter schleife wiederholt, wenn die spur eben gerade verlassen wurde
                {
                    minidx = -1;
                    withinrange = false;
                    G4_i16BestDistanceMeter = double.MaxValue;

                    // Nearest point in the window. The scan stops early once a point within
                    // tolerance has been seen and a later point is more than 2000 m away, so on a
                    // loop route the first pass is kept.
                    for (int idx = start1; idx <= stop1; idx++)
                    {
                        curdist = Calculations.CalcDistanceMeter(new Coordinate(_track[idx].Lat, _track[idx].Lon), curpos);

                        if (curdist < G4_i16BestDistanceMeter)
                        {
                            G4_i16BestDistanceMeter = curdist;
                            minidx = idx;
                        }

                        if (curdist < Q__Settings__assi_gpsonline__offroutemeter)
                        {
                            withinrange = true;
                        }

                        if (withinrange && curdist > 2000)
                            break; // bei rundfahrten kann die gleiche punktwolke doppelt durchlaufen werden, wir nehmen die erste 
                    }

                    // If nothing lies within tolerance, the whole track is scanned once. When the
                    // window already reaches the last point, no wider scan follows.
                    if (withinrange) break;

                    if (stop1 < No_of_track_points)
                    {
                        start1 = 0;
                        stop1 = No_of_track_points;
                    }
                    else
                    {
                        break;
                    }
                }

                // Being within tolerance with the first point nearest restarts navigation from the
                // beginning.
                if (withinrange && minidx == 0)
                {
                    _status.NextTrpIndex = 0;
                    _status.TrpPointsToGo = _track.Count;
                    isveryfirst = true;
                    return;
                }

                // baue jetzt um den nearest point eine kleine spur auf und bestimme den
                // abstand des punktes zur linie

                int start = Math.Min(minidx, _status.NextTrpIndex) - 2;
                // Segments run from idx-1 to idx, so the start index must be at least 1. The
                // window spans two points beyond both the nearest point and the previous index.
                if (start < 1) start = 1;
                int stop = Math.Max(minidx, _status.NextTrpIndex) + 2;
                if (stop > No_of_track_points) stop = No_of_track_points;

                // Happens, for example, on a one-point track: start is 1 and stop is 0.
                if (start > stop)
                {
                    _status.LostRoute = true;
                    return;
                }

                int bestline = -1;
                G4_i16BestDistanceMeter = double.MaxValue;
                Coordinate footPoint = null, foot = null;
                // Perpendicular distance to each segment. A result counts only when the call
                // reports cond 0.
                for (int idx = start; idx <= stop; idx++)
                {
                    int cond = 0;
                    double dist = Calculations.CalcDistancePointLine(_track[idx - 1].Coordinate, _track[idx].Coordinate, curpos, ref cond, ref foot);
                    
                    if (cond == 0 && dist < G4_i16BestDistanceMeter)
                    {
                        bestline = idx;
                        G4_i16BestDistanceMeter = dist;
                        footPoint = foot;
                    }
                }

                // When no segment qualifies, the distance to the nearest vertex in the same window
                // is used instead.
                if (G4_i16BestDistanceMeter == double.MaxValue)
                {
                    for (int idx = start; idx <= stop; idx++)
                    {
                        curdist = Calculations.CalcDistanceMeter(_track[idx].Coordinate, curpos);
                        if (curdist < G4_i16BestDistanceMeter)
                        {
                            bestline = idx;
                            G4_i16BestDistanceMeter = curdist;
                            footPoint = _track[idx].Coordinate;
                        }
                    }
                }

                // Off the route, the bearing and distance back to the closest foot point are kept
                // for display.
                if (bestline == -1 || G4_i16BestDistanceMeter > Q__Settings__assi_gpsonline__offroutemeter)
                {
                    _status.LostBackCourse = Calculations.CalcCourse(curpos, footPoint);
                    _status.LostBackDist = G4_i16BestDistanceMeter;
                    _status.LostRoute = true;
                }
                else
                {
                    _status.LostRoute = false;

                    // The snapped index is the end point of the best segment, that is, the next
                    // point ahead.
                    _status.NextTrpIndex = bestline;
                    _status.TrpPointsToGo = _track.Count - _status.NextTrpIndex;
                    var o = _track[_status.NextTrpIndex] as Trackpoint;
                    o.Passed = true;

                    // Wrong direction means the heading differs from the track course by more than
                    // 170 degrees while moving faster than 3.
                    double angle = Calculations.CalcAngleBetween(_track[_status.NextTrpIndex].Course, curpos.Course);
                    _status.navi_wrongdirection = angle > 170 && curpos.Speed > 3;

                }
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses at most one spoken message, by priority: start, arrival, lost route, wrong
        /// direction, "now" (under 4 s or 25 m), a distance announcement under 15 s, one under 60 s
        /// above 100 km/h, or a forced SayitNow. Each bs_ flag lets its message be spoken once
        /// until it is reset, unless SayitNow is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SetAnweisungSpeech(float speed_kmh)
        {
            string bla = "";
            bool yes = false;

            // A factor of 1 leaves the seconds unchanged.
            double ftogoadd = 1;
            double _nextSeconds = _status.NextSeconds * ftogoadd;

            if (_currentManeuver != null)
            {
                if (_currentManeuver.ManeuverType == eManeuver.Start)
                {
                    bla = _currentManeuver.Info;
                    yes = true;
                }
                else if (_status.Arrived)
                {
                    bla = _currentManeuver.Info;
                    yes = true;
                }
                else if (_status.LostRoute)
                {
                    yes = (!_status.bs_offroute || _status.SayitNow);
                    _status.bs_offroute = true;
                    _status.bs_wrongdirection = true;
                }
                else if (_status.navi_wrongdirection)
                {
                    bla = AppResources.NaviMessWrongDirection;
                    yes = (!_status.bs_wrongdirection || _status.SayitNow);
                    _status.bs_wrongdirection = true;
                }
                else if (_nextSeconds < 4 || _status.NextDistMeter < 25)
                {
                    bla = AppResources.VoiceNow + " " + _currentManeuver.Info;
                    yes = (!_status.bs_jetzt || _status.SayitNow);
                    _status.bs_jetzt = true;
                    if (!_status.bs_closetodest && _status.NextManeuverIndex == _maneuvers.Count - 1)
                    {
                        _status.bs_closetodest = true;
                    }
                }
                else if (_nextSeconds < 15)
                {
                    bla = "In " + Geo.Units.ToStringDistSpeech(_status.NextDistMeter, short_units: false) + " " + _currentManeuver.Info;
                    yes = (!_status.bs_100 || _status.SayitNow);
                    _status.bs_100 = true;
                    if (!_status.bs_closetodest && _status.NextManeuverIndex == _maneuvers.Count - 1)
                    {
                        _status.bs_closetodest = true;
                    }
                }
                else if (_nextSeconds < 60 && speed_kmh > 100f)
                {
                    bla = "In " + Geo.Units.ToStringDistSpeech(_status.NextDistMeter, short_units: false) + " " + _currentManeuver.Info;
                    yes = (!_status.bs_2000 || _status.SayitNow);
                    _status.bs_2000 = true;
                }
                else if (_status.SayitNow)
                {
                    bla = "In " + Geo.Units.ToStringDistSpeech(_status.NextDistMeter, short_units: false) + " " + _currentManeuver.Info;
                    yes = true;
                }
            }

            // Slashes and backslashes become spaces before translation. Blabla is written only
            // when there is text and it is due.
            if ( yes && !string.IsNullOrEmpty(bla))
            {
                string c = null;
                c = "\\";
                if (bla.Contains(c))
                {
                    bla = bla.Replace(c, " ");
                }
                c = "/";
                if (bla.Contains(c))
                {
                    bla = bla.Replace(c, " ");
                }
                _status.Blabla = Translate(bla);
            }
        }

        /// <summary>
        /// Expands the road abbreviations rd, st, av and dr, matched case-insensitively as whole
        /// words, using the first four '|'-separated entries of the TextRoads resource. For
        /// example, "onto Main St" becomes "onto Main " plus entry 1 plus a space.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string Translate(string bla)
        {
            if (_translate == null)
            {
                _translate = AppResources.TextRoads.Split('|');
            }

            // The trailing space lets an abbreviation at the very end match the space-delimited
            // patterns.
            bla += " ";
            bla = System.Text.RegularExpressions.Regex.Replace(bla, " rd ", " " + _translate[0] + " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            bla = System.Text.RegularExpressions.Regex.Replace(bla, " st ", " " + _translate[1] + " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            bla = System.Text.RegularExpressions.Regex.Replace(bla, " av ", " " + _translate[2] + " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            bla = System.Text.RegularExpressions.Regex.Replace(bla, " dr ", " " + _translate[3] + " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Moves the word Ausfahrt behind a roundabout exit number. For example, "Im
            // Kreisverkehr Ausfahrt 2. nehmen " becomes "Im Kreisverkehr  2. nehmen  Ausfahrt".
            if (System.Text.RegularExpressions.Regex.IsMatch(bla, @".*?Kreisverkehr.*?Ausfahrt \d\."))
            {
                bla = bla.Replace("Ausfahrt ", " ") + " Ausfahrt";
            }

            return bla;
        }
    }
}
