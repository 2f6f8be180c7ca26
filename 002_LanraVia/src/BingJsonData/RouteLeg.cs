using System.Collections.Generic;

namespace BingJsonData
{
	/// <summary>
	/// The part of a route between two of its waypoints, with the steps to drive it.
	/// </summary>
	public class RouteLeg
	{
		public List<ItineraryItem> itineraryItems { get; set;}
	}
}
