/*
 * Builds and runs POI queries and reads the style table. PoiQuery turns a set of style ids into an
 * IN or NOT IN clause, which GetPoisInArea, GetPoisInAreaCount and GetPoisMinLayer append to their
 * SQL. The area queries use the Pois_bb R-tree when HasPoiRTree is set, which comes from the
 * stored version or from CreateNew. Otherwise they fall back to range tests on the Lat, Lon and Z
 * columns. Style lookups by tag build LIKE conditions over the Styles table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SQLite;
namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string PoiQuery(HashSet<int> poifilter, string extra_where)
        {
            // Null means no style restriction, so only extra_where, which may itself be null, is
            // returned.
            if (poifilter == null)
            {
                return extra_where;
            }

            // A single negative id switches the whole set to exclusion, and every id is used by
            // its absolute value: {-3, 5} gives NOT IN (3,5), while {3, 5} gives IN (3,5).
            var minus = poifilter.Any(p => p < 0);
            var l = minus ? poifilter.Select(p => Math.Abs(p)) : poifilter;
            var txt = string.Join(",", l);

            // The unary + stops SQLite from using an index on StyleId for this term.
            return (minus ? " AND (+StyleId NOT IN (" + txt + ")) " : " AND (+StyleId  IN (" + txt + ")) ") + extra_where;

        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<Poi> GetPoisInArea(double north, double south, double east, double west, double level, HashSet<int> poifilter = null, string extra_where = null)
        {
            // An empty set selects no style, so no query runs; this differs from null, which
            // selects all styles.
            if (poifilter != null && poifilter.Count == 0)
            {
                return new List<Poi>();
            }

            if (HasPoiRTree)
            {

                var args = new object[] { north, south, east, west, level };
                // POI boxes stored by AddPoi are single points (x0 = x1 = Lon, y0 = y1 = Lat, z1 =
                // 32). This finds POIs strictly inside the area whose z0 is at most the requested
                // level.
                var cmd = @"SELECT Pois.* FROM Pois_bb CROSS JOIN Pois WHERE " +
                        @"   y0 < ? AND " +
                        @" y1 > ? AND " +
                        @" x0 < ? AND " +
                        @" x1 > ? AND " +
                        @" ? BETWEEN z0 AND z1 AND Pois_bb.Id = Pois.Id ";
                cmd += PoiQuery(poifilter, extra_where);

                var g = _connection.QueryVecPois(cmd, args);
                return g;

            }

            // Without the R-tree the bounds are inclusive, and a POI qualifies when 0 ≤ Z ≤ level.
            // The arguments are ordered south, north, west, east to fit the BETWEEN pairs.
            var args2 = new object[] { level, south, north, west, east };
            var cmd2 = "SELECT * FROM Pois WHERE (Z BETWEEN 0 AND ?) AND (Lat BETWEEN ? and ?) AND (Lon BETWEEN ? and ?)";
            cmd2 += PoiQuery(poifilter, extra_where);

            var r = _connection.QueryVecPois(cmd2, args2); 
            return r;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetPoisInAreaCount(double north, double south, double east, double west, double level, HashSet<int> poifilter = null, string extra_where = null)
        {

            if (poifilter != null && poifilter.Count == 0)
            {
                return 0;
            }

            if (HasPoiRTree)
            {

                var args = new object[] { north, south, east, west, level };
                // Without a filter or extra condition, only the R-tree is counted, because no Pois
                // column is needed. That branch leaves the statement open as well.
                var cmd = poifilter != null || !string.IsNullOrEmpty(extra_where) ? (@"SELECT COUNT(*) FROM Pois_bb CROSS JOIN Pois WHERE " +
                            @"  y0 < ? AND " +
                            @" y1 > ? AND " +
                            @" x0 < ? AND " +
                            @" x1 > ? AND " +
                            @" ? BETWEEN z0 AND z1 AND Pois_bb.Id = Pois.Id ")
                 : (@"SELECT COUNT(*) FROM Pois_bb " +
                          @" WHERE  y0 < ? AND " +
                            @" y1 > ? AND " +
                            @" x0 < ? AND " +
                            @" x1 > ? AND " +
                            @" ? BETWEEN z0 AND z1 ");
                cmd += PoiQuery(poifilter, extra_where);


                // COUNT(*) comes back as a 64-bit integer and is narrowed to int.
                int i = (int)_connection.ExecuteScalar<Int64>(cmd, args);
                return i;
            }

            var args2 = new object[] { level, south, north, west, east };
            var cmd2 = "SELECT COUNT(*) FROM Pois WHERE (Z BETWEEN 0 AND ?) AND (Lat BETWEEN ? and ?) AND (Lon BETWEEN ? and ?)";
            cmd2 += PoiQuery(poifilter, extra_where);

            int j = (int)_connection.ExecuteScalar<Int64>(cmd2, args2);


            return j;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetPoisMinLayer(HashSet<int> poifilter, string extra_where = null)
        {
            // Returns the lowest stored Z among the matching POIs, ignoring negative values.
            string cmd = @"SELECT MIN(Z) FROM Pois WHERE z>=0  ";
            cmd += PoiQuery(poifilter, extra_where);

            int i = (int)_connection.ExecuteScalar<Int64>(cmd);
            return i;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<StyleTags> GetAllStyles()
        {
            string cmd = "SELECT * FROM Styles";
            return _connection.QueryVec<StyleTags>(cmd);

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StyleTags GetStyle(int styleid)
        {
            string cmd = "SELECT * FROM Styles WHERE Id=" + styleid;
            // The id is concatenated into the SQL; null when no style has that id.
            return _connection.QueryVec<StyleTags>(cmd).ToList().FirstOrDefault();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<StyleTags> GetStylesContainingTags(string[] tags, string[] tagsmustnotcontain, bool notin=false)
        {
            List<string> strtags = new List<string>();
            foreach (var tag in tags)
            {
                // Each tag becomes a substring match on Tags and the matches are ORed. Example:
                // {"amenity=cafe","shop"} gives Tags LIKE "%amenity=cafe%" OR Tags LIKE "%shop%".
                strtags.Add(String.Format("Tags LIKE \"%{0}%\"", EscapeQuotes(tag)));
            }

            // notin negates the whole OR group, selecting styles that match none of the tags.
            string cmd = notin? "SELECT * FROM Styles WHERE NOT (" + string.Join(" OR ", strtags) + ") ": "SELECT * FROM Styles WHERE (" + string.Join(" OR ", strtags) + ") ";
            if (tagsmustnotcontain != null && tagsmustnotcontain.Length > 0)
            {
                List<string> nots = new List<string>();
                foreach (var tag in tagsmustnotcontain)
                {
                    nots.Add(String.Format("Tags LIKE \"%{0}%\"", EscapeQuotes(tag)));
                }
                // Exclusions apply in both modes: a style containing any must-not tag is dropped.
                cmd = cmd + " AND NOT (" + string.Join(" OR ", nots) + ") ";
            }

            return _connection.QueryVec<StyleTags>(cmd);



        }

    }
}
