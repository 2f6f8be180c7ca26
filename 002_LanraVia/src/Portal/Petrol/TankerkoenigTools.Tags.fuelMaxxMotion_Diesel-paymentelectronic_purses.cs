/*
 * Holds one part of the nested Tags class: a flat set of public string auto-properties, one per
 * tag key, which Newtonsoft.Json can fill by matching JSON keys to property names. Numbers, yes/no
 * flags, dates and lists all stay as raw text, so callers must parse and check each value
 * themselves.
 */
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.GZip;

using System.Net.Http;

namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        /// <summary>
        /// See https://wiki.openstreetmap.org/wiki/Tag:amenity%3Dfuel
        /// </summary>
        public partial class Tags
        {
            /// <summary>
            /// The class is partial, so its tag properties may be spread over several files; the
            /// same property name declared in two parts would fail to compile.
            /// </summary>
            public string fuelMaxxMotion_Diesel { get; set; }

            public string fuelsuper { get; set; }

            /// <summary>
            /// Kept as text rather than a number, so values with units or words are stored as
            /// given; code that compares heights must parse them and cope with failures.
            /// </summary>
            public string maxheight { get; set; }

            public string paymentgirocard { get; set; }

            public string paymentmaestro { get; set; }

            public string paymentothers { get; set; }

            public string paymentv_pay { get; set; }

            public string paymentzg_raiffeisen { get; set; }

            public string foot { get; set; }

            public string self_service { get; set; }

            public string fuelothers { get; set; }

            public string paymentcoins { get; set; }

            public string paymentnotes { get; set; }

            public string contactfax { get; set; }

            public string atm { get; set; }

            public string atmoperator { get; set; }

            public string contactpostcode { get; set; }

            public string address { get; set; }

            public string is_in { get; set; }

            public string postal_code { get; set; }

            public string vending { get; set; }

            public string vending_machine { get; set; }

            public string contactcity { get; set; }

            public string addrdescription { get; set; }

            public string paymentroutex { get; set; }

            public string fueldieselclass2 { get; set; }

            public string fixme { get; set; }

            public string contactcountry { get; set; }

            public string contacthousenumber { get; set; }

            public string contactstreet { get; set; }

            public string network { get; set; }

            public string operatorwebsite { get; set; }

            public string operatorwikidata { get; set; }

            public string operatorwikipedia { get; set; }

            /// <summary>
            /// Payment tags each get their own property, so a new payment key needs a new property
            /// here or in another part before it can be read.
            /// </summary>
            public string paymentcards { get; set; }

            public string source_ref { get; set; }

            public string addrfull { get; set; }

            public string paymentesso_card { get; set; }

            public string paymenteuroshell { get; set; }

            public string paymentbancomat { get; set; }

            public string paymentcryptocurrencies { get; set; }

            public string paymentavia_ringcard { get; set; }

            public string paymentcredit_cards { get; set; }

            public string car_wash { get; set; }

            public string deliverycovid19 { get; set; }

            public string opening_hourscovid19 { get; set; }

            public string paymentdebit_cards { get; set; }

            public string service { get; set; }

            public string takeawaycovid19 { get; set; }

            public string paymentbft_card { get; set; }

            public string paymentcontactless { get; set; }

            public string fueladbluecanister { get; set; }

            public string fuele5 { get; set; }

            public string branch { get; set; }

            public string fuelelectricity { get; set; }

            public string old_name { get; set; }

            /// <summary>
            /// The name ref is a C# keyword, so this property carries a leading underscore; by
            /// default, Newtonsoft.Json binds it to a JSON key spelled _ref, not ref.
            /// </summary>
            public string _ref { get; set; }

            /// <summary>
            /// No date parsing happens here, so partial or free-form dates are kept exactly as
            /// received.
            /// </summary>
            public string start_date { get; set; }

            public string paymentaccount_cards { get; set; }

            public string car_repair { get; set; }

            public string snack { get; set; }

            public string vehicle_inspection { get; set; }

            public string fuelpropane { get; set; }

            /// <summary>
            /// Like the other properties here, it has no validation, so any string, including an
            /// empty one, is accepted and stored.
            /// </summary>
            public string paymentelectronic_purses { get; set; }
        }
    }
}
