/*
 * Attributes of one area instruction of a render theme rule, filled by XmlSerializer from an area
 * element.
 */
using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleArea
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute]
        public string fill { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }

        /// <summary>
        /// Not read from the theme file; stays 0 until it is set in code.
        /// </summary>
        [XmlIgnore]
        public int Draworder { get; set; }
    }
}
