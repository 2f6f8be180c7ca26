/*
 * GPX 1.1 track segment: bare trkpt elements of the waypoint type, then extensions.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    [XmlType("trksegType", Namespace = gpxType.GpxNamespace)]
    public class trksegType
    {
        [XmlElement("trkpt")]
        public wptType[] trkpt;

        public extensionsType extensions;
    }
}
