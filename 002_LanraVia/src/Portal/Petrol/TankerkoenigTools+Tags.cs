/*
 * Holds a flat set of free-form attributes for one record as string get/set auto-properties on the
 * nested Tags class inside TankerkoenigTools. The class has no logic: whatever fills it writes raw
 * text, for example a Newtonsoft.Json deserializer matching keys to property names, and readers
 * get that text back unchanged. Because Tags is partial, other declarations of it can add
 * properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Checksum;
using Proj4CSharp;
using System.Runtime.CompilerServices;

namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Every property defaults to null until assigned, so a record without an attribute
            /// leaves it null and readers must check before use.
            /// </summary>
            public string emergency { get; set; }
            public string fire_hydrantdiameter { get; set; }
            public string fire_hydrantposition { get; set; }
            public string fire_hydranttype { get; set; }
            public string last_check { get; set; }
            public string fueldiesel_B { get; set; }
            public string repair { get; set; }
            public string traffic_sign { get; set; }
            public string toll_point { get; set; }
            public string cafe { get; set; }
            public string refmtsk { get; set; }
            public string strapline { get; set; }
            /// <summary>
            /// check_datecurrencyXBT and currencyXBT are independent; setting one neither sets nor
            /// validates the other.
            /// </summary>
            public string check_datecurrencyXBT { get; set; }
            public string currencyXBT { get; set; }
            public string paymentlightning { get; set; }
            public string paymentlightning_contactless { get; set; }
            public string paymentonchain { get; set; }
            public string refTotalEnergies { get; set; }
            public string opening_hoursshop { get; set; }
            public string branden { get; set; }
            public string contacttwitter { get; set; }
            public string fuelvpower { get; set; }
            public string internet_accessssid { get; set; }
            public string paymente100 { get; set; }
            public string fuelsuper_unleaded { get; set; }
            public string addrstate { get; set; }
            public string aeroway { get; set; }
            public string biodiesel { get; set; }
            public string official_name { get; set; }
            public string tourism { get; set; }
            public string type { get; set; }
            public string country { get; set; }
            public string drinkcoffee { get; set; }
            public string namecs { get; set; }
            public string highway { get; set; }
            public string refruianaddr { get; set; }
            public string tax { get; set; }
            public string descriptionde { get; set; }
            public string craft { get; set; }
            public string addrlocality { get; set; }
            public string fuelheatingoil { get; set; }
            /// <summary>
            /// Amount-like values stay strings, so "20" remains text and any numeric comparison
            /// needs the caller to parse it and handle input that does not parse.
            /// </summary>
            public string cash_withdrawalmin_amount { get; set; }
            public string fueltaxfree_diesel { get; set; }
            public string facebook { get; set; }
            public string operatorshort { get; set; }
            public string operatortype { get; set; }
            public string fueloctane_95_e10 { get; set; }
            public string alt_name_1 { get; set; }
            /// <summary>
            /// Under Newtonsoft.Json's default binding a key differing only in case, such as "uid",
            /// still lands here via its case-insensitive fallback.
            /// </summary>
            public string UID { get; set; }
            public string notename { get; set; }
            public string paymentgift_card { get; set; }
            public string fuele10name { get; set; }
            public string sourcebrand { get; set; }
            public string fuelSuper_95 { get; set; }
            public string paymentip_multicard { get; set; }
            public string paymentstatoil_europecard { get; set; }
            public string fuelvpower_racing { get; set; }
            public string seamarkname { get; set; }
            public string toiletshandwashing { get; set; }
            /// <summary>
            /// fuelbenzin, fuelbenzine, fuelnafta and fuelpetrol are four separate slots; nothing
            /// here merges them, so a petrol check must read each.
            /// </summary>
            public string fuelbenzin { get; set; }
            public string fuelbenzine { get; set; }
            public string fuelnafta { get; set; }
            public string fuelpetrol { get; set; }
            public string voltage { get; set; }
            public string disusedwheelchair { get; set; }
        }
    }
}
