namespace LanraVia.Portal.Xml
{
	/// <summary>
	/// One tour of a tour database answer. Empty numbers arrive as 0.
	/// </summary>
	public class ellarixTrack
	{
		public string fileId { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public string tourMessage { get; set; }
		public string approxLength { get; set; }
		public string duration { get; set; }
		/// <summary>
		/// "free", "premium" or "package".
		/// </summary>
		public string tourStatus { get; set; }
		public string downloadLink { get; set; }
		public string image { get; set; }
		public double startPointLat { get; set; }
		public double startPointLon { get; set; }
		public double altitudeMinHeightM { get; set; }
		public double altitudeMaxHeightM { get; set; }
		public double altitudeDifferenceM { get; set; }
	}
}
