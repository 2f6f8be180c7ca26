// Replacement for Proj4CSharp: the proj.4 parameter names, the tables of projections, ellipsoids,
// datums and units, and the hints that the calibration pickers show; the EPSG codes that Proj4
// can be created from.
using System.Collections.Generic;
using System.Linq;

namespace Proj4CSharp
{
    /// <summary>
    /// Holds the proj.4 parameter names, fixed tables of ellipsoids, datums, units and example
    /// projection definitions, and the hint texts and value lists that the pickers look up by
    /// parameter key. A Projdef made from a proj.4 name alone copies the readable name and
    /// definition of the matching AllProjections entry, or else falls back to the name itself and
    /// "+proj=" plus the name. AllProjectionsDatum appends the same WGS84 datum suffix to each
    /// table definition. EpsgDefinition maps codes by ranges, so 31467 gives zone 3, lon_0=9 and
    /// x_0=3500000, and any other code gives null; ParameterHint gives "" for a null or unknown
    /// key.
    /// </summary>
    public static class Parameters
    {
        public const string sProj = "+proj";
        public const string sEllips = "+ellps";
        public const string sDatum = "+datum";
        public const string sNadgrids = "+nadgrids";
        public const string sNo_defs = "+no_defs";

        /// <summary>
        /// A projection as the pickers offer it: its proj.4 name, a readable name and a definition
        /// holding its parameters with example values.
        /// </summary>
        public class Projdef
        {
            public string Proj { get; }
            public string Name { get; }
            public string ProjParams { get; }
            /// <summary>
            /// True for a projection that can only be computed forwards; every projection here has
            /// an inverse.
            /// </summary>
            public bool NoInverse { get; }

            public Projdef(string proj)
            {
                Projdef known = AllProjections.FirstOrDefault(p => p.Proj == proj);
                Proj = proj;
                Name = known?.Name ?? proj;
                ProjParams = known?.ProjParams ?? sProj + "=" + proj;
            }

