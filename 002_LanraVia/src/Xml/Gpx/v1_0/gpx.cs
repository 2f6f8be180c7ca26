/*
 * Maps the root gpx element of GPX 1.0 for XmlSerializer. Each repeated wpt, rte or trk child
 * becomes an array entry, and version and creator are attributes, with version starting as "1.0"
 * on a new object.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    /// <summary>
    /// The root of a GPX 1.0 document (http://www.topografix.com/GPX/1/0) for the XmlSerializer.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = GpxNamespace)]
    [XmlRoot("gpx", Namespace = GpxNamespace, IsNullable = false)]
    public class gpx
    {
        public const string GpxNamespace = "http://www.topografix.com/GPX/1/0";

        [XmlElement("wpt")]
        public gpxWpt[] wpt;

        [XmlElement("rte")]
        public gpxRte[] rte;

        [XmlElement("trk")]
        public gpxTrk[] trk;

        [XmlAttribute]
        public string version = "1.0";

        [XmlAttribute]
        public string creator;
    }
}
