/*
 * Declares read-write string auto-properties on the nested Tags class inside TankerkoenigTools,
 * with names grouped by prefixes such as payment, fuel, ref, contact and addr. None of them has
 * validation, conversion or an initializer, so each one holds exactly what was assigned, and a
 * property that is never set stays null.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Every property below stores its text as given, so an empty string and null remain
            /// different values.
            /// </summary>
            public string paymentcss { get; set; }
            public string paymenttotal_voucher_card { get; set; }
            public string fuelpremium_superplus { get; set; }
            public string fuelbioethanol { get; set; }
            /// <summary>
            /// Names keep their mixed casing as written, so any case-sensitive lookup by property
            /// name must match refFRSIREN exactly.
            /// </summary>
            public string refFRSIREN { get; set; }
            public string fuelAUS_32 { get; set; }
            public string icao { get; set; }
            public string paymentavia { get; set; }
            public string paymentromac_fuels { get; set; }
            public string paymentas24 { get; set; }
            public string paymentTanknetz_Deutschland { get; set; }
            public string paymentr_card { get; set; }
            public string fuelvpower_diesel { get; set; }
            public string fueloil { get; set; }
            public string refgls { get; set; }
            public string loc_name { get; set; }
            public string contactlinkedin { get; set; }
            public string contactyoutube { get; set; }
            public string fueleco_Diesel_B7 { get; set; }
            public string paymentsms { get; set; }
            public string addrfloor { get; set; }
            public string fuelhvo100 { get; set; }
            public string fuelmogas { get; set; }
            public string notecaclr { get; set; }
            /// <summary>
            /// Octane values are held as text rather than numbers, so comparing two of them
            /// compares characters and not numeric size.
            /// </summary>
            public string fueloctane_85 { get; set; }
            public string fueldiesel_tech { get; set; }
            public string refmtzs { get; set; }
            public string paymentefa_kundenkarte { get; set; }
            public string fuelnatural_gas { get; set; }
            public string paymenth2live_card { get; set; }
            public string paymentiq_card { get; set; }
            public string fueldiesel_G2 { get; set; }
            public string fuelother { get; set; }
            public string breakfast { get; set; }
            public string toiletsdisposal { get; set; }
            public string supervised { get; set; }
            public string paymentdankort { get; set; }
            public string fuelbiocng { get; set; }
            public string car { get; set; }
            /// <summary>
            /// Underscores and capitals in names such as fuelAVGAS_100LL are part of the identifier
            /// and are not split or normalized here.
            /// </summary>
            public string fuelAVGAS_100LL { get; set; }
            public string roofcolour { get; set; }
            public string roofshape { get; set; }
            public string fueldiesel_1 { get; set; }
            public string paymentagip_card { get; set; }
            public string paymentwire_transfer { get; set; }
            public string addrprovisionalnumber { get; set; }
            public string hgvparking { get; set; }
            public string paymentmolgroup_cards { get; set; }
            public string paymentflottenkarte { get; set; }
            public string reffuel { get; set; }
            public string fuelSuper_Petrol { get; set; }
            public string paymentSchillhorn_Touchbutton { get; set; }
            public string content { get; set; }
            /// <summary>
            /// A bare operator could not be used as a property name because operator is a C#
            /// keyword, so operator2 is an ordinary identifier.
            /// </summary>
            public string operator2 { get; set; }
            public string paymentprepaid_cards { get; set; }
            /// <summary>
            /// The height is a string, so no unit, range or numeric check applies to it here.
            /// </summary>
            public string min_height { get; set; }
            public string removedcontactwebsite { get; set; }
            public string fuelair { get; set; }
            public string fuelAviation { get; set; }
            public string paymentpost_finance { get; set; }
            public string refavia { get; set; }
            public string opening_hoursvending_machine { get; set; }
            public string paymentreka_card { get; set; }
            /// <summary>
            /// Like every property in this class, fueloctane_97 defaults to null until a caller
            /// assigns it.
            /// </summary>
            public string fueloctane_97 { get; set; }
        }
    }
}
