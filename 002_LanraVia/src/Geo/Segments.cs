/*
 * Holds a track as an ordered list of Segment lists of trackpoints, where a point with Fp set
 * opens a new segment, both in the constructor that takes points and in AddPoint. Most point
 * queries address points by a flat index that runs across all segments in order, found by adding
 * the counts of the segments before the one that holds the point. GetList caches a flat trackpoint
 * list in _trpList, which ClosestPointTime and InterpolateTime read. Only SetDirty clears that
 * cache; Add, RemovePoint, InsertPoint and the other editing methods leave it as it was.
 * Reduction, clipping and cloning return a new Segments, except that Reduced returns this instance
 * for a zero distance. CloseAllFps, RenumberPos and GetRenumberedList change the contained points
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;

namespace LanraVia.Geo
{
    /// <summary>
    /// The new Add(Segment) hides List.Add rather than overriding it, so null segments are dropped
    /// only when Add is called through a Segments-typed reference, not through List&lt;Segment&gt;
    /// or IList.
    /// </summary>
    public class Segments : List<Segment>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments()
        { }

        /// <summary>
        /// The first point always opens a segment whatever its Fp flag, and each later point with
        /// Fp set closes the current segment and starts a new one with itself. Example: Fp flags
        /// false, false, true, false give two segments of two points each. Empty input gives an
        /// empty Segments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments(IEnumerable<LanraVia.Db.Trackpoint> points)
        {
            Segment seg = null;
            foreach (var p in points)
            {
                if (p.Fp || seg == null)
                {
                    if (seg != null)
                        Add(seg);
                    seg = new Segment();
                }
                seg.Add(p);
            }
            if (seg != null)
            {
                Add(seg);
            }
        }

        /// <summary>
        /// Builds a track of one segment holding one new trackpoint, on which only Coordinate is
        /// set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments(Coordinate coo)
        {
            var s = new Segment();
            s.Add(new LanraVia.Db.Trackpoint { Coordinate = coo });
            Add(s);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segment AllJoined()
        {
            // With zero or one segment, the existing segment object (or null) is returned itself,
            // not a copy, so changes to it affect this track. With more, a new Segment holds all
            // points in order, and the segment boundaries survive only as Fp flags on the points.
            if (this.Count <= 1)
                return this.FirstOrDefault();
            Segment result = new Segment();
            foreach (var seg in this)
            {
                result.AddRange(seg);
            }
            return result;
        }

        /// <summary>
        /// Only the first segment is checked, so a track whose first segment is empty counts as
        /// empty even if later segments hold points.
        /// </summary>
        public bool IsEmpty
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.FirstOrDefault() == null || this.FirstOrDefault().Count == 0; }
        }

        /// <summary>
        /// A zero distance returns this same instance. Otherwise each segment is reduced by
        /// Segment.Reduced and left out entirely unless its LengthDegree after reduction is greater
        /// than the minimum distance, so short segments disappear.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments Reduced(double min_distance_degree)
        {
            if (min_distance_degree == 0)
                return this;

            int countpointsorg = this.CountPoints;
            Segments result = new Segments();
            foreach (var tp in this)
            {
                var reducedseg = tp.Reduced(min_distance_degree);
                if (reducedseg.LengthDegree > min_distance_degree)
                    result.Add(reducedseg);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CloseAllFps()
        {
            int countfpreset = 0;
            foreach (var tp in this)
            {
                foreach (Trackpoint trp in tp)
                {
                    if (trp.Fp)
                    {
                        trp.Fp = false;
                        countfpreset++;
                    }
                }
            }
            return countfpreset;
        }

        /// <summary>
        /// Unlike Reduced, every segment is kept however short, unless ReducedSimple returns null,
        /// which Add drops. countpointsreduced is the difference of the total counts, e.g. 120
        /// points before and 80 after give 40.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments ReducedSimple(double min_distance_degree, out int countpointsreduced)
        {
            Segments result = new Segments();
            foreach (var tp in this)
            {
                result.Add(tp.ReducedSimple(min_distance_degree));
            }
            var countcountpointsorg = this.CountPoints;
            var countcountpointsred = result.CountPoints;
            countpointsreduced = countcountpointsorg - countcountpointsred;
            return result;
        }

        /// <summary>
        /// Only the first segment is clipped, so startidx is an index within that segment, and
        /// points in later segments do not appear in the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Segments ClipSegment(int startidx, double lengthmeter)
        {
            var clipres = this[0].ClipSegment(startidx, lengthmeter);
            return new Segments { clipres };
        }

        /// <summary>
        /// Flat cache of all trackpoints, built lazily by GetList and reset to null by SetDirty.
        /// </summary>
        List<LanraVia.Db.Trackpoint> _trpList;

        /// <summary>
        /// Also forwards to each segment's SetDirty, so their cached values are rebuilt as well.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDirty()
        {
            this._trpList = null;
            foreach (var tp in this)
                tp.SetDirty();
        }

        /// <summary>
        /// Appends the other track's Segment objects by reference, so both tracks then share them;
        /// a null argument is ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add(Segments segments)
        {
            if (segments == null)
                return;

            foreach (var seg in segments)
            {
                this.Add(seg);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        new public void Add(Segment seg)
        {
            if (seg == null)
                return;

            base.Add(seg);
        }

        /// <summary>
        /// Each point is passed to RemovePoint, so at most one match per point is removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemovePoints(IEnumerable<LanraVia.Db.IMarkPoint> points)
        {
            foreach (var p in points)
            {
                RemovePoint(p);
            }
        }

        /// <summary>
        /// Segments are searched in order, and only the first match returned by Segment.FindPoint
        /// is removed. A segment left empty stays in the list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemovePoint(LanraVia.Db.IMarkPoint point)
        {
            foreach (var seg in this)
            {
                var pointInSeg = seg.FindPoint(point);
                if (pointInSeg != null)
                {
                    seg.Remove(pointInSeg);
                    return;
                }
            }
        }

        /// <summary>
        /// Without points, a default Coordinate is returned. With one point, that point's
        /// coordinate is returned. Otherwise the result is the middle between the first two points
        /// of the flat sequence, which lie in different segments when the first segment has a
        /// single point.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Coordinate LabelPoint()
        {
            if (this.CountPoints == 0)
                return new Coordinate();
            else if (this.CountPoints == 1)
                return this.GetPoint(0).Coordinate;
            var coo1 = this.GetPoint(0).Coordinate;
            var coo2 = this.GetPoint(1).Coordinate;
            Coordinate labelpoint = Calculations.CalcMiddleVector(coo1, coo2);
            return labelpoint;
        }

        /// <summary>
        /// Null when there are no segments or when the first segment is empty, even if later
        /// segments hold points.
        /// </summary>
        public IMarkPoint FirstMarkPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var fsegment = this.FirstOrDefault();
                if (fsegment == null)
                    return null;
                return fsegment.FirstOrDefault();
            }
        }

        /// <summary>
        /// Null when there are no segments or when the last segment is empty, even if earlier
        /// segments hold points.
        /// </summary>
        public IMarkPoint LastMarkPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var fsegment = this.LastOrDefault();
                if (fsegment == null)
                    return null;
                return fsegment.LastOrDefault();
            }
        }

        /// <summary>
        /// Null and empty segments are skipped. For each other segment, idx is tested against
        /// 0..Count-1 and otherwise reduced by that segment's count. Example: segments of 3 and 4
        /// points with index 5 leave idx at 2 for the second segment, which returns its element 2.
        /// Null is returned when no segment matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IMarkPoint GetPoint(int index)
        {
            var idx = index;
            foreach (var seg in this)
            {
                if (seg?.Count > 0)
                {
                    if (HelperX.IsBetween(idx, 0, seg.Count - 1))
                        return seg[idx];
                    idx -= seg.Count;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns points from all segments whose coordinate lies in the area, in track order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<LanraVia.Db.IMarkPoint> GetPointsInArea(LocationArea area)
        {
            var result = new List<LanraVia.Db.IMarkPoint>();
            foreach (var seg in this)
            {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
                result.AddRange(seg.Where(p => area.IsPointIn(p.Coordinate)));
#pragma warning restore CS0618 // Typ oder Element ist veraltet
            }
            return result;
        }

        /// <summary>
        /// Only the first segment's RouteWP decides this.
        /// </summary>
        public bool IsRoute
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.Count > 0 && this[0].RouteWP != null; }
        }

        /// <summary>
        /// Drops the first segment once it becomes empty, so FirstMarkPoint then moves to the next
        /// segment. Nothing happens when the first segment is null or empty, even if later segments
        /// hold points.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveFirstpoint()
        {
            var fseg = this.FirstOrDefault();
            if (fseg?.Count > 0)
            {
                fseg.RemoveAt(0);
                if (fseg.Count == 0)
                    this.RemoveAt(0);
            }
        }

        /// <summary>
        /// Recomputed by summing over the segments on every read; nothing is cached.
        /// </summary>
        public int CountPoints
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.Sum(s => s.Count);
            }
        }

        /// <summary>
        /// Null when there are no segments or the first segment is empty.
        /// </summary>
        public Coordinate FirstPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.Count > 0)
                {
                    return this[0].FirstOrDefault()?.Coordinate;
                }
                return null;
            }
        }

        /// <summary>
        /// Null when there are no segments or the last segment is empty.
        /// </summary>
        public Coordinate LastPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.Count > 0)
                {
                    return this[this.Count - 1].LastOrDefault()?.Coordinate;
                }
                return null;
            }
        }

        /// <summary>
        /// Starts from a new LocationArea and joins each segment's own box into it.
        /// </summary>
        public LocationArea BoundingBox
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                LocationArea result = new LocationArea();
                foreach (var seg in this)
                {
                    result.Join(seg.BoundingBox);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the flat index of the first segment hit, scanning segments in order, so a hit in
        /// an earlier segment wins over a closer one later. Returns -1 when no segment is hit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int HitLine(Coordinate coo, double dist_delta_degree, bool return_idx_start_of_line = true)
        {
            int idxofs = 0;
            foreach (var seg in this)
            {
                int idxseg = seg.HitLine(coo, dist_delta_degree, return_idx_start_of_line);
                if (idxseg >= 0)
                {
                    return idxofs + idxseg;
                }
                idxofs += seg.Count;
            }
            return -1;
        }

        /// <summary>
        /// Same scan as HitLine, with points instead of lines and a default tolerance of 0.00001
        /// degree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int HitPoint(Coordinate coo, double delta_degree = 0.00001)
        {
            int idxofs = 0;
            foreach (var seg in this)
            {
                int idxseg = seg.HitPoint(coo, delta_degree);
                if (idxseg >= 0)
                {
                    return idxofs + idxseg;
                }
                idxofs += seg.Count;
            }
            return -1;
        }

        /// <summary>
        /// The comparison is strict, so on equal distances the earlier segment keeps the result.
        /// With no points, -1 is returned together with double.MaxValue and a null closestpoint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ClosestPoint(Coordinate coo, out double dist_meter, out Coordinate closestpoint)
        {
            int minidx = -1;
            int idxofs = 0;
            dist_meter = double.MaxValue;
            closestpoint = null;

            foreach (var seg in this)
            {
                // The segment-local index is shifted by the point counts of the segments before
                // it, giving a flat index across segments.
                var segidx = seg.ClosestPoint(coo, out double distmeter);
                if ((segidx >= 0) && (distmeter < dist_meter))
                {
                    dist_meter = distmeter;
                    minidx = idxofs + segidx;
                    closestpoint = seg[segidx].Coordinate;
                }
                idxofs += seg.Count;
            }
            return minidx;
        }

        /// <summary>
        /// Reads the cached GetList, so it sees the points as of the last SetDirty. Each
        /// trackpoint's time is shifted by offset_seconds, the difference is cut to whole seconds,
        /// and the first index with the smallest difference wins. Example: point at second 30,
        /// offset 10, trackpoints at seconds 0 and 25 give differences 20 and 5, so index 1 with
        /// delta 5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ClosestPointTime(LanraVia.Db.IMarkPoint point, int offset_seconds, out int delta_seconds)
        {
            var all = GetList();
            int cnt = all.Count;
            int found = -1;
            delta_seconds = int.MaxValue;

            for (int idx = 0; idx < cnt; idx++)
            {
                var pdt = all[idx].Datetime;
                var dsec = (int)Math.Abs((point.Datetime - pdt.AddSeconds(offset_seconds)).TotalSeconds);
                if (dsec < delta_seconds)
                {
                    delta_seconds = dsec;
                    found = idx;
                }
            }
            return found;
        }

        /// <summary>
        /// Sets point's Lat and Lon to a position on the line from trackpoint pointidx towards one
        /// neighbour, placed according to the point's shifted time newdt.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InterpolateTime(LanraVia.Db.IMarkPoint point, int pointidx, int offset_seconds)
        {
            var all = GetList();
            int cnt = all.Count;
            var newdt = point.Datetime.AddSeconds(offset_seconds);
            // The neighbour is the next point at the start, the previous one at the end, and
            // otherwise whichever neighbour's time is nearer to newdt; ties choose the next point.
            int idxother = 0;
            if (pointidx == 0)
            {
                idxother = 1;
            }
            else if (pointidx == cnt - 1)
            {
                idxother = cnt - 2;
            }
            else
            {
                var dsec1 = (int)Math.Abs((newdt - all[pointidx - 1].Datetime).TotalSeconds);
                var dsec2 = (int)Math.Abs((newdt - all[pointidx + 1].Datetime).TotalSeconds);
                idxother = dsec1 < dsec2 ? pointidx - 1 : pointidx + 1;
            }
            var coo1 = all[pointidx].Coordinate;
            var coo2 = all[idxother].Coordinate;
            var dsec_cur = Math.Abs((newdt - coo1.Datetime).TotalSeconds);
            var dsec_oth = Math.Abs((newdt - coo2.Datetime).TotalSeconds);
            // factor is the share of the total time distance that falls on the pointidx side.
            // Example: 10 s from coo1 and 30 s from coo2 give 0.25, so the new position lies a
            // quarter of the way from coo1 along the course to coo2.
            var factor = dsec_cur / (dsec_cur + dsec_oth);
            var course = Calculations.CalcCourse(coo1, coo2);
            var dist = Calculations.CalcDistanceMeter(coo1, coo2);
            var newcoo = Calculations.CalcPointDistCourse(coo1, dist * factor, course);
            point.Lat = newcoo.Latitude;
            point.Lon = newcoo.Longitude;
        }

        /// <summary>
        /// Returns the flat index by adding the counts of the preceding segments to the index
        /// within the segment, or -1 when the point is not found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int IndexOf(LanraVia.Db.IMarkPoint point)
        {
            int ofs = 0;
            foreach (var seg in this)
            {
                var idxinseg = seg.IndexOf(point);
                if (idxinseg != -1)
                {
                    return ofs + idxinseg;
                }
                ofs += seg.Count;
            }
            return -1;
        }

        /// <summary>
        /// Built once and then returned as the same list instance until SetDirty, so later edits
        /// are not reflected. The cast throws InvalidCastException for any point that is not a
        /// Trackpoint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<LanraVia.Db.Trackpoint> GetList()
        {
            if (_trpList == null)
            {
                _trpList = new List<LanraVia.Db.Trackpoint>();
                foreach (var seg in this)
                    foreach (var tpx in seg)
                        _trpList.Add((Trackpoint)tpx);
            }
            return _trpList;
        }

        /// <summary>
        /// Writes 1-based positions running across all segments and sets IdParent on each point
        /// itself. The returned list is new and is not stored in _trpList.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<LanraVia.Db.Trackpoint> GetRenumberedList(int trackid)
        {
            var result = new List<LanraVia.Db.Trackpoint>();
            int idx = 0;
            foreach (var seg in this)
                foreach (var tpx in seg)
                {
                    tpx.Pos = ++idx;
                    tpx.IdParent = trackid;
                    result.Add((Trackpoint)tpx);
                }
            return result;
        }

        /// <summary>
        /// Same 1-based numbering as GetRenumberedList, without changing IdParent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RenumberPos()
        {
            int idx = 0;
            foreach (var seg in this)
                foreach (var tpx in seg)
                {
                    tpx.Pos = ++idx;
                }
        }

        /// <summary>
        /// insert_at is a flat index, and the new point goes before the point now at that index,
        /// inside that point's segment. Example: with segments of 2 and 3 points, insert_at 2 puts
        /// it at the start of the second segment, not the end of the first. Negative or too large
        /// indices fall through to AddPoint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InsertPoint(LanraVia.Db.Trackpoint newtrp, int insert_at)
        {
            int idx = 0;
            foreach (var seg in this)
            {
                int segpoint = 0;
                foreach (var tpx in seg)
                {
                    if (idx == insert_at)
                    {
                        // Returning at once after Insert keeps the foreach from advancing over the
                        // changed list, which would throw.
                        seg.Insert(segpoint, newtrp);
                        return;
                    }
                    segpoint++;
                    idx++;
                }
            }
            this.AddPoint(newtrp);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddPoint(LanraVia.Db.Trackpoint trp)
        {
            Segment seg;
            // A new segment is opened when the track is empty or when the point has Fp set,
            // matching the rule of the constructor that takes points.
            if (this.Count == 0 || trp.Fp)
            {
                seg = new Segment();
                this.Add(seg);
            }
            else
            {
                seg = this[this.Count - 1];
            }
            seg.Add(trp);
        }

        /// <summary>
        /// How deep the copy goes depends on Segment.Clone. The new instance starts with an empty
        /// _trpList cache.
        /// </summary>
        public Segments Clone
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var result = new Segments();
                foreach (var seg in this)
                {
                    result.Add(seg.Clone);
                }
                return result;
            }
        }
    }
}
