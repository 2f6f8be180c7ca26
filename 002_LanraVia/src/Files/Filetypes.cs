/*
 * Keeps one static table that links file extensions to a display name, Subtype flags and the kinds
 * of data they hold, and answers queries against it. Each query scans the table in list order:
 * some filter by Subtype flags, some check file names against a required content, and some match
 * extensions. Several entries share an extension (".qmz", ".zip", ".pbf"), so any search that
 * stops at the first hit depends on the order of the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts.eDatatypes;

namespace LanraVia.Files
{
    public static class Filetypes
    {
        /// <summary>
        /// Returns the table itself, not a copy, so a caller that adds or removes entries changes
        /// the result of every later query in this class.
        /// </summary>
        public static List<Filetype> All
        {
            get { return filetypes; }
        }

        /// <summary>
        /// Order matters here because Find and the MatchContent overloads take the first matching
        /// entry. For example, ".qmz" always resolves to "QVM Qmz" before "Qv7 Rastertiles". ".jpg"
        /// carries four Subtype flags and three datatypes, so raster, symbol, photo and marks
        /// queries all include it.
        /// </summary>
        private static readonly List<Filetype> filetypes = new List<Filetype>()
        {
            new Filetype(".gdb",   "Mapsource GDB",Subtype.MarksImport, Waypoint,Route,Track),
            new Filetype(".gpx",   "GPX", Subtype.MarksImport, Waypoint,Route,Track),
            new Filetype(".kml",   "KML", Subtype.MarksImport, Waypoint,Route,Track),
            new Filetype(".kmz",   "KMZ", Subtype.MarksImport, Waypoint,Route,Track),
            new Filetype(".itn",   "ITN", Subtype.MarksImport, Waypoint,Route,Track),
            new Filetype(".ov2",   "TomTom POI", Subtype.MarksImport, Waypoint),
            new Filetype(".lmx",   "CoPilot waypoints", Subtype.MarksImport, Waypoint),
            new Filetype(".nmea",  "NMEA Tracks", Subtype.MarksImport,Track),
            new Filetype(".fit",   "FIT", Subtype.MarksImport,Track),
            new Filetype(".gmg",   "Dem GMG",Subtype.Dem,Map),
            new Filetype(".ecw",   "ErMapper ECW", Subtype.Rastermap,Map),
            new Filetype(".sid",   "LizardTech MrSid", Subtype.Rastermap,Map),
            new Filetype(".jpg",   "JPG image", Subtype.Rastermap | Subtype.MarksImport | Subtype.Symbol | Subtype.Photo,Map,Waypoint,Photo),
            new Filetype(".png",   "PNG map",Subtype.Rastermap | Subtype.Symbol,Map),
            new Filetype(".qmz",   "QVM Qmz", Subtype.Rastermap,Map),
            new Filetype(".qbr",   "QV Qbr", Subtype.Rastermap,Map),
            new Filetype(".tif",   "Tiff Map", Subtype.Rastermap,Map),
            new Filetype(".tiff",  "Tiff Map",Subtype.Rastermap,Map),
            new Filetype(".mbtiles","MapBox Rastertiles", Subtype.Rastermap,Map),
            new Filetype(".qmz",   "Qv7 Rastertiles", Subtype.Rastermap,Map),
            new Filetype(".svg",   "SVG image",Subtype.Symbol),
            new Filetype(".bmp",   "BMP image",Subtype.Rastermap | Subtype.Symbol),
            new Filetype(".gvg",   "VMI Raster",Subtype.Rastermap,Map),
            new Filetype(".map",   "Mapsforge Vectormap", Subtype.Vectormap, Map),
            new Filetype(".poi",   "Mapsforge Poi-database", Subtype.Poi, Map),
            new Filetype(".cyterix",   "QuoVadis Vectormap", Subtype.Vectormap | Subtype.Poi, Map),
            new Filetype(".qmp",   "QV Map/Routing/Db Package", Subtype.MarksImport | Subtype.Package, Map,Waypoint,Route,Track),
            new Filetype(".zip",   "QV-Shop Package", Subtype.Package, Map),
            new Filetype(".qmr",   "QV Routing-Db", Subtype.Routing, Map),
            new Filetype(".qgbfs",   "HERE Map and Routing", Subtype.Vectormap |Subtype.Routing, Map),
            new Filetype(".qvmdb", "QVM Database", Subtype.Rastermap | Subtype.QvmDb | Subtype.QvfCache, eDatatypes.Database,Map),
            new Filetype(".qv5db", "QV5/6/7 Database", Subtype.Qv5db, Database),
            new Filetype(Qvf, "Database", Subtype.QvfCache, Database),
            new Filetype(".zip",   $"Mapsforge {AppResources.TextRendertheme}", Subtype.RenderthemeZip),
            new Filetype(".pbf", "OSM-pbf",Subtype.OsmPbf),
            new Filetype(".pbf", "OSM-pbf",Subtype.OsmPbf),
            new Filetype(".nef", "Nikon Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".nrw", "Nikon Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".arw", "Sony Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".orf", "Olympus Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".pef", "Pentax Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".raf", "Fujifilm Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".cr2", "Canon Raw format", Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".cr3", "Canon Raw format", Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".crw", "Canon Raw format", Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".chdk", "Canon Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".heic", "HEIF ",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".heif", "HEIC", Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".dng", "Adobe Digital Negative",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".raw", "Casio Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".rw2", "Leica, Panasonic Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".rwl", "Leica Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".srw", "Samsung Raw format",Subtype.Photo | Subtype.RAW,Photo),
            new Filetype(".mp4", "Video",Subtype.Video,Photo),
        };

        /// <summary>
        /// The extension of the program's own databases and the ending of its map tile caches,
        /// as DbHelper names and recognises them.
        /// </summary>
        public const string Qvf = ".qvf";
        public const string MapCache = "_cache.qvmdb";

        /// <summary>
        /// Extensions of a render theme and of the images it names.
        /// </summary>
        public const string RenderTheme = ".xml";
        public const string Png = ".png";
        public const string Jpg = ".jpg";
        public const string Svg = ".svg";

        /// <summary>
        /// A single wildcard pattern held apart from the table, so it is not derived from any
        /// Filetype entry.
        /// </summary>
        public static string[] AllExtensions = new[]
        {
            ".*",
        };
        
        /// <summary>
        /// HasFlag needs every bit of subtype to be set on an entry. For example, Rastermap |
        /// Symbol returns only .jpg, .png and .bmp, while a value with no bits set matches the
        /// whole table.
        /// </summary>
        public static List<Filetype> GetFiletypes(Subtype subtype)
        {
            return All.Where(f => f.Subtypes.HasFlag(subtype)).ToList();
        }

        /// <summary>
        /// Get all extensions from the list of Filetypes that matches the Subtype
        /// ex: [.gdb, .jpg, .kml, ..]
        /// may return an empty list 
        /// </summary>
        /// <param name="subtype"></param>
        /// <returns></returns>
        public static string[] DialogExtensions(Subtype subtype)
        {
            // Extensions are not deduplicated. For example, Rastermap yields ".qmz" twice because
            // two entries carry it with that flag.
            return All.Where(f => f.Subtypes.HasFlag(subtype)).Select(f => f.Extension).ToArray();
        }




        /// <summary>
        /// Returns true only if the array is non-empty and every file, checked on its own, has some
        /// entry whose extension equals the file's extension and which passes that entry's
        /// MatchContent for requiredcontent. A null array does not stop at the empty check: the
        /// foreach throws, and the catch turns that into false.
        /// </summary>
        public static bool MatchContent(string[] files, List<eDatatypes> requiredcontent)
        {
            try
            {
                // Empty list 
                if (files != null && files.Length == 0)
                    return false;

                // A single failing file rejects the whole set. For example, ["a.gpx", "b.txt"]
                // gives false because no entry has ".txt".
                foreach (var file in files)
                {
                    // Newline in the name
                    if (file.Contains("\n"))
                        return false;
                    // The extension keeps its leading dot. A name without one gives an empty
                    // string, which matches none of the dotted extensions in the table.
                    var ext = Path.GetExtension(file);
                    //Wrong extension
                    if (All.Find(f => f.Extension.EqualCaseInvariant( ext) && f.MatchContent(requiredcontent)) == null)
                        return false;
                }
                return true;
            }
            catch (Exception) // Too long filenames
            {
                // Any exception raised while the names are being processed lands here and is
                // reported as a mismatch rather than passed on.
                return false;
            }
        }

        /// <summary>
        /// Unlike GetFiletypes, this overload accepts an entry that shares any bit with subtype.
        /// For example, Symbol | Photo accepts ".svg" even though that entry has only Symbol. Names
        /// starting with "http" or "https" in any letter case are rejected before their extension
        /// is looked at.
        /// </summary>
        public static bool MatchContent(this string file, Subtype subtype)
        {
            // Nothing 
            if (String.IsNullOrEmpty(file))
                return false;
            
            // Web: need download
            if (file.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                return false;

            var ext = Path.GetExtension(file);
            return All.Find(f => f.Extension.EqualCaseInvariant(ext) && (f.Subtypes & subtype) != 0) != null;
        }

        /// <summary>
        /// Returns true if the file ends with at least one of the extensions
        /// @"file" is not case sensitive ( lower case / UPPER CASE) 
        /// </summary>
        /// <param name="file"></param>
        /// <param name="extensions"></param>
        /// <returns></returns>
        public static bool MatchExtension(this string file, params string[] extensions)
        {
            // This compares the end of the whole string, not a parsed extension, so a filter may
            // be longer than an extension, such as MapCache "_cache.qvmdb". The first filter that
            // matches ends the loop.
            foreach (var filter in extensions)
            {
                if (file.EndsWithCaseInvariant(filter))
                    return true;
            }
            // Also reached when no filters are passed.
            return false;
        }

        /// <summary>
        /// This is a substring test on the stored extension, not an equality test. A partial
        /// argument such as ".ti" returns the ".tif" entry because it comes before ".tiff". If no
        /// entry contains the argument, FirstOrDefault returns null.
        /// </summary>
        public static Filetype Find(string extension)
        {
            return All.FirstOrDefault(x => x.Extension.ContainsCaseInvariant(extension));
        }
        
    }
}
