/*
 * Converts an OpenStreetMap PBF or XML file into the vector map in two passes over the same file.
 * The first pass only counts nodes, ways and relations, so that the node cache can be sized and
 * later progress can be given as a percentage. The second pass caches every node's coordinates and
 * stores tagged nodes as POIs. It rebuilds each way from cached nodes into a Line, and assembles
 * multipolygon and route relations from Lines already written. The code relies on nodes arriving
 * before the ways that use them, and on ways arriving before their relations. It finishes by
 * simplifying the map, deleting placeholder lines and vacuuming the database.
 */
using NetTopologySuite.Geometries;
using OsmSharp;
using OsmSharp.Complete;
using OsmSharp.Streams;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyterixCompiler
{
    public class ImportPbf : IProjectImporter
    {
        int _total;
        int _shapes;
        long _id;
        private int _maxLevel;
        private VectorMap _vecMap;
        private Dictionary<string, StyleTags> _styleTags;
        private TagMappingEx _tagMapping;

        DateTime _start = DateTime.Now;
        int _nodes;
        int _rels;
        int _ways;
        int _noways;
        int _unkonwn;
        int _errors;
        int _z12;
        int _maxLevelCount;

        public ImportPbf(Dictionary<string, StyleTags> styletags, VectorMap vecmap, int maxlevel, TagMappingEx tagmapping)
        {
            _vecMap = vecmap;
            _styleTags = styletags;
            _maxLevel = maxlevel;
            _tagMapping = tagmapping;
        }

        /// <summary>
        /// Built from the counters of the most recent Import, so it is only meaningful after Import
        /// has run.
        /// </summary>
        public string Summary => $"Done in time {Units.ToStringDuration(DateTime.Now - _start)},"
        + $"  Nodes {_nodes.ToString("0,0")},"
        + $"  Ways {_ways.ToString("0,0")},"
        + $"  Relations {_rels.ToString("0,0")},"
        + $"  Errors {_errors.ToString("0,0")},"
        + $"  Z12 {_z12.ToString("0,0")},"
        + $"  ZMax {_maxLevelCount.ToString("0,0")}";

        /// <summary>
        /// Picks the reader from the file extension, compared case-insensitively; any extension
        /// other than .pbf or .osm gives null.
        /// </summary>
        OsmStreamSource GetSource(string file, Stream stream)
        {
            var ext = Path.GetExtension(file).ToLower();

            if (ext == ".pbf") { return new PBFOsmStreamSource(stream); }
            if (ext == ".osm") { return new XmlOsmStreamSource(stream); }

            return null;
        }

        PbfNodeCache _nodeCache;
        ReportProgressDelegate _reportProgress;

        /// <summary>
        /// Elevation lines get fresh ids from this counter rather than their OSM way id, and the
        /// counter is pre-incremented, so the first one stored is 120000000001.
        /// </summary>
        long _elevationID = 120000000000;

        /// <summary>
        /// Any exception, including a user cancel, is reported through the callback as Done and
        /// then rethrown. The finally block releases the node cache even when the import fails.
        /// </summary>
        public void Import(string file, ReportProgressDelegate reportprogress)
        {
            _reportProgress = reportprogress;

            try
            {
                _start = DateTime.Now;

                var progress = _start;
                int x = 0;
                int s = 0;
                string p;
                int pn = 0;
                int pw = 0;
                int pr = 0;

                // Counters are reset because the same importer could run Import more than once;
                // _maxLevelCount is not reset here.
                _nodes = 0;
                _rels = 0;
                _ways = 0;
                _noways = 0;
                _unkonwn = 0;
                _errors = 0;
                _z12 = 0;

                using (var stream_data = new FileStream(file, FileMode.Open, FileAccess.Read))
                using (var source = GetSource(file, stream_data))
                {
                    var size = stream_data.Length;

                    foreach (OsmGeo osm in source)
                    {
                        // First pass: only counts element types for sizing and percentages, and
                        // reports byte-position progress every 100,000 elements.
                        if (osm.Id.HasValue)
                        {
                            if (osm.Type == OsmGeoType.Node) { _nodes++; }
                            else if (osm.Type == OsmGeoType.Way) { _ways++; }
                            else if (osm.Type == OsmGeoType.Relation) { _rels++; }
                            else { _unkonwn++; }

                            s++;

                            if (s % 100000 == 0)
                            {
                                // Progress here is based on bytes read rather than element counts,
                                // since the totals are not known yet. For example, at position 50
                                // MB of 200 MB this gives 25, which is reported as 26.
                                float fProgress = ((float)stream_data.Position / size) * 100;
                                // A false return from the callback means the user cancelled; the
                                // exception unwinds to the outer catch.
                                if (!_reportProgress("1/5 Read pbf", eReportStatus.Progress, (int)fProgress + 1))
                                {
                                    throw new Exception("Cancelled");
                                }
                            }
                        }
                    }
                }

                _nodeCache = new PbfNodeCache();
                // The dictionary is pre-sized to the counted node total, so running out of memory
                // shows up here before any data is written.
                if (!_nodeCache.Init(_nodes))
                {
                    throw new Exception(_nodeCache.Statistics);
                }
                _reportProgress(_nodeCache.Statistics, eReportStatus.Done, 0);

                int x_transaction = 0;
                int i_transaction = 0;
                var planetFiIds = new SimplifacionIDs();
                using (var stream_data = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    using (var source = GetSource(file, stream_data))
                    {
                        // Writes are batched into transactions. x_transaction counts only actual
                        // writes, and a batch is committed once it exceeds 10,000, that is after
                        // 10,001 writes.
                        _vecMap.Connection.Execute("BEGIN TRANSACTION");

                        foreach (OsmGeo osm in source)
                        {
                            if (x_transaction > 10000)
                            {
                                _vecMap.Connection.Execute("COMMIT TRANSACTION");
                                _vecMap.Connection.Execute("BEGIN TRANSACTION");
                                x_transaction = 0;
                            }

                            i_transaction++;


                            if (osm.Id.HasValue)
                            {
                                if (osm.Type == OsmGeoType.Node)
                                {
                                    pn++;
                                    var node = osm as Node;
                                    // Every node is cached, tagged or not, because later ways need
                                    // the coordinates of all their nodes.
                                    _nodeCache.AddNode(node);

                                    // A node becomes a POI only if its tags map to a style.
                                    // AddStyleTag returns null for nodes without tags and for
                                    // unmapped tag sets.
                                    var tags = AddStyleTag(osm.Tags, "pois");

                                    if (tags != null)
                                    {
                                        var poi = new Poi
                                        {
                                            Id = osm.Id.Value,
                                            Label = AllLabels(osm.Tags),
                                            Info = GetTagInfo(osm.Tags),
                                            StyleId = tags.Id,
                                            Lat = (float)node.Latitude.Value,
                                            Lon = (float)node.Longitude.Value,
                                            Z = (float)tags.Z0
                                        };

                                        _vecMap.AddPoi(poi);

                                        x_transaction++;
                                    }
                                }
                                else if (osm.Type == OsmGeoType.Way)
                                {
                                    try
                                    {
                                        pw++;

                                        var src = new NodeSource();
                                        var way = osm as Way;

                                        // Collects the coordinates of this way's nodes from the
                                        // cache. Each id is looked up once even when a closed way
                                        // repeats its first node.
                                        foreach (var id in way.Nodes)
                                        {
                                            if (!src.ContainsKey(id))
                                            {
                                                var n = _nodeCache.GetNode(id);
                                                if (n != null)
                                                {
                                                    src.Add(id, n);
                                                }
                                            }
                                        }

                                        OsmSharp.Complete.CompleteWay c = null;
                                        // Nodes missing from the cache are left out of src, so
                                        // building the complete way can fail. That failure is
                                        // absorbed here and counted in _noways instead of _errors.
                                        try
                                        {
                                            c = way.CreateComplete(src);
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        if (c == null)
                                        {
                                            _noways++;
                                        }
                                        else if (c.Nodes != null && c.Nodes.Length != 0)
                                        {
                                            // Flags -999 marks a placeholder. The line is still
                                            // stored so relations can later fetch its geometry by
                                            // way id. If no style or zoom step changes the flag,
                                            // the line is deleted after simplification.
                                            var l = new Line
                                            {
                                                Id = c.Id,
                                                Flags = -999
                                            };
                                            l.LatLons.Boundingbox = new BoundingBox { Z0 = 31, Z1 = 31 };

                                            var nodes = new ListLatLon();
                                            for (int i = 0; i < c.Nodes.Length; i++)
                                            {
                                                var latlon = new LatLon()
                                                {
                                                    Lat = (float)c.Nodes[i].Latitude.Value,
                                                    Lon = (float)c.Nodes[i].Longitude.Value
                                                };
                                                nodes.Add(latlon);

                                            }
                                            l.LatLons = nodes;

                                            var tags = AddStyleTag(c.Tags, "ways");

                                            if (tags != null)
                                            {
                                                // Styles whose minimum zoom exceeds _maxLevel are
                                                // only counted. The way keeps Flags -999, so it can
                                                // serve relations but is removed at the end.
                                                if (tags.Z0 > _maxLevel) { _maxLevelCount++; }
                                                else
                                                {
                                                    l.Label = AllLabels(c.Tags);
                                                    l.StyleId = tags.Id;

                                                    // Sets the line's zoom range and Flags from the
                                                    // style mapping. Those flags decide the
                                                    // simplification bookkeeping and the elevation check
                                                    // below.
                                                    _tagMapping.SetZoomAndSimplification(tags, l);

                                                    if (l.Flags != 0)
                                                    {
                                                        // Records the line id, its first and last node ids
                                                        // and its flags. SimplifyMap uses this after the
                                                        // pass to simplify the lines.
                                                        planetFiIds.Add(l.Id, c.Nodes[0].Id.Value, c.Nodes[c.Nodes.Length - 1].Id.Value, l.Flags);
                                                    }

                                                    // Small landuse or natural areas are hidden below
                                                    // zoom 12. For example, a vertical extent of 0.003
                                                    // with Z0 8 is raised to Z0 12 and counted in _z12.
                                                    if ((l.LatLons.Boundingbox.Y1 - l.LatLons.Boundingbox.Y0) < 0.005 && l.LatLons.Boundingbox.Z0 < 12
                                                && (tags.Tags.Contains("landuse=") || tags.Tags.Contains("natural=")))
                                                    {
                                                        _z12++;
                                                        l.LatLons.Boundingbox.Z0 = 12;
                                                    }

                                                }
                                            }

                                            if (l.Flags == -999) { x++; }

                                            bool elevation = false;
                                            // Only lines with Flags 0 after mapping are checked
                                            // for elevation tags. Placeholder and
                                            // simplification-flagged lines never take this path.
                                            if (l.Flags == 0)
                                            {
                                                // Simple elevation check
                                                if (c.Tags.ContainsKey("elevation") || c.Tags.ContainsKey("ele")
                                                || c.Tags.ContainsKey("contour") || c.Tags.ContainsKey("contour_ext"))
                                                {
                                                    AddElevation(l);
                                                    elevation = true;
                                                }
                                            }

                                            // Elevation lines were already stored by AddElevation
                                            // under new ids, so they are not stored again here.
                                            if (!elevation) { _vecMap.AddLine(l); }
                                            x_transaction++;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // A failure on one way is counted and logged, and the pass
                                        // continues with the next element.
                                        _errors++;
                                        Console.WriteLine("--- error reading " + osm.Id.ToString());
                                    }
                                }
                                else if (osm.Type == OsmGeoType.Relation)
                                {
                                    pr++;
                                    var relation = (Relation)osm;

                                    if (relation.Members != null)
                                    {
                                        // GetTag returns an empty string for a missing key, so
                                        // relations without a type tag simply fall through.
                                        var type = GetTag(osm.Tags, "type");

                                        if (type == "multipolygon" || type == "route")
                                        {
                                            var tags = AddStyleTag(osm.Tags, "ways");

                                            if (tags != null)
                                            {
                                                if (tags.Z0 > _maxLevel) { _maxLevelCount++; }
                                                else
                                                {
                                                    var line = new Line
                                                    {
                                                        Id = osm.Id.Value,
                                                        Label = AllLabels(osm.Tags),
                                                        StyleId = tags.Id,
                                                        Flags = 0
                                                    };

                                                    // outl gathers outer ring members. innl gathers
                                                    // inner rings, plus the route members whose role is
                                                    // empty, forward or backward.
                                                    var outl = new List<long>();
                                                    var innl = new List<long>();
                                                    foreach (var mem in relation.Members)
                                                    {
                                                        if (mem.Type == OsmGeoType.Way)
                                                        {
                                                            if (mem.Role == "outer") { outl.Add(mem.Id); }
                                                            else if (mem.Role == "inner") { innl.Add(mem.Id); }
                                                            else if (type == "route")
                                                            {
                                                                if (String.IsNullOrEmpty(mem.Role) || mem.Role == "forward" || mem.Role == "backward")
                                                                {
                                                                    innl.Add(mem.Id);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Member geometry comes from Lines already in the
                                                    // database, including -999 placeholders. Members not
                                                    // stored, such as ways that failed or elevation
                                                    // lines under new ids, are missing from the result.
                                                    var outLines = _vecMap.GetLinesByIds(outl);
                                                    var out1List = new List<ListLatLon>();
                                                    foreach (var l in outLines)
                                                    {
                                                        // Closed outer members are added as they are. Open
                                                        // pieces are collected so they can be joined into
                                                        // one ring.
                                                        if (l.LatLons.IsClosed) { line.LatLons.AddList(l.LatLons); }
                                                        else { out1List.Add(l.LatLons); }
                                                    }
                                                    var outList = ListLatLon.PolygonSingleFromUnsortedList(out1List);
                                                    line.LatLons.AddList(outList);

                                                    var inLines = _vecMap.GetLinesByIds(innl);
                                                    var in1List = new List<ListLatLon>();
                                                    foreach (var l in inLines)
                                                    {
                                                        in1List.Add(l.LatLons);
                                                    }
                                                    var inList = ListLatLon.PolyMultiFromUnsortedList(in1List);
                                                    line.LatLons.AddList(inList);

                                                    // The relation line is stored only when the
                                                    // assembled list holds more than one entry. It takes
                                                    // its zoom range directly from the style instead of
                                                    // going through SetZoomAndSimplification.
                                                    if (line.LatLons.Count > 1)
                                                    {
                                                        line.LatLons.Boundingbox.Z0 = tags.Z0;
                                                        line.LatLons.Boundingbox.Z1 = tags.Z1;
                                                        _vecMap.AddLine(line);
                                                        _rels++;

                                                        x_transaction++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                var dt = DateTime.Now;
                                // Progress is reported at most every 5 seconds. The phase is
                                // inferred from which counters have moved: no way yet means the
                                // node phase. For example, pn 500,000 of 2,000,000 nodes gives
                                // 25%, reported as 26.
                                if ((dt - progress).TotalSeconds > 5)
                                {
                                    float fProgress;
                                    if (pw == 0) { p = "2/5 read nodes"; fProgress = ((float)pn / _nodes) * 100; }
                                    else if (pr == 0) { p = "3/5 read ways"; fProgress = ((float)pw / _ways) * 100; }
                                    else { p = "4/5 read relations"; fProgress = ((float)pr / _rels) * 100; }

                                    // The callback runs only when ReportProgressHelper.NewProgress
                                    // accepts the new percentage.
                                    if (ReportProgressHelper.NewProgress((int)fProgress, 1))
                                    {
                                        if (!_reportProgress(p, eReportStatus.Progress, (int)fProgress + 1))
                                        {
                                            throw new Exception("Cancelled");
                                        }
                                    }

                                    progress = dt;
                                }
                            }
                        }
                    }
                    // Commits whatever is left of the last batch.
                    _vecMap.Connection.Execute("END TRANSACTION");

                    _vecMap.SimplifyMap(planetFiIds, _tagMapping.SimplificationRules, _reportProgress);

                    // The cache is released before simplification-free cleanup work to free
                    // memory. Dispose only nulls the dictionary, so the second call in finally is
                    // harmless.
                    _nodeCache.Dispose();

                    _reportProgress("Cleaning up, vacuum", eReportStatus.Marquee, 0);
                    // Removes every placeholder line that kept Flags -999, after relations and
                    // SimplifyMap have had access to them.
                    _vecMap.Connection.Execute("DELETE FROM Lines WHERE Flags=" + -999);
                    _vecMap.Connection.Execute("VACUUM");
                }
            }
            catch (Exception ex)
            {
                _reportProgress(HelperX.CreateExeptionMessage(ex, false, null), eReportStatus.Done, 0);
                throw;
            }
            finally
            {
                if (_nodeCache != null) { _nodeCache.Dispose(); }
            }
        }


        /// <summary>
        /// Builds the label from the configured label keys in their configured order, as key=value
        /// entries with "\n" passed as the separator. Keys with no value are skipped, so the result
        /// is empty when none match.
        /// </summary>
        string AllLabels(OsmSharp.Tags.TagsCollectionBase tags)
        {
            var all = string.Empty;
            foreach (var key in _tagMapping.LabelKeys)
            {
                var value = GetTag(tags, key);
                if (!String.IsNullOrEmpty(value))
                {
                    HelperX.AddToString(ref all, "\n", key + "=" + value);
                }
            }
            return all;
        }

        /// <summary>
        /// Gives all tags as comma-separated key=value pairs in collection order, with no filtering
        /// or lowercasing.
        /// </summary>
        string GetTagInfo(OsmSharp.Tags.TagsCollectionBase tags)
        {
            var ss = new List<string>();
            foreach (var t in tags)
            {
                ss.Add(t.Key + "=" + t.Value);
            }

            return String.Join(",", ss);
        }

        string GetTag(OsmSharp.Tags.TagsCollectionBase tags, string key)
        {
            if (tags.ContainsKey(key))
            {
                return tags[key];
            }

            return String.Empty;
        }

        /// <summary>
        /// Builds a canonical key for the tag set: tags are lowercased, filtered by UseKey and
        /// sorted, so tag order does not matter. For example, {name=X, Highway=Primary}, where only
        /// highway is used, gives "highway=primary". The element is dropped (null) when there are
        /// no tags or no minimum zoom is mapped.
        /// </summary>
        private StyleTags AddStyleTag(OsmSharp.Tags.TagsCollectionBase tags, string pois_or_ways)
        {
            if (tags == null || tags.Count == 0) { return null; }

            var ss = new List<string>();
            foreach (var t in tags)
            {
                var key = t.Key.ToLower();
                var val = t.Value.ToLower();

                if (_tagMapping.UseKey(key))
                {
                    ss.Add(key + "=" + val);
                }

            }
            ss.Sort();
            var tags2 = String.Join(", ", ss);

            // The minimum-zoom lookup gets the key with a trailing comma, while GetMaxZoom below
            // gets it without.
            var z0 = _tagMapping.GetMinZoom(tags2 + ",", pois_or_ways);
            if (z0 == null) { return null; }

            if (_styleTags.ContainsKey(tags2))
            {
                // An existing style is reused, and its Count tracks how many elements matched it.
                _styleTags[tags2].Count++;
                return _styleTags[tags2];
            }

            // A complete new styleTag added
            var id = _styleTags.Count + 1;
            var z1 = _tagMapping.GetMaxZoom(tags2, pois_or_ways);

            StyleTags newtag = new StyleTags
            {
                Id = id,
                Count = 1,
                Z0 = z0.Value,
                Z1 = z1,
                Tags = tags2
            };
            
            _styleTags.Add(tags2, newtag);
            return newtag;
        }

        /// <summary>
        /// Stores an elevation line under new ids. Lines with more than 50 points are split by
        /// Cut(50), and each piece is stored with the next id. The same Line object is reused, with
        /// its Id and LatLons overwritten for each piece.
        /// </summary>
        private void AddElevation(Line line)
        {
            if (line.LatLons.Count > 50)
            {
                foreach (var lls in line.LatLons.Cut(50))
                {
                    line.Id = ++_elevationID;
                    line.LatLons = lls;
                    _vecMap.AddLine(line);
                }
            }
            else
            {
                line.Id = ++_elevationID;
                _vecMap.AddLine(line);
            }
        }
    }
}
