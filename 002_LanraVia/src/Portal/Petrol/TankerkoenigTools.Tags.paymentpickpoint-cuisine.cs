/*
 * Holds a flat set of string properties on the nested Tags class, one per tag key, with no logic
 * of its own. Every member is an auto-property with a public getter and setter, so any code can
 * fill or overwrite a value. An unset tag reads as null rather than an empty string. Values stay
 * as raw text: nothing here parses, trims or checks them, so callers must convert and validate
 * them.
 */
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal.Petrol
{
    /// <summary>
    /// https://tankerkoenig.de/
    /// </summary>
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Each property below starts as null, so a reader should test for null before use,
            /// because an absent tag and an empty value are different states.
            /// </summary>
            public string paymentpickpoint { get; set; }
            public string alt_operator { get; set; }
            public string buildingpart { get; set; }
            public string indoor_seating { get; set; }
            public string stroller { get; set; }
            public string paymentraiwa { get; set; }
            public string buildingroof { get; set; }
            public string sourceroofshape { get; set; }
            public string tunnel { get; set; }
            public string paymenttelephone_cards { get; set; }
            public string buildingusagepl { get; set; }
            public string servicebicyclepump { get; set; }
            public string surface { get; set; }
            public string sourcebuilding { get; set; }
            public string bistro { get; set; }
            /// <summary>
            /// The three opening-hours values are separate strings, so one may be set while the
            /// others stay null, and none falls back to another.
            /// </summary>
            public string opening_hoursgarage { get; set; }
            public string opening_hourssales { get; set; }
            public string opening_hoursservice { get; set; }
            public string int_name { get; set; }
            public string notemapping_status { get; set; }
            public string contactyelp { get; set; }
            public string drinkbeer { get; set; }
            public string drinktea { get; set; }
            public string drinkwine { get; set; }
            public string franchise { get; set; }
            public string franchisewikidata { get; set; }
            /// <summary>
            /// The generator fields and power hold quantities as text, so a figure with a unit
            /// stays exactly as written and must be parsed before any arithmetic.
            /// </summary>
            public string generatormethod { get; set; }
            public string generatoroutputelectricity { get; set; }
            public string generatorplace { get; set; }
            public string generatorsource { get; set; }
            public string power { get; set; }
            public string refEEG { get; set; }
            public string paymentfillibri { get; set; }
            public string paymentrydpay { get; set; }
            public string imagelicense { get; set; }
            public string imagelicensewikidata { get; set; }
            public string paymentstar_flottenkarte { get; set; }
            public string paymentstar_gutscheinkarte { get; set; }
            public string refGLS { get; set; }
            public string disusedoperator { get; set; }
            public string attended { get; set; }
            public string location { get; set; }
            /// <summary>
            /// C# names are case-sensitive, so LPG, refEEG and the mixed-case payment names must be
            /// matched exactly when code refers to them.
            /// </summary>
            public string LPG { get; set; }
            public string fuelpremium_diesel { get; set; }
            public string paymentedenred_ticket { get; set; }
            public string paymentf_and_f_card { get; set; }
            public string addrinclusion { get; set; }
            public string sourcegeometrydate { get; set; }
            public string fuelgtd { get; set; }
            public string fueloctane_95_VPower { get; set; }
            public string sourcead { get; set; }
            public string addrcityhsb { get; set; }
            public string paymentMercedesServiceCard { get; set; }
            public string addrsubdistrict { get; set; }
            public string boduble { get; set; }
            public string refshell { get; set; }
            public string changing_tablelocation { get; set; }
            public string refaral { get; set; }
            public string contactwebsite_description { get; set; }
            public string demolishedbuilding { get; set; }
            public string fueldieselname { get; set; }
            public string buildingtype { get; set; }
            public string office { get; set; }
            /// <summary>
            /// A new tag is added as another string property with its own distinct name, because
            /// two members with the same name in one class do not compile.
            /// </summary>
            public string cuisine { get; set; }
        }
    }
}
