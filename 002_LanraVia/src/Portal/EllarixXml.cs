using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanraVia.Portal
{
	/// <summary>
	/// The answer of the tour database (EllaRix): its tours, each with where it starts and where
	/// its GPX can be downloaded.
	/// </summary>
	public class ellarix
	{
		[XmlArray("tracks"), XmlArrayItem("track")]
		public List<ellarixTrack> tracks { get; set; } = new List<ellarixTrack>();
	}

	public class ellarixTrack
	{
		public string title { get; set; }
		public string description { get; set; }
		public string tourMessage { get; set; }
		public string approxLength { get; set; }
		public string duration { get; set; }
		public double altitudeMinHeightM { get; set; }
		public double altitudeMaxHeightM { get; set; }
		public double altitudeDifferenceM { get; set; }
		public double startPointLat { get; set; }
		public double startPointLon { get; set; }
		public string fileId { get; set; }
		public string tourStatus { get; set; }
		public string downloadLink { get; set; }
		public string image { get; set; }
	}
}