            internal Projdef(string proj, string name, string projparams)
            {
                Proj = proj;
                Name = name;
                ProjParams = projparams;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        internal class Ellipsoid
        {
            public string Name;
            public double A;
            /// <summary>Inverse flattening, 0 for a sphere.</summary>
            public double Rf;
        }

        internal class Datum
        {
            public string Name;
            public string Ellipsoid;
            public string ToWgs84;
        }

        internal class Unit
        {
            public string Name;
            public double ToMeter;
        }

        internal static readonly List<Ellipsoid> Ellipsoids = new List<Ellipsoid>
        {
            new Ellipsoid { Name = "WGS84", A = 6378137.0, Rf = 298.257223563 },
            new Ellipsoid { Name = "GRS80", A = 6378137.0, Rf = 298.257222101 },
            new Ellipsoid { Name = "WGS72", A = 6378135.0, Rf = 298.26 },
            new Ellipsoid { Name = "GRS67", A = 6378160.0, Rf = 298.247167427 },
            new Ellipsoid { Name = "bessel", A = 6377397.155, Rf = 299.1528128 },
            new Ellipsoid { Name = "intl", A = 6378388.0, Rf = 297.0 },
            new Ellipsoid { Name = "krass", A = 6378245.0, Rf = 298.3 },
            new Ellipsoid { Name = "airy", A = 6377563.396, Rf = 299.3249646 },
            new Ellipsoid { Name = "mod_airy", A = 6377340.189, Rf = 299.3249646 },
            new Ellipsoid { Name = "clrk66", A = 6378206.4, Rf = 294.9786982 },
            new Ellipsoid { Name = "clrk80", A = 6378249.145, Rf = 293.4663 },
            new Ellipsoid { Name = "clrk80ign", A = 6378249.2, Rf = 293.4660212936269 },
            new Ellipsoid { Name = "aust_SA", A = 6378160.0, Rf = 298.25 },
            new Ellipsoid { Name = "helmert", A = 6378200.0, Rf = 298.3 },
            new Ellipsoid { Name = "evrst30", A = 6377276.345, Rf = 300.8017 },
            new Ellipsoid { Name = "sphere", A = 6370997.0, Rf = 0 },
        };

        internal static readonly List<Datum> Datums = new List<Datum>
        {
            new Datum { Name = "WGS84", Ellipsoid = "WGS84", ToWgs84 = "0,0,0" },
            new Datum { Name = "NAD83", Ellipsoid = "GRS80", ToWgs84 = "0,0,0" },
            new Datum { Name = "GGRS87", Ellipsoid = "GRS80", ToWgs84 = "-199.87,74.79,246.62" },
            new Datum { Name = "potsdam", Ellipsoid = "bessel", ToWgs84 = "598.1,73.7,418.2,0.202,0.045,-2.455,6.7" },
            new Datum { Name = "hermannskogel", Ellipsoid = "bessel", ToWgs84 = "577.326,90.129,463.919,5.137,1.474,5.297,2.4232" },
            new Datum { Name = "carthage", Ellipsoid = "clrk80ign", ToWgs84 = "-263.0,6.0,431.0" },
            new Datum { Name = "ire65", Ellipsoid = "mod_airy", ToWgs84 = "482.530,-130.596,564.557,-1.042,-0.214,-0.631,8.15" },
            new Datum { Name = "nzgd49", Ellipsoid = "intl", ToWgs84 = "59.47,-5.04,187.44,0.47,-0.1,1.024,-4.5993" },
            new Datum { Name = "OSGB36", Ellipsoid = "airy", ToWgs84 = "446.448,-125.157,542.060,0.1502,0.2470,0.8421,-20.4894" },
        };

        internal static readonly List<Unit> Units = new List<Unit>
        {
            new Unit { Name = "m", ToMeter = 1 },
            new Unit { Name = "km", ToMeter = 1000 },
            new Unit { Name = "ft", ToMeter = 0.3048 },
            new Unit { Name = "us-ft", ToMeter = 1200.0 / 3937.0 },
            new Unit { Name = "yd", ToMeter = 0.9144 },
        };

        public static List<Projdef> AllProjections { get; } = new List<Projdef>
        {
            new Projdef("longlat", "Lat/long (geodetic)", "+proj=longlat"),
            new Projdef("utm", "Universal Transverse Mercator (UTM)", "+proj=utm +zone=32 +units=m"),
            new Projdef("tmerc", "Transverse Mercator (Gauss-Krueger)", "+proj=tmerc +lat_0=0 +lon_0=9 +k=1 +x_0=3500000 +y_0=0 +units=m"),
            new Projdef("merc", "Mercator", "+proj=merc +lon_0=0 +k=1 +x_0=0 +y_0=0 +units=m"),
            new Projdef("lcc", "Lambert Conformal Conic", "+proj=lcc +lat_1=49 +lat_2=46 +lat_0=47.5 +lon_0=13.3333333 +x_0=400000 +y_0=400000 +units=m"),
            new Projdef("aea", "Albers Equal Area", "+proj=aea +lat_1=29.5 +lat_2=45.5 +lat_0=37.5 +lon_0=-96 +x_0=0 +y_0=0 +units=m"),
            new Projdef("laea", "Lambert Azimuthal Equal Area", "+proj=laea +lat_0=52 +lon_0=10 +x_0=4321000 +y_0=3210000 +units=m"),
            new Projdef("cass", "Cassini", "+proj=cass +lat_0=0 +lon_0=0 +x_0=0 +y_0=0 +units=m"),
            new Projdef("poly", "Polyconic (American)", "+proj=poly +lat_0=0 +lon_0=0 +x_0=0 +y_0=0 +units=m"),
            new Projdef("sterea", "Oblique Stereographic Alternative", "+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +units=m"),
            new Projdef("somerc", "Swiss. Obl. Mercator", "+proj=somerc +lat_0=46.95240555555556 +lon_0=7.439583333333333 +k_0=1 +x_0=600000 +y_0=200000 +units=m"),
            new Projdef("omerc", "Oblique Mercator", "+proj=omerc +lat_0=4 +lonc=115 +alpha=53.31582047222222 +gamma=53.13010236111111 +k=0.99984 +x_0=0 +y_0=0 +units=m"),
        };

        /// <summary>
        /// The projections with the datum parameters added; the first one, lat/long, lists every
        /// datum parameter.
        /// </summary>
        public static List<Projdef> AllProjectionsDatum { get; } = AllProjections
            .Select(p => new Projdef(p.Proj, p.Name, p.ProjParams + " +ellps=WGS84 +datum=WGS84 +towgs84=0,0,0,0,0,0,0 +nadgrids=@null +no_defs"))
            .ToList();

        private static readonly Dictionary<string, string> _hints = new Dictionary<string, string>
        {
            { sProj, "Projection" },
            { "+zone", "UTM zone, 1 to 60" },
            { "+south", "Southern hemisphere (UTM)" },
            { "+lat_0", "Latitude of origin, degrees" },
            { "+lon_0", "Central meridian, degrees" },
            { "+lonc", "Longitude of the centre, degrees" },
            { "+lat_1", "First standard parallel, degrees" },
            { "+lat_2", "Second standard parallel, degrees" },
            { "+lat_ts", "Latitude of true scale, degrees" },
            { "+alpha", "Azimuth of the centre line, degrees" },
            { "+gamma", "Rectified grid angle, degrees" },
            { "+k", "Scale factor" },
            { "+k_0", "Scale factor" },
            { "+x_0", "False easting" },
            { "+y_0", "False northing" },
            { "+units", "Units: m, km, ft, us-ft, yd" },
            { "+to_meter", "Length of one unit in metres" },
            { sEllips, "Ellipsoid" },
            { sDatum, "Datum" },
            { "+towgs84", "Shift to WGS84: dx,dy,dz[,rx,ry,rz,ppm]" },
            { "+a", "Semi-major axis, metres" },
            { "+b", "Semi-minor axis, metres" },
            { "+rf", "Inverse flattening" },
            { "+R", "Radius of the sphere, metres" },
            { sNadgrids, "Grid shift files (@null: none)" },
            { sNo_defs, "Use no default parameters" },
        };

        public static string ParameterHint(string key)
        {
            return key != null && _hints.TryGetValue(key, out string hint) ? hint : "";
        }

        /// <summary>
        /// The values a parameter can take: ellipsoid and datum names, and the one grid that is
        /// understood (none); empty for a free value.
        /// </summary>
        public static List<string> ParameterValuesList(string key)
        {
            switch (key)
            {
                case sEllips:
                    return Ellipsoids.Select(e => e.Name).ToList();
                case sDatum:
                    return Datums.Select(d => d.Name).ToList();
                case sNadgrids:
                    return new List<string> { "@null" };
                default:
                    return new List<string>();
            }
        }

        /// <summary>
        /// The proj.4 definition of an EPSG code: WGS84, web mercator, the WGS84 and ETRS89 UTM
        /// zones, the German Gauss-Krueger zones, the British national grid; null otherwise.
        /// </summary>
        internal static string EpsgDefinition(int code)
        {
            if (code == 4326)
            {
                return "+proj=longlat +datum=WGS84 +no_defs";
            }
            if (code == 3857 || code == 900913 || code == 3785 || code == 102100)
            {
                return "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +no_defs";
            }
            if (code >= 32601 && code <= 32660)
            {
                return "+proj=utm +zone=" + (code - 32600) + " +datum=WGS84 +units=m +no_defs";
            }
            if (code >= 32701 && code <= 32760)
            {
                return "+proj=utm +zone=" + (code - 32700) + " +south +datum=WGS84 +units=m +no_defs";
            }
            if (code >= 25828 && code <= 25838)
            {
                return "+proj=utm +zone=" + (code - 25800) + " +ellps=GRS80 +towgs84=0,0,0 +units=m +no_defs";
            }
            if (code >= 31466 && code <= 31469)
            {
                int zone = code - 31464;
                return "+proj=tmerc +lat_0=0 +lon_0=" + (zone * 3) + " +k=1 +x_0=" + (zone * 1000000 + 500000) + " +y_0=0 +datum=potsdam +units=m +no_defs";
            }
            if (code == 27700)
            {
                return "+proj=tmerc +lat_0=49 +lon_0=-2 +k=0.9996012717 +x_0=400000 +y_0=-100000 +datum=OSGB36 +units=m +no_defs";
            }
            return null;
        }
    }
}
