using System.Xml.Serialization;

namespace LanraVia.Cyterix.Xml.MapsForge
{
    /// <summary>
    /// Root of a Mapsforge render theme file.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://mapsforge.org/renderTheme")]
    [XmlRoot(Namespace = "http://mapsforge.org/renderTheme", IsNullable = false)]
    public class rendertheme
    {
        [XmlElement("rule")]
        public renderthemeRule[] rule { get; set; }

        [XmlAttribute]
        public int version { get; set; }

        [XmlAttribute("map-background")]
        public string mapbackground { get; set; }

        /// <summary>
        /// Own extension: "overlayrenderall" draws areas over each other.
        /// </summary>
        [XmlAttribute]
        public string qvrendermode { get; set; }
    }
}
