/*
 * Converts between WGS84 latitude/longitude in degrees and map coordinates through several
 * IMapProjection implementations: Proj4 wraps Proj4CSharp projections with an optional datum step
 * and Y flip, while SimpleLatLon, Trivial and WebMercator use closed formulas.
 * ProjectionExtensions builds on each projection's LatLon2XY and XY2LatLon to convert whole
 * rectangular areas either way. Worldfile parses and writes the six numbers of a world file and
 * turns them into four corner calibration points for a map item. Proj4 instances created through
 * CreateProj4 are shared through a static cache keyed by the parameter string.
 */
using Proj4CSharp;
namespace LanraVia.Maps.Projection
{
    using LanraVia.Geo;
    using static LanraVia.Geo.Coordinatesystems;
    using static LanraVia.Geo.Units;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Forward conversion runs WGS84 to the optional datum projection to the target projection;
    /// inverse conversion runs the same chain backwards, so _wgs84, _datumConvert and _proj are
    /// only used together.
    /// </summary>
    public class Proj4 : IMapProjection
    {
        public eUnits Unit { get; set; }
        public bool FlipY { get; set; }


        private LocationArea _validarea = LocationArea.World;
        public LocationArea ValidGeoArea
        {
            get
            {
                return _validarea;
            }
            set
            {
                _validarea = value;
            }
        }
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Every Proj4 instance builds its own WGS84 source projection, which is the start of every
        /// forward transform and the end of every inverse one.
        /// </summary>
        private Proj4CSharp.IProjection _wgs84 = GeoDatum.CreateProj(GeoDatum.WGS84.ParameterForProj4);
        private IProjection _proj;
        private IProjection _datumConvert;
        /// <summary>
        /// Zero means no flip; any other value is the height that y is mirrored against in both
        /// directions.
        /// </summary>
        private double _flipY = 0;


