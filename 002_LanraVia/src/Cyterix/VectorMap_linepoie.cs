/*
 * Queries lines and POIs from the map database: by label or info text, by id, by style set, near a
 * point and inside a bounding box. It also provides the counts used to pick a zoom level. Searches
 * with an area delegate to GetLinesInArea or GetPoisInArea, pass level 32, and add the text
 * condition as extra SQL after the spatial test. Area queries join the R-tree tables Lines_bb and
 * Tiles_bb with their data tables and match the requested level against each row's z0..z1 range.
 * The Async variants run the synchronous query on the thread pool and return a finished list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading.Tasks;
using SQLite;

namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string EscapeQuotes(string text)
        {
            // Doubles each double quote so the text can sit inside a double-quoted SQL literal:
            // ab"c becomes ab""c. Null stays null.
            return text?.Replace("\"", "\"\"");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Line> GetLinesByLabel(string label, LanraVia.Geo.LocationArea area=null)
        {
            if (area==null)
            {
                // Matches the label anywhere in the text; COLLATE NOCASE makes the comparison
                // case-insensitive.
                string cmd = String.Format("SELECT * FROM Lines WHERE Label LIKE \"%{0}%\"  COLLATE NOCASE", EscapeQuotes(label));
                return _connection.QueryVecLines(cmd);
            }
            string filter = String.Format(" AND Label LIKE \"%{0}%\"  COLLATE NOCASE", EscapeQuotes(label));
            // The filter starts with AND because GetLinesInArea appends extra_where right after
            // its join condition. Level 32 returns only lines whose z0..z1 range includes 32.
            return GetLinesInArea(area.North, area.South, area.East, area.West, 32, false, filter);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<List<Line>> GetLinesByLabelAsync(string label, LanraVia.Geo.LocationArea area = null)
        {
            var lines = new List<Line>();
            await Task.Run(() =>
            {
                // ToList runs inside the task, so the rows are read on the worker thread and the
                // caller gets a complete list.
                lines = GetLinesByLabel(label, area).ToList();
            });
            return lines;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Line> GetLinesByIds(List<long> ids)
        {
            var idslist = string.Join(",", ids);
            // The ids are joined into the SQL text, e.g. [3, 7, 9] gives Id IN (3,7,9).
            string cmd = "SELECT * FROM Lines WHERE (Id IN (" + idslist + "))";
            return _connection.QueryVecLines(cmd);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Line GetLineById(long id)
        {
            string cmd = "SELECT * FROM Lines WHERE Id=" + id;
            // Null when no line has that id.
            return _connection.QueryVecLines(cmd).FirstOrDefault();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Poi> GetPoisByLabel(string label, LanraVia.Geo.LocationArea area = null)
        {
            if (area == null)
            {
                // No COLLATE clause here; SQLite's LIKE is already case-insensitive for ASCII
                // letters by default.
                string cmd = String.Format("SELECT * FROM Pois WHERE Label LIKE \"%{0}%\"", EscapeQuotes(label));
                return _connection.QueryVecPois(cmd);

            }
            string filter = String.Format(" AND Label LIKE \"%{0}%\"", EscapeQuotes(label));
            // Same pattern as the line search. Level 32 admits every POI whose minimum zoom is at
            // most 32.
            return GetPoisInArea(area.North, area.South, area.East, area.West, 32, null, filter);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<List<Poi>> GetPoisByLabelAsync(string label, LanraVia.Geo.LocationArea area = null)
        {
            List<Poi> pois = new List<Poi>();
            await Task.Run(() =>
           {
               pois = GetPoisByLabel(label, area).ToList();
           });
            return pois;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Poi> GetPoisByInfo(string info, LanraVia.Geo.LocationArea area = null)
        {
            if (area == null)
            {
                // Same search as by label, but on the Info column.
                string cmd = String.Format("SELECT * FROM Pois WHERE Info LIKE \"%{0}%\"", EscapeQuotes(info));
                return _connection.QueryVecPois(cmd);

            }
            string filter = String.Format(" AND Info LIKE \"%{0}%\"", EscapeQuotes(info));
            return GetPoisInArea(area.North, area.South, area.East, area.West, 32, null, filter);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<List<Poi>> GetPoisByInfoAsync(string label, LanraVia.Geo.LocationArea area = null)
        {
            List<Poi> pois = new List<Poi>();
            await Task.Run(() =>
            {
                pois = GetPoisByInfo(label, area).ToList();
            });
            return pois;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Poi> GetPoisByStyleId(HashSet<int> styleids, string label, LanraVia.Geo.LocationArea area = null)
        {
            string filter = "";
            if (!string.IsNullOrEmpty(label))
            {
                // A null or empty label adds no text condition, so only the style set and the area
                // limit the result.
                filter = String.Format(" AND Label LIKE \"%{0}%\"", EscapeQuotes(label));
            }
            if (area == null)
            {
                // Without an area the whole latitude and longitude range is searched. On the
                // R-tree path the edge tests are strict, so points lying exactly on ±90 or ±180
                // are not returned. An empty style set returns nothing; null means all styles.
                return GetPoisInArea(90, -90, 180, -180, 32, styleids, filter);
            }
            return GetPoisInArea(area.North, area.South, area.East, area.West, 32, styleids, filter);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<IVectorMapItem> GetClosestLineAsync(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
        {
            IVectorMapItem closest = null;
            await Task.Run(() =>
            {
                closest = GetClosestLine(lat, lon, level, max_distance_degree, extra_where);
            });
            return closest;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IVectorMapItem GetClosestLine(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
        {
            IVectorMapItem closest = null;
            // The search box is a square of ±max_distance_degree around the point. With the
            // default 0.0001, a point at 50.0, 8.0 queries latitudes 49.9999 to 50.0001. Lines
            // only need to intersect this box.
            var lines = GetLinesInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level, false, extra_where);
            if (lines != null)
            {
                // Starting at the limit means only a line strictly closer than max_distance_degree
                // can win; on a tie the earlier line is kept.
                double closest_dist = max_distance_degree;
                foreach (var line in lines)
                {
                    int iclose;
                    double d = line.LatLons.GetClosestPointDistance(lat, lon, out iclose);
                    if (d < closest_dist)
                    {
                        closest_dist = d;
                        closest = line;
                        // Distance 0 cannot be beaten, so the scan stops.
                        if (d == 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Null when no line lies within the limit.
            return closest;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<List<IVectorMapItem>> GetCloseLinesAsync(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
        {
            List<IVectorMapItem> close = new List<IVectorMapItem>();
            await Task.Run(() =>
            {
                close = GetCloseLines(lat, lon, level, max_distance_degree, extra_where);
            });
            return close;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<IVectorMapItem> GetCloseLines(double lat, double lon, double level, double max_distance_degree = 0.0001, string extra_where = null)
        {
            List<IVectorMapItem> close = new List<IVectorMapItem>();
            var lines = GetLinesInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level, false, extra_where);
            if (lines != null)
            {
                List<SortableLine> sortedlines = new List<SortableLine>();
                foreach (var line in lines)
                {
                    int iclose;
                    double d = line.LatLons.GetClosestPointDistance(lat, lon, out iclose);
                    // Same strict limit as GetClosestLine, but every line under it is kept, not
                    // just the best one.
                    if (d < max_distance_degree)
                    {
                        sortedlines.Add(new SortableLine() { Line = line, Distance = d });
                    }
                }
                // OrderBy is stable, so lines at equal distance keep the order in which the query
                // returned them.
                close = sortedlines.OrderBy(c => c.Distance).Select(c => c.Line as IVectorMapItem).ToList();
            }
            return close;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<IVectorMapItem> GetClosestPoiAsync(double lat, double lon, double level, double max_distance_degree = 0.0001)
        {
            Poi closest = null;
            await Task.Run(() =>
            {
                var pois = GetPoisInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level);
                if (pois != null)
                {
                    // Uses the quick degree distance from each POI to the point. A POI replaces
                    // the candidate only if it is strictly nearer, so on a tie the earlier POI is
                    // kept and null means none was within the limit.
                    double closest_dist = max_distance_degree;
                    foreach (var poi in pois)
                    {
                        double d = LanraVia.Geo.Calculations.CalcDistDegreeQuick(poi.Lat, poi.Lon, lat, lon);
                        if (d < closest_dist)
                        {
                            closest_dist = d;
                            closest = poi;
                        }
                    }
                }
            });
            return closest;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<List<Poi>> GetClosestPoisAsync(double lat, double lon, double level, double max_distance_degree = 0.0001, HashSet<int> poifilter = null)
        {
            List<Poi> pois = null;
            await Task.Run(() =>
            {
                pois = GetClosestPois(lat, lon, level, max_distance_degree, poifilter);
            });
            return pois;


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Poi> GetClosestPois(double lat, double lon, double level, double max_distance_degree = 0.0001, HashSet<int> poifilter = null)
        {

            // Returns every POI in the square box, neither filtered by distance nor sorted.
            // poifilter follows GetPoisInArea: null means all styles, empty means none.
            return GetPoisInArea(lat + max_distance_degree, lat - max_distance_degree, lon + max_distance_degree, lon - max_distance_degree, level, poifilter).ToList();

        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetOptimalZoomPois(double north, double south, double east, double west, float zrequested, HashSet<int> styleids, int maxpois)
        {
            // A limit of 0 means no POIs are wanted; 0 is returned without querying.
            if (maxpois == 0)
            {
                return 0;
            }

            float z = zrequested;
            int c = GetPoisInAreaCount(north, south, east, west, z, styleids);
            // Walks from the requested level. With too many POIs it goes down to the first level
            // whose count fits. Example: request 10 with maxpois 200 and counts 500 at 10, 260 at
            // 9 and 180 at 8 gives 8. If no level down to 3 fits, the requested level is returned.
            if (c > maxpois)
            {
                for (float level = z - 1; level > 2; level--)
                {
                    c = GetPoisInAreaCount(north, south, east, west, level, styleids);
                    if (c <= maxpois)
                    {
                        z = level;
                        break;
                    }
                }
            }
            else if (c < maxpois)
            {
                // With fewer POIs it goes up to at most 17 and stops at the first level over the
                // limit, returning the last level that fitted. Example: counts 50 at 10, 120 at 11
                // and 300 at 12 with maxpois 200 give 11. A count equal to the limit returns the
                // requested level at once.
                for (float level = z + 1; level < 18; level++)
                {
                    c = GetPoisInAreaCount(north, south, east, west, level, styleids);
                    if (c > maxpois)
                    {
                        break;
                    }
                    else
                    {
                        z = level;
                    }
                }
            }

            return z;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public float GetOptimalZoomWays(double north, double south, double east, double west, float zrequested, int maxways = 1000)
        {
            float z = zrequested;

            // Same search as GetOptimalZoomPois but counting line boxes. There is no zero
            // shortcut: with maxways 0 and any lines present, it looks downward for a level with
            // no lines at all.
            int c = GetLinesInAreaCount(north, south, east, west, z, false);
            if (c > maxways)
            {
                for (float level = z - 1; level > 2; level--)
                {
                    c = GetLinesInAreaCount(north, south, east, west, level, false);
                    if (c <= maxways)
                    {
                        z = level;
                        break;
                    }
                }
            }
            else if (c < maxways)
            {
                for (float level = z + 1; level < 18; level++)
                {
                    c = GetLinesInAreaCount(north, south, east, west, level, false);
                    if (c > maxways)
                    {
                        break;
                    }
                    else
                    {
                        z = level;
                    }
                }
            }

            return z;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Line> GetLinesInArea(double north, double south, double east, double west, double level, bool fully_inside, string extra_where = null, bool just_ids = false)
        {
            // The parameter order matches the placeholders: north, south, east, west, then level.
            var args = new object[] { north, south, east, west, level };
            string cmd;
            // fully_inside keeps only boxes strictly within the area (y1 < north, y0 > south, x1 <
            // east, x0 > west). In both modes the level must lie within the box's z0..z1.
            if (fully_inside)
            {
                cmd = @"SELECT Lines.* FROM Lines_bb CROSS JOIN Lines WHERE " +
                             @" y1 < ? AND " +
                             @" y0 > ? AND " +
                             @" x1 < ? AND " +
                             @" x0 > ? AND " +
                             @" ? BETWEEN z0 AND z1 AND Lines_bb.Id = Lines.Id " +
                             extra_where + ";";
            }
            else
            {
                // Overlap test: on both axes the box must start before the area's far edge and end
                // after its near edge. Because the comparisons are strict, edges that only touch
                // do not count. extra_where must begin with AND or another continuation because it
                // follows the join condition directly.
                cmd = @"SELECT Lines.* FROM Lines_bb CROSS JOIN Lines WHERE " +
                            @" y0 < ? AND " +
                            @" y1 > ? AND " +
                            @" x0 < ? AND " +
                            @" x1 > ? AND " +
                            @" ? BETWEEN z0 AND z1 AND Lines_bb.Id = Lines.Id " +
                            extra_where + ";";
            }
            if (just_ids)
            {
                // Keeps five columns in the positions of Lines (Id, Label, Coords, Flags,
                // StyleId). The row reader still gets Id and StyleId, while label, coordinates and
                // flags come back null.
                cmd = cmd.Replace("Lines.*", "Lines.Id,null,null,null,Lines.StyleId");
            }

            return _connection.QueryVecLines(cmd, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetLinesInAreaCount(double north, double south, double east, double west, double level, bool fully_inside, string extra_where = null)
        {
            var args = new object[] { north, south, east, west, level };
            // Counts only Lines_bb rows, so extra_where may refer only to R-tree columns here, not
            // to Lines columns such as Label.
            var cmd = fully_inside ? "SELECT Count(*) FROM Lines_bb WHERE " +
                                        @" y1 < ? AND " +
                                        @" y0 > ? AND " +
                                        @" x1 < ? AND " +
                                        @" x0 > ? AND " +
                                        @" ? BETWEEN z0 AND z1  " + extra_where + ";"
                                  : "SELECT Count(*) FROM Lines_bb WHERE " +
                                        @" y0 < ? AND " +
                                        @" y1 > ? AND " +
                                        @" x0 < ? AND " +
                                        @" x1 > ? AND " +
                                        @" ? BETWEEN z0 AND z1  " + extra_where + ";";
            return _connection.ExecuteScalar<int>(cmd, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Tile> GetTilesIntersectingArea_test_ok1(double north, double south, double east, double west, double level, bool allowoverzoom)
        {
            try
            {
                var args = new object[] { north, south, east, west, level };
                var cmd = @"SELECT Tiles.* FROM Tiles_bb CROSS JOIN Tiles WHERE " +
                                 @" y0 < ? AND " +
                                 @" y1 > ? AND " +
                                 @" x0 < ? AND " +
                                 @" x1 > ? AND " +
                                 @" ? BETWEEN z0 AND z1 AND Tiles_bb.Id = Tiles.Id ;";
                _connection.QueryVec<Tile>(cmd, args).ToList();

                // Tiles are read one level lower and scaled up to the requested level by
                // CreateOverzoomTiles; any exception gives an empty list.
                args[4] = level - 1;
                return Tile.CreateOverzoomTiles(_connection.QueryVec<Tile>(cmd, args).ToList(), north, south, east, west, level - 1, level);

            }
            catch (Exception ex)
            {
                return new List<Tile>();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Tile> GetTilesIntersectingArea(double north, double south, double east, double west, double level, bool allowoverzoom)
        {
            IEnumerable<Tile> tiles = new List<Tile>();
            try
            {
                var args = new object[] { north, south, east, west, level };
                var cmd = @"SELECT Tiles.* FROM Tiles_bb CROSS JOIN Tiles WHERE " +
                                 @" y0 < ? AND " +
                                 @" y1 > ? AND " +
                                 @" x0 < ? AND " +
                                 @" x1 > ? AND " +
                                 @" ? BETWEEN z0 AND z1 AND Tiles_bb.Id = Tiles.Id ;";
                // A MaxLevel of 0 is treated as a map without tiles, and nothing is queried.
                if (MaxLevel == 0)
                {
                    return tiles;
                }
                // Up to MaxLevel, tiles are read directly. Above it, tiles from MaxLevel are
                // fetched with overzoom off, which ends the recursion, and then enlarged. For
                // example, with MaxLevel 15 a request at level 17 scales level-15 tiles up to 17.
                if (level <= MaxLevel)
                {
                    tiles = _connection.QueryVec<Tile>(cmd, args);
                }
                else if (allowoverzoom)
                {
                    var lowertiles = GetTilesIntersectingArea(north, south, east, west, MaxLevel, false);
                    if (!lowertiles.Any())
                    {
                        return tiles;
                    }

                    return Tile.CreateOverzoomTiles(lowertiles, north, south, east, west, MaxLevel, level);
                }
            }
            catch (Exception ex)
            {

            }
            // The empty list is returned when the level is above MaxLevel without overzoom, or
            // when the query threw.
            return tiles;
        }

        public double MaxLevel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Computed once per instance by averaging the highest z0 and the highest z1 in
                // Tiles_bb, e.g. 14 and 16 give 15. Tiles added later do not change the cached
                // value.
                if (!_maxLevel.HasValue)
                {
                    var cmd = @"SELECT MAX (Z0) from Tiles_bb";
                    var mx0 = _connection.ExecuteScalar<double>(cmd);
                    cmd = @"SELECT MAX (Z1) from Tiles_bb";
                    var mx1 = _connection.ExecuteScalar<double>(cmd);
                    _maxLevel = (mx0+mx1)/2;
                }
                return _maxLevel.Value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Tile> GetTilesContainingPoint(double lat, double lon, double level)
        {
            // A zero-size area at the point. The strict R-tree tests then require the point to lie
            // strictly inside a tile, so a point exactly on a tile border does not match that
            // tile.
            return GetTilesIntersectingArea(lat, lat, lon, lon, level, false);
        }

    }

}
