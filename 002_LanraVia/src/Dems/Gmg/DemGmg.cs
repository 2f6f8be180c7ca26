using Newtonsoft.Json.Linq;
using LanraVia.Geo;
using System;
using System.IO;
using System.Threading;

namespace LanraVia.Dems.Gmg
{
    /// <summary>
    /// Ein Dem-Reader der Global Mapper Grid-Dateien (*.gmg) lesen kann. Diese Datei beinhaltet die Elevationsdaten.
    /// </summary>
    public class DemGMG : IDemReader, IDisposable
    {
        private GlobalMapperGridOverlay _gmg;
        private MapsInfo _info;
        private string _filename;


        /// <summary>
        /// cTor
        /// </summary>
        /// <param name="filename">Der Dateiname der *.gmg-Datei die geladen werden soll</param>
        public DemGMG(string filename)
        {
            try
            {
                if (!File.Exists(filename))
                    throw new FileNotFoundException(filename);

                // FileShare.Read lets other readers open the same file while this instance holds
                // it open for reading.
                var stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                _gmg = new GlobalMapperGridOverlay(stream);
                if (!_gmg.Load())
                {
                    // Dispose releases the overlay before throwing, because a throwing constructor
                    // returns no object that a caller could dispose.
                    Dispose();
                    throw new Exception("Can't load "+filename);
                }

                _filename = filename;
                _info = _gmg.GetInfo();
                // The box takes north, west, south and east from the overlay's bounding rectangle.
                Boundingbox = new LocationArea(_info.north,
                                             _info.west,
                                             _info.south,
                                             _info.east);
            } catch (Exception )
            {
                throw;
            }
        }

        private void SpeedTest(int count)
        {
            Random rand = new Random();
            for (int i = 0; i < count; i++)
            {
                double rnd = rand.NextDouble();
                // The same random factor is used for latitude and longitude, so all test points
                // lie on the diagonal from the south-west to the north-east corner.
                double lat = Boundingbox.South + (rnd * (Boundingbox.Height));
                double lon = Boundingbox.West + (rnd  * (Boundingbox.Width));
                GetAlt(lat,lon);
            }
        }

        private void Test(string file)
        {
            //Beispieldaten N60E000
            if (file.EndsWith("N60_E000.gmg"))
            {
                GetAlt(40.26644, 0.26727);

                GetAlt(51, 7);
                GetAlt(48, 10);
                GetAlt(46.01, 10.02);
            }
            else
            //Namibia_DEM90.gmg
            if (file.EndsWith("Namibia_DEM90.gmg"))
                GetAlt(-21.125, 14.5);
        }

        public void Dispose()
        {
            // This can be called more than once. The overlay is released only on the first call,
            // but Disposed is raised on every call.
            _gmg?.Dispose();
            _gmg = null;
            Disposed?.Invoke(this, null);
        }


        /// <summary>
        /// Der Wert den ein Gelände haben kann an dem noch keine Werte waren (ist -99999).
        /// </summary>
        public float NO_ELEVATION_VALUE { get; } = -99999;


        /// <summary>
        /// Falls das Objekt (bzw. das internen GMG-Objekt) released wurde.
        /// </summary>
        public event EventHandler Disposed;


        /// <summary>
        /// Die 4 Ecken des Elevation-Bereichs
        /// </summary>
        public LocationArea Boundingbox { get; set; }
        
        /// <summary>
        /// These values come from the header read in the constructor. Columns and Rows are counted
        /// in pixels, and ColumnWidth and RowHeight are the pixel size in map units.
        /// </summary>
        public int Columns => _info.iWidthPixels;
        public int Rows => _info.iHeightPixels;
        public double ColumnWidth => _info.fTmScaleX;
        public double RowHeight => _info.fTmScaleY;
        public int MinLevel { get; } = 6;

        /// <summary>
        /// Der max. (gröbste) Level der Elevation (was zu berechnen wäre)
        /// </summary>
        public int MaxLevel { get; } = 18;


