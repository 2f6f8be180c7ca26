/*
 * Attributes of a rule's pathText element as XmlSerializer reads them; a rule holds at most one,
 * unlike its caption array.
 */
using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRulePathText
    {
        [XmlAttribute]
        public string k { get; set; }

        /// <summary>
        /// A missing size stays 0; text that is not a decimal fails deserialization.
        /// </summary>
        [XmlAttribute("font-size")]
        public decimal fontsize { get; set; }

        [XmlAttribute("font-style")]
        public string fontstyle { get; set; }

        [XmlAttribute]
        public string fill { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }
    }
}
