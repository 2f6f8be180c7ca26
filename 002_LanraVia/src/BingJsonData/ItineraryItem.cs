namespace BingJsonData
{
	/// <summary>
	/// One step of a route leg: the instruction at its maneuver point and the distance (km) and
	/// time (s) to the next one.
	/// </summary>
	public class ItineraryItem
	{
		public Instruction instruction { get; set;}
		public ManeuverPoint maneuverPoint { get; set;}
		public double travelDistance { get; set;}
		public int travelDuration { get; set;}
	}
}
