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
		/// Offered for waypoints and route points, not for tracks; the values combine as flags.
		/// </summary>
		private readonly EnumsConsts.eDatatypes _suitableFor = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;

		public override EnumsConsts.eDatatypes SuitableForDatatypes => _suitableFor;

		/// <summary>
		/// The second value is the text of a GPX sym element and keeps Garmin's spelling, with its
		/// spaces, commas and capitals ("Flag, Blue").
		/// </summary>
		private readonly List<Symbol> _symbols = new List<Symbol>()
		{
			new Symbol(0, "Airport", "g16a_airport"),
			new Symbol(0, "Anchor", "g16a_anchor"),
			new Symbol(0, "Bank", "g16a_bank"),
			new Symbol(0, "Bar", "g16a_bar"),
			new Symbol(0, "Beach", "g16a_beach"),
			new Symbol(0, "Bridge", "g16a_bridge"),
			new Symbol(0, "Building", "g16a_building"),
			new Symbol(0, "Campground", "g16a_campground"),
			new Symbol(0, "Cemetery", "g16a_cemetery"),
			new Symbol(0, "Church", "g16a_church"),
			new Symbol(0, "Circle with X", "g16a_circle", "Circle"),
			new Symbol(0, "Fishing Area", "g16a_fishingarea", "Fishingarea"),
			new Symbol(0, "Flag, Blue", "g16a_flag", "Flag"),
			new Symbol(0, "Gas Station", "g16a_fuel", "Fuel"),
			new Symbol(0, "Geocache", "g16a_geocache"),
			new Symbol(0, "Geocache Found", "g16a_geocachefound", "Geocachefound"),
			new Symbol(0, "Lodging", "g16a_lodging"),
			new Symbol(0, "Movie Theater", "g16a_movietheater", "Movietheater"),
			new Symbol(0, "Parking Area", "g16a_parking", "Parking"),
			new Symbol(0, "Residence", "g16a_residence"),
			new Symbol(0, "Restaurant", "g16a_restaurant"),
			new Symbol(0, "Shipwreck", "g16a_shipwreck"),
			new Symbol(0, "Shopping Center", "g16a_shopping", "Shopping"),
			new Symbol(0, "Skull and Crossbones", "g16a_skull", "Skull"),
			new Symbol(0, "Square, Blue", "g16a_square", "Square"),
			new Symbol(0, "Stadium", "g16a_stadium"),
			new Symbol(0, "Tall Tower", "g16a_tower", "Tower"),
			new Symbol(0, "Tunnel", "g16a_tunnel"),
			new Symbol(0, "Zoo", "g16a_zoo")
		};

		/// <summary>
		/// The same list instance is returned on every call, so changing it changes the set for
		/// every user.
		/// </summary>
		public override List<Symbol> Symbols => _symbols;
	}
}
