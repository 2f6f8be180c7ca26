/*
 * Declares a nested Tags type inside TankerkoenigTools whose members are all auto-implemented
 * string properties with public getters and setters, so it holds text values and has no behaviour
 * of its own. No property validates, converts or defaults its value, so each one stays null until
 * assigned and callers must handle both null and empty strings.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Height and level values are kept as text, so a caller that needs a number must parse
            /// them and handle text that does not parse. Nothing here rejects a value such as an
            /// empty string.
            /// </summary>
            public string buildingcullisheight { get; set; }
            public string buildinglevelsaboveground { get; set; }
            public string buildinglevelstop { get; set; }
            public string buildingheight { get; set; }
            public string paymentmastercard_contactless { get; set; }
            public string sellstobacco { get; set; }
            public string tobacco { get; set; }
            public string heritage { get; set; }
            public string paymentdk_pool { get; set; }
            public string paymenteurotoll { get; set; }
            public string fuelExcellium_98 { get; set; }
            public string nameetymologywikidata { get; set; }
            /// <summary>
            /// The double underscore is part of the identifier, so any lookup by member name must
            /// use it exactly as written.
            /// </summary>
            public string paymentWalther_Tank__Drive { get; set; }
            public string paymentaustrocard { get; set; }
            public string paymentqr_code { get; set; }
            public string paymentsmatrics { get; set; }
            public string fuelhgv { get; set; }
            public string wikipediaen { get; set; }
            public string fuelcgh2_350 { get; set; }
            public string paymentWieselburger_10er { get; set; }
            public string paymenteptcard { get; set; }
            public string operatorperson { get; set; }
            public string lpg_filler { get; set; }
            public string addrneighbourhood { get; set; }
            public string attendant { get; set; }
            public string opening_hoursattendant { get; set; }
            public string historic1990building { get; set; }
            public string addrlast_update { get; set; }
            public string refcorporationvatin { get; set; }
            public string descriptioncovid19 { get; set; }
            /// <summary>
            /// C# allows the non-ASCII letter in this identifier, and code that matches members by
            /// name must compare that character exactly.
            /// </summary>
            public string fuelHeizöl { get; set; }
            public string paymentroth_tankkarte { get; set; }
            public string buildingobm { get; set; }
            /// <summary>
            /// Counts held as strings compare by characters, not by value: ordinally, "10" sorts
            /// before "9" unless the text is parsed first.
            /// </summary>
            public string step_count { get; set; }
            public string brandparcel { get; set; }
            public string compressed_airbicycle { get; set; }
            public string parcel_mail_in { get; set; }
            public string surveillancezone { get; set; }
            public string sourcehousenumber { get; set; }
            public string fuelnumber { get; set; }
            public string paymenteaps { get; set; }
            /// <summary>
            /// Date-like values have no enforced format, so ordering or age checks need explicit
            /// parsing.
            /// </summary>
            public string checked_date { get; set; }
            public string contactemergency { get; set; }
            public string paymentina { get; set; }
            public string paymentstar_card { get; set; }
            public string buildingfireproof { get; set; }
            public string buildingtypepl { get; set; }
            public string buildingusepl { get; set; }
            public string paymentamex { get; set; }
            public string wasname { get; set; }
            public string opening_hourslpg { get; set; }
            public string operatortax { get; set; }
            public string buildingdisused { get; set; }
            public string fuelfuelsave_95 { get; set; }
            public string old_namenote { get; set; }
            public string constructionstart_date { get; set; }
            public string old_ref { get; set; }
            public string networkwebsite { get; set; }
            public string tmp { get; set; }
            public string generatortype { get; set; }
            public string toiletsposition { get; set; }
            public string fuelultimate { get; set; }
            public string paymenttoken { get; set; }
            /// <summary>
            /// This property is separate from paymenteurotoll, so setting one leaves the other
            /// unchanged.
            /// </summary>
            public string eurotoll { get; set; }
        }
    }
}
