using System.Xml.Serialization;

namespace LanraVia.Xml.Garmin.Extensions.Trip
{
    /// <summary>
    /// The ViaPoint element of Garmin's trip extensions (TripExtensions/v1): the route point is a
    /// stop announced on the way.
    /// </summary>
    [XmlType(Namespace = TripNamespace)]
    [XmlRoot("ViaPoint", Namespace = TripNamespace, IsNullable = false)]
    public class ViaPointExtension_t
    {
        public const string TripNamespace = "http://www.garmin.com/xmlschemas/TripExtensions/v1";
    }
}
