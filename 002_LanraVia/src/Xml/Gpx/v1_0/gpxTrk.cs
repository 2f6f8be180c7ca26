using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    /// <summary>
    /// A GPX 1.0 track of its trkseg elements, each a list of points.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = gpx.GpxNamespace)]
    public class gpxTrk
    {
        public string name;

        public string cmt;

        public string desc;

        public string src;

        [XmlElement(DataType = "anyURI")]
        public string url;

        public string urlname;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string number;

        [XmlElement("trkseg")]
        public gpxTrkTrkseg[] trkseg;
    }
}
