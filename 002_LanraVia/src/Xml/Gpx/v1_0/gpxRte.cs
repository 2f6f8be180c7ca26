/*
 * GPX 1.0 route for XmlSerializer: fields become child elements in declared order, null ones are
 * omitted, and each rtept entry is written as its own rtept element.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    [XmlType(AnonymousType = true, Namespace = gpx.GpxNamespace)]
    public class gpxRte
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

        [XmlElement("rtept")]
        public gpxRteRtept[] rtept;
    }
}
