/*
 * GPX 1.1 route for XmlSerializer: its points reuse the waypoint type and are written as bare
 * rtept elements after extensions.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    [XmlType("rteType", Namespace = gpxType.GpxNamespace)]
    public class rteType
    {
        public string name;

        public string cmt;

        public string desc;

        public string src;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string number;

        public extensionsType extensions;

        [XmlElement("rtept")]
        public wptType[] rtept;
    }
}
