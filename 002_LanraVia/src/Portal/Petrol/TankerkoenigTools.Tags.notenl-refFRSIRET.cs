/*
 * Holds a flat set of named string values on the nested Tags type, with one public read-write
 * property per name. Each property passes straight through to its own backing field, with no
 * conversion, defaulting or checks. A read returns whatever the last write stored, so callers can
 * fill an instance by assigning properties and read them back later in any order. Because both
 * TankerkoenigTools and Tags are partial, these sixty-four properties join the other declarations
 * of Tags into one type at compile time.
 */
namespace LanraVia.Portal.Petrol
{
    /// <summary>
    /// This class implements various methods used by the business logic applications
    /// implementing the tanker koenig data access scheme.
    /// </summary>
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            /// <summary>
            /// The getter and setter add no logic. A null or empty string is stored and returned
            /// unchanged, and a second assignment simply overwrites the first.
            /// </summary>
            public string notenl { //Dutch notes
                get { return dxm; }
                set { dxm = value; }
            }
            public string paymentopendrive_flottenkarte { //Both
                get { return dxn; }
                set { dxn = value; }
            }
            public string paymentstar_fottenkarte { //Both
                get { return dxo; }
                set { dxo = value; }
            }
            /// <summary>
            /// Payment entries are separate strings rather than one combined list, so each one has
            /// to be set and read on its own.
            /// </summary>
            public string paymentgpay { //Payment
                get { return dxp; }
                set { dxp = value; }
            }
            public string paymentpay { //Payment
                get { return dxq; }
                set { dxq = value; }
            }
            public string paymentcard { //Payment
                get { return dxr; }
                set { dxr = value; }
            }
            /// <summary>
            /// Despite its name, this property performs no check of any kind. It only stores and
            /// returns the string it is given.
            /// </summary>
            public string check { //Quality control
                get { return dxs; }
                set { dxs = value; }
            }
            public string noname { //noname
                get { return dxt; }
                set { dxt = value; }
            }
            public string fuelcarbamide { //fuels
                get { return dxu; }
                set { dxu = value; }
            }
            /// <summary>
            /// Kept as a string, so a value such as 12a is stored verbatim and a purely numeric
            /// value like 12 is never parsed. Callers that need a number must convert it
            /// themselves.
            /// </summary>
            public string addrnumber { //address
                get { return dxv; }
                set { dxv = value; }
            }
            public string fuelfuel_oil { //fuel
                get { return dxw; }
                set { dxw = value; }
            }
            public string fuelgnr { //fuel
                get { return dxx; }
                set { dxx = value; }
            }
            /// <summary>
            /// Like the rest, this accepts any text. Nothing here compares it with other properties
            /// or keeps it in step with them.
            /// </summary>
            public string old_operator { //Old names
                get { return dxy; }
                set { dxy = value; }
            }
            public string paymenteurocard { //Payment
                get { return dxz; }
                set { dxz = value; }
            }
            public string fueltweetakt { //Fuel
                get { return dya; }
                set { dya = value; }
            }
            public string outdoor_seating { //Tourism
                get { return dyb; }
                set { dyb = value; }
            }
            public string paymentgulf_card { //Payment
                get { return dyc; }
                set { dyc = value; }
            }
            public string paymenthoyer_card { //Payment
                get { return dyd; }
                set { dyd = value; }
            }
            public string abandonedamenity {
                get { return dye; }
                set { dye = value; }
            }
            public string fueldiesel_ultimate { //Fuel
                get { return dyf; }
                set { dyf = value; }
            }
            /// <summary>
            /// This is a string rather than an integer, so both "20" and non-numeric text are
            /// accepted. Any numeric validation belongs to the code that reads the value.
            /// </summary>
            public string capacityhgv { //Parking
                get { return dyg; }
                set { dyg = value; }
            }
            public string opening_hoursself_service { //Opening_hours
                get { return dyh; }
                set { dyh = value; }
            }
            public string paymentmyone { //Payments
                get { return dyi; }
                set { dyi = value; }
            }
            /// <summary>
            /// Nothing in these accessors filters out editorial entries, so they survive a write
            /// followed by a read exactly as given.
            /// </summary>
            public string gosmore_note { //Editorial Garbage
                get { return dyj; }
                set { dyj = value; }
            }
            public string todo { //Editorial Garbage
                get { return dyk; }
                set { dyk = value; }
            }
            public string sourceaddrhousenumber { //Source
                get { return dyl; }
                set { dyl = value; }
            }
            public string beverages { //Supplies
                get { return dym; }
                set { dym = value; }
            }
            /// <summary>
            /// Fuel properties are separate strings with no shared logic, so setting one fuel
            /// leaves every other fuel value as it was.
            /// </summary>
            public string fuelJetA1 { //Fuel
                get { return dyn; }
                set { dyn = value; }
            }
            public string paymentaral_plus { //Payment
                get { return dyo; }
                set { dyo = value; }
            }
            public string paymentdiners { //Payment
                get { return dyp; }
                set { dyp = value; }
            }
            public string fuel1_33 { //Fuel
                get { return dyq; }
                set { dyq = value; }
            }
            /// <summary>
            /// The leading underscore is needed because private is a reserved C# keyword and cannot
            /// name a property on its own.
            /// </summary>
            public string _private { //private
                get { return dyr; }
                set { dyr = value; }
            }
            public string paymentata { //Payment
                get { return dys; }
                set { dys = value; }
            }
            public string sourceurl { //Source
                get { return dyt; }
                set { dyt = value; }
            }
            public string mobile { //Mobile
                get { return dyu; }
                set { dyu = value; }
            }
            /// <summary>
            /// Held as a string rather than a bool, so yes, no or any other text passes through
            /// without conversion or rejection.
            /// </summary>
            public string is_incity { //Is_incity
                get { return dyv; }
                set { dyv = value; }
            }
            public string paymenttnd { //Payment
                get { return dyw; }
                set { dyw = value; }
            }
            /// <summary>
            /// A conditional value is kept as one whole string. No splitting or parsing happens
            /// here, so any structure inside it must be interpreted by the reader.
            /// </summary>
            public string full_serviceconditional { //amenity
                get { return dyx; }
                set { dyx = value; }
            }
            public string self_serviceconditional { //amenity
                get { return dyy; }
                set { dyy = value; }
            }
            public string post_officecollection_times { //Garbage
                get { return dyz; }
                set { dyz = value; }
            }
            public string post_officedelivery_times { //Garbage
                get { return dza; }
                set { dza = value; }
            }
            public string refDHL { //Garbage/References
                get { return dzb; }
                set { dzb = value; }
            }
            public string paymentmembership_card { //Payments
                get { return dzc; }
                set { dzc = value; }
            }
            /// <summary>
            /// Each of the five removed properties below keeps its own field, so clearing one
            /// leaves the other four unchanged.
            /// </summary>
            public string removedbrand { //Removed
                get { return dzd; }
                set { dzd = value; }
            }
            public string removedbrandwikidata { //Removed
                get { return dze; }
                set { dze = value; }
            }
            public string removedbrandwikipedia { //Removed
                get { return dzf; }
                set { dzf = value; }
            }
            public string removedname { //Removed
                get { return dzg; }
                set { dzg = value; }
            }
            public string removedopening_hours { //Removed
                get { return dzh; }
                set { dzh = value; }
            }
            public string addrcitysimc { //Addr
                get { return dzi; }
                set { dzi = value; }
            }
            public string paymentmoveri_card { //Payment
                get { return dzj; }
                set { dzj = value; }
            }
            public string refUPS { //References
                get { return dzk; }
                set { dzk = value; }
            }
            public string post_officeservices { //Services
                get { return dzl; }
                set { dzl = value; }
            }
            public string fuelHGV_dieselname { //Fuel
                get { return dzm; }
                set { dzm = value; }
            }
            public string brandwebsite { //Brand
                get { return dzn; }
                set { dzn = value; }
            }
            /// <summary>
            /// This property has no group comment, but it behaves like the others as a plain string
            /// pass-through.
            /// </summary>
            public string motorway_direction {
                get { return dzo; }
                set { dzo = value; }
            }
            public string designation {
                get { return dzp; }
                set { dzp = value; }
            }
            public string wheelchairDienstRufSystem { //Handicapped
                get { return dzq; }
                set { dzq = value; }
            }
            /// <summary>
            /// Stores the string as given. The name implies no binary or numeric handling in these
            /// accessors.
            /// </summary>
            public string bin {
                get { return dzr; }
                set { dzr = value; }
            }
            public string wifi { //Wi-Fi
                get { return dzs; }
                set { dzs = value; }
            }
            public string vehicle { //Vehicle
                get { return dzt; }
                set { dzt = value; }
            }
            public string paymentikea_card {
                get { return dzu; }
                set { dzu = value; }
            }
            public string paymentjet_card {
                get { return dzv; }
                set { dzv = value; }
            }
            public string paymentcb {
                get { return dzw; }
                set { dzw = value; }
            }
            /// <summary>
            /// This is the last property in this part of Tags. Its field dzx ends the run of
            /// backing fields that began with dxm at notenl, one distinct field per property in
            /// declaration order.
            /// </summary>
            public string refFRSIRET {
                get { return dzx; }
                set { dzx = value; }
            }

        }
    }
}
