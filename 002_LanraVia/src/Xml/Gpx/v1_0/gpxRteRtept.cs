/*
 * GPX 1.0 route point for XmlSerializer: lat and lon are attributes written even when zero; the
 * other fields are child elements in declared order.
 */
using System;
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_0
{
    [XmlType(AnonymousType = true, Namespace = gpx.GpxNamespace)]
    public class gpxRteRtept
    {
        public decimal ele;

        /// <summary>
        /// XmlSerializer writes ele only when this is true and sets it when ele is read.
        /// </summary>
        [XmlIgnore]
        public bool eleSpecified;

        public DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public string name;

        public string cmt;

        public string desc;

        public string src;

        [XmlElement(DataType = "anyURI")]
        public string url;

        public string urlname;

        public string sym;

        public string type;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }
}
