using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    /// <summary>
    /// A rule matching element type e, keys k and values v ("|" separated), with its render
    /// instructions and child rules.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRule
    {
        [XmlElement("rule")]
        public renderthemeRule[] rule { get; set; }

        [XmlElement("line")]
        public renderthemeRuleLine[] line { get; set; }

        [XmlElement("area")]
        public renderthemeRuleArea[] area { get; set; }

        [XmlElement("caption")]
        public renderthemeRuleCaption[] caption { get; set; }

        public renderthemeRulePathText pathText { get; set; }

        public renderthemeRuleSymbol symbol { get; set; }

        public renderthemeRuleLineSymbol lineSymbol { get; set; }

        /// <summary>
        /// "node", "way" or "any".
        /// </summary>
        [XmlAttribute]
        public string e { get; set; }

        [XmlAttribute]
        public string k { get; set; }

        [XmlAttribute]
        public string v { get; set; }

        [XmlAttribute]
        public string closed { get; set; }

        [XmlAttribute("zoom-min")]
        public byte zoommin { get; set; }

        [XmlAttribute("zoom-max")]
        public byte zoommax { get; set; }
    }
}
