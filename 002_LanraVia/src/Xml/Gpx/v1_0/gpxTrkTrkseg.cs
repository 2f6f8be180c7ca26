/*
 * One GPX 1.0 track segment: its points as bare repeated trkpt elements.
 */
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    [XmlType(AnonymousType = true, Namespace = gpx.GpxNamespace)]
    public class gpxTrkTrkseg
    {
        [XmlElement("trkpt")]
        public gpxTrkTrksegTrkpt[] trkpt;
    }
}
