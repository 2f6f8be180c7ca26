using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Quadtree;

namespace LanraVia.Geo.RTree
{
    /// <summary>
    /// Rectangles placed so far (labels, symbols on screen), kept in a spatial index so that a
    /// new one can be tested against them; used to leave out what would cover something drawn.
    /// </summary>
    public class RTreeOverlap
    {
        public enum eCheckMode
        {
            /// <summary>
            /// Overlapping: the new rectangle shares area with one placed before.
            /// </summary>
            Intersects,

            /// <summary>
            /// Overlapping: the new rectangle lies completely inside one placed before.
            /// </summary>
            Inside
        }

        private readonly Quadtree<Entry> _index = new Quadtree<Entry>();

        private class Entry
        {
            public Envelope Box;
            public string Id;
        }

        /// <summary>
        /// Tests the rectangle at x, y (left, top) of the given size against the rectangles
        /// placed before; id, when given, excludes those added with the same id. With check false
        /// nothing is tested. With add set the rectangle is placed when it does not overlap.
        /// </summary>
        public bool IsOverlapping(float x, float y, float width, float height, string id, eCheckMode mode, bool add, bool check)
        {
            var box = new Envelope(x, x + width, y, y + height);
            bool overlapping = false;
            if (check)
            {
                foreach (var entry in _index.Query(box))
                {
                    if (!string.IsNullOrEmpty(id) && entry.Id == id)
                        continue;
                    if (mode == eCheckMode.Intersects ? IntersectsWithArea(entry.Box, box) : entry.Box.Contains(box))
                    {
                        overlapping = true;
                        break;
                    }
                }
            }
            if (add && !overlapping)
            {
                _index.Insert(box, new Entry { Box = box, Id = id });
            }
            return overlapping;
        }

        /// <summary>
        /// Rectangles that only touch at an edge do not overlap.
        /// </summary>
        private static bool IntersectsWithArea(Envelope a, Envelope b)
        {
            return a.MinX < b.MaxX && b.MinX < a.MaxX && a.MinY < b.MaxY && b.MinY < a.MaxY;
        }
    }
}
