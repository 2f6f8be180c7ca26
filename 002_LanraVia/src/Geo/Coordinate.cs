/*
 * Represents a geographic point with latitude, longitude and altitude, plus optional GPS data such
 * as speed, course, time and depth. Rarely used extras live in a MoreValues object that is created
 * only when needed. Validity is decided by IsOk, which treats (0,0) as unset and, for WGS84, also
 * checks the latitude and longitude ranges. Normalize, IsCoordinateOk and the static proximity
 * tests all build on IsOk. Clone is shallow, so the +/- operators return new coordinates that
 * still share their extra data with the left operand. Formatting helpers turn the point into text,
 * DMS parts or a styled Waypoint.
 */
#region

using System;
using System.Runtime.CompilerServices;
using LanraVia.Cyterix;
using Waypoint = LanraVia.Db.Waypoint;
using static LanraVia.Geo.Coordinatesystems;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Gps;

#endregion

namespace LanraVia.Geo
{
    public partial class Coordinate
    {
		
		/// <summary>
		/// Every instance starts as WGS84, so constructors that never set Unit, such as the LatLon
		/// and full constructors, still produce WGS84 coordinates.
		/// </summary>
		Units.eUnits _unit = Units.eUnits.CoordinateWgs84;
        /// <summary>
        /// Backing field for More. It stays null until More is read, so coordinates without extra
        /// data do not allocate a MoreValues.
        /// </summary>
        MoreValues _more;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate()
        {
            // A default coordinate is (0,0), which IsOk reports as invalid, so new Coordinate()
            // and Empty never pass IsOk.
            Latitude = 0;
            Longitude = 0;
            Altitude = 0;
        }
        /// <summary>
        /// Takes latitude, longitude and altitude from indexes 0, 1 and 2, so the array needs at
        /// least three elements. The other fields get the full constructor's defaults, and that
        /// constructor also creates More.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate(double[] values) : this(values[0],values[1],values[2]) { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = 0;
            Unit = Units.eUnits.CoordinateWgs84;
        }

        /// <summary>
        ///     The Measurement Units
        /// </summary>
        public Units.eUnits Unit { [MethodImpl(MethodImplOptions.NoInlining)] get => _unit; [MethodImpl(MethodImplOptions.NoInlining)] set => _unit = value; }

