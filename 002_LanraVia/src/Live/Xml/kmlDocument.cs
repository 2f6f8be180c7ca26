/*
 * The KML Document element: its name and the folder of tracker placemarks.
 */
using System.Xml.Serialization;

namespace LanraVia.Live.Xml
{
	[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
	public class kmlDocument
	{
		public string name { get; set; }

		public kmlDocumentFolder Folder { get; set; }
	}
}
