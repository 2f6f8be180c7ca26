using System;
using System.Xml.Serialization;

namespace LanraVia.Xml.Gpx.v1_1
{
    /// <summary>
    /// A GPX 1.1 waypoint, route point or track point. ele and time are written only when their
    /// Specified flag is set.
    /// </summary>
    [XmlType("wptType", Namespace = gpxType.GpxNamespace)]
    public class wptType
    {
        public decimal ele;

        [XmlIgnore]
        public bool eleSpecified;

        public DateTime time;

        [XmlIgnore]
        public bool timeSpecified;

        public string name;

        public string cmt;

        public string desc;

        public string src;

        public string sym;

        public string type;

        public extensionsType extensions;

        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;
    }
}
