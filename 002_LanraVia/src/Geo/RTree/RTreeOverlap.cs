using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Quadtree;

namespace LanraVia.Geo.RTree
{
    /// <summary>
    /// Screen rectangles (x, y the top left corner, in pixels) already taken by labels and
    /// symbols, to keep the next one from being drawn over them.
    /// </summary>
    public class RTreeOverlap
    {
        public enum eCheckMode
        {
            Intersects
        }

        private readonly Quadtree<KeyValuePair<Envelope, string>> _index = new Quadtree<KeyValuePair<Envelope, string>>();

        /// <summary>
        /// True when the rectangle overlaps one taken before (touching edges count when
        /// edgesOverlap). A free rectangle is taken, with its id, when add is set.
        /// </summary>
        public bool IsOverlapping(float x, float y, float width, float height, string id, eCheckMode mode, bool add, bool edgesOverlap)
        {
            var box = new Envelope(x, x + width, y, y + height);
            foreach (var entry in _index.Query(box))
            {
                var other = entry.Key;
                bool overlaps = edgesOverlap
                    ? box.Intersects(other)
                    : box.MinX < other.MaxX && other.MinX < box.MaxX && box.MinY < other.MaxY && other.MinY < box.MaxY;
                if (overlaps)
                    return true;
            }
            if (add)
                _index.Insert(box, new KeyValuePair<Envelope, string>(box, id));
            return false;
        }
    }
}
