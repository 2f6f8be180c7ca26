using System.Xml.Serialization;

namespace LanraVia.Portal.Xml
{
	/// <summary>
	/// Answer of the tour database to a header search: the tours found.
	/// </summary>
	[XmlRoot("ellarix", IsNullable = false)]
	public class ellarix
	{
		[XmlArray("tracks")]
		[XmlArrayItem("track", IsNullable = false)]
		public ellarixTrack[] tracks { get; set; }
	}
}
