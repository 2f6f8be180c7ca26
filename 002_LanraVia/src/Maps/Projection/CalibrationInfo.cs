/*
 * Holds a map's calibration: a calibration mode, a projection parameter string, datum and grid,
 * flags that exempt the map from calibration, and a list of points that each pair a geographic
 * point with a map pixel point. The static factories build ready-made instances, including four
 * corner points taken from a bounding box. IsCalibrated checks point count and point validity for
 * the current mode and leaves the reason text in ReasonIfCaliNotOk, which ToString then reuses.
 * ComputeMapArea turns the extent of the geo points into a map's north/south/west/east bounds,
 * either directly or through Proj4. The ProjParams getter normalizes and may rewrite the stored
 * string on every read, so IsCalibrated, ToString and ToProjParams can all change it.
 */
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace LanraVia.Maps.Projection
{
    public class CalibrationInfo
    {
        /// <summary>
        /// Only IsCalibrated writes this, so it is current only after IsCalibrated (or ToString,
        /// which calls it) has run.
        /// </summary>
        private string _reasonIfCaliNotOk;
        private CalMode _Calmode;
        /// <summary>
        /// Starts as an empty string rather than null; the ProjParams getter replaces it with a
        /// default the first time it is read.
        /// </summary>
        private string _projParams = "";
        private GeoGrid _geogrid;
        private GeoDatum _geoDatum;
        private List<CalibrationPoint> _cps;
        private List<Point> _boundingPolgon;
        private bool _CalPointsAreLatLon;
        private int _number;
        private string _name;
        private string _qv7ProjMode;
        private bool _dontNeedThis;
        private bool _useless;
        private int _pixelWidth;
        private int _pixelHeight;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CalibrationPoint> Create4(LocationArea geoboundingbox, int pixelwidth, int pixelheight)
        {
            // Corners in order NW, NE, SW, SE, with pixel (0,0) at the north-west and x growing
            // east, y growing south. For 256 by 256 pixels the NE corner maps to pixel (256, 0)
            // and the SE corner to (256, 256).
            return new List<CalibrationPoint>
      {
        CalibrationPoint.Create(geoboundingbox.North, geoboundingbox.West, 0.0, 0.0),
        CalibrationPoint.Create(geoboundingbox.North, geoboundingbox.East, (double) pixelwidth, 0.0),
        CalibrationPoint.Create(geoboundingbox.South, geoboundingbox.West, 0.0, (double) pixelheight),
        CalibrationPoint.Create(geoboundingbox.South, geoboundingbox.East, (double) pixelwidth, (double) pixelheight)
      };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CalibrationInfo CreateMercator(int pixelwidth, int pixelheight)
        {
            // DontNeedThis makes IsCalibrated return true without checking the points, and makes
            // ToString show "Fix". The pixel size only shapes the corner points; PixelWidth and
            // PixelHeight stay 0.
            return new CalibrationInfo()
            {
                CalMode = CalMode.Proj4,
                ProjParams = "+proj=merc +a=6378137 +b=6378137",
                Datum7 = GeoDatum.WGS84,
                CalibrationPoints = CalibrationInfo.Create4(WebMercator.World, pixelwidth, pixelheight),
                CalPointsAreLatLon = true,
                DontNeedThis = true
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CalibrationInfo CreateDontNeedThis()
        {
            return new CalibrationInfo()
            {
                DontNeedThis = true
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CalibrationInfo CreateUseless()
        {
            return new CalibrationInfo()
            {
                Useless = true
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CalibrationInfo()
        {
            // Every instance starts with a non-null, empty point list; the factories' object
            // initializers replace it.
            this.CalibrationPoints = new List<CalibrationPoint>();
        }

        [XmlIgnore]
        public string ReasonIfCaliNotOk
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._reasonIfCaliNotOk;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this._reasonIfCaliNotOk = value;
            }
        }

        public CalMode CalMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._Calmode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._Calmode = value;
            }
        }

        public string ProjParams
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The check reads as null OR (SimpleLatLon AND no "proj=latlon " with its trailing
                // space). So in SimpleLatLon mode "+proj=latlon" without that space is replaced by
                // "+proj=latlon +datum=WGS84", and a null string becomes that same latlon default
                // even in Proj4 mode, because the null test comes first. A Proj4 string lacking
                // "proj=", such as "", becomes "+proj=merc +datum=WGS84".
                if (this._projParams == null || this.CalMode == CalMode.SimpleLatLon && !this._projParams.Contains("proj=latlon "))
                    this._projParams = "+proj=latlon +datum=WGS84";
                else if (this.CalMode == CalMode.Proj4 && !this._projParams.Contains("proj="))
                    this._projParams = "+proj=merc +datum=WGS84";
                // The field is passed by ref, so whatever FixProjParams does to the string is kept
                // in the field and seen by later reads.
                Proj4.FixProjParams(ref this._projParams);
                return this._projParams;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._projParams = value;
            }
        }

        public GeoGrid Grid7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._geogrid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._geogrid = value;
            }
        }

        /// <summary>
        /// Write-only alias: setting it only forwards to Datum, so both names store the same field.
        /// </summary>
        public GeoDatum Datum7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Datum = value;
            }
        }

        public GeoDatum Datum
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._geoDatum;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._geoDatum = value;
            }
        }

        public List<CalibrationPoint> CalibrationPoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._cps;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._cps = value;
            }
        }

        public List<Point> BoundingPolygon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._boundingPolgon;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._boundingPolgon = value;
            }
        }

        public bool CalPointsAreLatLon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._CalPointsAreLatLon;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._CalPointsAreLatLon = value;
            }
        }

        public int Number
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._number;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._number = value;
            }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._name = value;
            }
        }

        public string Qv7ProjMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._qv7ProjMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._qv7ProjMode = value;
            }
        }

        public bool DontNeedThis
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dontNeedThis;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._dontNeedThis = value;
            }
        }

        public bool Useless
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._useless;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._useless = value;
            }
        }

        public int PixelWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._pixelWidth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._pixelWidth = value;
            }
        }

        public int PixelHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._pixelHeight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._pixelHeight = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clean()
        {
            // Keeps only points whose map point is not flagged DontUse.
            List<CalibrationPoint> calibrationPointList = Enumerable.ToList<CalibrationPoint>((IEnumerable<CalibrationPoint>)Enumerable.Where<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, bool>)(p => !p.MapPoint.DontUse)));
            // The list is swapped only when at least one point was dropped; otherwise the existing
            // list instance stays in place. After a swap, code still holding the old list
            // reference keeps seeing the unfiltered points.
            if (calibrationPointList.Count >= this.CalibrationPoints.Count)
                return;
            this.CalibrationPoints = calibrationPointList;
        }

        public bool IsCalibrated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The reason is cleared first, so a stale message never survives a call; the
                // exempt cases return true with an empty reason.
                this.ReasonIfCaliNotOk = string.Empty;
                if (this.DontNeedThis || this.Useless)
                    return true;
                string str = "";
                // A null-conditional lifted count; "nullable.GetValueOrDefault() == 0 & HasValue"
                // below is the expanded form of "count == 0 with a non-null list".
                int? count = this.CalibrationPoints?.Count;
                int? nullable = count;
                int num1 = 0;
                if (nullable.GetValueOrDefault() == num1 & nullable.HasValue)
                    HelperX.AddToString(ref str, ", ", "No cal-points defined");
                else if (Enumerable.Any<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, bool>)(p => !p.IsOk)))
                    HelperX.AddToString(ref str, ", ", "Some cal-points not ok");
                // Reasons accumulate. With zero points in SimpleLatLon mode, HelperX.AddToString
                // is called with "No cal-points defined" and then with "Need at least 4
                // cal-points". With 2 valid points in Proj4 mode only "Need at least 3 cal-points"
                // is passed.
                if (this.CalMode == CalMode.SimpleLatLon)
                {
                    nullable = count;
                    int num2 = 4;
                    if (nullable.GetValueOrDefault() < num2 & nullable.HasValue)
                        HelperX.AddToString(ref str, ", ", "Need at least 4 cal-points");
                }
                else if (this.CalMode == CalMode.Proj4)
                {
                    nullable = count;
                    int num2 = 3;
                    if (nullable.GetValueOrDefault() < num2 & nullable.HasValue)
                        HelperX.AddToString(ref str, ", ", "Need at least 3 cal-points");
                    if (string.IsNullOrEmpty(this.ProjParams))
                        HelperX.AddToString(ref str, ", ", "Projection not defined");
                }
                // Success means no reason was collected.
                bool flag = string.IsNullOrEmpty(str);
                // On failure a non-empty Qv7ProjMode replaces every collected reason with a single
                // reimport message that names that mode.
                if (!flag && this.Qv7NeedReimport)
                    str = string.Format("Qv7 proj-mode '{0}' not supported, please reimport calibration", (object)this.Qv7ProjMode);
                this.ReasonIfCaliNotOk = str;
                return flag;
            }
        }

        public bool Qv7NeedReimport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return !string.IsNullOrEmpty(this.Qv7ProjMode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjParams ToProjParams()
        {
            // Source is read through the ProjParams getter, so the exported string is the
            // normalized one rather than the raw field.
            return new ProjParams()
            {
                Info = this.Name,
                Number = this.Number,
                Source = this.ProjParams
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProjParams(ProjParams parameter)
        {
            // The Source string is stored as given; it is normalized only on the next read of
            // ProjParams.
            this.Name = parameter.Info;
            this.Number = parameter.Number;
            this.ProjParams = parameter.Source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeMapArea(MapItem map)
        {
            // Max and Min with a nullable selector skip points whose coordinate is null. If every
            // value is null, or the list is empty, they return null and .Value throws
            // InvalidOperationException, so at least one point with both geo coordinates is
            // needed. num1/num2 hold the largest and smallest Y, num3/num4 the largest and
            // smallest X.
            double num1 = Enumerable.Max<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, double?>)(c => c.GeoPoint.Y)).Value;
            double num2 = Enumerable.Min<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, double?>)(c => c.GeoPoint.Y)).Value;
            double num3 = Enumerable.Max<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, double?>)(c => c.GeoPoint.X)).Value;
            double num4 = Enumerable.Min<CalibrationPoint>((IEnumerable<CalibrationPoint>)this.CalibrationPoints, (Func<CalibrationPoint, double?>)(c => c.GeoPoint.X)).Value;
            // With lat/lon points Y is latitude and X is longitude, as CalibrationPoint.Create
            // stores them, so the extremes are used directly as the bounds.
            if (this.CalPointsAreLatLon)
            {
                map.AreaNorth = num1;
                map.AreaSouth = num2;
                map.AreaWest = num4;
                map.AreaEast = num3;
            }
            else
            {
                // Otherwise the code treats (smallest X, largest Y) as the north-west corner and
                // (largest X, smallest Y) as the south-east corner and converts both to lat/lon
                // with a Proj4 built from this calibration. For X from 1000 to 5000 and Y from
                // 2000 to 8000, it converts (1000, 8000) for north/west and (5000, 2000) for
                // south/east.
                Proj4 proj4 = new Proj4(this, 0.0);
                Coordinate coordinate1 = proj4.XY2LatLon(num4, num1);
                Coordinate coordinate2 = proj4.XY2LatLon(num3, num2);
                map.AreaNorth = coordinate1.Latitude;
                map.AreaWest = coordinate1.Longitude;
                map.AreaSouth = coordinate2.Latitude;
                map.AreaEast = coordinate2.Longitude;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // DontNeedThis is tested before Useless, so an instance with both flags shows "Fix".
            if (this.DontNeedThis)
                return "Fix";
            if (this.Useless)
                return "Useless";
            if (!this.IsCalibrated && this.Qv7NeedReimport)
                return AppResources.CaliPleaseReimport + ": " + this.Qv7ProjMode;
            string str = "";
            // Proj4 with a positive Number shows the number as an EPSG code, for example Number
            // 1234, 5 points and Name "Grid" give "EPSG:1234, 5 pts, Grid " with a trailing space.
            // Otherwise the mode, the count and the normalized ProjParams string are shown.
            if (this.CalMode == CalMode.Proj4 && this.Number > 0)
                str = string.Format("{0}, {1} pts, {2} ", (object)("EPSG:" + this.Number.ToString()), (object)this.CalibrationPoints?.Count, (object)this.Name);
            else
                str = string.Format("{0}, {1} pts, {2}", (object)this.CalMode, (object)this.CalibrationPoints?.Count, (object)this.ProjParams);
            // IsCalibrated is evaluated again here, which also refreshes ReasonIfCaliNotOk;
            // failing results get the localized incomplete prefix and " - ".
            if (this.IsCalibrated)
                return str;
            return AppResources.TextIncomplete + " - " + str;
        }

        /// <summary>
        /// A coordinate pair with optional components, used both for geographic points and for map
        /// pixel points.
        /// </summary>
        public class Point
        {
            private double? _x;
            private double? _y;

            public double? X
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this._x;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this._x = value;
                }
            }

            public double? Y
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this._y;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this._y = value;
                }
            }

            [XmlIgnore]
            public string InfoPixel
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Each present value is rounded to a whole number with the "0" format, and
                    // each missing one is replaced by text. X = 12.6 with no Y gives "13  no y".
                    return (this.X.HasValue ? this.X.Value.ToString("0") : "no x") + "  " + (this.Y.HasValue ? this.Y.Value.ToString("0") : "no y");
                }
            }

            public string Info
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // A null double? formats as an empty string, so X = 5 with no Y gives "5 ".
                    // Present values use the current culture's default number format.
                    return this.X.ToString() + " " + this.Y.ToString();
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return this.Info;
            }

            public bool IsOk
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // A point is usable only when both coordinates are present.
                    if (this.X.HasValue)
                        return this.Y.HasValue;
                    return false;
                }
            }

            public bool DontUse
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    double? x = this.X;
                    double? y = this.Y;
                    // Two sentinel pairs mark a point as unused, and both coordinates must match
                    // the same pair. Lifted == returns false for null, so points with a missing
                    // coordinate never count as DontUse.
                    if (x == -1111111.0 && y == -1111111.0)
                        return true;
                    return x == -1.0 && y == -1.0;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Point()
            {
            }
        }

        /// <summary>
        /// Pairs a geographic point with a map point. Clean tests only the map point, while
        /// ComputeMapArea reads only the geo points.
        /// </summary>
        public class CalibrationPoint
        {
            private Point _geoPoint;
            private Point _mapPoint;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CalibrationPoint()
            {
                // Both points start non-null, but the setters accept null, which is why IsOk uses
                // null-conditional access.
                this.GeoPoint = new Point();
                this.MapPoint = new Point();
            }

            public Point GeoPoint
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this._geoPoint;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this._geoPoint = value;
                }
            }

            public Point MapPoint
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this._mapPoint;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this._mapPoint = value;
                }
            }

            public bool IsOk
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // True only when both points exist and each has both coordinates. A null point
                    // gives false instead of throwing.
                    if (this.GeoPoint?.IsOk ?? false)
                        return this.MapPoint?.IsOk ?? false;
                    return false;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static CalibrationPoint Create(double lat, double lon, double x, double y)
            {
                // The argument order is lat, lon, but the geo point stores lon as X and lat as Y,
                // matching the X/Y reading in ComputeMapArea.
                return new CalibrationPoint()
                {
                    GeoPoint = new Point()
                    {
                        X = new double?(lon),
                        Y = new double?(lat)
                    },
                    MapPoint = new Point()
                    {
                        X = new double?(x),
                        Y = new double?(y)
                    }
                };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return this.GeoPoint.ToString() + "  " + this.MapPoint.ToString();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Waypoint CreateCalWaypoint(int index)
            {
                // The name is 1-based while Pos keeps the 0-based index, so index 0 gives "P 1" at
                // Pos 0. Neither of this point's coordinates is copied into the waypoint.
                Waypoint waypoint = new Waypoint() { Name = "P " + (index + 1).ToString(), Pos = index, Flags = Waypoint.eWaypointFlags.CalPoint };
                // The calibration-point default style is applied through the IMark interface after
                // the waypoint is built.
                DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.CalpointStyle, (IMark)waypoint);
                return waypoint;
            }
        }
    }
}
