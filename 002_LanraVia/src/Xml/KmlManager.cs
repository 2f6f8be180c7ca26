/*
 * Converts between the application's mark objects (waypoints, tracks and routes) and KML or zipped
 * KMZ files, using SharpKml for the document model, parsing and zip handling. Export builds one
 * folder of placemarks and writes it either as plain kml or as a kmz archive. Import reads a file
 * or stream, keeps the non-kml entries of a kmz in memory, parses the kml text, flattens all
 * placemarks and sorts them by name. It then turns points into waypoints and line strings or
 * multi-geometries into tracks, styling each from a shared style, a style map or its inline style.
 * The public ReadKml overloads set _moreFilesKmz and _kmPath first, because ApplyWpStyle later
 * uses them to resolve icon references.
 */
using Newtonsoft.Json.Linq;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Xml
{
    /// <summary>
    /// Class for reading and writing Kml from QvDbEditor.
    /// </summary>
    public class KmlManager
    {
        #region PublicMembers

        /// <summary>
        /// Get the list of Marks made from the last Kml-file.
        /// </summary>
        public List<IMarkEx> Marks => _marks;

        /// <summary>
        /// Get the last error.
        /// </summary>
        public string Error => _error;

        /// <summary>
        /// Export marks to a kml/kmz-file.
        /// </summary>
        /// <param name="filename">The kml/kmz-file.</param>
        /// <param name="marks">The marks to export.</param>
        /// <param name="creator">The name of the exporting application.</param>
        /// <returns>The number of exported features.</returns>
        public int Export(string filename, List<IMarkEx> marks, string creator)
        {
            int count = 0;

            try
            {
                Kml kml = new Kml();
                Folder folder = new Folder { Name = "LANRAVIA Marks", Description = new Description { Text = "Exported from " + creator } };
                Dictionary<string, byte[]> kmzicons = null;
                // Only a name ending in lowercase "kmz" selects the zipped form; any other name is
                // written as plain kml.
                bool iskmz = filename.EndsWith("kmz");

                if (iskmz)
                {
                    kmzicons = new Dictionary<string, byte[]>();
                }

                foreach (IMarkEx mark in marks)
                {
                    // Waypoints become single point placemarks at the top level of the folder;
                    // marks of any type other than the three tested here are not exported.
                    if (mark is WaypointEx)
                    {
                        folder.AddFeature(ToPointPlacemark(mark.Mark, iskmz, kmzicons));
                    }
                    else if (mark is TrackEx trackex)
                    {
                        // A track keeps all its segments in one placemark; see ToPolylinePlacemark
                        // for how segments map to line strings.
                        folder.AddFeature(ToPolylinePlacemark(mark.Mark, trackex.Track));
                    }
                    else if (mark is RouteEx routeex)
                    {
                        // A route gets its own subfolder holding the route line first and then one
                        // point placemark per station returned by JustStations, so stations keep
                        // their own names and styles.
                        Folder routefolder = new Folder { Name = "Route " + mark.Mark.Name };
                        folder.AddFeature(routefolder);
                        routefolder.AddFeature(ToPolylinePlacemark(mark.Mark, routeex.Track));

                        foreach (RouteWaypoint station in routeex.JustStations())
                        {
                            routefolder.AddFeature(ToPointPlacemark(station, iskmz, kmzicons));
                        }
                    }
                }

                kml.Feature = folder;
                KmlFile file = KmlFile.Create(kml, false);

                if (iskmz)
                {
                    // The kmz wraps the kml document, and each collected icon is added as an extra
                    // archive entry named by its dictionary key.
                    KmzFile kmz = KmzFile.Create(file);

                    foreach (KeyValuePair<string, byte[]> icon in kmzicons)
                    {
                        kmz.AddFile(icon.Key, icon.Value);
                    }

                    // File.Create replaces any existing file with the same name.
                    using (FileStream fs = System.IO.File.Create(filename))
                    {
                        kmz.Save(fs);
                    }
                }
                else
                {
                    using (FileStream fs = System.IO.File.Create(filename))
                    {
                        file.Save(fs);
                    }
                }

                // Only top-level features are counted: each waypoint and track is one, and a route
                // counts as one folder however many stations it holds. For example, two waypoints
                // plus a route with three stations give 3.
                count = folder.Features.Count();
            }
            catch (Exception )
            {
                throw;
            }

            return count;
        }

        /// <summary>
        /// Read Kml-file.
        /// </summary>
        /// <param name="sourcefile">The kml/kmz-file.</param>
        public async Task ReadKml(string sourcefile)
        {
            using (FileStream fs = System.IO.File.OpenRead(sourcefile))
            {
                await ReadKml(fs, sourcefile);
            }
        }

        /// <summary>
        /// Read kml from a stream.
        /// </summary>
        /// <param name="filestream">The stream.</param>
        /// <param name="sourcefile">The source-file name.</param>
        public async Task ReadKml(Stream filestream, string sourcefile)
        {
            try
            {
                if (filestream != null)
                {
                    // Whether the stream is unzipped is decided by the file name alone, not by the
                    // stream's content.
                    bool iskmz = Path.GetExtension(sourcefile).EqualCaseInvariant(".kmz");
                    KmlFile file = null;

                    // Reset so that a plain kml read cannot resolve icons against entries left
                    // over from an earlier kmz read.
                    _moreFilesKmz = null;
                    // Remembered so that relative icon references can later be resolved inside
                    // this directory by ResolveLocalIconPath.
                    _kmPath = Path.GetDirectoryName(sourcefile);

                    string kml = string.Empty;

                    if (iskmz)
                    {
                        KmzFile kmz = KmzFile.Open(filestream);
                        // The side entries must be extracted before the styles are applied, since
                        // ApplyWpStyle looks icon references up in them.
                        ExtractFilesInKmz(kmz);
                        kml = kmz.ReadKml();
                    }
                    else
                    {
                        // Disposing the reader also closes filestream, so the later dispose in the
                        // finally block has no further effect.
                        using (StreamReader reader = new StreamReader(filestream))
                        {
                            kml = reader.ReadToEnd();
                        }
                    }

                    Parser parser = new Parser();
                    parser.ParseString(kml, false);
                    file = KmlFile.Create(parser.Root, true);

                    await ReadKml(file);
                }
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                // The stream is disposed whether reading succeeds or fails, so a caller that
                // passes in a stream gives up ownership of it; a null stream reads nothing and
                // throws nothing.
                filestream?.Dispose();
            }
        }


        #endregion //PublicMembers

        #region PrivateMembers


        /// <summary>
        /// Set only when the private ReadKml fails, just before the exception is rethrown.
        /// </summary>
        private string _error;
        private Exception _ex;

        /// <summary>
        /// Keyed by archive entry name; null whenever the last read was not a kmz.
        /// </summary>
        private Dictionary<string, byte[]> _moreFilesKmz; //for kmz kml-icons...
        private string _kmPath; //km-file path

        /// <summary>
        /// Every read appends to this same list, which Marks exposes directly.
        /// </summary>
        private List<IMarkEx> _marks = new List<IMarkEx>();

        /// <summary>
        /// Extract all the non-kml files from a kmz.
        /// </summary>
        /// <param name="kmzfile">The kmz-file.</param>
        private void ExtractFilesInKmz(KmzFile kmzfile)
        {
            // Rebuilt for each kmz, so entries from an earlier archive are dropped.
            _moreFilesKmz = new Dictionary<string, byte[]>();
            List<string> orgdata = kmzfile.Files.ToList();

            foreach(var filename in orgdata)
            {
                // Keys stay exactly as the archive names them, because ApplyWpStyle matches them
                // verbatim against an icon href string.
                if (!filename.EndsWithCaseInvariant(".kml"))
                {
                    byte[] data = kmzfile.ReadFile(filename);
                    _moreFilesKmz.Add(filename, data);
                }
            }
        }

        /// <summary>
        /// Find the style from a style-url.
        /// </summary>
        /// <param name="styleurl">The url.</param>
        /// <param name="allstyles">All kml-styles in the kml-file.</param>
        /// <param name="allstylemaps">All kml-stylemaps in the kml-file.</param>
        /// <returns></returns>
        private Style GetStyle(Uri styleurl, List<StyleSelector> allstyles, List<StyleSelector> allstylemaps)
        {
            // A missing or empty style url means the placemark has no shared style, and the caller
            // then falls back to the placemark's inline styles.
            string id = styleurl?.OriginalString;

            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // Every "#" is removed, not only the leading one, so "#pin" and "pin" look up the same
            // id.
            id = id.Replace("#", "");

            // A style url may name a style map instead of a style. For example, "#pin" with a map
            // "pin" whose first pair points to "#pin-normal" ends up looking for the style
            // "pin-normal".
            StyleSelector map = allstylemaps.FirstOrDefault(s => s.Id == id);

            if (map != null)
            {
                // Only the first pair of the map is followed, whatever its key is.
                Pair pair = (map as StyleMapCollection).FirstOrDefault();
                id = pair?.StyleUrl?.OriginalString?.Replace("#", "");

                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }
            }

            StyleSelector style = allstyles.FirstOrDefault(s => s.Id == id);

            if (style == null)
            {
                // When no id matches exactly, the first style whose id starts with the wanted id
                // is used, so "pin" can match a style named "pin_n".
                style = allstyles.FirstOrDefault(s => s.Id.StartsWith(id));
            }

            return style as Style;
        }

        private async Task ReadKml(SharpKml.Engine.KmlFile file)
        {
            try
            {
                // Styles and style maps are separated once per file, so GetStyle can search each
                // list on its own for every placemark.
                List<StyleSelector> allstyles = file.Styles.Where(s => s is Style).ToList();
                List<StyleSelector> allstylemaps = file.Styles.Where(s => s is StyleMapCollection).ToList();

                if (file.Root is Kml kml)
                {
                    List<Placemark> kosten = new List<Placemark>();

                    ExtractPlacemarks(kml.Feature, kosten);

                    // string.Compare puts a placemark without a name before any named one.
                    kosten.Sort(delegate (Placemark a, Placemark b)
                    { return string.Compare(a.Name, b.Name); });

                    foreach (Placemark placemark in kosten)
                    {
                        // The shared style is resolved once and passed to both the waypoint and
                        // the line styling paths.
                        Style placemarkstyle = GetStyle(placemark.StyleUrl, allstyles, allstylemaps);

                        if (placemark.Geometry is Point point)
                        {
                            // A point without altitude gets 0.0, so a missing height and a height
                            // at sea level cannot be told apart afterwards.
                            Waypoint mark = new Waypoint { Lat = point.Coordinate.Latitude, Lon = point.Coordinate.Longitude, Alt = point.Coordinate.Altitude ?? 0.0 };
                            mark.Name = placemark.Name;
                            mark.Info = placemark.Description?.Text;

                            await ApplyWpStyle(mark, placemarkstyle, placemark.Styles);

                            _marks.Add(new WaypointEx(mark, null));
                        }
                        else if (placemark.Geometry is MultipleGeometry)
                        {
                            Track mark = new Track { Name = placemark.Name };
                            mark.Info = placemark.Description?.Text;

                            // Styling runs before the segments are filled and only touches the
                            // style fields of the mark.
                            await ApplyLineStyle(mark, placemarkstyle, placemark.Styles);

                            MultipleGeometry geo = placemark.Geometry as MultipleGeometry;

                            Segments chainsegs = new Segments();

                            // Only LineString children of the multi-geometry are read; a point
                            // or polygon inside it is skipped.
                            foreach (LineString line in geo.Geometry.OfType<LineString>())
                            {
                                chainsegs.Add(ToSegment(line.Coordinates));
                            }

                            TrackEx track = new TrackEx(mark, null);
                            track.Track = chainsegs;

                            _marks.Add(track);
                        }
                        else if (placemark.Geometry is LineString)
                        {
                            // A bare line string becomes a track with exactly one segment.
                            // Placemarks with any other geometry, such as polygons, produce no
                            // mark at all.
                            Track mark = new Track { Name = placemark.Name };
                            mark.Info = placemark.Description?.Text;

                            await ApplyLineStyle(mark, placemarkstyle, placemark.Styles);

                            LineString geo = placemark.Geometry as LineString;
                            Segment segment = new Segment();
                            Segments chainsegs = new Segments { segment };

                            foreach (Vector v in geo.Coordinates)
                            {
                                segment.Add(new Trackpoint { Lat = v.Latitude, Lon = v.Longitude, Alt = v.Altitude ?? 0.0 });
                            }

                            TrackEx track = new TrackEx(mark, null);
                            track.Track = chainsegs;

                            _marks.Add(track);
                        }
                    }

                    kosten.Clear();
                }
            }
            catch (Exception )
            {
                // The message is set before rethrowing, so Error describes the failure after the
                // caller catches it.
                _error = "Error reading kml-file";
                throw;
            }
        }

        private Segment ToSegment(CoordinateCollection coordinates)
        {
            Segment segment = new Segment();

            foreach (Vector v in coordinates)
            {
                segment.Add(new Trackpoint { Lat = v.Latitude, Lon = v.Longitude, Alt = v.Altitude ?? 0.0 });
            }

            return segment;
        }

        private Placemark ToPointPlacemark(IMark mark, bool iskmz, Dictionary<string, byte[]> kmzicons)
        {
            // The mark must implement IMarkPoint, because its coordinates are read without a null
            // check.
            IMarkPoint point = mark as IMarkPoint;

            Placemark placemark = new Placemark
            {
                Geometry = new Point { Coordinate = new Vector(point.Lat, point.Lon, point.Alt) },
                Name = mark.Name,
                Description = new Description { Text = mark.Info }
            };

            placemark.AddStyle(ToPointstyle(mark as IMarkStyle, iskmz, kmzicons));

            return placemark;
        }

        private Placemark ToPolylinePlacemark(IMark mark, Segments segments)
        {
            // Each segment becomes its own line string inside one multi-geometry, even for a
            // single segment, so a re-imported export always takes the MultipleGeometry branch.
            MultipleGeometry geometry = new MultipleGeometry();

            foreach (Segment segment in segments)
            {
                CoordinateCollection coordinates = new CoordinateCollection();

                foreach (IMarkPoint point in segment)
                {
                    coordinates.Add(ToVector(point.Coordinate));
                }

                // Tessellate asks KML viewers to drape the line over the terrain.
                LineString line = new LineString { Tessellate = true, Coordinates = coordinates };
                geometry.AddGeometry(line);
            }

            Placemark placemark = new Placemark { Geometry = geometry, Name = mark.Name };
            placemark.Description = new Description { Text = mark.Info };
            placemark.AddStyle(ToLinestyle(mark as IMarkStyle));

            return placemark;
        }

        private Style ToLinestyle(IMarkStyle markstyle)
        {
            // Runs on the mark's own style object before its Color1 and Size1 are read.
            StyleExtensions.SetDefaultStyle(markstyle, false);

            LineStyle linestyle = new LineStyle
            {
                Color = ToColor(markstyle.Color1),
                Width = (double)StyleExtensions.StyleSizeToLinePixel(markstyle.Size1)
            };

            return new Style { Line = linestyle };
        }

        private Style ToPointstyle(IMarkStyle markstyle, bool iskmz, Dictionary<string, byte[]> kmzicons)
        {
            StyleExtensions.SetDefaultStyle(markstyle, false);

            Uri iconurl = null;

            // In kmz mode no icon link is set; plain kml gets one shape for route stations and
            // another for all other waypoints.
            if (!iskmz)
            {
                iconurl = new Uri(markstyle is RouteWaypoint ? "http://maps.google.com/mapfiles/kml/shapes/placemark_circle.png" : "http://maps.google.com/mapfiles/kml/shapes/placemark_square.png");
            }

            // A colour of 0 counts as unset and is exported as Rgb2Color(255, 0, 0); this matches
            // ToMarkstyleColor, which returns 0 for a line without colour.
            int color = markstyle.Color1 == 0 ? HelperX.Rgb2Color(255, 0, 0) : markstyle.Color1;

            IconStyle iconstyle = new IconStyle { Color = ToColor(color), Icon = new IconStyle.IconLink(iconurl) };

            return new Style { Icon = iconstyle };
        }

        private Vector ToVector(Coordinate coo)
        {
            return new Vector(coo.Latitude, coo.Longitude, coo.Altitude);
        }

        private Color32 ToColor(int color)
        {
            byte[] argb = HelperX.Color2Argb(color);
            // Reorders the bytes from HelperX.Color2Argb into the argument order of the Color32
            // constructor.
            return new Color32(argb[3], argb[0], argb[1], argb[2]);
        }

        private async Task ApplyWpStyle(IMarkStyle markstyle, Style globalstyle, IEnumerable<StyleSelector> localstyles)
        {
            // A shared style wins over the placemark's inline styles, and of those only the first
            // is checked.
            IconStyle iconstyle = globalstyle?.Icon ?? (localstyles.FirstOrDefault() as Style)?.Icon;

            if (iconstyle != null)
            {
                Uri uri = iconstyle.Icon?.Href;

                if (uri != null)
                {
                    //search for the icon in the kmz, on the web or in the kml-directory
                    byte[] blobdata;

                    // Icons inside a kmz are found first, by exact entry name, and are stored
                    // inline as base64 data.
                    if (_moreFilesKmz != null && _moreFilesKmz.TryGetValue(uri.OriginalString, out blobdata))
                    {
                        markstyle.Symbol = blobdata.ArrayToBase64String();
                        markstyle.Flagstyle = 1; //Symbol
                        // Size1 is set to 100 whenever an icon is used, regardless of any scale
                        // given in the kml.
                        markstyle.Size1 = 100;
                    }
                    else if (!string.IsNullOrEmpty(uri.OriginalString)) //a real uri, or a file-reference
                    {
                        markstyle.Symbol = uri.OriginalString;
                        markstyle.Flagstyle = 1; //Symbol
                        markstyle.Size1 = 100;

                        // Web icons are handed to LoadWebIconAsBase64 together with the mark,
                        // which still holds the url in Symbol.
                        if (markstyle.Symbol.IsWebUrl()) //http
                        {
                            await MarkStyleFactory<string>.LoadWebIconAsBase64(markstyle);
                        }
                        else //local path?
                        {
                            // Relative references resolve against the kml directory. For example,
                            // with _kmPath "/data/maps", "icons/a.png" becomes
                            // "/data/maps/icons/a.png", while "../x.png" resolves outside it and
                            // yields null.
                            string localpath = ResolveLocalIconPath(markstyle.Symbol);

                            if (localpath != null)
                            {
                                markstyle.Symbol = localpath;
                            }

                            // If the path is rejected, Symbol keeps the raw href; if the path
                            // resolves but no file exists there, Symbol keeps the full path. Only
                            // an existing file is embedded as base64.
                            if (localpath != null && File.Exists(localpath))
                            {
                                byte[] data = File.ReadAllBytes(localpath);
                                markstyle.Symbol = data.ArrayToBase64String();
                                markstyle.Flagstyle = 1; //Symbol
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolve an icon reference to a full path inside the kml-directory.
        /// </summary>
        /// <param name="href">The icon reference.</param>
        /// <returns>The full path, or null if it lies outside the kml-directory.</returns>
        private string ResolveLocalIconPath(string href)
        {
            try
            {
                // An empty kml directory falls back to the current working directory.
                string basepath = Path.GetFullPath(string.IsNullOrEmpty(_kmPath) ? "." : _kmPath);
                // Path.Combine returns href unchanged when it is rooted, so an absolute reference
                // is accepted only if it already lies inside the base directory.
                string fullpath = Path.GetFullPath(Path.Combine(basepath, href));
                // Ending the prefix with a separator stops a sibling such as "/data/maps2" from
                // matching the base "/data/maps".
                string prefix = basepath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basepath : basepath + Path.DirectorySeparatorChar;

                return fullpath.StartsWith(prefix, StringComparison.Ordinal) ? fullpath : null;
            }
            catch (Exception)
            {
                // Any path that GetFullPath cannot handle counts as outside the directory.
                return null;
            }
        }

        private async Task ApplyLineStyle(IMarkStyle markstyle, Style globalstyle, IEnumerable<StyleSelector> localstyles)
        {
            // Uses the same precedence as ApplyWpStyle: a shared style first, then only the first
            // inline style; without a line style the mark keeps its current style.
            LineStyle linestyle = globalstyle?.Line ?? (localstyles.FirstOrDefault() as Style)?.Line;

            if (linestyle != null)
            {
                markstyle.Color1 = ToMarkstyleColor(linestyle.Color);
                // The secondary colour is always reset to Argb2Color(0, 0, 0, 0) for imported
                // lines.
                markstyle.Color2 = HelperX.Argb2Color(0, 0, 0, 0);
                // Width in pixels is converted back to the style size unit; a missing width gives
                // 100.
                markstyle.Size1 = linestyle.Width.HasValue ? StyleExtensions.LinePixelToStyleSize((float)linestyle.Width.Value) : 100;
                markstyle.Flagstyle = 2; //Line
            }
        }

        private int ToMarkstyleColor(Color32? color)
        {
            if (!color.HasValue)
            {
                // A missing colour becomes 0, which ToPointstyle later treats as unset.
                return 0;
            }

            Color32 col = color.Value;
            return HelperX.Argb2Color(col.Alpha, col.Red, col.Green, col.Blue);
        }
        
        //Extracts placemarks in the order in which they appear in the received Kml.
        //That's not what we want so we must excavate and sort them by name.
        private void ExtractPlacemarks(Feature feature, List<Placemark> placemarks)
        {
            // Walks depth-first through containers such as documents and folders; features that
            // are neither placemarks nor containers are ignored.
            Placemark placemark = feature as Placemark;

            if (!(placemark is null)) //is a real kml-placemark
            {
                placemarks.Add(placemark);
            }
            else
            {
                Container container = feature as Container;

                if (container != null)
                {
                    foreach (Feature feat in container.Features)
                    {
                        ExtractPlacemarks(feat, placemarks);
                    }
                }
            }
        }

        #endregion //PrivateMembers
    }
}
