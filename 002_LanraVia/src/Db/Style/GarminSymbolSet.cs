/*
 * A symbol set named "Garmin", offered only for waypoints and route points, whose list pairs each
 * Garmin symbol name with a g16a symbol key; SymbolSet callers read the name, suitable data kinds
 * and list through the overrides.
 */
using System.Collections.Generic;

namespace LanraVia.Db.Style
{
	/// <summary>
	/// The symbol names Garmin devices and their GPX files write (&lt;sym&gt;), each on the standard
	/// symbol of that kind; the standard name matches as well.
	/// </summary>
	class GarminSymbolSet : SymbolSet
	{
		private readonly string _name = "Garmin";

		public override string Name => _name;

		/// <summary>
		/// The flags are combined with bitwise OR, so the set suits both Waypoint and RouteWP and
		/// no other kind.
		/// </summary>
		private readonly EnumsConsts.eDatatypes _suitableFor = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;

		public override EnumsConsts.eDatatypes SuitableForDatatypes => _suitableFor;

		/// <summary>
		/// Entries are numbered 0 to 28. A fourth name is given only where the Garmin name differs
		/// from the key's short form, e.g. "Gas Station" with g16a_fuel gets "Fuel".
		/// </summary>
		private readonly List<Symbol> _symbols = new List<Symbol>()
		{
			new Symbol(0, "Airport", "g16a_airport"),
			new Symbol(1, "Anchor", "g16a_anchor"),
			new Symbol(2, "Bank", "g16a_bank"),
			new Symbol(3, "Bar", "g16a_bar"),
			new Symbol(4, "Beach", "g16a_beach"),
			new Symbol(5, "Bridge", "g16a_bridge"),
			new Symbol(6, "Building", "g16a_building"),
			new Symbol(7, "Campground", "g16a_campground"),
			new Symbol(8, "Cemetery", "g16a_cemetery"),
			new Symbol(9, "Church", "g16a_church"),
			new Symbol(10, "Circle with X", "g16a_circle", "Circle"),
			new Symbol(11, "Fishing Area", "g16a_fishingarea", "Fishingarea"),
			new Symbol(12, "Flag, Blue", "g16a_flag", "Flag"),
			new Symbol(13, "Gas Station", "g16a_fuel", "Fuel"),
			new Symbol(14, "Geocache", "g16a_geocache"),
			new Symbol(15, "Geocache Found", "g16a_geocachefound", "Geocachefound"),
			new Symbol(16, "Lodging", "g16a_lodging"),
			new Symbol(17, "Movie Theater", "g16a_movietheater", "Movietheater"),
			new Symbol(18, "Parking Area", "g16a_parking", "Parking"),
			new Symbol(19, "Residence", "g16a_residence"),
			new Symbol(20, "Restaurant", "g16a_restaurant"),
			new Symbol(21, "Shipwreck", "g16a_shipwreck"),
			new Symbol(22, "Shopping Center", "g16a_shopping", "Shopping"),
			new Symbol(23, "Skull and Crossbones", "g16a_skull", "Skull"),
			new Symbol(24, "Square, Blue", "g16a_square", "Square"),
			new Symbol(25, "Stadium", "g16a_stadium"),
			new Symbol(26, "Tall Tower", "g16a_tower", "Tower"),
			new Symbol(27, "Tunnel", "g16a_tunnel"),
			new Symbol(28, "Zoo", "g16a_zoo")
		};

		/// <summary>
		/// Each call returns this same list instance, so a change made through it is seen by every
		/// later reader.
		/// </summary>
		public override List<Symbol> Symbols => _symbols;
	}
}
