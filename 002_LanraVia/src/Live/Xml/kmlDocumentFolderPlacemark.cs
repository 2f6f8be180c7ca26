using System.Xml.Serialization;

namespace LanraVia.Live.Xml
{
	/// <summary>
	/// One report of the tracker; its fields are in ExtendedData.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://www.opengis.net/kml/2.2")]
	public class kmlDocumentFolderPlacemark
	{
		public string name { get; set; }

		[XmlArrayItem("Data", IsNullable = false)]
		public kmlDocumentFolderPlacemarkData[] ExtendedData { get; set; }
	}
}
