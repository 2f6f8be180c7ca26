/*
 * Holds a set of text tags on the nested Tags type, each exposed as a string property that reads
 * and writes one short-named backing field. Every accessor is a plain pass-through with no
 * parsing, trimming or validation, so a value comes back exactly as it was stored, null or empty
 * included. The 65 properties use the fields din through dkz in unbroken order. No property shares
 * its field with another, so setting one never changes the rest, and the calls can come in any
 * order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanraVia.Portal.Petrol {
    public partial class TankerkoenigTools {
        public partial class Tags {
            /// <summary>
            /// The setter stores value as given. A caller that assigns null gets null back from the
            /// getter, not an empty string.
            /// </summary>
            public string toiletswheelchair { get { return din; } set { din = value; } }
            public string smoking { get { return dio; } set { dio = value; } }
            public string lottery { get { return dip; } set { dip = value; } }
            public string lotterybrand { get { return diq; } set { diq = value; } }
            public string sourcedate { get { return dir; } set { dir = value; } }
            public string mapillary { get { return dis; } set { dis = value; } }
            public string refvatin { get { return dit; } set { dit = value; } }
            public string vacuum_cleaner { get { return diu; } set { diu = value; } }
            /// <summary>
            /// email and contactemail are two separate properties backed by div and djb. Neither
            /// copies into or falls back on the other, so a caller reading one sees nothing stored
            /// through the other.
            /// </summary>
            public string email { get { return div; } set { div = value; } }
            public string fuelautogas { get { return diw; } set { diw = value; } }
            public string fuelautogas_lpg { get { return dix; } set { dix = value; } }
            public string fuelbiogas { get { return diy; } set { diy = value; } }
            public string websiteofficial { get { return diz; } set { diz = value; } }
            public string kiosk { get { return dja; } set { dja = value; } }
            public string contactemail { get { return djb; } set { djb = value; } }
            /// <summary>
            /// amenity_1, amenity_2 and amenity_3 each keep their own field (djc, djd, dje). A
            /// value set on one never shows up on the others, and their order means nothing to this
            /// code.
            /// </summary>
            public string amenity_1 { get { return djc; } set { djc = value; } }
            public string amenity_2 { get { return djd; } set { djd = value; } }
            public string amenity_3 { get { return dje; } set { dje = value; } }
            public string fvstnavnelbnr { get { return djf; } set { djf = value; } }
            public string refDKcvr { get { return djg; } set { djg = value; } }
            public string wheelchairdescription { get { return djh; } set { djh = value; } }
            public string internet_access { get { return dji; } set { dji = value; } }
            public string toll_collect { get { return djj; } set { djj = value; } }
            public string fueladbluehgv { get { return djk; } set { djk = value; } }
            public string fueladbluemotorcar { get { return djl; } set { djl = value; } }
            /// <summary>
            /// The payment properties are all strings, not booleans. Text such as "yes" is returned
            /// as that same text, and any other text is kept unchanged because nothing here maps or
            /// checks it.
            /// </summary>
            public string paymentaral_card { get { return djm; } set { djm = value; } }
            public string paymentaral_card_plus { get { return djn; } set { djn = value; } }
            public string paymenttotal_card { get { return djo; } set { djo = value; } }
            public string paymentwestfalen_card { get { return djp; } set { djp = value; } }
            public string alt_name { get { return djq; } set { djq = value; } }
            /// <summary>
            /// capacity is kept as text, so any number in it stays a string. Setting "12" and
            /// reading it back gives "12", not an integer.
            /// </summary>
            public string capacity { get { return djr; } set { djr = value; } }
            public string fuelGTL_dieselname { get { return djs; } set { djs = value; } }
            public string fueloctane_102name { get { return djt; } set { djt = value; } }
            public string atmotorway { get { return dju; } set { dju = value; } }
            public string addrplace { get { return djv; } set { djv = value; } }
            public string lastcheck { get { return djw; } set { djw = value; } }
            public string internet_accessfee { get { return djx; } set { djx = value; } }
            public string paymentshell_clubsmart { get { return djy; } set { djy = value; } }
            public string addrconscriptionnumber { get { return djz; } set { djz = value; } }
            public string paymentsvg { get { return dka; } set { dka = value; } }
            public string nameen { get { return dkb; } set { dkb = value; } }
            public string lit { get { return dkc; } set { dkc = value; } }
            public string paymentec_cards { get { return dkd; } set { dkd = value; } }
            public string opening_hourscash { get { return dke; } set { dke = value; } }
            public string opening_hoursnote { get { return dkf; } set { dkf = value; } }
            public string FIXME { get { return dkg; } set { dkg = value; } }
            public string fuelgasoline { get { return dkh; } set { dkh = value; } }
            public string automated { get { return dki; } set { dki = value; } }
            public string post_office { get { return dkj; } set { dkj = value; } }
            public string post_officebrand { get { return dkk; } set { dkk = value; } }
            public string post_officebrandwikidata { get { return dkl; } set { dkl = value; } }
            public string post_officeservice_provider { get { return dkm; } set { dkm = value; } }
            public string refdeutsche_post { get { return dkn; } set { dkn = value; } }
            public string fuelLH2 { get { return dko; } set { dko = value; } }
            /// <summary>
            /// fuelethanol (dkp) and ethanol (dkr) are not linked. Setting fuelethanol to "yes"
            /// leaves ethanol with whatever it held before.
            /// </summary>
            public string fuelethanol { get { return dkp; } set { dkp = value; } }
            public string fuelmethanol { get { return dkq; } set { dkq = value; } }
            public string ethanol { get { return dkr; } set { dkr = value; } }
            public string paymentipay { get { return dks; } set { dks = value; } }
            public string paymentmultitankcard { get { return dkt; } set { dkt = value; } }
            public string paymentpin { get { return dku; } set { dku = value; } }
            public string paymentq8_liberty { get { return dkv; } set { dkv = value; } }
            public string paymenttravelcard { get { return dkw; } set { dkw = value; } }
            public string paymentvpay { get { return dkx; } set { dkx = value; } }
            public string paymentxximo { get { return dky; } set { dky = value; } }
            /// <summary>
            /// namefr uses dkz, the last field in the sequence. It behaves like nameen and
            /// alt_name: a separate plain string with no link to the others.
            /// </summary>
            public string namefr { get { return dkz; } set { dkz = value; } }
        }
    }
}
