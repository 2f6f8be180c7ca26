/*
 * Root of a GPX 1.1 document for XmlSerializer: bare repeated wpt, rte and trk elements in that
 * order, then extensions.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    /// <summary>
    /// The root of a GPX 1.1 document (http://www.topografix.com/GPX/1/1) for the XmlSerializer.
    /// </summary>
    [XmlType("gpxType", Namespace = GpxNamespace)]
    [XmlRoot("gpx", Namespace = GpxNamespace, IsNullable = false)]
    public class gpxType
    {
        public const string GpxNamespace = "http://www.topografix.com/GPX/1/1";

        [XmlElement("wpt")]
        public wptType[] wpt;

        [XmlElement("rte")]
        public rteType[] rte;

        [XmlElement("trk")]
        public trkType[] trk;

        public extensionsType extensions;

        [XmlAttribute]
        public string version = "1.1";

        [XmlAttribute]
        public string creator;
    }
}
