/*
 * The image source of a lineSymbol element, the only attribute read from it here.
 */
using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleLineSymbol
    {
        [XmlAttribute]
        public string src { get; set; }
    }
}
