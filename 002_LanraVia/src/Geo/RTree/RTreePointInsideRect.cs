using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Quadtree;

namespace LanraVia.Geo.RTree
{
    /// <summary>
    /// Points with an id (x the longitude, y the latitude) in a spatial index, to find those
    /// inside an area quickly.
    /// </summary>
    public class RTreePointInsideRect
    {
        private readonly Quadtree<KeyValuePair<Envelope, string>> _index = new Quadtree<KeyValuePair<Envelope, string>>();

        public void AddPoint(double x, double y, string id)
        {
            var point = new Envelope(x, x, y, y);
            _index.Insert(point, new KeyValuePair<Envelope, string>(point, id));
        }

        /// <summary>
        /// The ids of the points inside the area, edges included.
        /// </summary>
        public List<string> PointsInside(LocationArea area)
        {
            var box = new Envelope(area.West, area.East, area.South, area.North);
            var result = new List<string>();
            foreach (var entry in _index.Query(box))
            {
                if (box.Contains(entry.Key))
                    result.Add(entry.Value);
            }
            return result;
        }
    }
}
