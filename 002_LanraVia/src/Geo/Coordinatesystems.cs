/*
 * Converts WGS84 coordinates to and from the text of the user's chosen system, and gives each
 * system its grid steps and a proj.4 projection. Init replaces the static Current with a system
 * built by Create. ToStringCoo formats through Current and stores the coordinate in _shown, which
 * the zoned systems' Proj4 getters read, so their projection follows the coordinate shown last.
 * TryParse tries several systems in turn and keeps the first success. UTM, MGRS and every
 * Transverse Mercator grid share TmForward and TmInverse, built on MeridianArc, and datum shifts
 * go through Ellipsoid.Shift.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LanraVia.Maps.Projection;

namespace LanraVia.Geo
{
    /// <summary>
    /// Shows and reads coordinates in the coordinate system the user picked (Init): WGS84 degrees
    /// in three forms, UTM, MGRS and the national grids. Reading also takes degrees, UTM and MGRS
    /// whatever system is picked.
    /// </summary>
    public static class Coordinatesystems
    {
        /// <summary>
        /// Degree for the WGS84 forms; Meter for every projected grid here (Transverse Mercator,
        /// UTM, MGRS, Swiss, Lambert-93).
        /// </summary>
        public enum eUnit
        {
            Degree,
            Meter
        }

        /// <summary>
        /// Each system works both ways: ToString formats a WGS84 coordinate, and TryParse reads one
        /// back, returning false with a null coordinate when the text is not in its form.
        /// </summary>
        public interface ICoordinatesystem
        {
            /// <summary>
            /// Several ids share one class: UTM and Metergrid both give Utm, and CH1903 and
            /// Swiss_Grid both give Swiss, told apart only by this id.
            /// </summary>
            Units.eCoordinatesystem Id { get; }

            eUnit Unit { get; }

            /// <summary>
            /// The steps a grid may be drawn with, in Unit.
            /// </summary>
            List<double> GridSíze { get; }

            /// <summary>
            /// The projection from WGS84 into the system's grid; for the systems in zones (UTM,
            /// Gauss-Krüger) the zone of the coordinate shown last.
            /// </summary>
            Proj4 Proj4 { get; }

            string ToString(Coordinate coo);

            bool TryParse(string text, out Coordinate coo);
        }

        /// <summary>
        /// The DDMMM degree form until Init is called.
        /// </summary>
        public static ICoordinatesystem Current { get; private set; } = Create(Units.eCoordinatesystem.DDMMM);

        /// <summary>
        /// Builds a fresh system object for the id. An id that Create does not list gets a Degrees
        /// object with that id, whose Format shows DDDDD or DDMMSS for those ids and DDMMM for any
        /// other.
        /// </summary>
        public static void Init(Units.eCoordinatesystem coordinatesystem)
        {
            Current = Create(coordinatesystem);
        }

        /// <summary>
        /// The coordinate shown last, whose zone the zoned systems' Proj4 takes.
        /// </summary>
        private static Coordinate _shown = new Coordinate(0, 9);

        /// <summary>
        /// A null coordinate gives an empty string and leaves _shown unchanged. Any other
        /// coordinate becomes _shown before it is formatted, so a later Proj4 from UTM, MGRS or
        /// Gauss-Krüger uses that coordinate's zone.
        /// </summary>
        public static string ToStringCoo(Coordinate coo)
        {
            if (coo == null)
                return "";
            _shown = coo;
            return Current.ToString(coo);
        }

        /// <summary>
        /// A latitude as a grid label, in the degree form of the current system.
        /// </summary>
        public static string ToStringLat(double lat)
        {
            // Uses Current when it is a degree form and DDMMM otherwise, so grid labels stay in
            // degrees even when a metre grid is picked.
            return DegreeForm().Format(lat, true);
        }

        /// <summary>
        /// Like ToStringLat; Format takes the hemisphere letter from the sign and shows the
        /// absolute value.
        /// </summary>
        public static string ToStringLon(double lon)
        {
            return DegreeForm().Format(lon, false);
        }

        public static bool TryParse(string text, out Coordinate coo)
        {
            coo = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            text = text.Trim();
            // The degree form comes first, so "48 11" reads as latitude 48, longitude 11 even when
            // a metre grid is current, although its MeterPair would also accept two numbers. Next
            // come the picked system, then UTM and MGRS whatever is picked. A system that is both
            // Current and in the fixed list is simply tried twice.
            foreach (var system in new ICoordinatesystem[] { DegreeForm(), Current, new Utm(), new Mgrs() })
            {
                if (system.TryParse(text, out coo))
                    return true;
            }
            coo = null;
            return false;
        }

        private static Degrees DegreeForm()
        {
            return Current as Degrees ?? new Degrees(Units.eCoordinatesystem.DDMMM);
        }

        /// <summary>
        /// Each TransverseMercator gets its ellipsoid, the datum shift to WGS84 in metres (null for
        /// none), the central meridian in degrees, the scale factor, the false easting and the
        /// false northing. For example, AustriaM31 is centred on 13 1/3° with 450 000 m false
        /// easting.
        /// </summary>
        private static ICoordinatesystem Create(Units.eCoordinatesystem id)
        {
            switch (id)
            {
                case Units.eCoordinatesystem.UTM:
                case Units.eCoordinatesystem.Metergrid:
                    return new Utm(id);
                case Units.eCoordinatesystem.MGRS:
                    return new Mgrs();
                case Units.eCoordinatesystem.CH1903:
                case Units.eCoordinatesystem.Swiss_Grid:
                    return new Swiss(id);
                case Units.eCoordinatesystem.GaussKrueger3:
                    // A central meridian of 0 selects the zoned case: the zone, central meridian
                    // and false easting come from each point's longitude.
                    return new TransverseMercator(id, Ellipsoid.Bessel, new[] { 587.0, 16.0, 393.0 }, 0, 1.0, 0, 0);
                case Units.eCoordinatesystem.AustriaM28:
                    return new TransverseMercator(id, Ellipsoid.Bessel, new[] { 577.326, 90.129, 463.919 }, 10 + 1 / 3.0, 1.0, 150000, -5000000);
                case Units.eCoordinatesystem.AustriaM31:
                    return new TransverseMercator(id, Ellipsoid.Bessel, new[] { 577.326, 90.129, 463.919 }, 13 + 1 / 3.0, 1.0, 450000, -5000000);
                case Units.eCoordinatesystem.AustriaM34:
                    return new TransverseMercator(id, Ellipsoid.Bessel, new[] { 577.326, 90.129, 463.919 }, 16 + 1 / 3.0, 1.0, 750000, -5000000);
                case Units.eCoordinatesystem.DK:
                    // A null shift makes Ellipsoid.Shift return at once, so GRS80 degrees are used
                    // as WGS84 degrees.
                    return new TransverseMercator(id, Ellipsoid.Grs80, null, 9, 0.9996, 500000, 0);
                case Units.eCoordinatesystem.NZ:
                    return new TransverseMercator(id, Ellipsoid.Grs80, null, 173, 0.9996, 1600000, 10000000);
                case Units.eCoordinatesystem.French:
                    return new Lambert93();
                default:
                    return new Degrees(id);
            }
        }

        /// <summary>
        /// From 100 m to 100 km in 1-2-5 steps, shared by every metre system.
        /// </summary>
        private static readonly List<double> MeterGridSteps = new List<double> { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000 };

        /// <summary>
        /// One arc second up to 30°: 1", 5", 10", 30", then 1', 5', 10', then 0.5°, 1°, 2°, 5°,
        /// 10°, 15° and 30°.
        /// </summary>
        private static readonly List<double> DegreeGridSteps = new List<double> { 1 / 3600.0, 5 / 3600.0, 10 / 3600.0, 30 / 3600.0, 1 / 60.0, 5 / 60.0, 10 / 60.0, 0.5, 1, 2, 5, 10, 15, 30 };

        /// <summary>
        /// Two numbers, each with an optional decimal point or comma and optionally followed by one
        /// letter m, E or N, separated by a comma, semicolon or space. Examples are "691608
        /// 5334760" and "691608 m; 5334760 m".
        /// </summary>
        private static readonly Regex MeterPair = new Regex(@"^([-+]?\d+(?:[.,]\d+)?)\s*[mE]?\s*[,;\s]\s*([-+]?\d+(?:[.,]\d+)?)\s*[mN]?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A signed number with an optional fraction and exponent, such as "-1.5e-3". A comma is
        /// not a decimal mark here, so "1,5" gives the two numbers 1 and 5.
        /// </summary>
        private static readonly Regex Number = new Regex(@"[-+]?(?:\d+(?:\.\d*)?|\.\d+)(?:[eE][-+]?\d+)?");

        /// <summary>
        /// Every number in the text in its order, e.g. the six values of a world file.
        /// </summary>
        public static List<double> ParseNumbers(string text)
        {
            // Null text gives an empty list. Every match is parsed with the invariant culture, so
            // the point is the decimal separator on any machine.
            return Number.Matches(text ?? "").Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
        }

        private static double ToDouble(string s)
        {
            // A decimal comma becomes a point first: "691608,5" gives 691608.5.
            return double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        private static string Meters(double v)
        {
            // Math.Round rounds halves to even, so 691608.5 gives 691608 and 691609.5 gives
            // 691610.
            return Math.Round(v).ToString("0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// WGS84 degrees: DDDDD "N 48.13743° E 11.57549°", DDMMM "N 48° 08.246' E 11° 34.529'",
        /// DDMMSS "N 48° 08' 14.7" E 11° 34' 31.8"".
        /// </summary>
        private class Degrees : ICoordinatesystem
        {
            /// <summary>
            /// A token is either a number or one hemisphere letter. Degree signs, quotes and spaces
            /// simply fall between matches. A number written as ".5" yields just "5".
            /// </summary>
            private static readonly Regex Token = new Regex(@"[-+]?\d+(?:\.\d+)?|[NSEOW]", RegexOptions.IgnoreCase);

            public Degrees(Units.eCoordinatesystem id)
            {
                Id = id;
            }

            public Units.eCoordinatesystem Id { get; }

            public eUnit Unit => eUnit.Degree;

            public List<double> GridSíze => DegreeGridSteps;

            /// <summary>
            /// Plain longitude/latitude on WGS84, whichever of the three forms is shown.
            /// </summary>
            public Proj4 Proj4 => Proj4.CreateProj4("+proj=longlat +datum=WGS84 +no_defs");

            public string ToString(Coordinate coo)
            {
                return Format(coo.Latitude, true) + " " + Format(coo.Longitude, false);
            }

            /// <summary>
            /// Rounds once, to the smallest unit shown, and then splits the result, so a carry can
            /// never show 60 minutes or 60 seconds.
            /// </summary>
            public string Format(double degree, bool islat)
            {
                var letter = islat ? (degree < 0 ? Units.LetterS : Units.LetterN) : (degree < 0 ? Units.LetterW : Units.LetterO);
                var a = Math.Abs(degree);
                var ci = CultureInfo.InvariantCulture;
                switch (Id)
                {
                    case Units.eCoordinatesystem.DDDDD:
                        return letter + " " + a.ToString("0.00000", ci) + "°";
                    case Units.eCoordinatesystem.DDMMSS:
                        {
                            // Works in tenths of a second. For 48.13743°: 48.13743 × 36000 =
                            // 1732947.48, rounded to 1732947. Degrees are 1732947 / 36000 = 48,
                            // minutes are 2888 % 60 = 8, and seconds are 147 / 10 = 14.7.
                            var tenths = (long)Math.Round(a * 36000);
                            var d = tenths / 36000;
                            var m = tenths / 600 % 60;
                            var s = tenths % 600 / 10.0;
                            return letter + " " + d + "° " + m.ToString("00") + "' " + s.ToString("00.0", ci) + "\"";
                        }
                    default:
                        {
                            // Works in thousandths of a minute. For 48.13743°: × 60000 =
                            // 2888245.8, rounded to 2888246. Degrees are 48, and minutes are 8246
                            // / 1000 = 8.246, giving "08.246'".
                            var thousandths = (long)Math.Round(a * 60000);
                            var d = thousandths / 60000;
                            var m = thousandths % 60000 / 1000.0;
                            return letter + " " + d + "° " + m.ToString("00.000", ci) + "'";
                        }
                }
            }

            /// <summary>
            /// Reads two groups of one to three numbers (degrees, minutes, seconds), each with an
            /// optional hemisphere letter before or after it (O is east); without letters the
            /// first group is the latitude. Decimal commas are read when the text has no point.
            /// </summary>
            public bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                // Commas turn into points only when the text has no point and at least two
                // digit-comma-digit spots. So "48,137 11,575" becomes "48.137 11.575", while
                // "48,11" stays two numbers separated by a comma.
                if (!text.Contains('.') && Regex.Matches(text, @"\d,\d").Count >= 2)
                    text = Regex.Replace(text, @"(\d),(\d)", "$1.$2");
                // Everything but numbers, hemisphere letters and the usual separators makes the
                // text no coordinate ("Berlin", "A9 exit 12").
                if (Regex.IsMatch(text, @"[^\d\s.,;:+\-°'""′″NSEOW]", RegexOptions.IgnoreCase))
                    return false;

                // groups holds the numbers of each group, and letters holds its hemisphere letter
                // at the same index, with '\0' for none. closed means the next number opens a new
                // group. pending is a letter read before the group it belongs to.
                var groups = new List<List<double>>();
                var letters = new List<char>();
                bool closed = true;
                char pending = '\0';
                foreach (Match m in Token.Matches(text))
                {
                    if (char.IsLetter(m.Value[0]))
                    {
                        var letter = char.ToUpperInvariant(m.Value[0]);
                        // A letter after a group without one ends that group ("48 12.3 N");
                        // otherwise it starts the next one ("N 48 12.3").
                        if (!closed && letters[letters.Count - 1] == '\0')
                        {
                            letters[letters.Count - 1] = letter;
                            closed = true;
                        }
                        else
                        {
                            pending = letter;
                            closed = true;
                        }
                        continue;
                    }
                    // A number opens a new group after a letter or a closed group, after three
                    // numbers, or when it carries a sign. So "48 12 30 11 34 50" gives two groups
                    // of three, and "48.1 -11.5" gives two groups of one.
                    if (closed || groups[groups.Count - 1].Count == 3 || m.Value[0] == '-' || m.Value[0] == '+')
                    {
                        groups.Add(new List<double>());
                        letters.Add(pending);
                        pending = '\0';
                        closed = false;
                    }
                    groups[groups.Count - 1].Add(double.Parse(m.Value, CultureInfo.InvariantCulture));
                }
                // A trailing letter with no number after it fails the whole text, for example "48
                // 11 N E".
                if (pending != '\0')
                    return false;

                // Without letters two, four or six numbers split into two equal groups.
                if (letters.All(l => l == '\0'))
                {
                    // Without letters the loop's grouping is thrown away. "48 12.3 11 34.5" first
                    // groups as [48, 12.3, 11] and [34.5], then splits evenly into [48, 12.3] and
                    // [11, 34.5].
                    var all = groups.SelectMany(g => g).ToList();
                    // An odd count, no numbers, or more than six numbers cannot split into two
                    // equal groups, so "48 11 30" fails.
                    if (all.Count == 0 || all.Count > 6 || all.Count % 2 != 0)
                        return false;
                    var half = all.Count / 2;
                    groups = new List<List<double>> { all.Take(half).ToList(), all.Skip(half).ToList() };
                    letters = new List<char> { '\0', '\0' };
                }
                // With letters the loop's groups stand as built, and anything but exactly two
                // fails, such as "N 48" alone.
                if (groups.Count != 2)
                    return false;

                double lat, lon;
                // The pair is swapped when the first group has E, O or W or the second has N or S.
                // So "E 11 N 48" gives latitude 48, longitude 11.
                bool firstislon = letters[0] == 'E' || letters[0] == 'O' || letters[0] == 'W' || letters[1] == 'N' || letters[1] == 'S';
                if (!ToDegree(groups[firstislon ? 1 : 0], letters[firstislon ? 1 : 0], out lat) ||
                    !ToDegree(groups[firstislon ? 0 : 1], letters[firstislon ? 0 : 1], out lon))
                    return false;
                // A value outside ±90 for latitude or ±180 for longitude, such as "95 11", is no
                // coordinate.
                if (Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                    return false;
                coo = new Coordinate(lat, lon);
                return true;
            }

            /// <summary>
            /// The value is negative when the first number is negative or the letter is S or W.
            /// double.IsNegative also catches -0, so "-0 30" gives -0.5°. Minutes and seconds must
            /// lie in [0, 60), and only the last number given may have a fraction. For example,
            /// [48, 8, 14.7] gives 48 + 8/60 + 14.7/3600 ≈ 48.137417.
            /// </summary>
            private static bool ToDegree(List<double> parts, char letter, out double degree)
            {
                degree = 0;
                var negative = double.IsNegative(parts[0]) || letter == 'S' || letter == 'W';
                var d = Math.Abs(parts[0]);
                double m = parts.Count > 1 ? parts[1] : 0;
                double s = parts.Count > 2 ? parts[2] : 0;
                if (m < 0 || m >= 60 || s < 0 || s >= 60)
                    return false;
                // Minutes with a fraction may not be followed by seconds.
                if (parts.Count > 2 && m != Math.Floor(m))
                    return false;
                if (parts.Count > 1 && d != Math.Floor(d))
                    return false;
                degree = d + m / 60 + s / 3600;
                if (negative)
                    degree = -degree;
                return true;
            }
        }

        /// <summary>
        /// A holds the semi-major axis in metres, and E2 the squared eccentricity derived from the
        /// flattening f as f(2 - f). WGS84 and GRS80 share A and differ only slightly in f.
        /// </summary>
        private class Ellipsoid
        {
            public static readonly Ellipsoid Wgs84 = new Ellipsoid("WGS84", 6378137.0, 1 / 298.257223563);
            public static readonly Ellipsoid Grs80 = new Ellipsoid("GRS80", 6378137.0, 1 / 298.257222101);
            public static readonly Ellipsoid Bessel = new Ellipsoid("bessel", 6377397.155, 1 / 299.1528128);

            public Ellipsoid(string name, double a, double f)
            {
                Name = name;
                A = a;
                E2 = f * (2 - f);
            }

            /// <summary>
            /// The name proj.4 knows the ellipsoid by.
            /// </summary>
            public string Name { get; }

            public double A { get; }

            public double E2 { get; }

            /// <summary>
            /// Moves a point from WGS84 onto this ellipsoid's datum (sign 1) or back (sign -1)
            /// with the datum's shift of the earth's centre (datum to WGS84).
            /// </summary>
            public void Shift(double[] shift, int sign, ref double lat, ref double lon)
            {
                // The point is turned into earth-centred X, Y, Z on the source ellipsoid at height
                // 0. The shift is subtracted (sign 1) or added (sign -1), and the result is turned
                // back into latitude and longitude on the target ellipsoid. The height found on
                // the way is dropped, and a null shift leaves the degrees unchanged.
                if (shift == null)
                    return;
                var from = sign > 0 ? Wgs84 : this;
                var to = sign > 0 ? this : Wgs84;
                var phi = lat * Math.PI / 180;
                var lam = lon * Math.PI / 180;
                // n is the prime vertical radius at the latitude, on the source ellipsoid.
                var n = from.A / Math.Sqrt(1 - from.E2 * Math.Sin(phi) * Math.Sin(phi));
                var x = n * Math.Cos(phi) * Math.Cos(lam) - sign * shift[0];
                var y = n * Math.Cos(phi) * Math.Sin(lam) - sign * shift[1];
                var z = n * (1 - from.E2) * Math.Sin(phi) - sign * shift[2];
                var p = Math.Sqrt(x * x + y * y);
                // Starts from the latitude for height 0; the loop below refines it.
                phi = Math.Atan2(z, p * (1 - to.E2));
                // Five fixed passes, each recomputing the height h and then the latitude from it,
                // with no convergence test.
                for (int i = 0; i < 5; i++)
                {
                    var nn = to.A / Math.Sqrt(1 - to.E2 * Math.Sin(phi) * Math.Sin(phi));
                    var h = p / Math.Cos(phi) - nn;
                    phi = Math.Atan2(z, p * (1 - to.E2 * nn / (nn + h)));
                }
                lat = phi * 180 / Math.PI;
                lon = Math.Atan2(y, x) * 180 / Math.PI;
            }
        }

        /// <summary>
        /// Transverse Mercator (the USGS series): UTM, Gauss-Krüger, the Austrian and New Zealand
        /// grids. A central meridian of 0 means 3° zones with the zone number before the false
        /// easting (Gauss-Krüger).
        /// </summary>
        private class TransverseMercator : ICoordinatesystem
        {
            private readonly Ellipsoid _ellipsoid;
            private readonly double[] _shift;
            private readonly double _lon0;
            private readonly double _k0;
            private readonly double _fe;
            private readonly double _fn;

            public Proj4 Proj4
            {
                get
                {
                    // In the zoned case the zone is the last shown longitude divided by 3 and
                    // rounded. For 11.6° that is zone 4, central meridian 12° and false easting 4
                    // 500 000 m.
                    double lon0 = _lon0, fe = _fe;
                    if (lon0 == 0)
                    {
                        var zone = Math.Round(_shown.Longitude / 3);
                        lon0 = zone * 3;
                        fe = zone * 1000000 + 500000;
                    }
                    var ci = CultureInfo.InvariantCulture;
                    // The three shift values go into towgs84 followed by zero rotations and a zero
                    // scale change.
                    var towgs84 = _shift == null ? "" : " +towgs84=" + string.Join(",", _shift.Select(v => v.ToString(ci))) + ",0,0,0,0";
                    return Proj4.CreateProj4("+proj=tmerc +lat_0=0 +lon_0=" + lon0.ToString(ci) + " +k=" + _k0.ToString(ci)
                                             + " +x_0=" + fe.ToString(ci) + " +y_0=" + _fn.ToString(ci)
                                             + " +ellps=" + _ellipsoid.Name + towgs84 + " +units=m +no_defs");
                }
            }

            public TransverseMercator(Units.eCoordinatesystem id, Ellipsoid ellipsoid, double[] shift, double lon0, double k0, double fe, double fn)
            {
                Id = id;
                _ellipsoid = ellipsoid;
                _shift = shift;
                _lon0 = lon0;
                _k0 = k0;
                _fe = fe;
                _fn = fn;
            }

            public Units.eCoordinatesystem Id { get; }

            public eUnit Unit => eUnit.Meter;

            public List<double> GridSíze => MeterGridSteps;

            public virtual string ToString(Coordinate coo)
            {
                // Forward handles the datum and the zone; the text gives easting, then northing,
                // in whole metres.
                Forward(coo.Latitude, coo.Longitude, out double e, out double n);
                return "E " + Meters(e) + " N " + Meters(n);
            }

            public virtual bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                // Upper-case E or N labels before a number are dropped first, so "E 3468123 N
                // 5334567" and "3468123 5334567" read alike. A NaN or out-of-range result fails.
                var m = MeterPair.Match(Regex.Replace(text, @"\b[EN]\s+", ""));
                if (!m.Success)
                    return false;
                Inverse(ToDouble(m.Groups[1].Value), ToDouble(m.Groups[2].Value), out double lat, out double lon);
                if (double.IsNaN(lat) || double.IsNaN(lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                    return false;
                coo = new Coordinate(lat, lon);
                return true;
            }

            public void Forward(double lat, double lon, out double e, out double n)
            {
                // The shift to the local datum comes first, so a Gauss-Krüger zone is picked from
                // the longitude on that datum. For 10.4°, the zone is round(3.47) = 3, with
                // central meridian 9° and false easting 3 500 000.
                _ellipsoid.Shift(_shift, 1, ref lat, ref lon);
                double lon0 = _lon0, fe = _fe;
                if (lon0 == 0)
                {
                    var zone = Math.Round(lon / 3);
                    lon0 = zone * 3;
                    fe = zone * 1000000 + 500000;
                }
                TmForward(_ellipsoid, lat, lon, lon0, _k0, fe, _fn, out e, out n);
            }

            public void Inverse(double e, double n, out double lat, out double lon)
            {
                double lon0 = _lon0, fe = _fe;
                if (lon0 == 0)
                {
                    // In the zoned case the zone is the millions digit of the easting: 3 468 000
                    // gives zone 3 and central meridian 9°. The shift back to WGS84 runs after the
                    // grid inverse.
                    var zone = Math.Floor(e / 1000000);
                    lon0 = zone * 3;
                    fe = zone * 1000000 + 500000;
                }
                TmInverse(_ellipsoid, e, n, lon0, _k0, fe, _fn, out lat, out lon);
                _ellipsoid.Shift(_shift, -1, ref lat, ref lon);
            }
        }

        /// <summary>
        /// Meridian distance from the equator to latitude phi (in radians) on the ellipsoid, as a
        /// series in e², e⁴ and e⁶. TmForward uses it as the base of the northing.
        /// </summary>
        private static double MeridianArc(Ellipsoid el, double phi)
        {
            var e2 = el.E2;
            var e4 = e2 * e2;
            var e6 = e4 * e2;
            return el.A * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                           - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                           + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                           - 35 * e6 / 3072 * Math.Sin(6 * phi));
        }

        /// <summary>
        /// lat, lon and lon0 are in degrees, and a is the longitude difference times cos φ, in
        /// radians. The easting series runs to a⁵ and the northing to a⁶, scaled by k0 and offset
        /// by fe and fn. On the central meridian a = 0, so e = fe exactly and n = fn + k0·M.
        /// </summary>
        private static void TmForward(Ellipsoid el, double lat, double lon, double lon0, double k0, double fe, double fn, out double e, out double n)
        {
            var phi = lat * Math.PI / 180;
            var ep2 = el.E2 / (1 - el.E2);
            var nu = el.A / Math.Sqrt(1 - el.E2 * Math.Sin(phi) * Math.Sin(phi));
            var t = Math.Tan(phi) * Math.Tan(phi);
            var c = ep2 * Math.Cos(phi) * Math.Cos(phi);
            var a = Math.Cos(phi) * (lon - lon0) * Math.PI / 180;
            var m = MeridianArc(el, phi);
            e = fe + k0 * nu * (a + (1 - t + c) * Math.Pow(a, 3) / 6 + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(a, 5) / 120);
            n = fn + k0 * (m + nu * Math.Tan(phi) * (a * a / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(a, 4) / 24
                                                   + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(a, 6) / 720));
        }

        /// <summary>
        /// Reverses TmForward. It finds the footpoint latitude phi1 from the meridian distance (n -
        /// fn)/k0 through the e1 series, then corrects by powers of d = (e - fe)/(N1·k0). An
        /// easting equal to fe gives d = 0, so lon = lon0 and lat = phi1.
        /// </summary>
        private static void TmInverse(Ellipsoid el, double e, double n, double lon0, double k0, double fe, double fn, out double lat, out double lon)
        {
            var e2 = el.E2;
            var ep2 = e2 / (1 - e2);
            var m = (n - fn) / k0;
            var mu = m / (el.A * (1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256));
            var e1 = (1 - Math.Sqrt(1 - e2)) / (1 + Math.Sqrt(1 - e2));
            var phi1 = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu)
                          + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                          + 151 * Math.Pow(e1, 3) / 96 * Math.Sin(6 * mu)
                          + 1097 * Math.Pow(e1, 4) / 512 * Math.Sin(8 * mu);
            var sin1 = Math.Sin(phi1);
            var c1 = ep2 * Math.Cos(phi1) * Math.Cos(phi1);
            var t1 = Math.Tan(phi1) * Math.Tan(phi1);
            var n1 = el.A / Math.Sqrt(1 - e2 * sin1 * sin1);
            var r1 = el.A * (1 - e2) / Math.Pow(1 - e2 * sin1 * sin1, 1.5);
            var d = (e - fe) / (n1 * k0);
            var phi = phi1 - n1 * Math.Tan(phi1) / r1 * (d * d / 2 - (5 + 3 * t1 + 10 * c1 - 4 * c1 * c1 - 9 * ep2) * Math.Pow(d, 4) / 24
                                                         + (61 + 90 * t1 + 298 * c1 + 45 * t1 * t1 - 252 * ep2 - 3 * c1 * c1) * Math.Pow(d, 6) / 720);
            var lam = (d - (1 + 2 * t1 + c1) * Math.Pow(d, 3) / 6 + (5 - 2 * c1 + 28 * t1 - 3 * c1 * c1 + 8 * ep2 + 24 * t1 * t1) * Math.Pow(d, 5) / 120) / Math.Cos(phi1);
            lat = phi * 180 / Math.PI;
            lon = lon0 + lam * 180 / Math.PI;
        }

        /// <summary>
        /// UTM on WGS84: "32U 691608 5334760"; the zone follows the longitude, with the
        /// exceptions of Norway and Svalbard.
        /// </summary>
        private class Utm : ICoordinatesystem
        {
            private const string Bands = "CDEFGHJKLMNPQRSTUVWXX";
            /// <summary>
            /// The zone has one or two digits and is followed by the band letter. At least one
            /// space must separate the band from the easting. The zone's range is checked only
            /// after matching.
            /// </summary>
            private static readonly Regex Pattern = new Regex(@"^(\d{1,2})\s*([C-HJ-NP-X])\s+(\d+(?:[.,]\d+)?)\s*m?\s*[E]?\s*[,;\s]\s*(\d+(?:[.,]\d+)?)\s*m?\s*N?$", RegexOptions.IgnoreCase);

            public Utm(Units.eCoordinatesystem id = Units.eCoordinatesystem.UTM)
            {
                Id = id;
            }

            public Units.eCoordinatesystem Id { get; }

            public eUnit Unit => eUnit.Meter;

            public List<double> GridSíze => MeterGridSteps;

            public Proj4 Proj4
            {
                get
                {
                    // Zone and hemisphere come from _shown, the coordinate last formatted.
                    return Proj4.CreateProj4("+proj=utm +zone=" + Zone(_shown.Latitude, _shown.Longitude) + (_shown.Latitude < 0 ? " +south" : "") + " +datum=WGS84 +units=m +no_defs");
                }
            }

            /// <summary>
            /// Plain zones are 6° wide from 180° W: 11.5° gives floor(191.5 / 6) + 1 = 32. Southern
            /// Norway (56–64° N, 3–12° E) is all zone 32, and at 72–84° N between 0° and 42° only
            /// zones 31, 33, 35 and 37 are used. Longitude 180 would give 61, which Math.Min caps
            /// at 60.
            /// </summary>
            public static int Zone(double lat, double lon)
            {
                if (lat >= 56 && lat < 64 && lon >= 3 && lon < 12)
                    return 32;
                if (lat >= 72 && lat < 84 && lon >= 0 && lon < 42)
                    return lon < 9 ? 31 : lon < 21 ? 33 : lon < 33 ? 35 : 37;
                return Math.Min(60, (int)Math.Floor((lon + 180) / 6) + 1);
            }

            public static char Band(double lat)
            {
                // Clamps to the first and last band, so latitudes south of 80° S give C and north
                // of 84° N give X.
                return Bands[Math.Max(0, Math.Min(20, (int)Math.Floor((lat + 80) / 8)))];
            }

            public static void Forward(double lat, double lon, out int zone, out char band, out double e, out double n)
            {
                zone = Zone(lat, lon);
                band = Band(lat);
                // The central meridian of zone z is 6z - 183: zone 32 gives 9°. South of the
                // equator a 10 000 km false northing is added.
                TmForward(Ellipsoid.Wgs84, lat, lon, zone * 6 - 183, 0.9996, 500000, lat < 0 ? 10000000 : 0, out e, out n);
            }

            public static void Inverse(int zone, char band, double e, double n, out double lat, out double lon)
            {
                // The hemisphere comes only from the band: C to M are south, N to X north.
                var south = char.ToUpperInvariant(band) < 'N';
                TmInverse(Ellipsoid.Wgs84, e, n, zone * 6 - 183, 0.9996, 500000, south ? 10000000 : 0, out lat, out lon);
            }

            public string ToString(Coordinate coo)
            {
                Forward(coo.Latitude, coo.Longitude, out int zone, out char band, out double e, out double n);
                return zone + band.ToString() + " " + Meters(e) + " " + Meters(n);
            }

            public bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                var m = Pattern.Match(text);
                if (!m.Success)
                    return false;
                var zone = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                if (zone < 1 || zone > 60)
                    return false;
                Inverse(zone, m.Groups[2].Value[0], ToDouble(m.Groups[3].Value), ToDouble(m.Groups[4].Value), out double lat, out double lon);
                // Only a NaN latitude or one beyond ±90 fails here.
                if (double.IsNaN(lat) || Math.Abs(lat) > 90)
                    return false;
                coo = new Coordinate(lat, lon);
                return true;
            }
        }

        /// <summary>
        /// MGRS: "32U PU 91608 34760", UTM with the 100 km square named by two letters; the
        /// position is given to 1 m.
        /// </summary>
        private class Mgrs : ICoordinatesystem
        {
            /// <summary>
            /// The column letter sets cycle every three zones: zones 1, 4, 7… use A–H, zones 2, 5,
            /// 8… use J–R, and zones 3, 6, 9… use S–Z. The k-th letter names the k-th 100 km of
            /// easting.
            /// </summary>
            private static readonly string[] Columns = { "ABCDEFGH", "JKLMNPQR", "STUVWXYZ" };
            private const string Rows = "ABCDEFGHJKLMNPQRSTUV";
            /// <summary>
            /// Matched against the upper-cased text. The two digit runs may be joined or split by
            /// spaces.
            /// </summary>
            private static readonly Regex Pattern = new Regex(@"^(\d{1,2})\s*([C-HJ-NP-X])\s*([A-HJ-NP-Z])([A-HJ-NP-V])\s*(\d{1,5})\s*(\d{1,5})$", RegexOptions.IgnoreCase);

            public Units.eCoordinatesystem Id => Units.eCoordinatesystem.MGRS;

            public eUnit Unit => eUnit.Meter;

            public List<double> GridSíze => MeterGridSteps;

            public Proj4 Proj4 => new Utm().Proj4;

            public string ToString(Coordinate coo)
            {
                Utm.Forward(coo.Latitude, coo.Longitude, out int zone, out char band, out double e, out double n);
                var col = (int)Math.Floor(e / 100000);
                // For northing 5 334 760 in zone 32: 53 % 20 = 13, shifted for the even zone to
                // 18, which is U.
                var row = (int)Math.Floor(n / 100000) % 20;
                if (zone % 2 == 0)
                    row = (row + 5) % 20;
                // For easting 691 608 in zone 32: column 6, letter set (32 - 1) % 3 = 1,
                // 'JKLMNPQR'[5] = P, so the square is "PU".
                var square = Columns[(zone - 1) % 3][col - 1].ToString() + Rows[row];
                // The position inside the square is truncated, not rounded: 691608.9 gives 91608.
                var ee = (int)Math.Floor(e) % 100000;
                var nn = (int)Math.Floor(n) % 100000;
                return zone + band.ToString() + " " + square + " " + ee.ToString("00000") + " " + nn.ToString("00000");
            }

            public bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                var m = Pattern.Match(text.ToUpperInvariant());
                if (!m.Success)
                    return false;
                // The runs are joined before splitting, because the pattern splits an unbroken
                // "91603476" as 5 + 3 digits. Fewer digits mean coarser precision: "9160 3476"
                // gives half 4 and scale 10, so 9160 becomes 91 600 m.
                var digits = m.Groups[5].Value + m.Groups[6].Value;
                if (digits.Length % 2 != 0)
                    return false;
                var half = digits.Length / 2;
                var scale = Math.Pow(10, 5 - half);
                var zone = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                var band = m.Groups[2].Value[0];
                if (zone < 1 || zone > 60)
                    return false;
                var col = Columns[(zone - 1) % 3].IndexOf(m.Groups[3].Value[0]);
                var row = Rows.IndexOf(m.Groups[4].Value[0]);
                if (col < 0 || row < 0)
                    return false;
                // Adding 15 modulo 20 undoes the even-zone shift of five letters.
                if (zone % 2 == 0)
                    row = (row + 15) % 20;
                // The column index counts from 0, so 1 is added: P in zone 32 has index 5, giving
                // 600 000 + 91 608 = 691 608.
                var e = (col + 1) * 100000 + double.Parse(digits.Substring(0, half), CultureInfo.InvariantCulture) * scale;
                var n = row * 100000 + double.Parse(digits.Substring(half), CultureInfo.InvariantCulture) * scale;
                // The row letters repeat every 2000 km: the band's southern edge tells which
                // repetition is meant.
                var bandsouth = -80 + "CDEFGHJKLMNPQRSTUVWX".IndexOf(band) * 8;
                // For band U the southern edge is -80 + 16 × 8 = 48°, whose northing on the
                // central meridian is about 5.32 million m. Row U in zone 32 gives n = 1 334 760,
                // and two steps of 2 000 km lift it to 5 334 760, the first value no more than 100
                // km below that edge.
                Utm.Forward(Math.Max(-80, bandsouth), zone * 6 - 183, out _, out _, out _, out double nsouth);
                if (band < 'N' && bandsouth >= 0)
                    nsouth += 10000000;
                while (n < nsouth - 100000)
                    n += 2000000;
                Utm.Inverse(zone, band, e, n, out double lat, out double lon);
                if (double.IsNaN(lat) || Math.Abs(lat) > 90)
                    return false;
                coo = new Coordinate(lat, lon);
                return true;
            }
        }

        /// <summary>
        /// The Swiss grid CH1903 (LV03) or, as Swiss_Grid, its successor LV95 (2 000 km east and
        /// 1 000 km north more), with swisstopo's approximate formulas (about 1 m).
        /// </summary>
        private class Swiss : ICoordinatesystem
        {
            private readonly double _east;
            private readonly double _north;

            public Swiss(Units.eCoordinatesystem id)
            {
                Id = id;
                bool lv95 = id == Units.eCoordinatesystem.Swiss_Grid;
                _east = lv95 ? 2000000 : 0;
                _north = lv95 ? 1000000 : 0;
            }

            public Units.eCoordinatesystem Id { get; }

            public eUnit Unit => eUnit.Meter;

            public List<double> GridSíze => MeterGridSteps;

            /// <summary>
            /// The same offsets go into x_0 and y_0, so LV95 gets 2 600 000 and 1 200 000.
            /// </summary>
            public Proj4 Proj4 => Proj4.CreateProj4("+proj=somerc +lat_0=46.95240555555556 +lon_0=7.439583333333333 +k_0=1 +x_0=" + (600000 + _east).ToString(CultureInfo.InvariantCulture)
                                                    + " +y_0=" + (200000 + _north).ToString(CultureInfo.InvariantCulture) + " +ellps=bessel +towgs84=674.374,15.056,405.346,0,0,0,0 +units=m +no_defs");

            public string ToString(Coordinate coo)
            {
                // Latitude and longitude become arc seconds less a fixed origin, in units of 10
                // 000 seconds, as the polynomials expect. y is the easting and x the northing, and
                // the easting is printed first. At p = l = 0 the result is "600072 / 200147".
                var p = (coo.Latitude * 3600 - 169028.66) / 10000;
                var l = (coo.Longitude * 3600 - 26782.5) / 10000;
                var y = 600072.37 + 211455.93 * l - 10938.51 * l * p - 0.36 * l * p * p - 44.54 * l * l * l;
                var x = 200147.07 + 308807.95 * p + 3745.25 * l * l + 76.63 * p * p - 194.56 * l * l * p + 119.79 * p * p * p;
                return Meters(y + _east) + " / " + Meters(x + _north);
            }

            public bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                // A slash becomes a space so that "600000 / 200000" fits MeterPair. The method
                // returns true whenever the text matches.
                var m = MeterPair.Match(text.Replace("/", " "));
                if (!m.Success)
                    return false;
                // The offsets are removed, then the values are scaled to units of 1 000 km.
                var y = (ToDouble(m.Groups[1].Value) - _east - 600000) / 1000000;
                var x = (ToDouble(m.Groups[2].Value) - _north - 200000) / 1000000;
                var l = 2.6779094 + 4.728982 * y + 0.791484 * y * x + 0.1306 * y * x * x - 0.0436 * y * y * y;
                var p = 16.9023892 + 3.238272 * x - 0.270978 * y * y - 0.002528 * x * x - 0.0447 * y * y * x - 0.0140 * x * x * x;
                // The polynomials give units of 10 000 arc seconds, and × 100/36 turns them into
                // degrees.
                coo = new Coordinate(p * 100 / 36, l * 100 / 36);
                return true;
            }
        }

        /// <summary>
        /// The French grid Lambert-93 (RGF93 on GRS80, which WGS84 matches to a metre).
        /// </summary>
        private class Lambert93 : ICoordinatesystem
        {
            private const double Lon0 = 3;
            private const double X0 = 700000;
            private const double Y0 = 6600000;
            /// <summary>
            /// The first eccentricity of GRS80, the square root of E2.
            /// </summary>
            private static readonly double E = Math.Sqrt(Ellipsoid.Grs80.E2);
            private static readonly double Nc;
            private static readonly double C;
            private static readonly double Ys;

            /// <summary>
            /// Computed once from the standard parallels 49° and 44° and the origin latitude 46.5°.
            /// Nc is the cone constant, C scales the radius, and Ys is the northing of the cone's
            /// apex.
            /// </summary>
            static Lambert93()
            {
                double phi1 = 49 * Math.PI / 180, phi2 = 44 * Math.PI / 180, phi0 = 46.5 * Math.PI / 180;
                // m(φ) = cos φ / √(1 - e² sin² φ). Nc is fitted so that the scale is true on both
                // standard parallels.
                Func<double, double> m = phi => Math.Cos(phi) / Math.Sqrt(1 - E * E * Math.Sin(phi) * Math.Sin(phi));
                Nc = (Math.Log(m(phi2)) - Math.Log(m(phi1))) / (IsoLat(phi1) - IsoLat(phi2));
                C = Ellipsoid.Grs80.A * m(phi1) / Nc * Math.Exp(Nc * IsoLat(phi1));
                Ys = Y0 + C * Math.Exp(-Nc * IsoLat(phi0));
            }

            /// <summary>
            /// Isometric latitude of phi, in radians; it is 0 at the equator and grows towards the
            /// pole.
            /// </summary>
            private static double IsoLat(double phi)
            {
                return Math.Log(Math.Tan(Math.PI / 4 + phi / 2) * Math.Pow((1 - E * Math.Sin(phi)) / (1 + E * Math.Sin(phi)), E / 2));
            }

            public Units.eCoordinatesystem Id => Units.eCoordinatesystem.French;

            public eUnit Unit => eUnit.Meter;

            public List<double> GridSíze => MeterGridSteps;

            public Proj4 Proj4 => Proj4.CreateProj4("+proj=lcc +lat_1=49 +lat_2=44 +lat_0=46.5 +lon_0=3 +x_0=700000 +y_0=6600000 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs");

            public string ToString(Coordinate coo)
            {
                // r is the distance from the apex and g the angle from the central meridian 3° E.
                // On 3° E, g = 0, so X is exactly 700 000.
                var r = C * Math.Exp(-Nc * IsoLat(coo.Latitude * Math.PI / 180));
                var g = Nc * (coo.Longitude - Lon0) * Math.PI / 180;
                return "X " + Meters(X0 + r * Math.Sin(g)) + " Y " + Meters(Ys - r * Math.Cos(g));
            }

            public bool TryParse(string text, out Coordinate coo)
            {
                coo = null;
                // X and Y labels of either case are dropped, so "X 652000 Y 6862000" matches
                // MeterPair.
                var m = MeterPair.Match(Regex.Replace(text, @"[XY]\s*", "", RegexOptions.IgnoreCase));
                if (!m.Success)
                    return false;
                var dx = ToDouble(m.Groups[1].Value) - X0;
                var dy = ToDouble(m.Groups[2].Value) - Ys;
                var r = Math.Sqrt(dx * dx + dy * dy);
                // Undoes X = X0 + r sin g and Y = Ys - r cos g, hence the negated dy.
                var g = Math.Atan2(dx, -dy);
                var iso = -Math.Log(r / C) / Nc;
                // Starts from the spherical inverse of the isometric latitude. Ten fixed passes
                // then add the eccentricity term.
                var phi = 2 * Math.Atan(Math.Exp(iso)) - Math.PI / 2;
                for (int i = 0; i < 10; i++)
                    phi = 2 * Math.Atan(Math.Pow((1 + E * Math.Sin(phi)) / (1 - E * Math.Sin(phi)), E / 2) * Math.Exp(iso)) - Math.PI / 2;
                // The longitude is 3° plus g / Nc. The method returns true whenever the text
                // matches.
                coo = new Coordinate(phi * 180 / Math.PI, Lon0 + g / Nc * 180 / Math.PI);
                return true;
            }
        }
    }
}