        private float GetAltLatLon(double lat, double lon)
        {
            var elev = (float) 0.0;
            // A disposed overlay (_gmg is null) and every result other than Ok both give
            // NO_ELEVATION_VALUE.
            if (_gmg?.GetElevationMeter(lat, lon, ref elev) == ElevationResult.Ok)
                return elev;
            return NO_ELEVATION_VALUE;
        }

        private object _altLock = new object();

        /// <summary>
        /// Liefert die Höhe eines Geografischen Punkts
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <returns>Höhe bzw. NO_ELEVATION_VALUE wenn kein Wert da ist</returns>
        public float GetAlt(double lat, double lon)
        {
            // The lock serializes access to the overlay, whose tile cache is a plain Dictionary. A
            // caller that finds the lock taken gets NO_ELEVATION_VALUE at once instead of waiting,
            // so concurrent callers can see no value for points that do have data.
            if (!Monitor.TryEnter(_altLock))
                return NO_ELEVATION_VALUE;
            try
            {
                return GetAltLatLon(lat, lon);
            }
            finally
            {
                Monitor.Exit(_altLock);
            }
        }

        /// <summary>
        /// Liefert die Hohe von mehreren Geografischen Punkten
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <param name="alt"></param>
        public void GetAlt(float[] lat, float[] lon, ref float[] alt)
        {
            // This waits up to 500 ms for the lock. On timeout every entry of alt is set to
            // NO_ELEVATION_VALUE.
            if (Monitor.TryEnter(_altLock, 500))
            {
                try
                {
                    // The count comes from lat, so lon and alt must be at least as long as lat.
                    int count = lat.Length;
                    for (int i = 0; i < count; i++)
                    {
                        // Entries that already hold NO_ELEVATION_VALUE are left as they are, so a
                        // caller can mark points to skip. All other entries are overwritten.
                        if (alt[i] != NO_ELEVATION_VALUE)
                            alt[i] = GetAltLatLon(lat[i], lon[i]);
                    }
                }
                finally
                {
                    Monitor.Exit(_altLock);
                }
            }
            else
            {
                for (int i = 0; i < lat.Length; i++)
                    alt[i] = NO_ELEVATION_VALUE;
            }
        }

        /// <summary>
        /// Die DB-Zeile einer Elevation
        /// </summary>
        public Db.MapItem MapInfo
        {
            get
            {
                // Do not read this after Dispose, because _gmg is then null. The zoom range 1..19
                // is fixed and does not depend on MinLevel or MaxLevel.
                var m = new Db.MapItem
                {
                    Url = _filename,
                    Name = Path.GetFileNameWithoutExtension(_filename),
                    AreaEast = Boundingbox.East,
                    AreaNorth = Boundingbox.North,
                    AreaSouth = Boundingbox.South,
                    AreaWest = Boundingbox.West,
                    MaxZoomLevel = 19,
                    MinZoomLevel = 1
                };
                // Erlaubte Module liefern. Keine Ahnung wieso nur bestimmte DEMs freigeschaltet werden
                if (_gmg.NeedActivation) // check if operation is allowed
                    switch (m.Name)
                    {
                        // The match uses the file name without extension and is exact and
                        // case-sensitive. Any other name gets a placeholder id.
                        case @"Deutschland-Dem25-1": m.SetModuleId("D10011"); break;
                        case @"Oesterreich-Dem25-1": m.SetModuleId("D10021"); break;
                        case @"Frankreich-Dem25-1": m.SetModuleId("D10031"); break;
                        case @"Italien-Dem25-1": m.SetModuleId("D10041"); break;
                        case @"Spanien-Portugal-Dem25-1": m.SetModuleId("D10051"); break;
                        case @"Schweiz-Dem25-1": m.SetModuleId("D10061"); break;
                        case @"Alpen-Dem25-1": m.SetModuleId("D10201"); break;
                        default: m.SetModuleId("invalid moduleid for dem"); break;
                    }
                return m;
            }
        }


        /// <summary>
        /// Der Fehler vom letzten Aufruf (oder null)
        /// </summary>
        public string LastError { get; private set; }
    }
}
