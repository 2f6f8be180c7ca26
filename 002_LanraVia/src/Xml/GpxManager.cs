/*
 * Turns the program's waypoints, routes and tracks into a GPX 1.1 document written to a stream,
 * and reads GPX 1.0 or 1.1 from a file, stream or string back into marks. On export, each mark
 * goes to a ToGpx overload that builds the matching wpt, rte or trk object. The results are
 * gathered into three lists, placed on one gpxType and saved through GpxDocument over an
 * XmlStreamSource. On import, the Read methods wrap their input in an IXmlSource, ReadGpx picks
 * the reader for the document's version, and that reader fills _marks, exposed as Marks, or
 * records a message in Error. The view model and the symbol-name delegate live in fields that the
 * ToGpx overloads read, so Export sets them before conversion starts; Marks is only complete once
 * the awaited Read has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;


using LanraVia.Xml.Garmin.Extensions.Trip;
using LanraVia.Db;
using LanraVia.Xml.Sources;
using LanraVia.Geo;
using LanraVia.Xml.Gpx.v1_1;
using gpx10 = LanraVia.Xml.Gpx.v1_0;

using System.Runtime.CompilerServices;
using LanraVia.Db.Style;
using LanraVia.Xml.Gpx;
using LanraVia.Xml.Gpx.v1_0;
using LanraVia.Db.Statistic;

namespace LanraVia.Xml
{
    /// <summary>
    /// An instance keeps the view model, symbol delegate, count, marks and error of its latest call
    /// in fields, so each export or import overwrites the state of the one before.
    /// </summary>
    public class GpxManager
    {
        /// <summary>
        /// View model the ToGpx overloads use for route waypoints and track segments; the first
        /// Export sets it per mark and the second once per call, and it is handed to RouteEx and
        /// TrackEx on import, where no read method assigns it.
        /// </summary>
        private ViewModel _viewmodel;
        /// <summary>
        /// Number of GPX objects written by the latest Export; each Export resets it to 0 and sets
        /// it only after the document is saved.
        /// </summary>
        private int count;
        /// <summary>
        /// Optional mapping applied to each waypoint and route point symbol on export; when it is
        /// null, sym is left null.
        /// </summary>
        private Func<string, string> _modifySymbolName;
        /// <summary>
        /// Marks from the latest import; ReadGpx replaces it with a new list whenever it builds a
        /// document, and it is null before any read.
        /// </summary>
        private List<IMarkEx> _marks;
        /// <summary>
        /// Message of a read that threw; it is assigned only in the import catch blocks and no read
        /// resets it.
        /// </summary>
        private string _error;

        // convert to gpx

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GpxManager()
        {
            
        }

        /// <summary>
        /// Exports marks that carry their own view model and loaded data: tracks take their
        /// segments from TrackEx and routes their points from RouteEx.RWPs. Returns the number of
        /// wpt, rte and trk objects written, or 0 when the stream is null. For example, two
        /// waypoints plus one route with a Navitrack and includeroutetracks true give 2 + 1 + 1 =
        /// 4, because the route's track counts separately from the route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Export(Stream resultstream,
                                      List<IMarkEx> marks,
                                      string creator,
                                      bool includeroutetracks,
                                      Func<string, string> modifysymbolname = null)
        {
            count = 0;
            // Stored before conversion because the Waypoint and RouteWaypoint overloads of ToGpx
            // read it from the field.
            _modifySymbolName = modifysymbolname;
            if (resultstream != null)
            {
                try
                {
                    // make Gpx object
                    LanraVia.Xml.Gpx.v1_1.gpxType gpx = new gpxType();
                    gpx.creator = creator;

                    List<wptType> watpoints = new List<wptType>();
                    List<trkType> gpxtracks = new List<trkType>();
                    List<rteType> gpxroutes = new List<rteType>();
                    // append wpt objeects
                    foreach (var mkex in marks)
                    {
                        // Each mark may carry a different view model; the field is switched before
                        // converting, so any view-model lookup made for this mark uses its own
                        // one.
                        _viewmodel = mkex.Viewmodel;
                        var mk = mkex.Mark;
                        // The inner Mark is tested with is, so derived types also match; marks of
                        // any other type are skipped and not counted.
                        if (mk is Waypoint)
                            watpoints.Add(ToGpx(mk as Waypoint));
                        else if (mk is Track)
                            gpxtracks.Add(ToGpx(mkex as TrackEx));
                        else if (mk is Route)
                        {
                            // A route mark is expected to be a RouteEx, and its RWPs list is
                            // passed on as the route points.
                            gpxroutes.Add(ToGpx(mk as Route, (mkex as RouteEx).RWPs));
                            // The route's computed track joins the same trk list as ordinary
                            // tracks, after any tracks already added.
                            if(includeroutetracks)
                                AddGpxRouteTrack(mk as Route, gpxtracks);
                        }
                    }
                    // An empty list leaves its array unset, so no empty wpt, trk or rte array is
                    // assigned.
                    if (watpoints.Count > 0)
                        gpx.wpt = watpoints.ToArray();
                    if (gpxtracks.Count > 0)
                        gpx.trk = gpxtracks.ToArray();
                    if (gpxroutes.Count > 0)
                        gpx.rte = gpxroutes.ToArray();
                    // This overload never calls Dispose on resultstream, unlike the other Export.
                    XmlStreamSource xmlstreamsource = new XmlStreamSource(resultstream);
                    if (xmlstreamsource != null)
                    {
                        GpxDocument doc = new GpxDocument(xmlstreamsource);
                        if (doc != null)
                        {
                            // The document is serialised from the gpxType assigned here, so Save
                            // has to follow this assignment and come before Close.
                            doc.Gpx = gpx;
                            doc.Save();
                            doc.Close();
                            count = watpoints.Count + gpxtracks.Count + gpxroutes.Count;
                        }
                        xmlstreamsource.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return count;
        }

        /// <summary>
        /// Exports plain marks with one view model for all of them. Route points and track segments
        /// are fetched through that view model, every route also writes its Navitrack as a track,
        /// the creator text is fixed, and the count is also passed to reportcount.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Export(Stream resultstream,
                                      List<IMark> marks,
                                      ViewModel _viewmodel,
                                      Action<int> reportcount)
        {
            count = 0;
            if (resultstream != null)
            {
                try
                {
                    // Assigning the parameter to the field makes every ToGpx call below use this
                    // view model.
                    this._viewmodel = _viewmodel;

                    // make Gpx object
                    gpxType gpx = new gpxType();
                    gpx.creator = "DrasaZa X, www.navigator.example";

                    List<wptType> watpoints = new List<wptType>();
                    List<trkType> gpxtracks = new List<trkType>();
                    List<rteType> gpxroutes = new List<rteType>();
                    // append wpt objeects
                    foreach (IMark mk in marks)
                    {
                        // Exact type comparison: an instance of a class derived from Waypoint,
                        // Route or Track matches none of the three tests and is skipped.
                        Type itemtype = mk.GetType();
                        if (itemtype == typeof(Waypoint))
                        {
                            watpoints.Add(ToGpx(mk as Waypoint));
                        }
                        if (itemtype == typeof(Route))
                        {
                            // Passing null makes ToGpx look the route's waypoints up through
                            // _viewmodel.GetRouteWaypoints.
                            gpxroutes.Add(ToGpx(mk as Route, null));
                            // There is no flag here as in the other Export, so every route that
                            // has a Navitrack also yields a trk.
                            AddGpxRouteTrack((Route)mk, gpxtracks);
                        }
                        if (itemtype == typeof(Track))
                        {
                            // Uses the Track overload, which gets its segments from the view model
                            // rather than from a TrackEx.
                            gpxtracks.Add(ToGpx(mk as Track));
                        }
                    }
                    if (watpoints.Count > 0)
                        gpx.wpt = watpoints.ToArray();
                    if (gpxtracks.Count > 0)
                        gpx.trk = gpxtracks.ToArray();
                    if (gpxroutes.Count > 0)
                        gpx.rte = gpxroutes.ToArray();
                    XmlStreamSource xmlstreamsource = new XmlStreamSource(resultstream);
                    if (xmlstreamsource != null)
                    {
                        GpxDocument doc = new GpxDocument(xmlstreamsource);
                        if (doc != null)
                        {
                            doc.Gpx = gpx;
                            doc.Save();
                            doc.Close();
                            count = watpoints.Count + gpxtracks.Count + gpxroutes.Count;
                        }
                        xmlstreamsource.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // Reached only when the try block finished without throwing; the caller's stream
                // is then disposed.
                resultstream.Dispose();
            };
            // Also called when the stream was null, and then with 0.
            if (reportcount != null)
                reportcount(count);
            return count;
        }

        /// <summary>
        /// Adds the route's Navitrack as one track with a single segment, named after the route.
        /// Returns with no change when there is no Navitrack. Because Add is the last step, any
        /// exception while building drops the whole track and leaves g_trs as it was, while the
        /// route itself stays exported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGpxRouteTrack(Route rt, List<trkType> g_trs)
        {
            if (rt.Navitrack == null) return;
            try
            {
                trkType g_tr = new trkType() { name = rt.Name, trkseg = new trksegType[1] };
                Segment seg = new Segment(rt.Navitrack);
                g_tr.trkseg[0] = new trksegType();
                // The point array is sized from the segment, so each index is filled once; a
                // segment of 0 points gives an empty trkseg.
                g_tr.trkseg[0].trkpt = new wptType[seg.Count];
                for (int i = 0; i < seg.Count; i++)
                    g_tr.trkseg[0].trkpt[i] = ToGpx(seg[i] as Trackpoint);
                g_trs.Add(g_tr);
            }
            catch (Exception ex)
            {
            };
        }

        /// <summary>
        /// Builds an rte from the route's name and Info. routewps is used as given when it is not
        /// null; otherwise the points come from the view model, so _viewmodel must be set in that
        /// case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private rteType ToGpx(Route rt, List<RouteWaypoint> routewps = null)
        {
            var g_rt = new rteType() { name = rt.Name, cmt = rt.Info };
            var g_rtwpts = (routewps == null) ? _viewmodel.GetRouteWaypoints(rt, null) : routewps;
            List<wptType> g_wpts = new List<wptType>();
            foreach (var wp in g_rtwpts)
                g_wpts.Add(ToGpx(wp));
            g_rt.rtept = g_wpts.ToArray();
            return g_rt;
        }

        /// <summary>
        /// Builds a trk with one trkseg per view-model segment, keeping both segment order and
        /// point order, so segment breaks survive the export.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private trkType ToGpx(Track tr)
        {
            trkType g_tr = new trkType() { name = tr.Name, cmt = tr.Info };
            var tr_segs = _viewmodel.GetSegments(tr);
            g_tr.trkseg = new trksegType[tr_segs.Count];
            for (int i = 0; i < tr_segs.Count; i++)
            {
                var seg = tr_segs[i];
                g_tr.trkseg[i] = new trksegType();
                g_tr.trkseg[i].trkpt = new wptType[seg.Count];
                for (int j = 0; j < seg.Count; j++)
                    g_tr.trkseg[i].trkpt[j] = ToGpx(seg[j] as Trackpoint);
            }
            return g_tr;
        }

        /// <summary>
        /// Same layout as the Track overload, but reads the segments already held in TrackEx.Track,
        /// so no view-model call is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private trkType ToGpx(TrackEx trex)
        {
            Track tr = trex.Mark as Track;
            trkType g_tr = new trkType() { name = tr.Name, cmt = tr.Info };
            var tr_segs = trex.Track;
            g_tr.trkseg = new trksegType[tr_segs.Count];
            for (int i = 0; i < tr_segs.Count; i++)
            {
                var seg = tr_segs[i];
                g_tr.trkseg[i] = new trksegType();
                g_tr.trkseg[i].trkpt = new wptType[seg.Count];
                for (int j = 0; j < seg.Count; j++)
                    g_tr.trkseg[i].trkpt[j] = ToGpx(seg[j] as Trackpoint);
            }
            return g_tr;
        }

        /// <summary>
        /// Converts one track point to a wpt with no name or symbol; coordinates and elevation are
        /// cast to decimal for the serialiser.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private wptType ToGpx(Trackpoint trp)
        {
            var gwpt = new wptType() { cmt = trp.Info, lat = (decimal)trp.Lat, lon = (decimal)trp.Lon};
            // An altitude of exactly 0 counts as unknown, so a point at sea level is written
            // without ele.
            gwpt.eleSpecified = trp.Alt != 0;
            if (gwpt.eleSpecified)
                gwpt.ele = (decimal)trp.Alt;
            // Only times after the year 2000 are written; a default DateTime, whose year is 1,
            // fails this test and leaves the point without a time.
            gwpt.timeSpecified = trp.Datetime.Year > 2000;
            // The time is rebuilt from its parts, so sub-second precision is dropped.
            if (gwpt.timeSpecified)
                gwpt.time = AsUtc(new DateTime(trp.Datetime.Year, trp.Datetime.Month, trp.Datetime.Day,
                                               trp.Datetime.Hour, trp.Datetime.Minute, trp.Datetime.Second, trp.Datetime.Kind));
            return gwpt;
        }

        // A time of no kind (as the database gives it back) is the program's UTC.
        private static DateTime AsUtc(DateTime time) => time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time;

        /// <summary>
        /// Converts a standalone waypoint. Its symbol passes through the optional mapping, and its
        /// time keeps full precision, unlike track point times.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private wptType ToGpx(Waypoint wp)
        {
            var gwpt = new wptType() { name = wp.Name, cmt = wp.Info, lat = (decimal)wp.Lat, lon = (decimal)wp.Lon, sym = _modifySymbolName?.Invoke(wp.Symbol) };
            gwpt.eleSpecified = wp.Alt != 0;
            if (gwpt.eleSpecified)
                gwpt.ele = (decimal)wp.Alt;
            // Same year test as for track points, so early or default times are omitted.
            gwpt.timeSpecified = wp.Datetime.Year > 2000;
            if (gwpt.timeSpecified)
                gwpt.time = AsUtc(wp.Datetime);
            
            return gwpt;
        }

        /// <summary>
        /// Converts a route point and tags it with an element in the trip extension namespace,
        /// prefix trp: relevant points that are not intermediate become via points, and all others
        /// become shaping points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private wptType ToGpx(RouteWaypoint wp)
        {
            var gwpt = new wptType() { name = wp.Name, cmt = wp.Info, lat = (decimal)wp.Lat, lon = (decimal)wp.Lon, sym = _modifySymbolName?.Invoke(wp.Symbol) };
            // IsIntermediatePoint is tested first, so a point that is both intermediate and
            // relevant is still written as a shaping point.
            if (wp.IsIntermediatePoint)
            {
                LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t gwpt_ext = new LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t();
                AddExtension<LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t>(gwpt, gwpt_ext, "trp", "http://www.garmin.com/xmlschemas/TripExtensions/v1");
            }
            else
            {
                if (wp.IsRelevant)
                {
                    LanraVia.Xml.Garmin.Extensions.Trip.ViaPointExtension_t gwpt_ext = new LanraVia.Xml.Garmin.Extensions.Trip.ViaPointExtension_t();
                    AddExtension<LanraVia.Xml.Garmin.Extensions.Trip.ViaPointExtension_t>(gwpt, gwpt_ext, "trp", "http://www.garmin.com/xmlschemas/TripExtensions/v1");
                }
                else
                {
                    LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t gwpt_ext = new LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t();
                    AddExtension<LanraVia.Xml.Garmin.Extensions.Trip.ShapingPointExtension_t>(gwpt, gwpt_ext, "trp", "http://www.garmin.com/xmlschemas/TripExtensions/v1");
                }
            }
            // Elevation and time follow the same zero and year rules as the other overloads.
            gwpt.eleSpecified = wp.Alt != 0;
            if (gwpt.eleSpecified)
                gwpt.ele = (decimal)wp.Alt;
            gwpt.timeSpecified = wp.Datetime.Year > 2000;
            if (gwpt.timeSpecified)
                gwpt.time = AsUtc(wp.Datetime);
            return gwpt;
        }

        /// <summary>
        /// Returns at once on iOS, so route points exported there carry no extensions. Otherwise it
        /// creates an empty extensions container the first time and appends to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddExtension<T>(wptType wp, T data, string ns_prefix, string ns_address)
        {
            if (PlatformDependant.IsIOS) return;
            // Starting Any as an empty array rather than null lets the other overload call ToList
            // on it directly.
            if (wp.extensions == null) wp.extensions = new extensionsType() { Any = new XElement[0] };
            AddExtension<T>(wp.extensions, data, ns_prefix, ns_address);
        }

        /// <summary>
        /// Serialises data to an XML string with the given prefix and namespace, parses that into
        /// an XElement and appends it to Any. If serialising or parsing throws, the element is left
        /// out and Any keeps its earlier elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddExtension<T>(extensionsType extensions, T data, string ns_prefix, string ns_address)
        {
            List<XElement> list = extensions.Any.ToList();
            try
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(ns_prefix, ns_address);
                XElement xElement = XElement.Parse(HelperX.SerialiseXmlString(data, namespaces));
                list.Add(xElement);
            }
            catch (Exception Ex)
            {

            }
            // Any is an array, so it is rebuilt from the list; this runs whether or not the append
            // succeeded.
            extensions.Any = list.ToArray();
        }

        // do import

        public List<IMarkEx> Marks => _marks;
        public string Error => _error;

        /// <summary>
        /// Opens the file for reading and imports it. File.OpenRead runs outside any try block, so
        /// a missing or unreadable file throws to the caller instead of setting Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ReadFile(string filename)
        {
            FileStream filestream = File.OpenRead(filename);
            using (filestream)
            {
                // Read disposes the stream itself, and the using block disposes it a second time,
                // which FileStream allows.
                await Read(filestream);
            }           
        }

        /// <summary>
        /// Imports from a stream and disposes it afterwards, so the caller cannot reuse it. A null
        /// stream does nothing and leaves Marks and Error as they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Read(Stream filestream)
        {            
            if (filestream != null)
            {
                XmlStreamSource source = new XmlStreamSource(filestream);
                await ReadGpx(source);
                // ReadGpx catches exceptions from parsing, so the stream is disposed after a
                // failed read as well.
                filestream.Dispose();
            }
        }

        /// <summary>
        /// Imports from GPX text; null or empty text is ignored, with no change to Marks or Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Read(string gpx_string)
        {
            if (!string.IsNullOrEmpty(gpx_string))
            {
                XmlStringSource source = new XmlStringSource(gpx_string);
                await ReadGpx(source);
            }
        }


        /// <summary>
        /// Builds the document, replaces _marks with an empty list and hands the parsed object to
        /// the reader for its version. A version matching neither case leaves Marks empty. Any
        /// exception that escapes, including one from the GpxDocument constructor, becomes the
        /// Error message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadGpx(IXmlSource source)
        {
            try
            {
                if (source != null)
                {
                    GpxDocument doc = new GpxDocument(source);
                    if (doc != null)
                    {
                        // The list is created before the reader runs, so marks read before a
                        // failure stay in Marks alongside the Error.
                        _marks = new List<IMarkEx>();
                        object gpx = doc.Gpx;
                        switch (doc.Version)
                        {
                            case GpxVersion.Gpxv1_0:
                                await ReadGpxv1_0(gpx as gpx10.gpx);
                                break;
                            case GpxVersion.Gpxv1_1:
                                await ReadGpxv1_1(gpx as LanraVia.Xml.Gpx.v1_1.gpxType);
                                break;
                        }
                        doc.Close();
                    }
                    source.Close();
                }
            }
            catch (Exception ex)
            {
                _error = HelperX.CreateExeptionMessage(ex, true, null);
            }
        }

        /// <summary>
        /// Reads a GPX 1.0 document in three passes, waypoints, then routes, then tracks, appending
        /// to _marks in that order. A failure anywhere ends the rest of the import, keeps the marks
        /// already added and stores the message in Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadGpxv1_0(gpx10.gpx gpx)
        {
            try
            {
                // waypoint section

                if (gpx.wpt != null)
                {
                    foreach (var gpxwpt1 in gpx.wpt)
                    {
                        // Name and Symbol are taken from the element here; the null checks further
                        // down only assign the same values again.
                        var wp = new LanraVia.Db.Waypoint() { Lat = (double)gpxwpt1.lat, Lon = (double)gpxwpt1.lon, Name = gpxwpt1.name, Symbol = gpxwpt1.sym };
                        var infotext = "";
                        // The text fields go into Info in this fixed order through
                        // HelperX.AddToString with a newline separator, so the symbol appears in
                        // Info as well as in Symbol.
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.cmt);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.desc);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.src);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.sym);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.type);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.urlname);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.url);
                        wp.Info = infotext;
                        if (gpxwpt1.eleSpecified)
                            wp.Alt = (double)gpxwpt1.ele;
                        // ToUniversalTime treats a time of unspecified kind as local time when
                        // converting.
                        if (gpxwpt1.timeSpecified)
                            wp.Datetime = gpxwpt1.time.ToUniversalTime();
                        if (gpxwpt1.name != null)
                            wp.Name = gpxwpt1.name;
                        if (gpxwpt1.sym != null)
                            wp.Symbol = gpxwpt1.sym;
                        _marks.Add(new WaypointEx(wp, null));
                    }
                }
                // route section

                if (gpx.rte != null)
                {
                    foreach (var gpxrte1 in gpx.rte)
                    {
                        // Info starts as an empty string so each append below can tell whether a
                        // newline is needed: cmt A and desc B give A, a newline, then B, with no
                        // leading newline.
                        var r = new Route() { Info = "" };
                        var rex = new RouteEx(r, _viewmodel);
                        if (gpxrte1.name != null)
                            r.Name = gpxrte1.name;
                        if (gpxrte1.cmt != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.cmt;
                        if (gpxrte1.desc != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.desc;
                        if (gpxrte1.src != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.src;
                        if (gpxrte1.number != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.number;
                        if (gpxrte1.urlname != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.urlname;
                        if (gpxrte1.url != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.url;
                        // A route with no rtept elements gives a null array here; it is read as
                        // a route with no points, and the import goes on with the remaining marks.
                        foreach (var rtpt in gpxrte1.rtept ?? [])
                        {
                            var rwp = new RouteWaypoint() { Lat = (double)rtpt.lat, Lon = (double)rtpt.lon, Name = rtpt.name, Symbol = rtpt.sym };
                            var infotext = "";
                            HelperX.AddToString(ref infotext, "\n", rtpt.cmt);
                            HelperX.AddToString(ref infotext, "\n", rtpt.desc);
                            HelperX.AddToString(ref infotext, "\n", rtpt.src);
                            HelperX.AddToString(ref infotext, "\n", rtpt.sym);
                            HelperX.AddToString(ref infotext, "\n", rtpt.type);
                            HelperX.AddToString(ref infotext, "\n", rtpt.urlname);
                            HelperX.AddToString(ref infotext, "\n", rtpt.url);
                            rwp.Info = infotext;
                            if (rtpt.timeSpecified)
                                rwp.Datetime = rtpt.time.ToUniversalTime();
                            if (rtpt.eleSpecified)
                                rwp.Alt = (double)rtpt.ele;
                            // Points are added in file order; ApplyAndCalcOffroadProfile is
                            // awaited once after all of them, so it works on the complete route.
                            rex.AddRouteWp(rwp, false);
                        }
                        await rex.ApplyAndCalcOffroadProfile();
                        _marks.Add(rex);
                    }
                }

                // track section

                if (gpx.trk != null)
                {
                    // The GPX 1.0 track type is gpxTrk, so the loop variable is typed explicitly.
                    foreach (gpxTrk trk1 in gpx.trk)
                    {
                        var t = new Track() { Info = "" };
                        var tex = new TrackEx(t, _viewmodel);
                        if (trk1.name != null)
                            t.Name = trk1.name;
                        if (trk1.cmt != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.cmt;
                        if (trk1.desc != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.desc;
                        if (trk1.src != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.src;
                        if (trk1.number != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.number;
                        if (trk1.urlname != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.urlname;
                        if (trk1.url != null)
                            t.Info += (t.Info == "" ? "" : "\n") + trk1.url;
                        
                        if (trk1.trkseg != null)
                        {
                            // Each segment's first point starts a segment. A track is added only
                            // when trkseg is present.
                            foreach (var trkseg in trk1.trkseg.Where(s => s.trkpt != null))
                            foreach (var trkpt in trkseg.trkpt)
                            {
                                // Fp compares each point object by reference with the segment's
                                // element at index 0, so it holds for that element alone.
                                var pt = new Trackpoint() { Info = "", Lat = (double)trkpt.lat, Lon = (double)trkpt.lon, Fp = trkpt == trkseg.trkpt[0] };
                                if (trkpt.eleSpecified)
                                    pt.Alt = (double)trkpt.ele;
                                if (trkpt.timeSpecified)
                                    pt.Datetime = trkpt.time.ToUniversalTime();
                                // Course is kept as read; only speed is converted below.
                                if (trkpt.courseSpecified)
                                    pt.Course = (double)trkpt.course;
                                // GPX 1.0's speed is in m/s; times 3.6 gives km/h.
                                if (trkpt.speedSpecified)
                                    pt.Speed = (double)trkpt.speed * 3.6;
                                tex.Track.AddPoint(pt);
                            }
                            // Added once per track after all its segments, even when every segment
                            // lacked trkpt and the track has no points.
                            _marks.Add(tex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _error = HelperX.CreateExeptionMessage(ex, true, null);
            }
        }

        /// <summary>
        /// Reads a GPX 1.1 document in the same order as the 1.0 reader, adding default waypoint
        /// styles, web icons, HTML detection in Info, route and track point extensions, and track
        /// statistics. A failure ends the rest of the import, keeps the marks already added and
        /// stores the message in Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadGpxv1_1(gpxType gpx)
        {
            try
            {
                // waypoint section

                if (gpx.wpt != null)
                {
                    foreach (var gpxwpt1 in gpx.wpt)
                    {
                        var wp = new LanraVia.Db.Waypoint();
                        wp.Lat = (double)gpxwpt1.lat;
                        wp.Lon = (double)gpxwpt1.lon;
                        wp.Name = gpxwpt1.name;
                        // The default style is applied first, so a non-empty sym from the file
                        // replaces its symbol while an absent or empty sym keeps the default.
                        DefaultStyles.ApplyDefaultStyle(wp);
                        if (!string.IsNullOrEmpty(gpxwpt1.sym))
                            wp.Symbol = gpxwpt1.sym;
                        // A symbol that is a web address has its icon loaded as base64 before
                        // Flagstyle is set to 1; the load is awaited, so each such waypoint waits
                        // for its own download in turn.
                        if (wp.Symbol.IsWebUrl())
                        {
                            IMarkStyle markstyle = wp;
                            await MarkStyleFactory<string>.LoadWebIconAsBase64(markstyle);
                            markstyle.Flagstyle = 1;
                        }
                        var infotext = "";
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.cmt);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.desc);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.src);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.sym);
                        HelperX.AddToString(ref infotext, "\n", gpxwpt1.type);
                        // Info that looks like HTML is wrapped when the text lacks the substring
                        // html: for example, <b>x</b> becomes <html><b>x</b></html>, while text
                        // already containing <html> stays as it is.
                        if (infotext.IsHtml())
                        {
                            if(!infotext.Contains("html"))
                                infotext = $"<html>{infotext}</html>";
                        }
                        wp.Info = infotext;
                        if (gpxwpt1.timeSpecified)
                            wp.Datetime = gpxwpt1.time.ToUniversalTime();
                        if (gpxwpt1.eleSpecified)
                            wp.Alt = (double)gpxwpt1.ele;
                        _marks.Add(new WaypointEx(wp, null));
                    }
                }
                // route section

                if (gpx.rte != null)
                {
                    foreach (var gpxrte1 in gpx.rte)
                    {
                        var r = new Route() { Info = "" };
                        var rex = new RouteEx(r, _viewmodel);
                        if (gpxrte1.name != null)
                            r.Name = gpxrte1.name;
                        if (gpxrte1.cmt != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.cmt;
                        if (gpxrte1.desc != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.desc;
                        if (gpxrte1.src != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.src;
                        if (gpxrte1.number != null)
                            r.Info += (r.Info == "" ? "" : "\n") + gpxrte1.number;
                        // A null rtept array is read as a route with no points, as in the 1.0
                        // reader.
                        foreach (var rtpt in gpxrte1.rtept ?? [])
                        {
                            var rwp = new RouteWaypoint() { Lat = (double)rtpt.lat, Lon = (double)rtpt.lon, Name = rtpt.name, Symbol = rtpt.sym };
                            var infotext = "";
                            HelperX.AddToString(ref infotext, "\n", rtpt.cmt);
                            HelperX.AddToString(ref infotext, "\n", rtpt.desc);
                            HelperX.AddToString(ref infotext, "\n", rtpt.src);
                            HelperX.AddToString(ref infotext, "\n", rtpt.sym);
                            HelperX.AddToString(ref infotext, "\n", rtpt.type);
                            rwp.Info = infotext;
                            if (rtpt.timeSpecified)
                                rwp.Datetime = rtpt.time.ToUniversalTime();
                            if (rtpt.eleSpecified)
                                rwp.Alt = (double)rtpt.ele;
                            // Runs before AddRouteWp, so the shaping flag is already set when the
                            // point joins the route.
                            CheckExtensions(rtpt.extensions, rwp);
                            rex.AddRouteWp(rwp, false);
                        }
                        await rex.ApplyAndCalcOffroadProfile();
                        _marks.Add(rex);
                    }
                }

                // track section

                if (gpx.trk != null)
                {
                    foreach (var gpxtrk1 in gpx.trk)
                    {
                        var t = new Track() { Info = "" };
                        var tex = new TrackEx(t, _viewmodel);
                        // Statistics from the track's extension are written straight into the
                        // Track before its name and Info are set.
                        CheckExtensions(gpxtrk1.extensions, t);
                        if (gpxtrk1.name != null)
                            t.Name = gpxtrk1.name;
                        if (gpxtrk1.cmt != null)
                            t.Info += (t.Info == "" ? "" : "\n") + gpxtrk1.cmt;
                        if (gpxtrk1.desc != null)
                            t.Info += (t.Info == "" ? "" : "\n") + gpxtrk1.desc;
                        if (gpxtrk1.src != null)
                            t.Info += (t.Info == "" ? "" : "\n") + gpxtrk1.src;
                        if (gpxtrk1.number != null)
                            t.Info += (t.Info == "" ? "" : "\n") + gpxtrk1.number;
                        
                        if (gpxtrk1.trkseg != null)
                        {
                            foreach (var gpxtrkseg in gpxtrk1.trkseg)
                            {
                                if (gpxtrkseg.trkpt != null)
                                {
                                    // freshpoint is reset for each trkseg, so Fp is true for
                                    // exactly the first point of every segment, which keeps the
                                    // segments apart inside the single TrackEx.Track.
                                    bool freshpoint = true;
                                    foreach (var trkpt in gpxtrkseg.trkpt)
                                    {
                                        var pt = new Trackpoint() { Info = "", Lat = (double)trkpt.lat, Lon = (double)trkpt.lon, Fp = freshpoint };
                                        if (trkpt.eleSpecified)
                                            pt.Alt = (double)trkpt.ele;
                                        if (trkpt.timeSpecified)
                                            pt.Datetime = trkpt.time.ToUniversalTime();
                                        freshpoint = false;
                                        // Extension values such as temperature, heart rate, speed
                                        // and course are applied before the point is stored.
                                        CheckExtensions(trkpt.extensions, pt);
                                        tex.Track.AddPoint(pt);
                                    }
                                }
                            }
                        }
                        // Statistics are updated after all points are in. Unlike the 1.0 reader, a
                        // track with no trkseg is still added, with no points.
                        StatsManager.UpdateTrackStatistic(tex.Mark, tex.Track);
                        _marks.Add(tex);
                    }
                }
            }
            catch (Exception ex)
            {
                _error = HelperX.CreateExeptionMessage(ex, true, null);
            }
        }

        /// <summary>
        /// Marks a route point as intermediate when any extension element has the local name
        /// ShapingPoint, whatever its namespace; ViaPoint elements and all other elements leave the
        /// point unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckExtensions(extensionsType extension, RouteWaypoint rwp)
        {
            if (extension?.Any != null)
            {
                foreach (var item in extension.Any)
                {
                    if (item.Name?.LocalName == "ViaPoint")
                        continue;
                    if (item.Name?.LocalName == "ShapingPoint")
                        rwp.SetIntermediatePoint();
                }
            }
        }

        /// <summary>
        /// Copies sensor values from each TrackPointExtension child into the track point, matching
        /// by local name only. Each branch overwrites the field, so when a point has both atemp and
        /// wtemp, the one later in the file wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckExtensions(extensionsType extension, Trackpoint trp)
        {
            if (extension?.Any != null)
            {
                foreach (var item in extension.Any)
                {
                    // gpx-ext namespace
                    if (item.Name?.LocalName == "TrackPointExtension")
                    {
                        foreach (XElement subitem in item.Elements())
                        {
                            if (subitem.Name.LocalName.EqualCaseInvariant("wtemp") ||
                                subitem.Name.LocalName.EqualCaseInvariant("atemp") ||
                                subitem.Name.LocalName.EqualCaseInvariant("temperature"))
                            {
                                // Parsed through Units.StringToDouble, then narrowed to float.
                                trp.Temperature = (float)Units.StringToDouble(subitem.Value);
                            }
                            else if (subitem.Name.LocalName.StartsWithCaseInvariant("cad") &&
                                        ushort.TryParse(subitem.Value, out ushort val))
                            {
                                // Any name starting with cad counts as cadence; TryParse rejects
                                // negative, fractional or over-65535 values, and those are
                                // skipped.
                                trp.StepsPerMinute = val;
                            }
                            else if ((subitem.Name.LocalName.EqualCaseInvariant("hr") ||
                                     subitem.Name.LocalName.EqualCaseInvariant("heartrate")) &&
                                     ushort.TryParse(subitem.Value, out ushort beat))
                            {
                                // Heart rate uses the same ushort parse, so out-of-range or
                                // non-integer text leaves HeartBeatsPerMinute unchanged.
                                trp.HeartBeatsPerMinute = beat;
                            }
                            else if (subitem.Name.LocalName.EqualCaseInvariant("speed"))
                            {
                                // Multiplied by 3.6 like GPX 1.0 speed; a value of 2.5 becomes 9.
                                trp.Speed = Units.StringToDouble(subitem.Value) * 3.6;
                            }
                            else if (subitem.Name.LocalName.EqualCaseInvariant("course") ||
                                     subitem.Name.LocalName.EqualCaseInvariant("bearing"))
                            {
                                // course and bearing fill the same field, so whichever comes later
                                // wins.
                                trp.Course = Units.StringToDouble(subitem.Value);
                            }
                            else if (subitem.Name.LocalName.EqualCaseInvariant("depth"))
                            {
                                trp.Depth = Units.StringToDouble(subitem.Value);
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Qv7Extensions()
        {
        }

        /// <summary>
        /// Reads summary values from a TrackStatsExtension element into the track and passes over
        /// TrackExtension elements. Names here are compared with ==, so they must match case
        /// exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckExtensions(extensionsType extension, Track tr)
        {
            if (extension?.Any != null)
            {
                foreach (var item in extension.Any)
                {
                    if (item.Name?.LocalName == "TrackExtension")
                        continue;
                    if (item.Name?.LocalName == "TrackStatsExtension")
                    {
                        foreach (XElement subitem in item.Elements())
                        {
                            // Each value goes through Units.StringToInt, and unknown child names
                            // are ignored.
                            if (subitem.Name.LocalName == "Ascent")
                                tr.AscentMeters = Units.StringToInt(subitem.Value);
                            else if (subitem.Name.LocalName == "Descent")
                                tr.DescentMeters = Units.StringToInt(subitem.Value);
                            else if (subitem.Name.LocalName == "Calories")
                                tr.Calories = Units.StringToInt(subitem.Value);
                            else if (subitem.Name.LocalName == "AvgCadence")
                                tr.AvgCadence = Units.StringToInt(subitem.Value);
                        }
                    }
                }
            }
        }      
    }
}
