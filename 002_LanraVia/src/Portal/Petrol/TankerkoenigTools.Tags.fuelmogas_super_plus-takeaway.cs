/*
 * Holds a flat set of named text values for the nested Tags class inside TankerkoenigTools. Each
 * member is a private string field paired with a public property whose getter returns it and whose
 * setter replaces it, with no check or conversion. No field has an initializer, so every value
 * reads as null until a caller assigns it. Each accessor carries NoInlining, so reads and writes
 * stay real method calls. Tags is declared partial, so any member name added here must stay unique
 * across the whole type.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal.Petrol
{
	public partial class TankerkoenigTools
	{
		public partial class Tags
		{
			/// <summary>
			/// Backing store for fuelmogas_super_plus. It is reached only through its property,
			/// like every field here, so any change to how the value is read or written belongs in
			/// that getter or setter rather than at the call sites.
			/// </summary>
			private string _fuelmogas_super_plus;

			private string _recyclingcans;

			private string _paymentap_card;

			private string _button_operated;

			private string _descriptionen;

			private string _tendant;

			private string _constructionamenity;

			/// <summary>
			/// Holds the height as raw text, with no numeric type or unit. A caller who parses it
			/// must pick the culture: double.Parse("4,5", CultureInfo.InvariantCulture) yields 45,
			/// because the invariant culture reads the comma as a group separator, not a decimal
			/// mark.
			/// </summary>
			private string _height;

			private string _railway;

			private string _paymentep_avant;

			private string _paymentep_mep;

			private string _paymentep_minicash;

			private string _paymentep_minipay;

			private string _paymentep_monedero;

			private string _paymentep_monedero4b;

			private string _rev;

			private string _fueloctane_96;

			private string _fueloctane_99;

			private string _operatorpetrol;

			private string _refpaymentoperator;

			private string _toiletsopening_hours;

			private string _wall;

			private string _refbag;

			private string _fuelhvo20;

			private string _noteopening_hours;

			private string _fuelB7;

			private string _rental;

			private string _fuelavgas;

			private string _paymentamexco;

			private string _fuel100LL;

			private string _fuel91UL;

			private string _descriptionpayment;

			private string _website_1;

			private string _contactxing;

			private string _addrstreetsym_ul;

			private string _refHermes;

			private string _refaddr;

			private string _flickr;

			private string _paymenttankcard24;

			/// <summary>
			/// The capacity fields hold counts as strings too, so "2", "two" and "" are all
			/// accepted. Sorting them as strings with ordinal comparison puts "10" before "9",
			/// because '1' sorts before '9'. Numeric order needs parsing first.
			/// </summary>
			private string _capacityshower;

			private string _capacitysmoker_free;

			private string _capacitytruck;

			private string _contactsuburb;

			private string _paymentmotorway_dicount_card;

			private string _capacityrestaurant;

			private string _capacitytoilets;

			private string _playground;

			private string _paymentgcard;

			private string _paymentrcard;

			private string _capacitycharging_station;

			private string _sb_vacuum_cleaners;

			private string _steam_cleaner;

			private string _truck_oil_changes;

			private string _truck_repair;

			private string _tyres_service;

			private string _corporationvatin;

			private string _fuelexcellium_diesel;

			private string _paymentids;

			/// <summary>
			/// A text flag rather than a bool. Comparing it with == is ordinal and case-sensitive,
			/// so "Yes" does not equal "yes", and null equals neither. Callers that expect a fixed
			/// vocabulary have to normalise the value themselves.
			/// </summary>
			private string _fee;

			private string _water_point;

			private string _paymentavia_int_card;

			private string _paymenttamoil_card;

			private string _cake;

			private string _takeaway;

			/// <summary>
			/// The getter hands back the stored reference and the setter overwrites it. Because
			/// both accessors are marked NoInlining, the JIT emits a call for every access instead
			/// of folding the field read into the caller. That keeps each accessor as its own frame
			/// in stack traces and profiler output.
			/// </summary>
			public string fuelmogas_super_plus
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuelmogas_super_plus;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					// Assignment stores the value exactly as passed. Null, the empty string and
					// whitespace-only text are all kept unchanged, and a second assignment
					// silently replaces the first with no record of the earlier value.
					_fuelmogas_super_plus = value;
				}
			}
			public string recyclingcans
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _recyclingcans;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_recyclingcans = value;
				}
			}
			public string paymentap_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentap_card;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentap_card = value;
				}
			}
			public string button_operated
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _button_operated;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_button_operated = value;
				}
			}
			public string descriptionen
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _descriptionen;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_descriptionen = value;
				}
			}
			public string tendant
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _tendant;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_tendant = value;
				}
			}
			public string constructionamenity
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _constructionamenity;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_constructionamenity = value;
				}
			}
			/// <summary>
			/// Returns the stored text untouched, with no trimming or unit handling. If "3 m" was
			/// assigned, "3 m" comes back, and the caller must strip the unit before any numeric
			/// parse succeeds.
			/// </summary>
			public string height
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _height;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_height = value;
				}
			}
			public string railway
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _railway;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_railway = value;
				}
			}
			public string paymentep_avant
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_avant;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_avant = value;
				}
			}
			public string paymentep_mep
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_mep;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_mep = value;
				}
			}
			public string paymentep_minicash
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_minicash;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_minicash = value;
				}
			}
			public string paymentep_minipay
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_minipay;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_minipay = value;
				}
			}
			public string paymentep_monedero
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_monedero;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_monedero = value;
				}
			}
			public string paymentep_monedero4b
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentep_monedero4b;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentep_monedero4b = value;
				}
			}
			public string rev
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _rev;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_rev = value;
				}
			}
			/// <summary>
			/// Each variant gets its own property instead of one keyed lookup, so values are
			/// addressed by member name. Setting fueloctane_96 leaves fueloctane_99 as it was, and
			/// reading a variant that was never assigned gives null.
			/// </summary>
			public string fueloctane_96
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fueloctane_96;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fueloctane_96 = value;
				}
			}
			public string fueloctane_99
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fueloctane_99;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fueloctane_99 = value;
				}
			}
			public string operatorpetrol
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _operatorpetrol;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_operatorpetrol = value;
				}
			}
			public string refpaymentoperator
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _refpaymentoperator;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_refpaymentoperator = value;
				}
			}
			/// <summary>
			/// The whole schedule is held as one opaque string, and nothing here interprets it.
			/// Deciding whether a given moment falls inside the hours, or whether the text is well
			/// formed, is left entirely to whoever reads the property.
			/// </summary>
			public string toiletsopening_hours
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _toiletsopening_hours;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_toiletsopening_hours = value;
				}
			}
			public string wall
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _wall;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_wall = value;
				}
			}
			public string refbag
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _refbag;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_refbag = value;
				}
			}
			public string fuelhvo20
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuelhvo20;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuelhvo20 = value;
				}
			}
			public string noteopening_hours
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _noteopening_hours;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_noteopening_hours = value;
				}
			}
			public string fuelB7
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuelB7;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuelB7 = value;
				}
			}
			/// <summary>
			/// No locking is used anywhere in this class. A string reference write is atomic in
			/// .NET, so a concurrent reader sees either the old or the new value, never a torn one.
			/// Two concurrent writers simply race, and the last write wins.
			/// </summary>
			public string rental
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _rental;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_rental = value;
				}
			}
			public string fuelavgas
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuelavgas;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuelavgas = value;
				}
			}
			public string paymentamexco
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentamexco;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentamexco = value;
				}
			}
			/// <summary>
			/// Names such as fuel100LL and fuel91UL compile because the identifier starts with a
			/// letter. A new member whose name would begin with a digit needs a leading letter or
			/// underscore, as C# rejects identifiers that start with a number.
			/// </summary>
			public string fuel100LL
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuel100LL;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuel100LL = value;
				}
			}
			public string fuel91UL
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuel91UL;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuel91UL = value;
				}
			}
			public string descriptionpayment
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _descriptionpayment;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_descriptionpayment = value;
				}
			}
			/// <summary>
			/// No URI validation happens on either accessor. Passing the value to new Uri throws
			/// UriFormatException when the text has no scheme and cannot be read as an absolute
			/// URI, for example "example". Null makes the constructor throw ArgumentNullException.
			/// </summary>
			public string website_1
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _website_1;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_website_1 = value;
				}
			}
			public string contactxing
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _contactxing;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_contactxing = value;
				}
			}
			public string addrstreetsym_ul
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _addrstreetsym_ul;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_addrstreetsym_ul = value;
				}
			}
			public string refHermes
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _refHermes;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_refHermes = value;
				}
			}
			public string refaddr
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _refaddr;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_refaddr = value;
				}
			}
			public string flickr
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _flickr;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_flickr = value;
				}
			}
			public string paymenttankcard24
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymenttankcard24;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymenttankcard24 = value;
				}
			}
			public string capacityshower
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacityshower;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacityshower = value;
				}
			}
			public string capacitysmoker_free
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacitysmoker_free;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacitysmoker_free = value;
				}
			}
			/// <summary>
			/// Because the value is text, parsing it is the reader's job. int.Parse("") and
			/// int.Parse(null) both throw. int.TryParse returns false for either input and sets the
			/// out value to 0, which a caller can mistake for a real zero unless it checks the
			/// return value.
			/// </summary>
			public string capacitytruck
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacitytruck;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacitytruck = value;
				}
			}
			public string contactsuburb
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _contactsuburb;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_contactsuburb = value;
				}
			}
			public string paymentmotorway_dicount_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentmotorway_dicount_card;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentmotorway_dicount_card = value;
				}
			}
			public string capacityrestaurant
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacityrestaurant;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacityrestaurant = value;
				}
			}
			public string capacitytoilets
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacitytoilets;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacitytoilets = value;
				}
			}
			public string playground
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _playground;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_playground = value;
				}
			}
			public string paymentgcard
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentgcard;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentgcard = value;
				}
			}
			public string paymentrcard
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentrcard;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentrcard = value;
				}
			}
			public string capacitycharging_station
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _capacitycharging_station;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_capacitycharging_station = value;
				}
			}
			public string sb_vacuum_cleaners
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _sb_vacuum_cleaners;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_sb_vacuum_cleaners = value;
				}
			}
			public string steam_cleaner
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _steam_cleaner;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_steam_cleaner = value;
				}
			}
			public string truck_oil_changes
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _truck_oil_changes;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_truck_oil_changes = value;
				}
			}
			public string truck_repair
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _truck_repair;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_truck_repair = value;
				}
			}
			public string tyres_service
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _tyres_service;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_tyres_service = value;
				}
			}
			/// <summary>
			/// Kept as a string, so leading zeros and letters survive intact. "007" stays "007",
			/// whereas storing it in a numeric type would turn it into 7 and lose the original
			/// form.
			/// </summary>
			public string corporationvatin
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _corporationvatin;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_corporationvatin = value;
				}
			}
			public string fuelexcellium_diesel
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fuelexcellium_diesel;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fuelexcellium_diesel = value;
				}
			}
			public string paymentids
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentids;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentids = value;
				}
			}
			public string fee
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _fee;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_fee = value;
				}
			}
			/// <summary>
			/// No default of "no" is applied. An unassigned value is null, and a caller must tell
			/// null apart from an explicit negative value before treating absence as a "no".
			/// </summary>
			public string water_point
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _water_point;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_water_point = value;
				}
			}
			public string paymentavia_int_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymentavia_int_card;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymentavia_int_card = value;
				}
			}
			public string paymenttamoil_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _paymenttamoil_card;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_paymenttamoil_card = value;
				}
			}
			public string cake
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _cake;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_cake = value;
				}
			}
			/// <summary>
			/// Follows the same plain pass-through pattern as every other property here. A new
			/// member needs its own backing field, and it needs NoInlining placed on the getter and
			/// the setter separately, because the attribute applies per method rather than per
			/// property.
			/// </summary>
			public string takeaway
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return _takeaway;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					_takeaway = value;
				}
			}
		}
	}

}
