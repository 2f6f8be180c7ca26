/*
 * GPX 1.1 track for XmlSerializer: text fields, extensions, then its segments as bare repeated
 * trkseg elements.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    [XmlType("trkType", Namespace = gpxType.GpxNamespace)]
    public class trkType
    {
        public string name;

        public string cmt;

        public string desc;

        public string src;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string number;

        public extensionsType extensions;

        [XmlElement("trkseg")]
        public trksegType[] trkseg;
    }
}
