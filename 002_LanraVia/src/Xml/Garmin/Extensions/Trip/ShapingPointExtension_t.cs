using System.Xml.Serialization;

namespace LanraVia.Xml.Garmin.Extensions.Trip
{
    /// <summary>
    /// The ShapingPoint element of Garmin's trip extensions (TripExtensions/v1): the route point
    /// only shapes the route and is not announced.
    /// </summary>
    [XmlType(Namespace = ViaPointExtension_t.TripNamespace)]
    [XmlRoot("ShapingPoint", Namespace = ViaPointExtension_t.TripNamespace, IsNullable = false)]
    public class ShapingPointExtension_t
    {
    }
}
