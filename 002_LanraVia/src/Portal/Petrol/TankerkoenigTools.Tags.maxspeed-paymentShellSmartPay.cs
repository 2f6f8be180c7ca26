/*
 * Declares plain data holders nested in TankerkoenigTools: Tags, a bag of string properties;
 * Center, a point with float latitude and longitude; and RootobjectTk, which wraps an array of
 * TankerkoenigTools.StationCsv. None of these types has constructors, logic or validation, so
 * callers fill and read every value directly through public auto-properties.
 */
using System.Net.Http;
using System.Net.Http.Headers;


namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Every property here is a string with no initializer, so any tag that is never
            /// assigned reads as null. Callers must check for null before use, and an empty string
            /// stays distinct from an absent value.
            /// </summary>
            public string maxspeed { get; set; }
            public string oneway { get; set; }
            public string sourcefax { get; set; }
            public string paymentas_24 { get; set; }
            public string paymenteuropean_partner_tank { get; set; }
            public string paymentvaro { get; set; }
            public string paymentccs { get; set; }
            public string cars { get; set; }
            public string trucks { get; set; }
            public string buildinglevelsunderground { get; set; }
            public string paymentCNG_karta { get; set; }
            public string fuelLH2pressure { get; set; }
            public string fuelbluesuper { get; set; }
            public string barrier { get; set; }
            public string park_ride { get; set; }
            public string military { get; set; }
            public string toilet { get; set; }
            public string amenityconstruction { get; set; }
            public string kartaview { get; set; }
            public string pressure { get; set; }
            public string operational_status { get; set; }
            public string high_pressure_washer { get; set; }
            public string post_officebrandwikipedia { get; set; }
            public string trailerrental { get; set; }
            public string paymentcrt { get; set; }
            public string paymentdts { get; set; }
            public string paymentept { get; set; }
            public string paymentlukoil { get; set; }
            public string paymentsalland { get; set; }
            public string paymentscheier_card { get; set; }
            public string public_transport { get; set; }
            public string train { get; set; }
            public string fuelcoal { get; set; }
            public string servicevehiclebrakes { get; set; }
            public string servicevehiclecar_repair { get; set; }
            public string servicevehiclediagnostics { get; set; }
            public string servicevehicleinspection { get; set; }
            public string servicevehiclemotor { get; set; }
            public string servicevehicleoil_change { get; set; }
            public string servicevehicleused_car_sales { get; set; }
            /// <summary>
            /// C# accepts non-ASCII letters in identifiers. Any code that matches these property
            /// names as text must use the exact characters, umlaut included.
            /// </summary>
            public string paymentböhm { get; set; }
            public string paymentconnected_fueling { get; set; }
            public string paymentedc { get; set; }
            public string paymentfischer_mineralöle { get; set; }
            public string paymentkuster_energy_card { get; set; }
            public string paymentmorgan_fuels { get; set; }
            public string paymentonturtle { get; set; }
            public string paymentsigmund_hoffmann { get; set; }
            public string paymentsmart_diesel { get; set; }
            public string paymentthe_fuel_company { get; set; }
            public string paymentunionpay { get; set; }
            public string paymentwittmannoil { get; set; }
            public string paymentwölfl { get; set; }
            public string fuelhcng { get; set; }
            public string paymentedecard { get; set; }
            public string drinkcoffeetogo { get; set; }
            public string paymentryd_pay { get; set; }
            public string site { get; set; }
            public string paymentShellSmartPay { get; set; }
        }


        /// <summary>
        /// Holds one coordinate pair with no range checks, so out-of-range values and the default
        /// of 0 pass through unchanged.
        /// </summary>
        public class Center
        {
            /// <summary>
            /// A float keeps about seven significant digits. Near 50 degrees, neighbouring values
            /// are 2^-18 apart (about 0.0000038 degrees), so finer input is rounded.
            /// </summary>
            public float lat { get; set; }
            public float lon { get; set; }
        }
        

     

        public class RootobjectTk
        {
            /// <summary>
            /// Starts out null and has a fixed length once assigned. Adding stations means
            /// assigning a new array rather than appending to this one.
            /// </summary>
            public TankerkoenigTools.StationCsv[] AllStations { get; set; }
        }

    }



}
