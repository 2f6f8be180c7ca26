// Replacement for Proj4CSharp: a projection made from a proj.4 definition (turned into WKT) or a
// WKT text, transforming points through ProjNET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Proj4CSharp
{
    internal class Projection : IProjection
    {
        private static readonly CoordinateSystemFactory _csFactory = new CoordinateSystemFactory();
        private static readonly CoordinateTransformationFactory _ctFactory = new CoordinateTransformationFactory();

        private readonly CoordinateSystem _cs;
        private readonly GeographicCoordinateSystem _geog;
        private readonly Dictionary<IProjection, MathTransform[]> _transforms = new Dictionary<IProjection, MathTransform[]>();

        public string InitParameter { get; }

        private Projection(string definition, CoordinateSystem cs)
        {
            InitParameter = definition;
            _cs = cs;
            _geog = cs as GeographicCoordinateSystem ?? (cs as ProjectedCoordinateSystem)?.GeographicCoordinateSystem;
            if (_geog == null)
            {
                throw new ArgumentException("Only geographic and projected coordinate systems are supported.");
            }
        }

        private bool IsProjected => _cs is ProjectedCoordinateSystem;

        /// <summary>
        /// A datum with TOWGS84 values can be shifted to another such datum; without them,
        /// latitude and longitude are carried over unchanged, as proj.4 does.
        /// </summary>
        private bool HasDatumShift => _geog.HorizontalDatum.Wgs84Parameters != null;

        public static Projection Create(string definition)
        {
            string wkt = IsWkt(definition) ? definition : ToWkt(Proj4CSharp.SplitParametersValues(definition));
            return new Projection(definition, _csFactory.CreateFromWkt(wkt));
        }

        private static bool IsWkt(string definition)
        {
            return definition.StartsWith("PROJCS", StringComparison.OrdinalIgnoreCase) || definition.StartsWith("GEOGCS", StringComparison.OrdinalIgnoreCase)
                || definition.StartsWith("COMPD_CS", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The z array is never read or written here, so heights take no part in a datum shift;
        /// proj.4's pj_transform uses z in its geocentric datum conversion.
        /// </summary>
        public void Transform(IProjection dest, long pointCount, int pointOffset, double[] x, double[] y, double[] z)
        {
            Projection target = dest as Projection ?? throw new ArgumentException("Unknown target projection.");
            MathTransform[] steps;
            lock (_transforms)
            {
                if (!_transforms.TryGetValue(target, out steps))
                {
                    steps = Steps(target);
                    _transforms.Add(target, steps);
                }
            }
            int step = pointOffset == 0 ? 1 : pointOffset;
            for (long i = 0; i < pointCount; i++)
            {
                long n = i * step;
                double px = x[n];
                double py = y[n];
                if (!IsProjected)
                {
                    px *= Proj4CSharp.RAD_TO_DEG;
                    py *= Proj4CSharp.RAD_TO_DEG;
                }
                foreach (MathTransform t in steps)
                {
                    t.Transform(ref px, ref py);
                }
                if (double.IsNaN(px) || double.IsNaN(py) || double.IsInfinity(px) || double.IsInfinity(py))
                {
                    throw new ArgumentOutOfRangeException(nameof(x), "The point cannot be transformed.");
                }
                if (!target.IsProjected)
                {
                    px *= Proj4CSharp.DEG_TO_RAD;
                    py *= Proj4CSharp.DEG_TO_RAD;
                }
                x[n] = px;
                y[n] = py;
            }
        }

        /// <summary>
        /// Unproject onto this datum, shift between the datums where both allow it, project on the
        /// target's datum.
        /// </summary>
        private MathTransform[] Steps(Projection target)
        {
            List<MathTransform> steps = new List<MathTransform>();
            if (IsProjected)
            {
                steps.Add(_ctFactory.CreateFromCoordinateSystems(_cs, _geog).MathTransform);
            }
            if (HasDatumShift && target.HasDatumShift && !_geog.HorizontalDatum.Equals(target._geog.HorizontalDatum))
            {
                steps.Add(_ctFactory.CreateFromCoordinateSystems(_geog, target._geog).MathTransform);
            }
            if (target.IsProjected)
            {
                steps.Add(_ctFactory.CreateFromCoordinateSystems(target._geog, target._cs).MathTransform);
            }
            return steps.ToArray();
        }

        private static string ToWkt(Dictionary<string, string> p)
        {
            string proj = Value(p, "+proj");
            if (proj == null)
            {
                throw new ArgumentException("No +proj parameter.");
            }
            string geogcs = GeogcsWkt(p);
            // Only the +proj names listed below are turned into WKT, and any other value throws;
            // proj.4 itself accepts many more, such as geocent or stere.
            switch (proj)
            {
                case "longlat":
                case "latlong":
                case "lonlat":
                case "latlon":
                    return geogcs;
                case "utm":
                    int zone = (int)Number(p, "+zone", 0);
                    if (zone < 1 || zone > 60)
                    {
                        throw new ArgumentException("+zone must be 1 to 60 for utm.");
                    }
                    return ProjcsWkt("UTM zone " + zone, geogcs, "Transverse_Mercator", p,
                        ("latitude_of_origin", 0), ("central_meridian", zone * 6 - 183), ("scale_factor", 0.9996),
                        ("false_easting", 500000), ("false_northing", p.ContainsKey("+south") ? 10000000 : 0));
                case "tmerc":
                    return ProjcsWkt("Transverse Mercator", geogcs, "Transverse_Mercator", p,
                        ("latitude_of_origin", Number(p, "+lat_0", 0)), ("central_meridian", Number(p, "+lon_0", 0)), ("scale_factor", Scale(p)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "merc":
                    if (p.ContainsKey("+lat_ts"))
                    {
                        return ProjcsWkt("Mercator", geogcs, "Mercator_2SP", p,
                            ("standard_parallel_1", Number(p, "+lat_ts", 0)), ("central_meridian", Number(p, "+lon_0", 0)),
                            ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                    }
                    return ProjcsWkt("Mercator", geogcs, "Mercator_1SP", p,
                        ("latitude_of_origin", 0), ("central_meridian", Number(p, "+lon_0", 0)), ("scale_factor", Scale(p)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "lcc":
                    double lat1 = Number(p, "+lat_1", Number(p, "+lat_0", 0));
                    return ProjcsWkt("Lambert Conformal Conic", geogcs, "Lambert_Conformal_Conic_2SP", p,
                        ("standard_parallel_1", lat1), ("standard_parallel_2", Number(p, "+lat_2", lat1)),
                        ("latitude_of_origin", Number(p, "+lat_0", lat1)), ("central_meridian", Number(p, "+lon_0", 0)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "aea":
                    return ProjcsWkt("Albers Equal Area", geogcs, "Albers_Conic_Equal_Area", p,
                        ("standard_parallel_1", Number(p, "+lat_1", 0)), ("standard_parallel_2", Number(p, "+lat_2", 0)),
                        ("latitude_of_center", Number(p, "+lat_0", 0)), ("longitude_of_center", Number(p, "+lon_0", 0)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "laea":
                    return ProjcsWkt("Lambert Azimuthal Equal Area", geogcs, "Lambert_Azimuthal_Equal_Area", p,
                        ("latitude_of_center", Number(p, "+lat_0", 0)), ("longitude_of_center", Number(p, "+lon_0", 0)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "cass":
                    return ProjcsWkt("Cassini", geogcs, "Cassini_Soldner", p,
                        ("latitude_of_origin", Number(p, "+lat_0", 0)), ("central_meridian", Number(p, "+lon_0", 0)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "poly":
                    return ProjcsWkt("Polyconic", geogcs, "Polyconic", p,
                        ("latitude_of_origin", Number(p, "+lat_0", 0)), ("central_meridian", Number(p, "+lon_0", 0)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "sterea":
                    return ProjcsWkt("Oblique Stereographic", geogcs, "Oblique_Stereographic", p,
                        ("latitude_of_origin", Number(p, "+lat_0", 0)), ("central_meridian", Number(p, "+lon_0", 0)), ("scale_factor", Scale(p)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "somerc":
                    return ProjcsWkt("Swiss Oblique Mercator", geogcs, "Hotine_Oblique_Mercator_Azimuth_Center", p,
                        ("latitude_of_center", Number(p, "+lat_0", 0)), ("longitude_of_center", Number(p, "+lon_0", 0)),
                        ("azimuth", 90), ("rectified_grid_angle", 90), ("scale_factor", Scale(p)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                case "omerc":
                    double alpha = Number(p, "+alpha", 0);
                    return ProjcsWkt("Oblique Mercator", geogcs, "Hotine_Oblique_Mercator", p,
                        ("latitude_of_center", Number(p, "+lat_0", 0)), ("longitude_of_center", Number(p, "+lonc", Number(p, "+lon_0", 0))),
                        ("azimuth", alpha), ("rectified_grid_angle", Number(p, "+gamma", alpha)), ("scale_factor", Scale(p)),
                        ("false_easting", Number(p, "+x_0", 0)), ("false_northing", Number(p, "+y_0", 0)));
                default:
                    throw new ArgumentException("Projection not supported: " + proj);
            }
        }

        private static string GeogcsWkt(Dictionary<string, string> p)
        {
            Parameters.Datum datum = null;
            string datumname = Value(p, "+datum");
            if (datumname != null)
            {
                datum = Parameters.Datums.FirstOrDefault(d => string.Equals(d.Name, datumname, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("Unknown datum: " + datumname);
            }
            string ellpsname = Value(p, "+ellps") ?? datum?.Ellipsoid ?? "WGS84";
            Parameters.Ellipsoid ellps = Parameters.Ellipsoids.FirstOrDefault(e => string.Equals(e.Name, ellpsname, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown ellipsoid: " + ellpsname);

            double a = Number(p, "+R", Number(p, "+a", ellps.A));
            double rf;
            if (p.ContainsKey("+R"))
            {
                rf = 0;
            }
            else if (p.ContainsKey("+rf"))
            {
                rf = Number(p, "+rf", 0);
            }
            else if (p.ContainsKey("+f"))
            {
                double f = Number(p, "+f", 0);
                rf = f == 0 ? 0 : 1 / f;
            }
            else if (p.ContainsKey("+b"))
            {
                double b = Number(p, "+b", a);
                rf = a == b ? 0 : a / (a - b);
            }
            else if (p.ContainsKey("+a"))
            {
                // +a alone is a sphere, as in proj.4.
                rf = 0;
            }
            else
            {
                rf = ellps.Rf;
            }

            string towgs84 = Value(p, "+towgs84") ?? datum?.ToWgs84;
            string towgs84wkt = "";
            if (!string.IsNullOrEmpty(towgs84))
            {
                double[] v = towgs84.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (v.Length != 3 && v.Length != 7)
                {
                    throw new ArgumentException("+towgs84 needs 3 or 7 values.");
                }
                towgs84wkt = ",TOWGS84[" + string.Join(",", Enumerable.Range(0, 7).Select(i => Wkt(i < v.Length ? v[i] : 0))) + "]";
            }
            // The prime meridian is always Greenwich, so a +pm parameter is ignored, whereas
            // proj.4 shifts longitudes by it. +nadgrids is likewise never read, so no grid shift
            // is applied where proj.4 would apply one.
            return "GEOGCS[\"" + (datumname ?? ellpsname) + "\",DATUM[\"" + (datumname ?? ellpsname) + "\",SPHEROID[\"" + ellpsname + "\"," + Wkt(a) + "," + Wkt(rf) + "]"
                + towgs84wkt + "],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        }

        /// <summary>
        /// proj.4 gives +x_0 and +y_0 in metres, WKT in the projection's unit.
        /// </summary>
        private static string ProjcsWkt(string name, string geogcs, string projection, Dictionary<string, string> p, params (string Name, double Value)[] parameters)
        {
            double tometer = Number(p, "+to_meter", 1);
            string units = Value(p, "+units");
            if (units != null)
            {
                tometer = Parameters.Units.FirstOrDefault(u => u.Name == units)?.ToMeter ?? throw new ArgumentException("Unknown units: " + units);
            }
            return "PROJCS[\"" + name + "\"," + geogcs + ",PROJECTION[\"" + projection + "\"]"
                + string.Concat(parameters.Select(v => ",PARAMETER[\"" + v.Name + "\"," + Wkt(v.Name.StartsWith("false_") ? v.Value / tometer : v.Value) + "]"))
                + ",UNIT[\"" + (units ?? "unit") + "\"," + Wkt(tometer) + "]]";
        }

        private static double Scale(Dictionary<string, string> p)
        {
            return Number(p, "+k_0", Number(p, "+k", 1));
        }

        private static string Value(Dictionary<string, string> p, string key)
        {
            return p.TryGetValue(key, out string v) && v.Length > 0 ? v : null;
        }

        /// <summary>
        /// A number, or an angle in degrees written as "12.5", "12d30'" or "12d30'N".
        /// </summary>
        private static double Number(Dictionary<string, string> p, string key, double missing)
        {
            string v = Value(p, key);
            if (v == null)
            {
                return missing;
            }
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return d;
            }
            double sign = 1;
            string s = v.Trim();
            if (s.StartsWith("-"))
            {
                sign = -1;
                s = s.Substring(1);
            }
            char last = char.ToUpperInvariant(s[s.Length - 1]);
            if (last == 'S' || last == 'W' || last == 'N' || last == 'E')
            {
                sign *= last == 'S' || last == 'W' ? -1 : 1;
                s = s.Substring(0, s.Length - 1);
            }
            string[] parts = s.Split(new[] { 'd', 'D', '\'', '"' }, StringSplitOptions.RemoveEmptyEntries);
            double result = 0;
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double part))
                {
                    throw new ArgumentException("Bad value for " + key + ": " + v);
                }
                result += part / Math.Pow(60, i);
            }
            return sign * result;
        }

        private static string Wkt(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
