using System.Xml.Serialization;

namespace LanraVia.Live.Xml
{
	/// <summary>
	/// Root of the KML feed of a shared tracker map.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
	[XmlRoot(Namespace = "http://www.opengis.net/kml/2.2", IsNullable = false)]
	public class kml
	{
		public kmlDocument Document { get; set; }
	}
}
