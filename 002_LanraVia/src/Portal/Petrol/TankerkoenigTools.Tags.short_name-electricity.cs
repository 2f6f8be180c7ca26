/*
 * Holds a station's descriptive attributes as plain text in a nested Tags type, with one
 * read-write string property per attribute. Each property passes its value straight to and from
 * its own private field, so a read returns exactly what the last write stored, null and empty
 * strings included. Nothing is trimmed, parsed or checked. The fields run in sequence from dva
 * through dxl, and no two properties share one, so writing one attribute never changes another and
 * the order of writes does not matter.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// Getter and setter use the same field, so a round trip returns the very string
            /// instance that was assigned.
            /// </summary>
            public string short_name { get { return dva; } set { dva = value; } }
            /// <summary>
            /// Fuel availability is kept as text rather than a flag, so a value such as "yes", "no"
            /// or any other string is stored unchanged, and callers must do any comparison
            /// themselves.
            /// </summary>
            public string fuel95E10 { get { return dvb; } set { dvb = value; } }
            public string fuel98E5 { get { return dvc; } set { dvc = value; } }
            public string refDKcvrpnummer { get { return dvd; } set { dvd = value; } }
            public string indoor { get { return dve; } set { dve = value; } }
            public string post_officetype { get { return dvf; } set { dvf = value; } }
            public string paymentfleet_card_lokal { get { return dvg; } set { dvg = value; } }
            public string refshopnum { get { return dvh; } set { dvh = value; } }
            public string fuelavgas_100_ll { get { return dvi; } set { dvi = value; } }
            public string paymentcustomer_card { get { return dvj; } set { dvj = value; } }
            public string contactinstagram { get { return dvk; } set { dvk = value; } }
            public string phonemobile { get { return dvl; } set { dvl = value; } }
            public string wikidata { get { return dvm; } set { dvm = value; } }
            public string phonefreecall { get { return dvn; } set { dvn = value; } }
            /// <summary>
            /// An identifier held as a string keeps leading zeros and letters: assigning "007"
            /// reads back as "007", not 7.
            /// </summary>
            public string station_id { get { return dvo; } set { dvo = value; } }
            public string addrdistrict { get { return dvp; } set { dvp = value; } }
            public string cash_withdrawalcurrency { get { return dvq; } set { dvq = value; } }
            public string paymentvisa_contactless { get { return dvr; } set { dvr = value; } }
            public string pos { get { return dvs; } set { dvs = value; } }
            public string fueloctane_87 { get { return dvt; } set { dvt = value; } }
            public string paymentapp { get { return dvu; } set { dvu = value; } }
            public string paymentbaywa_card { get { return dvv; } set { dvv = value; } }
            public string refesso { get { return dvw; } set { dvw = value; } }
            public string paymentbp_card { get { return dvx; } set { dvx = value; } }
            public string paymentdiners_card { get { return dvy; } set { dvy = value; } }
            public string addrhousenumberold { get { return dvz; } set { dvz = value; } }
            public string addrstreetold { get { return dwa; } set { dwa = value; } }
            public string fuel2cycle_mix { get { return dwb; } set { dwb = value; } }
            public string namero { get { return dwc; } set { dwc = value; } }
            public string addrstreetnumber { get { return dwd; } set { dwd = value; } }
            public string paymentbitcoin { get { return dwe; } set { dwe = value; } }
            public string paymentdogecoin { get { return dwf; } set { dwf = value; } }
            public string paymentlitecoin { get { return dwg; } set { dwg = value; } }
            public string old_amenity { get { return dwh; } set { dwh = value; } }
            public string comment { get { return dwi; } set { dwi = value; } }
            public string sourcefuele85 { get { return dwj; } set { dwj = value; } }
            /// <summary>
            /// This value and electricity live in separate fields, so setting one leaves the other
            /// as it was.
            /// </summary>
            public string fuelelectric { get { return dwk; } set { dwk = value; } }
            public string snacks { get { return dwl; } set { dwl = value; } }
            public string odbl { get { return dwm; } set { dwm = value; } }
            /// <summary>
            /// A count stored as text: assigning "4" yields "4", and any arithmetic needs the
            /// caller to parse it first, which fails for text that is not a number.
            /// </summary>
            public string capacitytruck_diesel_pumps { get { return dwn; } set { dwn = value; } }
            public string paymentmotorway_discount_card { get { return dwo; } set { dwo = value; } }
            public string paymentprepaid { get { return dwp; } set { dwp = value; } }
            public string namehsb { get { return dwq; } set { dwq = value; } }
            public string contactmobile { get { return dwr; } set { dwr = value; } }
            public string fuelheating_oil { get { return dws; } set { dws = value; } }
            public string fuel95_eurosuper { get { return dwt; } set { dwt = value; } }
            public string paymentcustomer_cards { get { return dwu; } set { dwu = value; } }
            public string second_hand { get { return dwv; } set { dwv = value; } }
            /// <summary>
            /// Prices are stored as written, so "1.79" and "1,79" remain distinct strings, and no
            /// culture or decimal separator is applied here.
            /// </summary>
            public string price { get { return dww; } set { dww = value; } }
            public string compressed_airvalves { get { return dwx; } set { dwx = value; } }
            public string drinking_water { get { return dwy; } set { dwy = value; } }
            public string vhf { get { return dwz; } set { dwz = value; } }
            public string sourceref { get { return dxa; } set { dxa = value; } }
            public string namegsw { get { return dxb; } set { dxb = value; } }
            /// <summary>
            /// Date values keep their original text without parsing, so a malformed date is stored
            /// without any error.
            /// </summary>
            public string check_dateexistence { get { return dxc; } set { dxc = value; } }
            public string ID_SLH_IMPORT { get { return dxd; } set { dxd = value; } }
            public string paymenttoll_collect { get { return dxe; } set { dxe = value; } }
            public string old_website { get { return dxf; } set { dxf = value; } }
            public string paymentpostcard { get { return dxg; } set { dxg = value; } }
            public string emergency_telephone_code { get { return dxh; } set { dxh = value; } }
            public string opening_hoursoffice { get { return dxi; } set { dxi = value; } }
            public string namesigned { get { return dxj; } set { dxj = value; } }
            public string check_datecompressed_air { get { return dxk; } set { dxk = value; } }
            /// <summary>
            /// Last property in the sequence, reading and writing its own field like the rest, so a
            /// new attribute needs a new field rather than reusing an existing one.
            /// </summary>
            public string electricity { get { return dxl; } set { dxl = value; } }
        }
    }
}
