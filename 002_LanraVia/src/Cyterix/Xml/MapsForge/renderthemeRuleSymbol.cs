/*
 * Attributes of a rule's single symbol element; width and height are ints, so a missing one stays
 * 0 and a fractional one fails deserialization.
 */
using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleSymbol
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute("symbol-width")]
        public int symbolwidth { get; set; }

        [XmlAttribute("symbol-height")]
        public int symbolheight { get; set; }
    }
}
