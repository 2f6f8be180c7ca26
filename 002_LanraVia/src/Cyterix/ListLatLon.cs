using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// The points of a vector map line or area. Boundingbox keeps the zoom range (Z0, Z1) that
    /// is set on it, and its X and Y always give the extent of the points.
    /// </summary>
    public class ListLatLon : List<LatLon>
    {
        private BoundingBox _boundingbox;

        public BoundingBox Boundingbox
        {
            get
            {
                if (_boundingbox == null)
                    _boundingbox = new BoundingBox();
                if (Count > 0)
                {
                    _boundingbox.X0 = this.Min(p => p.Lon);
                    _boundingbox.X1 = this.Max(p => p.Lon);
                    _boundingbox.Y0 = this.Min(p => p.Lat);
                    _boundingbox.Y1 = this.Max(p => p.Lat);
                }
                return _boundingbox;
            }
            set
            {
                _boundingbox = value;
            }
        }

        /// <summary>
        /// For an area with holes: the index where each ring (outer, then inner) starts, followed
        /// by Count. Null for a single line or ring.
        /// </summary>
        public int[] OuterInnerIdx { get; set; }

        public LatLon FirstPoint => Count > 0 ? this[0] : LatLon.Empty;

        /// <summary>
        /// The middle of the extent.
        /// </summary>
        public LatLon Center
        {
            get
            {
                var bb = Boundingbox;
                return new LatLon { Lat = (bb.Y0 + bb.Y1) / 2, Lon = (bb.X0 + bb.X1) / 2 };
            }
        }

        /// <summary>
        /// An area: at least three points and the last one on the first.
        /// </summary>
        public bool IsClosed => Count > 2 && this[0].Equals(this[Count - 1]);

        /// <summary>
        /// The distance in degrees (Calculations.CalcDistDegreeQuick) from the point to the nearest
        /// point of the list, with that point's index; -1 and MaxValue for an empty list.
        /// </summary>
        public double GetClosestPointDistance(double lat, double lon, out int index)
        {
            index = -1;
            var closest = double.MaxValue;
            for (var i = 0; i < Count; i++)
            {
                var d = Geo.Calculations.CalcDistDegreeQuick(this[i].Lat, this[i].Lon, lat, lon);
                if (d < closest)
                {
                    closest = d;
                    index = i;
                }
            }
            return closest;
        }

        public void AddList(ListLatLon list)
        {
            if (list != null)
                AddRange(list);
        }

        /// <summary>
        /// Drops each point that lies closer than the resolution (in degrees, both directions) to
        /// the point kept before it; the first and last points stay.
        /// </summary>
        public void Reduce(double resolutionlat, double resolutionlon, out int origpoints)
        {
            origpoints = Count;
            if (Count < 3)
                return;
            var kept = new List<LatLon> { this[0] };
            for (int i = 1; i < Count - 1; i++)
            {
                var last = kept[kept.Count - 1];
                if (Math.Abs(this[i].Lat - last.Lat) >= resolutionlat || Math.Abs(this[i].Lon - last.Lon) >= resolutionlon)
                    kept.Add(this[i]);
            }
            kept.Add(this[Count - 1]);
            Clear();
            AddRange(kept);
        }

        /// <summary>
        /// Pieces of at most count points; each piece starts on the last point of the one before,
        /// so the pieces still join.
        /// </summary>
        public IEnumerable<ListLatLon> Cut(int count)
        {
            if (count < 2)
                throw new ArgumentOutOfRangeException(nameof(count));
            for (int i = 0; i < Count - 1; i += count - 1)
            {
                var piece = new ListLatLon { Boundingbox = CopyZ() };
                piece.AddRange(GetRange(i, Math.Min(count, Count - i)));
                yield return piece;
            }
        }

        private BoundingBox CopyZ()
        {
            return _boundingbox == null ? null : new BoundingBox { Z0 = _boundingbox.Z0, Z1 = _boundingbox.Z1 };
        }

        /// <summary>
        /// The blob a line is stored with: a first byte with the size of a point (12), then per
        /// point latitude, longitude and altitude as floats.
        /// </summary>
        public byte[] ToBytesArray()
        {
            const byte size = 12;
            var buf = new byte[Count * size + 1];
            buf[0] = size;
            int i = 1;
            foreach (var p in this)
            {
                BitConverter.GetBytes(p.Lat).CopyTo(buf, i);
                BitConverter.GetBytes(p.Lon).CopyTo(buf, i + 4);
                BitConverter.GetBytes(p.Alt).CopyTo(buf, i + 8);
                i += size;
            }
            return buf;
        }

        /// <summary>
        /// Reads ToBytesArray's blob; a blob of even length holds plain latitude and longitude
        /// float pairs. Null gives an empty list.
        /// </summary>
        public static ListLatLon CreateFromBytes(byte[] bytes)
        {
            var list = new ListLatLon();
            if (bytes == null || bytes.Length == 0)
                return list;
            int size = bytes.Length % 2 == 0 ? 8 : bytes[0];
            int i = bytes.Length % 2 == 0 ? 0 : 1;
            while (i + 8 <= bytes.Length)
            {
                var p = new LatLon { Lat = BitConverter.ToSingle(bytes, i), Lon = BitConverter.ToSingle(bytes, i + 4) };
                if (size >= 12 && i + 12 <= bytes.Length)
                    p.Alt = BitConverter.ToSingle(bytes, i + 8);
                list.Add(p);
                i += size;
            }
            return list;
        }

        /// <summary>
        /// Joins the open ways of an area, given in any order and direction, into one ring.
        /// </summary>
        public static ListLatLon PolygonSingleFromUnsortedList(List<ListLatLon> lists)
        {
            var rest = lists.Where(l => l != null && l.Count > 0).ToList();
            var ring = new ListLatLon();
            if (rest.Count == 0)
                return ring;
            ring.AddRange(rest[0]);
            rest.RemoveAt(0);
            while (rest.Count > 0)
                Append(ring, rest, true);
            if (ring.Count > 2 && !ring.IsClosed)
                ring.Add(ring[0]);
            return ring;
        }

        /// <summary>
        /// Joins ways, given in any order and direction, into as many rings as they close, one
        /// after the other in the returned list.
        /// </summary>
        public static ListLatLon PolyMultiFromUnsortedList(List<ListLatLon> lists)
        {
            var rest = lists.Where(l => l != null && l.Count > 0).ToList();
            var result = new ListLatLon();
            while (rest.Count > 0)
            {
                var ring = new ListLatLon();
                ring.AddRange(rest[0]);
                rest.RemoveAt(0);
                while (!ring.IsClosed && rest.Count > 0 && Append(ring, rest, false))
                {
                }
                result.AddRange(ring);
            }
            return result;
        }

        /// <summary>
        /// Appends the way that starts or ends on the ring's last point, turned where needed. With
        /// nearest set and no such way, the way whose end is nearest is taken.
        /// </summary>
        private static bool Append(ListLatLon ring, List<ListLatLon> rest, bool nearest)
        {
            var last = ring[ring.Count - 1];
            int best = -1;
            bool reverse = false;
            double bestdist = double.MaxValue;
            for (int i = 0; i < rest.Count; i++)
            {
                var first = rest[i][0];
                var end = rest[i][rest[i].Count - 1];
                if (first.Equals(last))
                {
                    best = i;
                    reverse = false;
                    bestdist = 0;
                    break;
                }
                if (end.Equals(last))
                {
                    best = i;
                    reverse = true;
                    bestdist = 0;
                    break;
                }
                if (nearest)
                {
                    var d1 = Distance(first, last);
                    var d2 = Distance(end, last);
                    if (Math.Min(d1, d2) < bestdist)
                    {
                        bestdist = Math.Min(d1, d2);
                        best = i;
                        reverse = d2 < d1;
                    }
                }
            }
            if (best < 0)
                return false;
            var way = rest[best];
            rest.RemoveAt(best);
            IEnumerable<LatLon> points = reverse ? Enumerable.Reverse(way) : way;
            ring.AddRange(bestdist == 0 ? points.Skip(1) : points);
            return true;
        }

        private static double Distance(LatLon a, LatLon b)
        {
            double dlat = a.Lat - b.Lat;
            double dlon = a.Lon - b.Lon;
            return dlat * dlat + dlon * dlon;
        }
    }
}
