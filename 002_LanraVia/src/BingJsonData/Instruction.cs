/*
 * Holds a route step's instruction: its maneuver kind and text.
 */
namespace BingJsonData
{
	public class Instruction
	{
		public string maneuverType { get; set;}
		public string text { get; set;}
	}
}
