/*
 * GPX 1.0 track point for XmlSerializer: ele, time, course and speed are each written only when
 * their Specified flag is true, which reading sets, while the lat and lon attributes are always
 * written.
 */
using System;
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    [XmlType(AnonymousType = true, Namespace = gpx.GpxNamespace)]
    public class gpxTrkTrksegTrkpt
    {
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        public DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public decimal course;

        [XmlIgnore]
        public bool courseSpecified;

        public decimal speed;

        [XmlIgnore]
        public bool speedSpecified;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }
}
