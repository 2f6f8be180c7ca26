/*
 * Holds a flat set of optional text values in the nested TankerkoenigTools.Tags class, with one
 * public string auto-property per key. Nothing here checks, converts or links the values. Every
 * property starts as null and keeps whatever string a caller or serializer assigns. Each accessor
 * is marked MethodImplOptions.NoInlining, so every read and write stays a real method call that
 * the JIT will not fold into the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.CompilerServices;


namespace LanraVia.Portal.Petrol {
    public partial class TankerkoenigTools {

        public partial class Tags
        {
            /// <summary>
            /// MethodImplAttribute targets methods, so NoInlining goes on the get and set accessors
            /// one by one and not on the property. The value still lives in a hidden backing field,
            /// so the only differences from a plain auto-property are call cost and the frames that
            /// appear in stack traces and profilers.
            /// </summary>
            public string refnavads {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentpayback_pay {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentv_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// None of the properties carries a JsonProperty attribute. If Json.NET fills this
            /// class with default settings, each property binds to a JSON key with the same name,
            /// keys with no matching property are ignored, and absent keys leave the property null.
            /// </summary>
            public string sourcemetrics {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string fuel1_30 {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// Under default Json.NET binding, an exact name match is tried first and then a
            /// case-insensitive one. So a key spelled currencyczk would still land here, but a key
            /// spelled with a dash or colon would not.
            /// </summary>
            public string currencyCZK {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string sourceoperator {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string buildingflats {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentmaestro_contactless {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// refuid and uid are separate fields with separate storage, so assigning one never
            /// changes the other. Code that needs a single identifier has to choose or merge them
            /// itself.
            /// </summary>
            public string refuid {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string advertising {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentff_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string phone1 {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string rwetempcharging_stationplug {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string sourcedelivery_date {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentgreenline {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string information {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// Every property is typed string, including ones whose content may look numeric. A
            /// value such as "12.5" stays text here, and any caller that needs a number must parse
            /// it, taking care over the culture's decimal separator.
            /// </summary>
            public string sourceheight {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymenttanknetz {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string camping {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string capacity_smoker_free {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// The leading underscore is needed because event is a reserved C# keyword and cannot
            /// be a plain identifier. As a result, default Json.NET binding would look for a JSON
            /// key named _event, not event.
            /// </summary>
            public string _event {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string hotel {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string washers {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymenttnd_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string urlofficial {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentflota {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentvitay {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string fuellpgrefvatin {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string coffee {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// Presence is only expressed through null versus non-null. A property that was never
            /// assigned reads as null, so callers should check for null before using any value.
            /// </summary>
            public string noaddress {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string sourceaddress {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string addrold_street {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentnotesnote {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentvisacontactless {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentBIZNES {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentPORT1 {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentnavigator_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string reftamoil {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string sourcelocation {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// Neither uid nor refuid enforces uniqueness or format. Two Tags instances can hold
            /// the same string, and any text, including whitespace, is accepted.
            /// </summary>
            public string uid {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentblik {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentorlen_star_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string uir_adrADRESA_KOD {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string organisator {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string fuelshell_diesel_extra {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentgo {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentikano {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentikea_family_card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentsepa {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentrlw_tankcard {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// version is text, so ordinary string comparison is ordinal and not numeric. For
            /// example, string.CompareOrdinal("10", "9") is negative because '1' sorts before '9',
            /// even though ten is greater than nine.
            /// </summary>
            public string version {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// The mixed-case names here and in paymentBIZNES or paymentPORT1 are used exactly as
            /// spelled. Renaming any property changes the name that default serialization reads and
            /// writes.
            /// </summary>
            public string TankstellenNr {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string tennant {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentapplypay {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string namemk {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentArgos_Card {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentVan_den_Belt_tankpas {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// Like every other property, sourceoffset has no range or length limit. A very long
            /// string is stored as given.
            /// </summary>
            public string sourceoffset {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string addrsource {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentOPEN_DRIVEMIKROFLOTA {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentbp_komfort {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string notede_1 {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            public string paymentecard {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
            /// <summary>
            /// paymenttransponder behaves like every other payment-prefixed property: a single
            /// independent string with no link to the others. Setting several payment properties
            /// records several separate values, and nothing derives one from another.
            /// </summary>
            public string paymenttransponder {[MethodImpl(MethodImplOptions.NoInlining)]get;[MethodImpl(MethodImplOptions.NoInlining)]set;}
        }




    }
}
