// Replacement for SharpKml: the <coordinates> list of a line.
using System.Collections;
using System.Collections.Generic;
using SharpKml.Base;

namespace SharpKml.Dom
{
    /// <summary>
    /// Only adding and enumerating, unlike SharpKml's full collection.
    /// </summary>
    public class CoordinateCollection : IEnumerable<Vector>
    {
        private readonly List<Vector> _points = new List<Vector>();

        public void Add(Vector point)
        {
            _points.Add(point);
        }

        public IEnumerator<Vector> GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
