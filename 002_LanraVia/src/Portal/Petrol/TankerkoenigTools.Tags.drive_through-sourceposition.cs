/*
 * Holds a flat set of text values on the nested Tags class, one public string property per key,
 * each passing straight through to its own private field. Every getter returns its field as is and
 * every setter stores the incoming value as is, with no validation, trimming, conversion or change
 * notice, so null and empty strings go in and come out unchanged. Every accessor carries
 * MethodImplOptions.NoInlining, which stops the JIT from inlining it, so each read or write stays
 * a real call. The using directive serves only that attribute, and the properties share no state,
 * so they can be set in any order.
 */
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Petrol
{
	public partial class TankerkoenigTools
	{
		public partial class Tags
		{
			/// <summary>
			/// Text is kept verbatim, so a caller that needs a flag or a number from this value has
			/// to parse it itself; the getter only hands back the string it was last given.
			/// </summary>
			public string drive_through
			{
				// NoInlining keeps this getter a separate call even in optimized builds, so it
				// appears as its own frame in stack traces and profilers; without the attribute
				// the JIT could fold the read into the caller.
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dpz; }
				// The setter does nothing but the single field write, so assigning the same value
				// twice, or assigning null, leaves the object just as one plain assignment would.
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dpz = value; }
			}

			/// <summary>
			/// The name mixes upper and lower case, and member lookup by name, such as reflection
			/// with default binding flags, is case-sensitive, so code that finds this property by
			/// string must use this exact spelling.
			/// </summary>
			public string paymentEVFTankkarte
			{
				// Each read pays for a full call instead of a direct field load, a small cost per
				// access that grows when many properties are read in a loop.
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqa; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqa = value; }
			}

			public string goods
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqb; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqb = value; }
			}

			public string paymentcard_lokal
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqc; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqc = value; }
			}

			public string paymenteurotrafic
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqd; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqd = value; }
			}

			public string paymentmol
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqe; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqe = value; }
			}

			public string paymentprepaid_mobility
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqf; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqf = value; }
			}

			public string paymenttotal_club
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqg; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqg = value; }
			}

			public string paymenttotal_whash
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqh; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqh = value; }
			}

			/// <summary>
			/// Typed as string rather than Uri, so malformed or relative text is accepted without
			/// any parsing and no exception can come from assignment.
			/// </summary>
			public string url
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqi; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqi = value; }
			}

			public string paymentloyalty_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqj; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqj = value; }
			}

			/// <summary>
			/// Each source-prefixed property has its own field, so writing this one never touches
			/// sourceopening_hours or sourceposition.
			/// </summary>
			public string sourcename
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqk; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqk = value; }
			}

			public string namenl
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dql; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dql = value; }
			}

			/// <summary>
			/// The digits belong to the member name only; nothing here reads them as a number, and
			/// the stored value can be any string.
			/// </summary>
			public string fueldiesel_hvo_20
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqm; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqm = value; }
			}

			public string covered
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqn; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqn = value; }
			}

			/// <summary>
			/// Kept apart from url above: setting one never updates the other, so a caller that
			/// wants both filled must assign each.
			/// </summary>
			public string urllpg
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqo; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqo = value; }
			}

			public string wikipedia
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqp; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqp = value; }
			}

			public string paymentec
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqq; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqq = value; }
			}

			public string paymenteurowag
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqr; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqr = value; }
			}

			public string paymentticket_plus_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqs; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqs = value; }
			}

			public string opening_hourssigned
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqt; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqt = value; }
			}

			public string fueldiesel_extra
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqu; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqu = value; }
			}

			public string paymentfuel_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqv; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqv = value; }
			}

			public string paymentmobile_phone
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqw; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqw = value; }
			}

			public string self_checkout
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqx; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqx = value; }
			}

			public string paymenttankpool24
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqy; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqy = value; }
			}

			public string servicevehicletyres
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dqz; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dqz = value; }
			}

			/// <summary>
			/// Typed as string rather than a date type, so any text is accepted and comparing two
			/// values orders them as text, not by time; for example "10" sorts before "9" because
			/// '1' comes before '9', so callers must parse before ordering.
			/// </summary>
			public string last_checked
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dra; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dra = value; }
			}

			/// <summary>
			/// No default is applied here: reading before any assignment returns whatever the field
			/// holds, and the getter never substitutes a fallback.
			/// </summary>
			public string owner
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drb; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drb = value; }
			}

			public string sourceopening_hours
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drc; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drc = value; }
			}

			public string paymentfleet_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drd; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drd = value; }
			}

			/// <summary>
			/// Separate from paymentticket_plus_card above; each has its own field, so code that
			/// fills one leaves the other as it was.
			/// </summary>
			public string paymentticket_plus
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drf; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drf = value; }
			}

			public string servicevehiclecar_wash
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drg; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drg = value; }
			}

			public string supermarket
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drh; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drh = value; }
			}

			public string paymentraiffeisen_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dri; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dri = value; }
			}

			public string fuelsupreme
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drj; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drj = value; }
			}

			/// <summary>
			/// Another mixed-case name, so lookups by string need this exact casing, as with
			/// paymentEVFTankkarte.
			/// </summary>
			public string fuelHGV_yes
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drk; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drk = value; }
			}

			public string suburb
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drl; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drl = value; }
			}

			/// <summary>
			/// Unrelated to rent further down; the shared prefix links no state, and each keeps its
			/// own value.
			/// </summary>
			public string rentlpg_bottles
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drm; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drm = value; }
			}

			public string currencyothers
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drn; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drn = value; }
			}

			public string fuelkerosene
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dro; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dro = value; }
			}

			public string paymentcredit_cardsconditional
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drp; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drp = value; }
			}

			public string seamarkinformation
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drq; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drq = value; }
			}

			public string paymentdiscover_card
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drr; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drr = value; }
			}

			public string paymentjcb
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drs; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drs = value; }
			}

			/// <summary>
			/// The three toilets properties are independent, so setting one neither implies nor
			/// clears the other two.
			/// </summary>
			public string toiletsaccess
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drt; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drt = value; }
			}

			public string toiletsfee
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dru; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dru = value; }
			}

			public string toiletssupervised
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drv; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drv = value; }
			}

			public string waterway
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drw; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drw = value; }
			}

			public string fuelcgh2_700
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drx; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drx = value; }
			}

			/// <summary>
			/// No normalization happens on write, so " x" and "x" are stored and returned as
			/// different values, and comparisons by callers see the difference.
			/// </summary>
			public string paymentbankaxess
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dry; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dry = value; }
			}

			public string ft_link
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return drz; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { drz = value; }
			}

			public string old_brand
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsa; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsa = value; }
			}

			public string wheelchairaccess
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsb; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsb = value; }
			}

			public string paymentlomo
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsc; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsc = value; }
			}

			public string internet_accessdescription
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsd; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsd = value; }
			}

			public string paymentbebeco
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dse; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dse = value; }
			}

			/// <summary>
			/// Like every property here, the getter and setter are each marked NoInlining, so
			/// adding a new property in the same style means repeating the attribute on both
			/// accessors.
			/// </summary>
			public string fuelb7
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsf; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsf = value; }
			}

			public string boat
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsg; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsg = value; }
			}

			public string motor_vehicle
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsh; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsh = value; }
			}

			public string safetymaskcovid19
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsi; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsi = value; }
			}

			/// <summary>
			/// Independent of rentlpg_bottles; writing one leaves the other unchanged.
			/// </summary>
			public string rent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsj; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsj = value; }
			}

			public string paymenteni
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsk; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsk = value; }
			}

			/// <summary>
			/// Both accessors are public and take no lock, so any holder of a Tags instance can
			/// overwrite this value, and with concurrent writers the last write wins.
			/// </summary>
			public string sourceposition
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return dsl; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { dsl = value; }
			}
		}
	}
}
