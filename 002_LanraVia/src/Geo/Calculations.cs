/*
 * Static geodesy helpers for a map and tracking program: distances, courses and destination points
 * on a sphere, flat-plane shortcuts in degree units, point-to-segment projection, horizon and
 * camera-altitude estimates, and a tracklog thinning filter. Most methods come in two forms, one
 * taking raw latitude/longitude in degrees and one taking Coordinate objects that unpacks the
 * fields and delegates to the raw form. Great-circle distances use the spherical law of cosines
 * with a radius of 6367000 m, while CalcPointDistCourse uses 6378137 m. The only shared state is
 * lastpos, which TracklogResolutionNewPosition reads and replaces across calls, so its answers
 * depend on the order in which positions arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;
using System.Runtime.CompilerServices;

namespace LanraVia.Geo
{
    public class Calculations
    {
        /// <summary>
        /// Last position accepted by TracklogResolutionNewPosition, stored through Clone(); it
        /// stays null until the first valid position is seen.
        /// </summary>
        private static Coordinate lastpos = null;

        /// Calcs 1 deegree update for given meters
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MeterOnSphereToDegree(double meter)
        {
            // Dividing by the circumference constant gives the fraction of a full circle, and
            // multiplying by 360 turns that into degrees, so about 111125 m maps to 1 degree.
            // MeterToDegree computes the same value.
            return meter / 40005040.85081243d * 360;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime ConvertUnixtime(int unixtime)
        {
            // Counts seconds from the Unix epoch. The DateTime has unspecified kind, so no
            // time-zone conversion is applied. Negative values give times before the epoch.
            return new DateTime(1970, 1, 1).AddSeconds(unixtime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ConvertUnixtime(DateTime datetime)
        {
            var origin = new DateTime(1970, 1, 1);

            var diff = datetime - origin;
            // The int cast truncates toward zero and drops fractions of a second, so the span
            // since the epoch must fit in an int.
            var result = (int)diff.TotalSeconds;

            ConvertUnixtime(result);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistDegreeQuick(double lat1, double lon1, double lat2, double lon2)
        {
            // Plain Euclidean distance in degree units. A degree of longitude counts as much as a
            // degree of latitude at every latitude. The sign of y does not matter because it is
            // squared.
            var x = lat1 - lat2;
            var y = lon2 - lon1;
            return Math.Sqrt(x * x + y * y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistPhytagoras(double x1, double y1, double x2, double y2)
        {
            var x = x2 - x1;
            var y = y2 - y1;

            // Same formula as CalcDistDegreeQuick, but for arbitrary planar units with x first.
            return Math.Sqrt(x * x + y * y);
        }
 
        /// <summary>
        /// calc the angle in xy coordinate space
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalAngleCourse(double x1, double y1, double x2, double y2)
        {
            double angle;
            var dx = x2 - x1;
            var dy = y2 - y1;
            // When dy is zero the result is fixed to 0 or 180. This also keeps Math.Atan2 from
            // returning -180 when dy is a negative zero and dx is negative.
            if (dy == 0)
            {
                angle = (dx >= 0) ? 0 : 180;
            }
            else
            {
                // Atan2 measures counterclockwise from the +x axis in the range -180..180, and the
                // constant is 180/pi. Example: dx 0, dy 1 gives 90; dx -1, dy -1 gives -135.
                angle = Math.Atan2(dy, dx) * 57.29577951308232;
            }
            return angle;
        }

        /// <summary>
        /// Scans every point by great-circle angular distance, skipping nulls. Ties keep the
        /// earliest index because the comparison is strict. With no non-null points the result is
        /// null with index -1. check must be non-null, because CalcDistanceDegree reads its fields
        /// directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate FindClosestPoint(Coordinate check, out int index, params Coordinate[] points)
        {
            double minDist = double.MaxValue;
            Coordinate minCoords = null;
            index = -1;
            for (int i = 0; i < points.Length; i++)
            {
                Coordinate p = points[i];
                if (null == p) continue;

                double dist = CalcDistanceDegree(check, p);
                if (dist < minDist)
                {
                    minDist = dist;
                    minCoords = p;
                    index = i;
                }
            }

            return minCoords;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistDegreeQuick(Coordinate p1, Coordinate p2)
        {
            // A null on either side yields 0, the same value two identical points give.
            if ((p1 == null) || (p2 == null)) return 0;

            return CalcDistDegreeQuick(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalSpeedMeterSec(Coordinate p1, Coordinate p2, double d_meter = 0)
        {
            // A d_meter of 0 means no distance was supplied, so the great-circle distance is
            // computed instead. A real zero distance also lands here and still yields 0.
            if (d_meter == 0) d_meter = CalcDistanceMeter(p1, p2);
            // The result is in meters per second. A zero or negative time gap returns 0 instead of
            // dividing. Example: 100 m over 20 s gives 5.
            var dt = (p2.Datetime - p1.Datetime).TotalSeconds;
            if (dt > 0)
            {
                return (d_meter / dt);
            }
            return 0;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Coordinate> CalcCirclePoints(Coordinate c1, Coordinate c2, int points)
        {
            var lat_center = (c1.Latitude + c2.Latitude) / 2;
            var lon_center = (c1.Longitude + c2.Longitude) / 2;
            var lat1 = c1.Latitude;
            var lon1 = c1.Longitude;

            return null;
        }


        /// <summary>
        /// the average user sees a bit more in dark
        /// also the horizon should be somewhat left of the center
        /// and of course the display is not round
        /// therefor we need a thought center behind of the actual center.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate CenterForward(Coordinate location, double course, LocationArea mapwindowarea)
        {
            // The shift is 80 percent of half the window size in each axis, applied in the heading
            // direction.
            var clip = 0.8f;

            var dist_x_meter = clip * mapwindowarea.Width / 2;
            var dist_y_meter = clip * mapwindowarea.Height / 2;

            // Turns a compass course (0 = north, clockwise) into a math angle from the +x axis.
            // Course 0 becomes 90 degrees, where cos is 0 and sin is 1, so the whole shift of 0.8
            // times Height / 2 goes into latitude. Course 90 puts 0.8 times Width / 2 into
            // longitude instead.
            var angle = (90 - course) * (Math.PI / 180);

            var x_shift = dist_x_meter * Math.Cos(angle);
            var y_shift = dist_y_meter * Math.Sin(angle);

            return new Coordinate(location.Latitude + y_shift, location.Longitude + x_shift);
        }

        /// alpha = -(135+22.5)
        /// in iOS coordinate space (like OpenGL) the y axis ist from top to bottom
        /// this means angle must be in welt right-top-system
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RotatePoint(double center_x, double center_y, double angle_degree, double point_x, double point_y, out double rotated_x, out double rotated_y)
        {
            // A zero angle returns the point untouched and skips the trigonometry.
            if (angle_degree == 0)
            {
                rotated_x = point_x;
                rotated_y = point_y;
                return;
            }

            var angle = angle_degree * (Math.PI / 180); // Convert to radians
            // cosa holds the sine and sina the cosine, so the lines below compute x times cos
            // minus y times sin and x times sin plus y times cos, a counterclockwise rotation.
            // Example: (1,0) rotated around (0,0) by 90 degrees becomes (0,1).
            var cosa = Math.Sin(angle);
            var sina = Math.Cos(angle);

            // Translates so the center sits at the origin, rotates, then translates back.
            point_x -= center_x;
            point_y -= center_y;

            var xnew = (point_x * sina - point_y * cosa);
            var ynew = (point_x * cosa + point_y * sina);

            rotated_x = (xnew + center_x);
            rotated_y = (ynew + center_y);
        }

        ////////////////////////////////
        //http://www.epsg-registry.org/
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistanceMeter(Coordinate p1, Coordinate p2)
        {
            // A null on either side returns 0.
            if ((p1 != null) && (p2 != null))
            {
                return (CalcDistanceMeter(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude));
            }
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistanceDegree(Coordinate p1, Coordinate p2)
        {
            // This overload has no null check; a null argument throws when its fields are read.
            return (CalcDistanceDegree(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistanceMeter(double lat1, double lon1, double lat2, double lon2)
        {
            // Spherical law of cosines gives the central angle in radians. For nearly equal
            // points, rounding can push the Acos argument just above 1, which produces the NaN
            // handled below.
            var angle = Math.Acos(Math.Sin(lat1 * (Math.PI / 180)) * Math.Sin(lat2 * (Math.PI / 180)) + Math.Cos(lat1 * (Math.PI / 180)) * Math.Cos(lat2 * (Math.PI / 180)) * Math.Cos((lon1 * (Math.PI / 180)) - (lon2 * (Math.PI / 180))));

            if (double.IsNaN(angle))
            {
                // avoid problems with two equal points!
                return 0;
            }
            // Arc length is angle times radius. With 6367000 m, one degree of arc is about 111125
            // m.
            var dist_meter = angle * 6367000.0; //genau 6366710

            return dist_meter;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistanceDegreeFromMeter(double meter)
        {
            // Inverse of the arc formula: meters divided by the radius gives radians, which are
            // then converted to degrees, so 111125 m gives about 1 degree.
            return (meter / 6367000.0d * (180.0 / Math.PI));  
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MeterToDegree(double distancemeter)
        {
            var circonferenz_meter = 40005040.85081243d;
            return distancemeter / circonferenz_meter * 360;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistanceDegree(double lat1, double lon1, double lat2, double lon2)
        {
            // Same central angle as CalcDistanceMeter, but returned in degrees of arc instead of
            // meters. FindClosestPoint ranks points by this value.
            var angle = Math.Acos(Math.Sin(lat1 * (Math.PI / 180)) * Math.Sin(lat2 * (Math.PI / 180)) + Math.Cos(lat1 * (Math.PI / 180)) * Math.Cos(lat2 * (Math.PI / 180)) * Math.Cos((lon1 * (Math.PI / 180)) - (lon2 * (Math.PI / 180))));

            if (double.IsNaN(angle))
            {
                // avoid problems with two equal points!
                return 0;
            }
            var dist_degree = angle * (180.0 / Math.PI);

            return dist_degree;
        }


        // Returns the course in degrees (north = 0, west = 270) from png1 to png2
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcCourse(Coordinate p1, Coordinate p2)
        {
            // A null on either side gives course 0, which cannot be told apart from due north.
            if ((p2 == null) || (p1 == null)) return 0;
            return (CalcCourse(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcCourse(double lat1, double lon1, double lat2, double lon2)
        {
            lat1 *= ((Math.PI / 180));
            lat2 *= ((Math.PI / 180));
            lon1 *= ((Math.PI / 180));
            lon2 *= ((Math.PI / 180));

            var dLon = lon2 - lon1;
            // Rhumb-line bearing: dPhi is the difference in Mercator-stretched latitude. Longitude
            // difference is wrapped, so crossing 180 degrees takes the short way round.
            if (Math.Abs(dLon) > Math.PI) dLon -= Math.Sign(dLon) * 2 * Math.PI;
            var dPhi = Math.Log(Math.Tan((lat2 / 2) + (Math.PI / 4)) / Math.Tan((lat1 / 2) + (Math.PI / 4)));

            // With the east difference as the first Atan2 argument, the angle runs clockwise from
            // north. Example: from (0,0) to (0,1), dPhi is 0 and dLon is positive, giving 90.
            // Going to (0,-1) gives -90, which the step below turns into 270.
            var course_bearing = Math.Atan2(dLon, dPhi) * (180 / Math.PI);

            if (course_bearing < 0)
            {
                course_bearing = 360 + course_bearing;
            }
            return course_bearing;
        }

        // input: p1 = 340, p2 = 20
        // output: 20
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcAngleBetween(double ang1, double ang2)
        {
            double angle = 0;
            // For inputs within 0..360 the result is the smaller of the two arcs, in 0..180.
            // Inputs outside that range are not normalized first.
            angle = Math.Abs(ang1 - ang2);
            if (angle > 180) angle = 360 - angle;
            return angle;
        }


        /// <summary>
        /// Bounds are inclusive on all four sides. An area with West greater than East, as when it
        /// spans the 180th meridian, matches no point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPointInArea(Coordinate point, LocationArea area)
        {
            // check if window is in zoomlevel / position
            return (((point.Latitude <= area.North) &&
               (point.Latitude >= area.South) &&
               (point.Longitude >= area.West) &&
               (point.Longitude <= area.East)));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistancePointLine(double llat1, double llon1, double llat2, double llon2, double lat, double lon, ref int outside, ref double plat, ref double plon)
        {
            // Arguments are passed in swapped order so that longitude becomes x and latitude y.
            // The helper's return value is not used; the distance is recomputed in meters between
            // the point and the projected foot plat/plon. If the helper returns early, on a
            // zero-length segment or a point equal to the start, plat, plon and outside keep the
            // values the caller passed in.
            dist_point_to_line_Double(llon1, llat1, llon2, llat2, lon, lat, ref plon, ref plat, ref outside);
            return (Calculations.CalcDistanceMeter(new Coordinate(lat, lon), new Coordinate(plat, plon)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcDistancePointLine(Coordinate l1, Coordinate l2, Coordinate p, ref int outside, ref Coordinate pointonline)
        {
            // Seeding plat/plon with l1 means that, in those early-return cases, pointonline is l1
            // and the distance is measured from p to l1.
            double plat = l1.Latitude;
            double plon = l1.Longitude;
            var res = CalcDistancePointLine(l1.Latitude, l1.Longitude, l2.Latitude, l2.Longitude, p.Latitude, p.Longitude, ref outside, ref plat, ref plon);
            pointonline = new Coordinate(plat, plon);
            return res;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment#6853926
        /// calculates the shortest distance between a line of two coordinates and a point in meter
        /// x is real lon! note ! x and y missing like you would expect!
        /// outside: 0 if the projected point lies within the segment, -1 if before the start, 1 if beyond the end
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double dist_point_to_line_Double(double lx1, double ly1, double lx2, double ly2, double px, double py, ref double plx, ref double ply, ref int outside)
        {
            double distanz_meter = 0;
            double A = 0;
            double B = 0;
            double C = 0;
            double D = 0;
            double dot = 0;
            double len_sq = 0;

            distanz_meter = 0;
            A = lx2 - lx1;
            B = ly2 - ly1;

            // A zero-length segment has no direction, so this returns 0 and leaves plx, ply and
            // outside untouched.
            if ((A == 0) && (B == 0))
            {
                return distanz_meter;
            }

            // len_sq holds the length itself and is squared again below. So dot is the projection
            // of the point onto the segment as a fraction of its length: 0 at the start, 1 at the
            // end.
            len_sq = Math.Sqrt(Math.Pow(A, 2) + Math.Pow(B, 2));

            C = px - lx1;
            D = py - ly1;

            if ((C == 0) && (D == 0)) // this is the same point
            {
                return distanz_meter;
            }

            dot = ((C * A) + (D * B)) / Math.Pow(len_sq, 2);
            // outside reports where the foot falls. The foot is not clamped to the segment, so the
            // distance is always measured to the infinite line through it.
            if (dot <= 0)
            {
                outside = -1;
            }
            else if (dot >= 1)
            {
                outside = 1;
            }
            else
            {
                outside = 0;
            }

            // Example: segment (0,0)-(2,0) and point (1,1) give A 2, B 0, C 1, D 1 and dot 0.5.
            // The foot is (1,0) and the distance is 1, in the same units as the inputs.
            plx = (dot * A) + lx1;
            ply = (dot * B) + ly1;

            distanz_meter = Math.Sqrt(Math.Pow(px - plx, 2) + Math.Pow(py - ply, 2));

            // A point lying exactly on the line gets 0.0001 instead of 0, so a zero result only
            // comes from the early returns.
            if (distanz_meter == 0) // prevent same point
            {
                distanz_meter = 0.0001;
            }

            return distanz_meter;
        }

        /// <summary>
        /// like dist_point_to_line_Double but will return double.MaxValue, if on outside of calculated target point
        /// https://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment#6853926
        /// calculates the shortest distance between a line of two coordinates and a point in meter ( only if plx, ply is within the line, else it will return double.max
        /// x is real lon! note ! x and y missing like you would expect!
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DistToLineInside(double lx1, double ly1, double lx2, double ly2, double px, double py, bool allow_outside)
        {
            double A = lx2 - lx1;
            double B = ly2 - ly1;
            // A zero-length segment, or a point equal to the segment start, returns
            // double.MaxValue, so such cases rank last when results are compared.
            if ((A == 0) && (B == 0))
                return double.MaxValue;

            double C = px - lx1;
            double D = py - ly1;
            if ((C == 0) && (D == 0)) // this is the same point
                return double.MaxValue;

            double len_sq = Math.Sqrt(Math.Pow(A, 2) + Math.Pow(B, 2));
            double dot = ((C * A) + (D * B)) / Math.Pow(len_sq, 2);

            // The endpoints themselves (dot exactly 0 or 1) count as outside. Example: segment
            // (0,0)-(2,0) and point (3,0) give dot 1.5. With allow_outside the result is 1, the
            // distance to the nearer end; without it the result is double.MaxValue.
            if (dot <= 0 || dot >= 1)
            {
                // current pos vector shadow falls outside of the line segment
                if (allow_outside)
                {
                    // outside sectors are allowed if you are near their edges

                    var d1 = Math.Sqrt(Math.Pow(px - lx1, 2) + Math.Pow(py - ly1, 2));
                    var d2 = Math.Sqrt(Math.Pow(px - lx2, 2) + Math.Pow(py - ly2, 2));
                    return Math.Min(d1, d2);
                }
                return double.MaxValue;
            }

            double plx = ((dot * A) + lx1);
            double ply = ((dot * B) + ly1);

            // Inside the segment this is the perpendicular distance, in the inputs' own units.
            double distanz_meter = Math.Sqrt(Math.Pow(px - plx, 2) + Math.Pow(py - ply, 2));
            return distanz_meter;
        }


        // returns true if the new pos should be written to the tracklog
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TracklogResolutionNewPosition(Coordinate newpos, int resolution_percent)
        {
            bool newpos_ok = false;
            // The order matters. The coordinate check runs first. Then a non-positive resolution
            // accepts everything without touching lastpos. Finally, the first valid point is
            // stored and accepted.
            if (!Coordinate.IsCoordinateOk(newpos)) return false;
            if (resolution_percent <= 0)
            {
                // user does not want to limit the track log
                return true;
            }
            if (!newpos.IsOk) return false;
            if (lastpos == null)
            {
                lastpos = newpos.Clone();
                return true;
            }

            // An exception in this block leaves newpos_ok at whatever value it had reached, and
            // the method carries on to the final step.
            try
            {

                // The thresholds scale with the percentage. Example: 50 gives a tolerance of 0.5,
                // so the point needs 30 s, 1000 m or 15 degrees of course change. Any one of these
                // marks the point as new.
                var tolerance = resolution_percent / 100.0;
                var delta_sec = tolerance * 60.0;
                var delta_meter = tolerance * 2000.0;
                var delta_course = tolerance * 30;
                var delta_speed = 10;               // change of speed. could improve filter in a lot of cases !


                var dt = (newpos.Datetime - lastpos.Datetime).TotalSeconds; ;
                if (dt > delta_sec)
                {
                    newpos_ok = true;
                }
                // This is a plain absolute difference with no wrap at 360, so courses 350 and 10
                // differ by 340 here.
                var dcourse = Math.Abs(newpos.Course - lastpos.Course);
                if (dcourse > delta_course)
                {
                    newpos_ok = true;
                }
                var dist = (CalcDistanceMeter(newpos, lastpos));
                if (dist > delta_meter)
                {
                    newpos_ok = true;
                }
                // Acceptance is then vetoed when speed changes by more than 10 per second. The
                // added 0.1 keeps the division finite when dt is 0.
                if (newpos_ok)
                {
                    // shit if gps signal goes lost and stops mezur while driving
                    var dspd = Math.Abs(newpos.Speed - lastpos.Speed) / (dt + 0.1);
                    if (dspd > delta_speed)
                    {
                        newpos_ok = false;
                    }
                }

            }
            catch (Exception)
            {

            }

            // lastpos moves only on acceptance, so rejected points keep being compared with the
            // last accepted one. The thresholds therefore measure accumulated change.
            if (newpos_ok)
            {
                lastpos = newpos.Clone();
            }

            return newpos_ok;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double LonClip180(double lon)
        {
            // Only one 360 shift is applied: -190 becomes 170, but 600 becomes 240. Values of
            // exactly ±180 are kept as they are.
            if (lon < -180)
                return lon + 360;
            else if (lon > 180)
                return lon - 360;
            else
                return lon;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcGreatCircleLatFromLon(double lon, double lat1, double lon1, double lat2, double lon2)
        {
            // All inputs are converted to radians. The latitude at the given longitude on the
            // great circle through the two points is the arctangent of the ratio below, returned
            // in degrees. Because it comes from Math.Atan, it stays within -90..90.
            lon *= ((Math.PI / 180));
            lat1 *= ((Math.PI / 180));
            lat2 *= ((Math.PI / 180));


            lon1 *= ((Math.PI / 180));
            lon2 *= ((Math.PI / 180));
            try
            {
                var v = Math.Atan((Math.Sin(lat1) * Math.Cos(lat2) * Math.Sin(lon - lon2) - Math.Sin(lat2) * Math.Cos(lat1) * Math.Sin(lon - lon1)) / (Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(lon1 - lon2)));
                return v * (180 / Math.PI);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CalcGreatCircleNessesary(double lat1, double lon1, double lat2, double lon2, ref double d)
        {
            // Any coordinate exactly 0 returns false, so points on the equator or the prime
            // meridian never qualify.
            if ((lat1 == 0) || (lon1 == 0) || (lat2 == 0) || (lon2 == 0))
            {
                return false;
            }
            // d is in kilometers. A 0 argument is replaced by the computed distance and written
            // back through ref, so the caller receives it.
            if (d == 0)
            {
                d = (CalcDistanceMeter(lat1, lon1, lat2, lon2) / 1000); // other wise test OpenGLGeodesicTest
            }
            // Returns true only when neither latitude is at a pole, the distance exceeds 500 km,
            // and the longitudes differ by more than 1 degree. A north-south path along one
            // meridian stays false however long it is.
            return (((Math.Abs(lat1) < 90) && (Math.Abs(lat2) < 90)) && (((d > 500) && (Math.Abs(lon1 - lon2) > 1))));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CalcGreatCircleNessesary(Coordinate coo1, Coordinate coo2, ref double d)
        {
            return CalcGreatCircleNessesary(coo1.Latitude, coo1.Longitude, coo2.Latitude, coo2.Longitude, ref d);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate CalcPointDistCourseRough(Coordinate center, double dist_meter, double course_deg)
        {

            var course_rad = course_deg * ((Math.PI / 180));
            // x takes sin(course), the east part, and y takes cos(course), the north part.
            // So course 0 moves north, like CalcPointDistCourse.
            var dist_x = dist_meter * Math.Sin(course_rad); // 4072061 // 4072000 in QGis measured distance
            var dist_y = dist_meter * Math.Cos(course_rad); // 1 594 554 // 1 595 325 in QGis measured distance
            // Longitude degrees shrink with cos(latitude): 111320 m per degree at the equator,
            // about 78700 m at 45 degrees. Latitude uses a fixed 110540 m per degree. Example:
            // 1000 m at course 0 adds about 0.00905 degrees of latitude.
            var dist_x_deg = (dist_x / (111320.0 * Math.Cos(center.Latitude * (Math.PI / 180)))); // in the vicinity of 45° one degree is 79km/90km
            var dist_y_deg = (dist_y / 110540.0);

            var lat_new = center.Latitude + dist_y_deg;
            var lon_new = center.Longitude + dist_x_deg;
            return new Coordinate(lat_new, lon_new);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate CalcPointDistCourse(Coordinate center, double dist_meter, double course_deg)
        {
            var radlat_center = center.Latitude * ((Math.PI / 180));
            var radlon_center = center.Longitude * ((Math.PI / 180));
            var course_rad = course_deg * ((Math.PI / 180));

            // Angular distance in radians on a sphere of radius 6378137 m, which differs from the
            // 6367000 m used by CalcDistanceMeter.
            var d = dist_meter / 6378137.0; // meter Erdradius 

            var s_Lat = Math.Asin(Math.Sin(radlat_center) * Math.Cos(d) + Math.Cos(radlat_center) * Math.Sin(d) * Math.Cos(course_rad));
            // Spherical destination formula. The resulting longitude is not wrapped, so it can
            // pass ±180.
            var s_Lon = radlon_center + Math.Atan2(Math.Sin(course_rad) * Math.Sin(d) * Math.Cos(radlat_center), Math.Cos(d) - Math.Sin(radlat_center) * Math.Sin(s_Lat));

            return new Coordinate((s_Lat * (180 / Math.PI)), (s_Lon * (180 / Math.PI)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate ShiftPointSpeedTime(Coordinate point, double time_seconds)
        {
            // Times under 1 s and points with Speed under 5 return the same instance unchanged,
            // not a clone.
            if ((time_seconds < 1) || ((point != null) && (point.Speed < 5))) return point;
            var ret = point.Clone();
            // Speed is divided by 3.6, so it is treated as km/h and turned into m/s. Example:
            // Speed 36 for 10 s moves 100 m along Course.
            var dirn = point.Speed / 3.6 * time_seconds;
            var arf = CalcPointDistCourse(point, dirn, point.Course);
            ret.Latitude = arf.Latitude;
            ret.Longitude = arf.Longitude;
            return ret;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate CalcMiddleVector(Coordinate p1, Coordinate p2)
        {
            // Walks half the great-circle distance from p1 along the rhumb-line course toward p2,
            // then stamps that course on the result.
            var dist = CalcDistanceMeter(p1, p2) / 2;
            var course = CalcCourse(p1, p2);
            var ret = CalcPointDistCourse(p1, dist, course);
            ret.Course = course;
            return (ret);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double SichtweiteMeter(double earth_radius_meter, double my_altitude_meter)
        {

            // Horizon arc length: the angle at the Earth's center between observer and tangent
            // point is acos(R/(R+h)), multiplied by R to give meters. Height 0 gives 0.
            return Math.Acos(earth_radius_meter / (earth_radius_meter + my_altitude_meter)) * earth_radius_meter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double SichtweiteDegree(double earth_radius_meter, double my_altitude_meter)
        {
            // Same central angle as SichtweiteMeter, returned in degrees instead of meters.
            return Math.Acos(earth_radius_meter / (earth_radius_meter + my_altitude_meter)) * (180 / Math.PI);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double HoheAusSichtweiteMeter(double sichtweite_meter)
        {
            // Inverse of d[km] = 3.57 * sqrt(h[m]). For example, 5000 m gives (5/3.57)^2,
            // about 1.96.
            return (Math.Pow((sichtweite_meter / 1000 / 3.57), 2));
        }

        // p = s x 3.57 squared²
        // where p = horizon distance in km and s = squared root of height of eyes from sea level in meters

        // h = radius_circle / (PI * double_see)
        // meine Hoehe Meter = 0.000218169 * (Sichtweite Meter ^ 2)

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double AltToSeeArea(LocationArea area, double fov, float radius = 6378137)
        {
            // find point that will fit into fov
            var clip = CalcDistanceDegree(area.North, area.West, area.South, area.West);
            // clip is the north-south span of the area in degrees of arc. Above 100, the altitude
            // returned is one Earth radius.
            if (clip > 100) return 6378137;

            var alpha_rad = fov * Math.PI / 180;
            // Works on a triangle of Earth center, camera and area edge, with angle clip/2 at the
            // center, fov/2 at the camera, and the remainder at the edge point. The (180/pi)
            // factor turns alpha back into degrees.
            var angle_at_earth_rad = (180 - (clip / 2) - ((180 / Math.PI) * alpha_rad / 2)) * Math.PI / 180;
            var length_a = radius;
            // The law of sines gives the center-to-camera distance, and subtracting the radius
            // leaves the altitude. A tiny area leaves an angle of about 180 minus fov/2, whose
            // sine equals sin(fov/2), so the altitude approaches 0.
            var length_c = Math.Sin(angle_at_earth_rad) / Math.Sin(alpha_rad / 2) * length_a;
            var altitude = length_c - radius;
            return altitude;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AltToSeeAreaTest()
        {
            // Shrinks the world area by 5 percent at each of 100 steps and calls AltToSeeArea with
            // a 70 degree field of view; the results are not stored.
            var wrld = LocationArea.World;
            for (int i = 0; i < 100; i++)
            {
                AltToSeeArea(wrld, 70);
                wrld = wrld.Scale(0.95, false);

            }
        }
    }

}
