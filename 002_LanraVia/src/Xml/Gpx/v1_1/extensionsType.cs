using System.Xml.Linq;
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    /// <summary>
    /// The extensions element of GPX 1.1: any elements of other namespaces, kept as they are.
    /// </summary>
    [XmlType("extensionsType", Namespace = gpxType.GpxNamespace)]
    public class extensionsType
    {
        [XmlAnyElement]
        public XElement[] Any;
    }
}
