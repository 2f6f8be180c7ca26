// Replacement for SharpKml: the <MultiGeometry> geometry holding other geometries.
using System.Collections.Generic;

namespace SharpKml.Dom
{
    public class MultipleGeometry : Geometry
    {
        private readonly List<Geometry> _geometry = new List<Geometry>();

        public IEnumerable<Geometry> Geometry => _geometry;

        public void AddGeometry(Geometry geometry)
        {
            _geometry.Add(geometry);
        }
    }
}
