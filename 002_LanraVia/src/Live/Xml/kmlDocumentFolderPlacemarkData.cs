using System.Xml.Serialization;

namespace LanraVia.Live.Xml
{
	/// <summary>
	/// One named field of a report, e.g. "Latitude" or "Time UTC".
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
	public class kmlDocumentFolderPlacemarkData
	{
		public string value { get; set; }

		[XmlAttribute]
		public string name { get; set; }
	}
}
