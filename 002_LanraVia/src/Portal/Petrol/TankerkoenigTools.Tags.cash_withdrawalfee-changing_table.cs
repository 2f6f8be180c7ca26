/*
 * Holds a flat set of optional text values as auto-implemented string properties on the nested
 * Tags class inside TankerkoenigTools. Nothing here parses, checks or converts them: each property
 * starts as null and keeps whatever string a caller or serializer assigns. When Newtonsoft.Json,
 * which the file imports, fills an instance, it binds each JSON object key to the property of the
 * same name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        #region
        public partial class Tags
        {
            /// <summary>
            /// With no attribute, the property name itself is the key Newtonsoft.Json looks for,
            /// matching case-insensitively if no exact match exists. A key that differs in anything
            /// but letter case, such as an added separator character, leaves the property null.
            /// </summary>
            public string cash_withdrawalfee { get; set; }
            public string cash_withdrawalpurchase_required { get; set; }
            public string cash_withdrawaltype { get; set; }
            public string paymentroadrunner { get; set; }
            public string fuelultimate_super { get; set; }
            public string namede { get; set; }
            public string drinkclubmate { get; set; }
            /// <summary>
            /// fuelH2 and fuelH2_700 are separate properties. Matching uses the whole name, so a
            /// key for one never fills the other.
            /// </summary>
            public string fuelH2 { get; set; }
            public string currencyCHF { get; set; }
            public string paymentpayback { get; set; }
            public string refcaclr { get; set; }
            public string fueloctane_100name { get; set; }
            public string wikimedia_commons { get; set; }
            public string at_bevaddr_date { get; set; }
            public string paymentnotesdenominations { get; set; }
            public string accesscovid19 { get; set; }
            public string disused { get; set; }
            public string motorcar { get; set; }
            public string access { get; set; }
            public string layer { get; set; }
            public string disusedname { get; set; }
            /// <summary>
            /// The value is stored as raw text with no date parsing, so its format is whatever the
            /// source supplied.
            /// </summary>
            public string opening_date { get; set; }
            public string paymentedenred_card { get; set; }
            public string kioskname { get; set; }
            public string paymentpaypal { get; set; }
            public string service_times { get; set; }
            public string wheelchairdescriptionde { get; set; }
            public string cash_withdrawalpurchase_minimum { get; set; }
            public string fuellng { get; set; }
            public string addrinterpolation { get; set; }
            public string fuel_CAT { get; set; }
            public string paymentmycard { get; set; }
            public string paymentgirogo { get; set; }
            public string fuelsvo { get; set; }
            public string sourceaddr { get; set; }
            public string fueldiscount { get; set; }
            public string fuel { get; set; }
            public string fueldiesel_plus { get; set; }
            public string fuelsuper_plus { get; set; }
            public string post_officeservice_providerwikidata { get; set; }
            public string refDeutschePost { get; set; }
            public string vignette_swiss { get; set; }
            public string opening_hourslastcheck { get; set; }
            public string wheelchairdescriptionen { get; set; }
            public string paymentvisa_debit { get; set; }
            public string namepl { get; set; }
            public string fuelH2_700 { get; set; }
            /// <summary>
            /// This is kept as a string rather than a number, so callers must parse it and handle
            /// null or non-numeric text themselves.
            /// </summary>
            public string ele { get; set; }
            public string nameuk { get; set; }
            public string web { get; set; }
            public string nameru { get; set; }
            public string post_officeopening_hours { get; set; }
            public string fuelsynergie_diesel { get; set; }
            public string opening_hoursatm { get; set; }
            public string disusedamenity { get; set; }
            public string dog { get; set; }
            public string paymentcheque { get; set; }
            public string opening_hoursurl { get; set; }
            public string paymentgiropay { get; set; }
            public string paymentlaser { get; set; }
            public string fuelHGV_biodiesel { get; set; }
            public string seamarksmall_craft_facilitycategory { get; set; }
            public string seamarktype { get; set; }
            /// <summary>
            /// A key absent from the input leaves its property null rather than empty, so readers
            /// should test for null before using any of these values.
            /// </summary>
            public string changing_table { get; set; }
        }
        #endregion

    }
}
