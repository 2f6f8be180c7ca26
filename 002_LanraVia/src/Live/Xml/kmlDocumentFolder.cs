/*
 * Folder of the KML document; each Placemark child element becomes one array entry.
 */
using System.Xml.Serialization;

namespace LanraVia.Live.Xml
{
	[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
	public class kmlDocumentFolder
	{
		public string name { get; set; }

		[XmlElement("Placemark")]
		public kmlDocumentFolderPlacemark[] Placemark { get; set; }
	}
}
