// Replacement for SharpKml: the base of the geometries; read for a KML geometry that KmlManager
// does not take (polygon, model, track...), so that it can be told apart.
using System.Xml.Linq;

namespace SharpKml.Dom
{
    public class Geometry : Element
    {
        internal Geometry()
        {
        }

        /// <summary>
        /// The KML of a geometry of another kind, kept so that it is written back as read.
        /// </summary>
        internal XElement Source { get; set; }
    }
}