        /// <summary>
        /// Accepts only non-empty ProjParams; the parameters are used as given, without
        /// ProjParamsFixPlus.
        /// </summary>
        public Proj4(CalibrationInfo calibrationinfo, double flipy = 0)
        {
            this._flipY = flipy;
            // Unit is assigned only for a nonzero flip height, and then to CoordinatePixel_YDown;
            // otherwise it keeps its default.
            if (this._flipY != 0)
                Unit = this._flipY != 0 ? eUnits.CoordinatePixel_YDown : eUnits.CoordinatePixel_YUp;
            try
            {
                if (String.IsNullOrEmpty(calibrationinfo.ProjParams))
                    throw new Exception("No proj-parameters set.");
                string projecttionParams = calibrationinfo.ProjParams;
                // A non-WGS84 definition gets a latlong projection built from just its datum
                // parameters, used as an intermediate step in both directions.
                if (!IsWgs(projecttionParams))
                {
                    string projecttionDatum = ExtractDatumParams(projecttionParams);
                    this._datumConvert = Proj4CSharp.Proj4CSharp.ProjectionFactory(projecttionDatum);
                }
                // Id takes the library's init parameter string, which IsSame then compares across
                // projections.
                this._proj = Proj4CSharp.Proj4CSharp.ProjectionFactory(projecttionParams);
                this._id = this._proj.InitParameter;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shares only the target projection of the given system; the datum step, Y flip and Id are
        /// not copied, so transforms go straight between WGS84 and the target.
        /// </summary>
        public Proj4(ICoordinatesystem coordinatesystem)
        {
            this._proj = coordinatesystem.Proj4._proj;
        }

        /// <summary>
        /// This path never sets up a datum step, and Id stays null.
        /// </summary>
        public Proj4(string projparams)
        {
            try
            {
                // A name such as "EPSG:4326" is resolved by the library; anything else is treated
                // as a parameter string and gets missing '+' prefixes added.
                if (projparams.StartsWith("EPSG:"))
                    this._proj = Proj4CSharp.Proj4CSharp.ProjectionFactoryFromName(projparams);
                else
                {
                    string projecttionParams = ProjParamsFixPlus(projparams);
                    this._proj = Proj4CSharp.Proj4CSharp.ProjectionFactory(projecttionParams);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            // Input is clamped into ValidGeoArea first, so points outside it map to the nearest
            // edge instead of failing.
            HelperX.Clip(ref lat, this.ValidGeoArea.South, this.ValidGeoArea.North);
            HelperX.Clip(ref lon, this.ValidGeoArea.West, this.ValidGeoArea.East);
            // The library works in radians and takes longitude as its x array and latitude as its
            // y array; after Transform the same arrays hold projected x and y.
            double[] lats = { lat * Proj4CSharp.Proj4CSharp.DEG_TO_RAD };
            double[] lons = { lon * Proj4CSharp.Proj4CSharp.DEG_TO_RAD };
            try
            {
                double[] z = new double[1];

                // The datum step, when present, runs between WGS84 and the target projection.
                if (this._datumConvert != null)
                {
                    this._wgs84.Transform(this._datumConvert, 1L, 0, lons, lats, z);
                    this._datumConvert.Transform(this._proj, 1L, 0, lons, lats, z);
                }
                else
                    this._wgs84.Transform(this._proj, 1L, 0, lons, lats, z);
            }
            catch (Exception)
            {
                lons[0] = double.NaN;
                lats[0] = double.NaN;
            }
            // If a transform throws, the exception is dropped and x and y are NaN.
            x = lons[0];
            y = lats[0];
            // With flip height 1000, a projected y of 200 becomes 800.
            if (this._flipY != 0)
                y = this._flipY - y;
        }

        /// <summary>
        /// Inverse of LatLon2XY: the flip is undone first, the transform chain runs backwards, and
        /// radians are converted to degrees. Input is not clamped, so a failed transform yields a
        /// NaN coordinate.
        /// </summary>
        public Coordinate XY2LatLon(double x, double y)
        {
            if (this._flipY != 0)
                y = this._flipY - y;
            double[] lats = { y };
            double[] lons = { x };
            try
            {
                double[] z = new double[1];

                if (this._datumConvert != null)
                {
                    this._proj.Transform(this._datumConvert, 1L, 0, lons, lats, z);
                    this._datumConvert.Transform(this._wgs84, 1L, 0, lons, lats, z);
                }
                else
                    this._proj.Transform(this._wgs84, 1L, 0, lons, lats, z);
            }
            catch (Exception)
            {
                lons[0] = double.NaN;
                lats[0] = double.NaN;
            }
            // The transformed x array holds longitude, so this value is the longitude in degrees
            // despite the local's name.
            double lats_out = lons[0] * Proj4CSharp.Proj4CSharp.RAD_TO_DEG;
            return new Coordinate(lats[0] * Proj4CSharp.Proj4CSharp.RAD_TO_DEG, lats_out);
        }

        /// <summary>
        /// Adds '+' to each space-separated token only when the string contains no '+' at all;
        /// "proj=utm zone=32" becomes "+proj=utm +zone=32". When tokens change, runs of spaces
        /// collapse to single spaces.
        /// </summary>
        public static string ProjParamsFixPlus(string projparams)
        {
            if (projparams.Contains("+"))
                return projparams;
            bool changed = false;
            // Empty or blank input yields no tokens, leaves changed false and is returned
            // unchanged.
            string[] parameters = projparams.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parameters.Length; i++)
                if (!parameters[i].StartsWith("+"))
                {
                    changed = true;
                    parameters[i] = "+" + parameters[i];
                }
            if (changed)
                return String.Join(" ", parameters);
            else
                return projparams;
        }

        /// <summary>
        /// Uses substring matches that ignore case: any mention of wgs84, a semi-major axis 6378137
        /// paired with b=6378137 or rf=298.2572, or a zero towgs shift counts as WGS84 and skips
        /// the datum step.
        /// </summary>
        public static bool IsWgs(string parameter)
        {
            if (parameter.ContainsCaseInvariant("wgs84"))
                return true;
            if (parameter.ContainsCaseInvariant("a=6378137") && parameter.ContainsCaseInvariant("b=6378137"))
                return true;
            if (parameter.ContainsCaseInvariant("a=6378137") && parameter.ContainsCaseInvariant("rf=298.2572"))
                return true;
            if (parameter.ContainsCaseInvariant("towgs=0,0,0"))
                return true;
            return false;
        }



        /// <summary>
        /// Appends "+datum=WGS84" only when none of the datum or ellipsoid keys appear; the check
        /// is case-sensitive and expects the '+' form, so call ProjParamsFixPlus first.
        /// </summary>
        public static string ProjParamsFixDatum(string projparams)
        {
            if (!projparams.Contains("+datum=") && !projparams.Contains("+ellps=") && !projparams.Contains("+towgs84=") && !projparams.Contains("+a=") && !projparams.Contains("+b=") && !projparams.Contains("+rf="))
                return projparams + " +datum=WGS84";
            return projparams;
        }

        /// <summary>
        /// Order matters: the datum check looks for '+'-prefixed keys, which exist only after the
        /// plus fix.
        /// </summary>
        public static void FixProjParams(ref string projparams)
        {
            projparams = ProjParamsFixPlus(projparams);
            projparams = ProjParamsFixDatum(projparams);
        }


        /// <summary>
        /// Keeps only datum and ellipsoid tokens behind a latlong projection; "+proj=utm +zone=32
        /// +ellps=intl" gives "+proj=latlong +ellps=intl". Matching is by prefix, case ignored, and
        /// the tokens keep their input order.
        /// </summary>
        private static string ExtractDatumParams(string projparams)
        {
            List<string> datumparams = new List<string>();
            datumparams.Add("+proj=latlong");
            string[] parameters = projparams.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string p in parameters)
            {
                if (p.StartsWithCaseInvariant("+towgs84=") || p.StartsWithCaseInvariant("+a=") || p.StartsWithCaseInvariant("+b=") || p.StartsWithCaseInvariant("+ellps=") || p.StartsWithCaseInvariant("+datum=") || p.StartsWithCaseInvariant("+rf="))
                    datumparams.Add(p);
            }
            return String.Join(" ", datumparams);
        }

        /// <summary>
        /// Keyed by the exact parameter string, so strings that differ only in spacing or '+'
        /// prefixes get separate instances.
        /// </summary>
        static Dictionary<string, Proj4> _proj4_static = new Dictionary<string, Proj4>();

        /// <summary>
        /// Repeated calls with one string return the same instance, so changes to its Id, Unit or
        /// ValidGeoArea are seen by every caller sharing it.
        /// </summary>
        public static Proj4 CreateProj4(string projparams)
        {
            Proj4 p;
            if (!_proj4_static.TryGetValue(projparams, out p))
            {
                p = new Proj4(projparams);
                _proj4_static.Add(projparams, p);
            }
            return p;
        }
    }
    public static class ProjectionExtensions
    {
        /// <summary>
        /// Two projections count as the same when they are equal objects or their Ids match. Two
        /// null Ids therefore match; a layer without a projection of its own (an overlay of marks)
        /// is not the same as any.
        /// </summary>
        public static bool IsSame(this IMapProjection source, IMapProjection other_projection)
        {
            if (source == null || other_projection == null)
                return false;
            if (source.Equals(other_projection))
                return true;
            if (source.Id != other_projection.Id)
                return false;
            return true;
        }

        /// <summary>
        /// Projects only the north-west and south-east corners: north-west fills West and North,
        /// south-east fills East and South.
        /// </summary>
        public static LocationArea ProjectedArea(this IMapProjection source, LocationArea geoarea)
        {
            LocationArea projarea = new LocationArea() { Unit = source.Unit };
            source.LatLon2XY(geoarea.North, geoarea.West, out projarea.West, out projarea.North);
            source.LatLon2XY(geoarea.South, geoarea.East, out projarea.East, out projarea.South);
            return projarea;
        }

        /// <summary>
        /// Samples the four corners and four edge midpoints and joins each result into the area, so
        /// the bounds also cover points between the corners, not just the two ends of a diagonal.
        /// </summary>
        public static LocationArea ProjectedArea8(this IMapProjection source, LocationArea geoarea)
        {
            LocationArea projarea = new LocationArea();
            Coordinate c = geoarea.Center;
            double x, y;
            source.LatLon2XY(geoarea.North, geoarea.West, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(geoarea.North, c.Longitude, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(geoarea.North, geoarea.East, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(c.Latitude, geoarea.West, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(c.Latitude, geoarea.East, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(geoarea.South, geoarea.West, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(geoarea.South, c.Longitude, out y, out x);
            projarea.Join(x, y);
            source.LatLon2XY(geoarea.South, geoarea.East, out y, out x);
            projarea.Join(x, y);
            return projarea;
        }






        /// <summary>
        /// An area already in WGS84 units is returned as is; otherwise its two corners are
        /// inverse-projected and the result's tile level is derived from its width in degrees.
        /// </summary>
        public static LocationArea ToWgs(this IMapProjection source, LocationArea geoarea)
        {
            if (geoarea.Unit == eUnits.CoordinateWgs84)
                return geoarea;
            Coordinate tl = source.XY2LatLon(geoarea.West, geoarea.North);
            Coordinate br = source.XY2LatLon(geoarea.East, geoarea.South);
            LocationArea result = new LocationArea(tl, br);
            result.Level = Tiles.TileLevel.GetTileLevel(result.Width);
            return result;
        }

        /// <summary>
        /// Uses the two-corner ProjectedArea, not the eight-point sampling.
        /// </summary>
        public static LocationArea ToProjected(this IMapProjection source, LocationArea geoarea)
        {
            return ProjectedArea(source, geoarea);
        }



    }

    /// <summary>
    /// Plain lat/lon with y negated so it grows southward: lat 48, lon 11 maps to x 11, y -48, and
    /// XY2LatLon negates y back.
    /// </summary>
    public class SimpleLatLon : IMapProjection
    {
        private string _id = "SimpleLatLon";
        private LocationArea _validarea = LocationArea.World;
        public eUnits Unit { get; set; } = eUnits.CoordinateWgs84;
        public LocationArea ValidGeoArea { get { return _validarea; } set { _validarea = value; } }
        public string Id { get { return _id; } set { _id = value; } }

        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            x = lon * 1;
            y = -lat * 1;
        }

        public Coordinate XY2LatLon(double x, double y)
        {
            return new Coordinate(-y / 1, x / 1);
        }
    }
    /// <summary>
    /// Identity mapping that only swaps argument order; ValidGeoArea defaults to Universe rather
    /// than World.
    /// </summary>
    public class Trivial : IMapProjection
    {
        private LocationArea _validarea = LocationArea.Universe;
        private string _id = "Trivial";

        public eUnits Unit { get; set; }
        public LocationArea ValidGeoArea { get { return _validarea; } set { _validarea = value; } }
        public string Id { get { return _id; } set { _id = value; } }

        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            x = lon;
            y = lat;
        }

        /// <summary>
        /// The returned coordinate is tagged as pixel units, not WGS84.
        /// </summary>
        public Coordinate XY2LatLon(double x, double y)
        {
            return new Coordinate(y, x) { Unit = eUnits.CoordinatePixel };
        }
    }

    public class WebMercator : IMapProjection
    {
        /// <summary>
        /// The latitude limit at which the Web Mercator world is square; LatLon2XY clamps to it by
        /// default, which keeps the logarithm finite at the poles.
        /// </summary>
        public static LocationArea World
        {
            get
            {
                return new LocationArea(85.05112878, -180, -85.05112878, 180);
            }
        }
        /// <summary>
        /// Half the equatorial circumference 2π·6378137 in meters, the extent that the meter
        /// constructor produces.
        /// </summary>
        public static LocationArea WorldProjected
        {
            get
            {
                return new LocationArea(2.0037508342789244E7, -2.0037508342789244E7, -2.0037508342789244E7, 2.0037508342789244E7);
            }
        }
        private LocationArea _validarea = World;
        private string _id = "WebMercator";
        private double _radius;
        private bool _meters;
        private eUnits _unit = eUnits.CoordinateMeter;

        public LocationArea ValidGeoArea { get { return _validarea; } set { _validarea = value; } }
        public string Id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Radius is 2^zoomlevel, so the world spans 0 to 2^zoomlevel on both axes with the origin
        /// top-left and y growing southward; zoom 1 maps lat 0, lon 0 to (1, 1). Unit still
        /// defaults to CoordinateMeter.
        /// </summary>
        public WebMercator(double zoomlevel)
        {
            this._radius = Math.Pow(2, zoomlevel);
        }
        /// <summary>
        /// Radius is the full circumference in meters; results are shifted so the origin sits at
        /// lat 0, lon 0 with y growing northward.
        /// </summary>
        public WebMercator()
        {
            this._radius = 2 * Math.PI * 6378137.0;
            this._meters = true;
        }

        public void LatLon2XY(double lat, double lon, out double x, out double y)
        {
            HelperX.Clip(ref lat, this.ValidGeoArea.South, this.ValidGeoArea.North);
            HelperX.Clip(ref lon, this.ValidGeoArea.West, this.ValidGeoArea.East);
            double latrad = lat * Math.PI / 180;

            x = (lon + 180) / 360 * this._radius;
            // Mercator y scaled to 0..radius from top to bottom; at lat 0 the log term is log(1) =
            // 0, so y is radius/2.
            y = (1 - Math.Log(Math.Tan(latrad) + 1 / Math.Cos(latrad)) / Math.PI) / 2 * _radius;
            // Recentres both axes and turns y upward: lat 0, lon 0 gives (0, 0), and the clamped
            // north edge gives about +20037508.
            if (this._meters)
            {
                x -= this._radius / 2;
                y = this._radius / 2 - y;
            }
        }

        public Coordinate XY2LatLon(double x, double y)
        {
            if (this._meters)
            {
                x += this._radius / 2;
                y = this._radius / 2 - y;
            }
            // Undoes the normalised Mercator y; atan(sinh(dlat)) is the inverse Gudermannian, so y
            // = radius/2 gives dlat 0 and latitude 0.
            double dlat = Math.PI - 2 * Math.PI * y / this._radius;
            double dlong = x / this._radius * 360 - 180;
            return new Coordinate(Math.Atan(Math.Sinh(dlat)) * 180 / Math.PI, dlong);
        }

        public eUnits Unit { get { return _unit; } set { _unit = value; } }
    }


    /// <summary>
    /// The six values hold world-file order: x scale, two rotation terms, y scale, then the x and y
    /// of the origin.
    /// </summary>
    public class Worldfile
    {
        public double ScaleX { get; set; }
        public double RotX { get; set; }
        public double RotY { get; set; }
        public double ScaleY { get; set; }
        public double OriginX { get; set; }
        public double OriginY { get; set; }

        /// <summary>
        /// Both scales and both origin values must be nonzero, so an origin lying exactly on 0 also
        /// counts as invalid.
        /// </summary>
        public bool IsValid { get { return (this.ScaleX != 0 && this.ScaleY != 0 && this.OriginX != 0 && this.OriginY != 0); } }

        /// <summary>
        /// Unit pixels with y running downward and no rotation.
        /// </summary>
        public Worldfile(double originx, double originy)
        {
            this.ScaleX = 1;
            this.ScaleY = -1;
            this.OriginX = originx;
            this.OriginY = originy;
        }
        /// <summary>
        /// Only content with exactly six numbers is taken; any other count leaves every value 0, so
        /// IsValid is false.
        /// </summary>
        public Worldfile(string file_content)
        {
            List<double> numbers = Coordinatesystems.ParseNumbers(file_content);
            if (numbers.Count == 6)
            {
                this.ScaleX = numbers[0];
                this.RotX = numbers[1];
                this.RotY = numbers[2];
                this.ScaleY = numbers[3];
                this.OriginX = numbers[4];
                this.OriginY = numbers[5];
            }
        }
        /// <summary>
        /// Does nothing when no world file sits next to the image under the name from
        /// ComputeFilename.
        /// </summary>
        public static void ApplyCalPointsFromWorldfile(Db.MapItem map)
        {
            string wfile = ComputeFilename(map.Url);
            if (System.IO.File.Exists(wfile))
                ApplyCalPointsFromWorldfile(map, wfile);
        }
        /// <summary>
        /// Builds calibration points at the four pixel corners from origin and scale only; rotation
        /// terms are not used. Invalid files leave the map untouched.
        /// </summary>
        public static void ApplyCalPointsFromWorldfile(Db.MapItem map, string wfile)
        {
            Worldfile wf = new Worldfile(System.IO.File.ReadAllText(wfile));
            if (wf.IsValid)
            {
                var c = map.Calibration;
                int w = c.PixelWidth;
                int h = c.PixelHeight;
                // With OriginX 10, OriginY 50, ScaleX 0.001, ScaleY -0.001 and a 1000 × 2000
                // image: t 10, l 50, b 48, r 11.
                double l = wf.OriginY;
                double t = wf.OriginX;
                double b = l + (wf.ScaleY * h);
                double r = t + (wf.ScaleX * w);
                c.CalibrationPoints = new List<CalibrationInfo.CalibrationPoint>
                {
                    CalibrationInfo.CalibrationPoint.Create(l, t, 0, 0),
                    CalibrationInfo.CalibrationPoint.Create(l, r, w, 0),
                    CalibrationInfo.CalibrationPoint.Create(b, t, 0, h),
                    CalibrationInfo.CalibrationPoint.Create(b, r, w, h)
                };
                // Spans within 180 and 360 are taken as degrees; in the example, 2 and 1 give
                // true, while meter-sized spans give false.
                c.CalPointsAreLatLon = (l - b) <= 180 && (r - t) <= 360;
                c.ComputeMapArea(map);
                map.Calibration = c;
            }
        }

        //http://en.wikipedia.org/wiki/World_file
        public static string ComputeFilename(string imagefilename)
        {
            string picture_dirname = System.IO.Path.GetDirectoryName(imagefilename);
            string picture_filename = System.IO.Path.GetFileNameWithoutExtension(imagefilename);
            string picture_extension = System.IO.Path.GetExtension(imagefilename);
            string world_filename;
            // A three-letter extension keeps its first and last letters plus "w": "map.tif"
            // becomes "map.tfw". Other extensions just gain a "w": "map.jpeg" becomes "map.jpegw".
            if (picture_extension.Length == 4)
                world_filename = System.IO.Path.Combine(picture_dirname, picture_filename + "." + picture_extension[1] + picture_extension[3] + "w");
            else
                world_filename = imagefilename + "w";
            return world_filename;
        }
        /// <summary>
        /// Writes the six values one per line in reading order, each followed by a newline; an
        /// invalid world file gives an empty string.
        /// </summary>
        public string GetContentToWrite()
        {
            if (this.IsValid)
            {
                string content = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n",
                    Units.FormatDouble7US(this.ScaleX),
                    Units.FormatDouble7US(this.RotX),
                    Units.FormatDouble7US(this.RotY),
                    Units.FormatDouble7US(this.ScaleY),
                    Units.FormatDouble7US(this.OriginX),
                    Units.FormatDouble7US(this.OriginY));
                return content;
            }
            return String.Empty;
        }

        public Worldfile(List<CalibrationInfo.CalibrationPoint> cal_points)
        {
        }
    }
}
