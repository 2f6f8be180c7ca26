using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleCaption
    {
        /// <summary>
        /// Key whose value is the text, e.g. "name".
        /// </summary>
        [XmlAttribute]
        public string k { get; set; }

        [XmlAttribute]
        public decimal dy { get; set; }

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

        /// <summary>
        /// Image drawn with the caption, e.g. a shield.
        /// </summary>
        [XmlAttribute]
        public string src { get; set; }

        /// <summary>
        /// "k=v" of the matching rule, set while collecting.
        /// </summary>
        [XmlIgnore]
        public string kv { get; set; }
    }
}
