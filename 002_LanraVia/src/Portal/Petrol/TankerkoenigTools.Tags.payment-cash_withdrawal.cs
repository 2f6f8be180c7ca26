/*
 * Holds a flat set of named text values about a station, one string auto-property per entry, with
 * no logic, validation or conversion of its own. Code that fills or reads a Tags object works with
 * each property on its own, so the properties can be set in any order. Any property that is never
 * assigned stays null.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Every property here is a plain string, so an absent entry reads as null rather than
            /// as an empty string or false, and callers must check for null before use.
            /// </summary>
            public string payment { get; set; }

            public string paymentapple_pay { get; set; }

            public string paymentgoogle_pay { get; set; }

            public string paymentlogpay { get; set; }

            public string paymentnovofleet { get; set; }

            public string baby_change { get; set; }

            public string cb_communication_shop { get; set; }

            public string charging_station { get; set; }

            public string copier { get; set; }

            public string fast_food { get; set; }

            public string restaurant { get; set; }

            public string sanitary_dump_station { get; set; }

            public string shower { get; set; }

            public string tv { get; set; }

            public string open_until { get; set; }

            /// <summary>
            /// These six properties share one prefix but are independent setters; nothing here
            /// keeps them consistent, so one can be set while the others stay null.
            /// </summary>
            public string TMCcid_58tabcd_1Class { get; set; }

            public string TMCcid_58tabcd_1Direction { get; set; }

            public string TMCcid_58tabcd_1LCLversion { get; set; }

            public string TMCcid_58tabcd_1LocationCode { get; set; }

            public string TMCcid_58tabcd_1NextLocationCode { get; set; }

            public string TMCcid_58tabcd_1PrevLocationCode { get; set; }

            public string fuelcetane_60 { get; set; }

            public string created_by { get; set; }

            public string fuelultimate_diesel { get; set; }

            public string compressed_airfee { get; set; }

            public string fuelgts_diesel { get; set; }

            public string mapping_status { get; set; }

            public string diethalal { get; set; }

            public string dietkosher { get; set; }

            /// <summary>
            /// Stored as text like the rest, so any yes/no meaning has to be interpreted by the
            /// reader of this object.
            /// </summary>
            public string currencyEUR { get; set; }

            public string parkinghgv { get; set; }

            public string paymentaral_cardkomfort { get; set; }

            public string fuelyes { get; set; }

            /// <summary>
            /// Despite the name, this is held as text; any numeric use requires the caller to parse
            /// it and handle a null or non-numeric value.
            /// </summary>
            public string level { get; set; }

            public string vacuum_cleanerfee { get; set; }

            public string vacuum_cleanerself_service { get; set; }

            public string fuelgas { get; set; }

            public string paymentavia_card { get; set; }

            public string paymentbp_plus { get; set; }

            public string paymentomv_card { get; set; }

            public string paymentwestfalen_service_card { get; set; }

            public string full_service { get; set; }

            public string paymentpostfinance_card { get; set; }

            public string paymentreka { get; set; }

            public string paymentvisa_electron { get; set; }

            public string fuelh70 { get; set; }

            public string notede { get; set; }

            public string addrhousename { get; set; }

            public string servicebicyclerepair { get; set; }

            public string notbrandwikidata { get; set; }

            public string car_service { get; set; }

            public string hgv { get; set; }

            public string diesel { get; set; }

            /// <summary>
            /// The value is kept exactly as assigned, with no unit handling or range check.
            /// </summary>
            public string fuelcngmaxheight { get; set; }

            public string fueloctane_95name { get; set; }

            public string fueloctane_98name { get; set; }

            public string paymentshell { get; set; }

            public string post_officeparcel_from { get; set; }

            public string post_officeparcel_pickup { get; set; }

            public string post_officeparcel_to { get; set; }

            public string paymentep_geldkarte { get; set; }

            public string paymentfuel_cards { get; set; }

            public string paymentprofi_card { get; set; }

            /// <summary>
            /// The same string pattern applies to this final property, with null when unset.
            /// </summary>
            public string cash_withdrawal { get; set; }
        }
    }
}
