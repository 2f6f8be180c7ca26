namespace BingJsonData
{
	/// <summary>
	/// The place of a maneuver: coordinates are latitude, longitude.
	/// </summary>
	public class ManeuverPoint
	{
		public double[] coordinates { get; set;}
	}
}
