/*
 * Maps waypoint symbols between three forms: the style string stored on a mark (a resource name),
 * a display name, and a short numeric id. SymbolSet holds the lookups, and each of them scans the
 * Symbols property, so a subclass only supplies its list, name and resource prefix.
 * StandardSymbolSet uses a fixed table. The OSM sets build theirs on first use from the assembly's
 * embedded resource names and number the entries in sorted order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using LanraVia.Geo;
using EnumsConsts = LanraVia.Db.EnumsConsts;

namespace LanraVia.Db.Style
{
	class OsmSymbolSet : SymbolSet
	{
		/// <summary>
		/// Filled lazily by Create. Entries are only appended, and Create runs only while the list
		/// is empty, so ids stay unique.
		/// </summary>
		private List<Symbol> _symbols = new List<Symbol>();

		private readonly EnumsConsts.eDatatypes
			_suitableFor = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;

		public override EnumsConsts.eDatatypes SuitableForDatatypes => _suitableFor;

		public override List<Symbol> Symbols
		{
			get
			{
				// If no embedded resource matches, the list stays empty and the scan repeats on
				// every read.
				if (_symbols.Count==0)
				{
					Create();
				}
				return _symbols;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Create()
		{
			// Sorting fixes the order, and so the ids, for a given set of resource names. The
			// ResourceId filter, such as "square.big.", keeps the filled and classic sets apart.
			var resources = GetType().GetTypeInfo().Assembly.GetManifestResourceNames().Where(n => n.Contains(ResourceId)).OrderBy(n => n);
			foreach (var pngname in resources)
			{
				// Each matching name needs at least eight dot-separated parts, or indexing throws.
				// For p0.p1.p2.p3.p4.p5.p6.p7.png the resource becomes p4.p5.p6.p7 and the display
				// name is built from p6 and p7.
				var pngp = pngname.Split('.');
				var n = pngp[6].ToProperCase() + " " + pngp[7].ToProperCase();
				var r = string.Join(".", new[] { pngp[4], pngp[5], pngp[6], pngp[7] });
				// Each OSM symbol's id is its place in the list, so MarkstyleToId and
				// IdToMarkstyle convert back to the same entry.
				var s = new Symbol((short)_symbols.Count, n, r);
				_symbols.Add(s);
			}
		}
	}

	class OsmSquareBigSymbolSet : OsmSymbolSet
	{
		private readonly string _name = "OSM filled";

		public override string Name => _name;

		private readonly string _resourceId = "square.big.";

		public override string ResourceId => _resourceId;
	}

	class OsmClassicBigSymbolSet : OsmSymbolSet
	{
		private readonly string _name = "OSM classic";

		public override string Name => _name;

		private readonly string _resourceId = "classic.big.";

		public override string ResourceId => _resourceId;
	}

	class StandardSymbolSet : SymbolSet
	{
		private readonly string _name = "Standard";

		public override string Name => _name;

		private readonly string _resourceId = "g16a_";

		public override string ResourceId => _resourceId;

		private readonly EnumsConsts.eDatatypes _suitableFor = EnumsConsts.eDatatypes.Waypoint | EnumsConsts.eDatatypes.RouteWP;

		/// <summary>
		/// Display names are padded here and trimmed by the Symbol constructor. Ids 2 and 3 share
		/// the resource g16a_arrow2, so MarkstyleToId maps that resource back to 2.
		/// </summary>
		private readonly List<Symbol> _symbols = new List<Symbol>()
		{
			new Symbol(0, "Airport       ","g16a_airport"),
			new Symbol(1, "Anchor        ","g16a_anchor"),
			new Symbol(2, "Arrow2        ","g16a_arrow2"),
			new Symbol(3, "Arrow64       ","g16a_arrow2"),
			new Symbol(4, "Bank          ","g16a_bank"),
			new Symbol(5, "Bar           ","g16a_bar"),
			new Symbol(6, "Beach         ","g16a_beach"),
			new Symbol(7, "Bridge        ","g16a_bridge"),
			new Symbol(8, "Building      ","g16a_building"),
			new Symbol(9, "Campground    ","g16a_campground"),
			new Symbol(10, "Cemetery      ","g16a_cemetery"),
			new Symbol(11, "Church        ","g16a_church"),
			new Symbol(12, "Circle        ","g16a_circle"),
			new Symbol(13, "Fishingarea   ","g16a_fishingarea"),
			new Symbol(14, "Flag          ","g16a_flag"),
			new Symbol(15, "Fuel          ","g16a_fuel"),
			new Symbol(16, "Geocache      ","g16a_geocache"),
			new Symbol(17, "Geocachefound ","g16a_geocachefound"),
			new Symbol(18, "Lodging       ","g16a_lodging"),
			new Symbol(19, "Movietheater  ","g16a_movietheater"),
			new Symbol(20, "Parking       ","g16a_parking"),
			new Symbol(21, "Residence     ","g16a_residence"),
			new Symbol(22, "Restaurant    ","g16a_restaurant"),
			new Symbol(23, "Shipwreck     ","g16a_shipwreck"),
			new Symbol(24, "Shopping      ","g16a_shopping"),
			new Symbol(25, "Skull         ","g16a_skull"),
			new Symbol(26, "Square        ","g16a_square"),
			new Symbol(27, "Stadium       ","g16a_stadium"),
			new Symbol(28, "Tower         ","g16a_tower"),
			new Symbol(29, "Tunnel        ","g16a_tunnel"),
			new Symbol(30, "Zoo           ","g16a_zoo"),
			new Symbol(31, "Default Way", "osm16_way"),
			new Symbol(32, "Default Node","osm16_node"),
			new Symbol(33, "TF Hotel","TF_Icon_22px"),
			new Symbol(34, "Flag, green","fahne_gruen"),
			new Symbol(35, "Flag, blue","fahne_blau"),
			new Symbol(36, "Flag, dest","fahne_ziel")
		};

		public override EnumsConsts.eDatatypes SuitableForDatatypes => _suitableFor;

		public override List<Symbol> Symbols => _symbols;
	}

	public class Symbol
	{
		public short Id { get; set; }
		public string Name { get; set; }
		public string Resource { get; set; }
		public string AltName1 { get; set; }
		public string AltName2 { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Symbol(short id, string name, string resource = "", string alternativenme1 = "", string alternativenme2 = "")
		{
			Id = id;
			// Trimming removes the padding used in the standard table; a null name throws here.
			Name = name.Trim();
			Resource = resource;
			AltName1 = alternativenme1;
			AltName2 = alternativenme2;
		}

		/// <summary>
		/// Tests the resource, then the two alternative names, then the display name, and last a
		/// path form of the style string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Match_00(Symbol symbol, string markstyle_symbol)
		{
			if (string.IsNullOrEmpty(symbol?.Resource) || string.IsNullOrEmpty(markstyle_symbol))
			{
				return false;
			}
			if (symbol.Resource.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.AltName1.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.AltName2.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.Name.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			// Example: icons/g16a_bar.png contains g16a_bar and its file name without extension is
			// g16a_bar, so it matches. icons/g16a_barx.png contains it too but yields g16a_barx
			// and fails. String.Contains compares ordinally, so this step runs only when the
			// resource appears with the same case.
			if (markstyle_symbol.Contains(symbol.Resource))
			{
				var filenamenospath = Path.GetFileNameWithoutExtension(markstyle_symbol);
				return symbol.Resource.EqualCaseInvariant(filenamenospath);
			}
			return false;
		}
	}

	public class SymbolSet
	{
		private readonly string _resourceId;

		public virtual string ResourceId => _resourceId;

		private readonly string _name;

		public virtual string Name => _name;

		private readonly EnumsConsts.eDatatypes _suitableFor;
		public virtual EnumsConsts.eDatatypes SuitableForDatatypes => _suitableFor;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Refresh()
		{

		}

		private readonly List<Symbol> _symbols;

		public virtual List<Symbol> Symbols => _symbols;

		private readonly bool _hasOptions = false;
		public virtual bool HasOptions => _hasOptions;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public short MarkstyleToId(string symbol)
		{
			// Only the resource is compared here, unlike the name lookups, which also accept
			// alternative and display names.
			var s = Symbols.Find(s => s.Resource.EqualCaseInvariant(symbol));
			if (s != null)
			{
				return s.Id;
			}
			// An unmatched style falls back to id 36, which in StandardSymbolSet is its last
			// entry. In an OSM set it is the resource sorted 37th, if there is one; otherwise
			// IdToMarkstyle turns it into an empty style.
			return 36;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string IdToMarkstyle(short id)
		{
			// First match wins; an id that no symbol has gives an empty style.
			var s = Symbols.Find(s => s.Id==id);
			if (s != null)
			{
				return s.Resource;
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string MarkstyleToName(string symbol)
		{
			if (string.IsNullOrEmpty(symbol))
			{
				return string.Empty;
			}
			var s = Symbols.Find(s => MatchWithSymbol(s, symbol));
			if (s != null)
			{
				return s.Name;
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string NameToMarkstyle(string name)
		{
			// There is no empty check here, but the result is still empty for empty input, because
			// MatchWithSymbol rejects empty strings.
			var s = Symbols.Find(s => MatchWithSymbol(s, name));
			if (s != null)
			{
				return s.Resource;
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Waypoint> ToWps()
		{
			// Deferred: waypoints are created each time the sequence is enumerated, and for an OSM
			// set reading Symbols can trigger the resource scan.
			return Symbols.Select(s => new Waypoint
				{
					Name = s.Name,
					Symbol = s.Resource,
					Size1 = 100
				}
			);
		}

		/// <summary>
		/// Runs the same tests as Symbol.Match_00. MarkstyleToName and NameToMarkstyle both go
		/// through this virtual method, so an override changes both lookups.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool MatchWithSymbol(Symbol symbol, string markstyle_symbol)
		{
			if (string.IsNullOrEmpty(symbol?.Resource) || string.IsNullOrEmpty(markstyle_symbol))
			{
				return false;
			}
			if (symbol.Resource.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.AltName1.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.AltName2.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (symbol.Name.EqualCaseInvariant(markstyle_symbol))
			{
				return true;
			}
			if (markstyle_symbol.Contains(symbol.Resource))
			{
				var filenamenospath = Path.GetFileNameWithoutExtension(markstyle_symbol);
				return symbol.Resource.EqualCaseInvariant(filenamenospath);
			}
			return false;
		}
	}
}
