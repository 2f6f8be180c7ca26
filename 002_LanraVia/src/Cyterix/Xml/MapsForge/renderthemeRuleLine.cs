/*
 * Attributes of one line instruction of a render theme rule, read by XmlSerializer from a line
 * element; the XmlIgnore properties are never taken from the file.
 */
using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    public class renderthemeRuleLine
    {
        [XmlAttribute]
        public string src { get; set; }

        [XmlAttribute]
        public string stroke { get; set; }

        /// <summary>
        /// A missing attribute leaves 0; text that is not a decimal makes deserialization fail.
        /// </summary>
        [XmlAttribute("stroke-width")]
        public decimal strokewidth { get; set; }

        [XmlAttribute("stroke-dasharray")]
        public string strokedasharray { get; set; }

        [XmlAttribute("stroke-linecap")]
        public string strokelinecap { get; set; }

        [XmlAttribute]
        public string curve { get; set; }

        /// <summary>
        /// Key and value of the rule that matched last, set while collecting.
        /// </summary>
        [XmlIgnore]
        public string k { get; set; }

        /// <summary>
        /// Goes with k and, like it, is not read from the file.
        /// </summary>
        [XmlIgnore]
        public string v { get; set; }

        [XmlIgnore]
        public int Draworder { get; set; }
    }
}
