/*
 * Holds a flat set of text-valued tags as public read-write string properties, with no logic,
 * validation or defaults, so each property stays null until something assigns it. Values go in and
 * come out exactly as given; any interpretation of them is left to the code that reads them.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Numeric-looking values such as this one are kept as strings, so any unit text,
            /// spacing or empty value is stored unchanged and readers must parse it themselves
            /// before doing arithmetic.
            /// </summary>
            public string amperage { get; set; }
            public string authenticationnone { get; set; }
            public string socketchademo { get; set; }
            public string sockettype2 { get; set; }
            public string paymenthectronic { get; set; }
            public string parking { get; set; }
            public string buildinglevels { get; set; }
            public string refbuilding { get; set; }
            /// <summary>
            /// Stored as text like the other numeric-looking tags, so a value such as "95" is a
            /// string here and needs parsing before any numeric test.
            /// </summary>
            public string fueloctane { get; set; }
            public string full_name { get; set; }
            public string paymentrev_tankchip { get; set; }
            public string notepayment { get; set; }
            public string amenitytruck_stop { get; set; }
            public string reusable_packagingoffer { get; set; }
            public string reusable_packagingofferbrand { get; set; }
            /// <summary>
            /// Unlike most neighbours, this name capitalises its suffix; C# member names are
            /// case-sensitive, so code that refers to it must match that casing exactly.
            /// </summary>
            public string paymentHulshofpas { get; set; }
            public string paymentUeffing_creditcard { get; set; }
            public string paymentVissersoliepas { get; set; }
            public string operatordivision { get; set; }
            public string paymenttankpool_card { get; set; }
            public string picture { get; set; }
            public string paymentdiesel24 { get; set; }
            /// <summary>
            /// Held as raw text rather than a DateTime, so no format is enforced and two values
            /// compare only as strings.
            /// </summary>
            public string date { get; set; }
            public string airconditioned { get; set; }
            public string paymentpayback_app { get; set; }
            public string local_ref { get; set; }
            public string sourceoutline { get; set; }
            public string internet_accessoperator { get; set; }
            public string paymentsamsung_pay { get; set; }
            /// <summary>
            /// Both level bounds are strings, so an ordinal comparison ranks "10" before "9";
            /// convert them to numbers before comparing max_level with min_level.
            /// </summary>
            public string max_level { get; set; }
            public string min_level { get; set; }
            public string construction { get; set; }
            public string area { get; set; }
            public string food { get; set; }
            public string old_addrhousenumber { get; set; }
            public string old_addrstreet { get; set; }
            public string paymentgascom_card { get; set; }
            public string buildingmaterial { get; set; }
            public string historic { get; set; }
            public string fuelh35 { get; set; }
            public string landuse { get; set; }
            public string sourcegeometry { get; set; }
            public string bus { get; set; }
            public string minibus { get; set; }
            public string truck_wash { get; set; }
            public string buildingmin_level { get; set; }
            public string roofheight { get; set; }
            public string rooflevels { get; set; }
            public string nohousenumber { get; set; }
            public string roofmaterial { get; set; }
            public string drive_in { get; set; }
            public string roof { get; set; }
            public string buildingruiantype { get; set; }
            public string refruianbuilding { get; set; }
            public string buildinguse { get; set; }
            public string operatorlocal { get; set; }
            public string buildingcolour { get; set; }
            public string est_height { get; set; }
            public string buildinguseretail { get; set; }
            public string motorway_service { get; set; }
            public string noteref { get; set; }
            public string paymentaral_cardplus { get; set; }
            public string paymentwestfalen_servicecard { get; set; }
            public string kvl_hrotype { get; set; }
            /// <summary>
            /// Like every member here, this has a public setter, so any code holding a Tags
            /// instance can overwrite it.
            /// </summary>
            public string kvl_hrodesc { get; set; }
        }
    }
}