        public double Latitude { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Y and X are read-only aliases: Y returns Latitude and X returns Longitude.
        /// </summary>
        public double Y { [MethodImpl(MethodImplOptions.NoInlining)] get => Latitude; }

        public double Longitude { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public double X { [MethodImpl(MethodImplOptions.NoInlining)] get => Longitude; }

        public double Altitude { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public double Depth { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public double Speed { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public double Course { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public DateTime Datetime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Never returns null. A null backing field, whether never set or set to null, is replaced
        /// by a new MoreValues on the next read, so even a check like More?.Address allocates one.
        /// </summary>
        public MoreValues More
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_more == null) _more = new MoreValues();
                return _more;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _more = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate(double lat, double lon, Units.eUnits unit)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = 0;
            Unit = unit;
        }
        /// <summary>
        /// Unit is not set here and keeps the field's WGS84 default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate(LatLon latlon)
        {
            Latitude = latlon.Lat;
            Longitude = latlon.Lon;
            Altitude = latlon.Alt;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate(double lat, double lon, double alt, 
			double course = 0, double speed = 0, DateTime datetime = default(DateTime),
			double horizontalaccuracy=0, double verticalaccuracy=0, double depth=0)
        {
            Latitude = lat;
            Longitude = lon;
            Altitude = alt;
            Depth    = depth;
            Course = course;
            Speed = speed;
            Datetime = datetime;
			
			// Writing through More creates the MoreValues object, so every coordinate built by
			// this constructor carries one, even when both accuracies are zero.
			More.HorizontalAccuracy = horizontalaccuracy;
			More.VerticalAccuracy = verticalaccuracy;
        } 

        /// <summary>
        ///     updates Latitude and Longitude to get valid values
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Normalize()
        {
            // Only rewrites values that IsOk rejects. Latitude is first wrapped into -180..180 and
            // then folded across the pole, which moves the point to the opposite meridian. For
            // example, latitude 100 and longitude 10 become latitude 80 and longitude 190, and the
            // last loop wraps 190 to -170.
            if (!IsOk)
            {
                while (Latitude < -180) Latitude += 360;
                while (Latitude > 180) Latitude -= 360;
                if (Latitude < -90) { Latitude = -180 - Latitude; Longitude += 180; }
                if (Latitude > 90) { Latitude = 180 - Latitude; Longitude += 180; }
                while (Longitude < -180) Longitude += 360;
                while (Longitude > 180) Longitude -= 360;
            }
        }

        public bool IsOk
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // For WGS84, both the (0,0) check and the range checks apply; for any other unit,
                // only the (0,0) check is made.
                if (Unit == Units.eUnits.CoordinateWgs84)
                {
                    if (Latitude == 0 && Longitude == 0) return false;
                    if (!Latitude.IsBetween(-90, +90)) return false;
                    if (!Longitude.IsBetween(-360,+380)) return false;
                }
                else
                {
                    if (Latitude == 0 && Longitude == 0) return false;
                }

                return true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetHashLong()
        {
            // Scales latitude by 10^10, adds longitude and truncates toward zero. For example,
            // 48.1 and 11.5 give 481000000011 (floating rounding aside), so longitude contributes
            // only its integer part.
            return (long) (Latitude*10000000000 + Longitude);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return Latitude.GetHashCode()^Longitude.GetHashCode();
        }

        
        /// <summary>
        ///     Clone Coordinate
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Coordinate Clone()
        {
            // MemberwiseClone is shallow: the copy gets its own numeric fields but shares the same
            // MoreValues instance, if one exists, so changing More on the clone also changes the
            // original.
            return MemberwiseClone() as Coordinate;
        }
        /// <summary>
        ///     weak compare with 10E-6 resolution in property Latitude and Longitude
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Coordinate ll)
        {
            // Exact equality is checked first. Otherwise, both latitude and longitude must differ
            // by less than 0.000001 degrees. A null argument throws, because ll is dereferenced.
            if (ll.Latitude == Latitude && ll.Longitude == Longitude) return true;
            var d = 0.000001;
            return (Math.Abs(ll.Latitude - Latitude) < d && Math.Abs(ll.Longitude - Longitude) < d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToStringAddressOrCoordinate()
        {
            // More is never null, so the null-conditional guards only Address. With an address,
            // its short form is returned; otherwise ToStringCoo formats the numbers.
            if (More?.Address != null) return More.Address.Short;
            return ToStringCoo(this);
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return $"{Latitude.ToString()}°\t{Longitude.ToString()}°\t{Altitude.ToString()}m";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString5()
        {
            // Datetime is converted to local time before formatting, so the time shown depends on
            // the machine's time zone.
            return Latitude.ToString("F5") + " " + Longitude.ToString("F5") + " " +
                   Datetime.ToLocalTime().ToString("HH:mm:ss");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString5s()
        {
            return Latitude.ToString("F5") + " " + Longitude.ToString("F5") + ", " +
                   Units.ToStringDateShort(Datetime.ToLocalTime());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString4ll()
        {
            return Latitude.ToString("F4") + " " + Longitude.ToString("F4");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToString5ll()
        {
            return Latitude.ToString("F5") + " " + Longitude.ToString("F5");
        }

        /// <summary>
        /// Uses the same order the double[] constructor reads, so passing this array back rebuilds
        /// latitude, longitude and altitude.
        /// </summary>
        public double[] ToArray => new[] {Latitude, Longitude, Altitude};

        /// <summary>
        ///     Converts a decimal degree coordinate to its DMS encoding
        /// </summary>
        /// <param name="degree"></param>
        /// <returns>Degree,Minute,Second,Sign</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float[] ToDms(double degree)
        {
            // Works on the absolute value in seconds of arc and returns the sign separately. The
            // int cast applies to tmp before the division, giving whole degrees. For example,
            // -12.5 gives tmp 45000, degrees 12, remainder 1800, minutes 30, seconds 0 and sign
            // -1.
            var tmp = Math.Abs(degree)*3600;
            var deg = (int) tmp/3600;
            tmp = tmp%3600;
            var min = (int) (tmp/60);
            tmp = tmp%60;
            return new float[] {deg, min, (float) tmp, Math.Sign(degree)};

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Waypoint ToWp(string nameprefix)
        {
            // The name is the prefix, a space, then latitude and longitude to four decimals. Any
            // address is applied to the waypoint before the default waypoint style.
            var wp = new Waypoint {Name = nameprefix+" " + ToString4ll(), Coordinate = this};
            More.Address?.ApplyToMark(wp);
            DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.WaypointStyle, wp);
            return wp;

        }

        #region Static

        /// <summary>
        /// Each read builds a new (0,0) instance, so callers can change it freely, but it never
        /// passes IsOk.
        /// </summary>
        public static Coordinate Empty => new Coordinate();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCoordinatesClose(Coordinate coo1, Coordinate coo2, double min_dist_degree = 0.000001,
            double min_delta_seconds = 1)
        {
            // A null or invalid point, including (0,0), makes the pair count as not close. Each
            // axis is compared separately against min_dist_degree, so this is a box test in
            // degrees, not a distance.
            if (!IsCoordinateOk(coo1) || !IsCoordinateOk(coo2)) return false;
            var latdiff = Math.Abs(coo1.Latitude - coo2.Latitude);
            var lngdiff = Math.Abs(coo1.Longitude - coo2.Longitude);
            return (latdiff < min_dist_degree && lngdiff < min_dist_degree);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCoordinatesCloseMeter(Coordinate coo1, Coordinate coo2, double min_radius_meter)
        {
            if (!IsCoordinateOk(coo1) || !IsCoordinateOk(coo2)) return false;
            // The comparison is strict, so a distance exactly equal to the radius does not count
            // as close.
            var dist = Calculations.CalcDistanceMeter(coo1, coo2);
            return (dist < min_radius_meter);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLatLonAltClose(Coordinate coo1, Coordinate coo2, double min_dist_degree = 0.0001,
            float min_delta_alt = 1)
        {
            // Same box test as IsCoordinatesClose but with a looser default of 0.0001 degrees. It
            // also requires the altitude difference to be strictly below min_delta_alt.
            if (!IsCoordinateOk(coo1) || !IsCoordinateOk(coo2)) return false;
            var latdiff = Math.Abs(coo1.Latitude - coo2.Latitude);
            var lngdiff = Math.Abs(coo1.Longitude - coo2.Longitude);
            var altdiff = Math.Abs(coo1.Altitude - coo2.Altitude);
            return (latdiff < min_dist_degree && lngdiff < min_dist_degree && altdiff < min_delta_alt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCoordinateOk(Coordinate coo)
        {
            return (coo != null && coo.IsOk);
        }

        #endregion
        #region Operator +-

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate operator -(Coordinate c1, Coordinate c2)
        {
            // Only latitude and longitude change. Altitude, time and the shared MoreValues come
            // from c1 through the shallow Clone, and c2's unit is ignored.
            var ret = c1.Clone();
            ret.Latitude = ret.Latitude - c2.Latitude;
            ret.Longitude = ret.Longitude - c2.Longitude;
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate operator +(Coordinate c1, Coordinate c2)
        {
            var ret = c1.Clone();
            ret.Latitude=ret.Latitude + c2.Latitude;
            ret.Longitude=ret.Longitude + c2.Longitude;
            return ret;
        }

        /// <summary>
        ///     ratio=0 for c1 ratio=1 for c2
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Coordinate Interpolate(Coordinate c1, Coordinate c2, double ratio)
        {
            // Each component is interpolated linearly in degrees, and a ratio outside 0..1
            // extrapolates. Depth and More are not carried over, and Unit falls back to WGS84.
            var ret = new Coordinate
            {
                Latitude = c1.Latitude + (c2.Latitude - c1.Latitude) * ratio,
                Longitude = c1.Longitude + (c2.Longitude - c1.Longitude) * ratio,
                Altitude = c1.Altitude + (c2.Altitude - c1.Altitude) * ratio,
                Speed = c1.Speed + (c2.Speed - c1.Speed) * ratio,
                Course = c1.Course + (c2.Course - c1.Course) * ratio
            };
            // Time is interpolated via the span in hours. For example, c1 at 10:00, c2 at 12:00
            // and ratio 0.25 give 10:30.
            var ts = (c2.Datetime - c1.Datetime).TotalHours;
            ret.Datetime = c1.Datetime.AddHours(ts * ratio);
            return ret;
        }

        #endregion

    }

}
