/*
 * Holds the attributes of one fuel station as flat string values: brand and name, address and
 * contact details, fuel grades, payment methods, opening hours and survey data, with one public
 * auto-property per key. Nothing here parses, validates or converts a value, so callers must
 * interpret text such as opening hours or yes/no flags themselves. Each property is a string, so
 * any key never assigned reads as null. The class is partial and nested, so its members join any
 * other declarations of the same class.
 */
namespace LanraVia.Portal.Petrol
{
    public partial class TankerkoenigTools
    {
        public partial class Tags
        {
            // Backing fields of the properties in the pieces TankerkoenigTools.Tags.toiletswheelchair-namefr, .drive_through-sourceposition, .short_name-electricity and .notenl-refFRSIRET, in that order.
            string din, dio, dip, diq, dir, dis, dit, diu, div, diw, dix, diy, diz, dja, djb, djc, djd, dje, djf, djg, djh, dji, djj, djk, djl, djm, djn, djo, djp, djq, djr, djs, djt, dju, djv, djw, djx, djy, djz, dka, dkb, dkc, dkd, dke, dkf, dkg, dkh, dki, dkj, dkk, dkl, dkm, dkn, dko, dkp, dkq, dkr, dks, dkt, dku, dkv, dkw, dkx, dky, dkz;
            string dpz, dqa, dqb, dqc, dqd, dqe, dqf, dqg, dqh, dqi, dqj, dqk, dql, dqm, dqn, dqo, dqp, dqq, dqr, dqs, dqt, dqu, dqv, dqw, dqx, dqy, dqz, dra, drb, drc, drd, drf, drg, drh, dri, drj, drk, drl, drm, drn, dro, drp, drq, drr, drs, drt, dru, drv, drw, drx, dry, drz, dsa, dsb, dsc, dsd, dse, dsf, dsg, dsh, dsi, dsj, dsk, dsl;
            string dva, dvb, dvc, dvd, dve, dvf, dvg, dvh, dvi, dvj, dvk, dvl, dvm, dvn, dvo, dvp, dvq, dvr, dvs, dvt, dvu, dvv, dvw, dvx, dvy, dvz, dwa, dwb, dwc, dwd, dwe, dwf, dwg, dwh, dwi, dwj, dwk, dwl, dwm, dwn, dwo, dwp, dwq, dwr, dws, dwt, dwu, dwv, dww, dwx, dwy, dwz, dxa, dxb, dxc, dxd, dxe, dxf, dxg, dxh, dxi, dxj, dxk, dxl;
            string dxm, dxn, dxo, dxp, dxq, dxr, dxs, dxt, dxu, dxv, dxw, dxx, dxy, dxz, dya, dyb, dyc, dyd, dye, dyf, dyg, dyh, dyi, dyj, dyk, dyl, dym, dyn, dyo, dyp, dyq, dyr, dys, dyt, dyu, dyv, dyw, dyx, dyy, dyz, dza, dzb, dzc, dzd, dze, dzf, dzg, dzh, dzi, dzj, dzk, dzl, dzm, dzn, dzo, dzp, dzq, dzr, dzs, dzt, dzu, dzv, dzw, dzx;
            /// <summary>
            /// Each auto-property has its own hidden storage, separate from the named string fields
            /// above, and starts as null until it is assigned.
            /// </summary>
            public string amenity { get; set; }
            public string brand { get; set; }
            public string brandwikidata { get; set; }
            public string compressed_air { get; set; }
            /// <summary>
            /// Fuel availability is kept as raw text, so any value, including an empty string,
            /// passes through unchecked.
            /// </summary>
            public string fuelGTL_diesel { get; set; }
            public string fueldiesel { get; set; }
            public string fuele10 { get; set; }
            public string fuellpg { get; set; }
            public string fueloctane_98 { get; set; }
            public string hgvlanes { get; set; }
            public string name { get; set; }
            public string opening_hours { get; set; }
            public string refFRprixcarburants { get; set; }
            public string shop { get; set; }
            public string source { get; set; }
            public string toilets { get; set; }
            /// <summary>
            /// The address is split into separate parts with no combined form. To build a full
            /// address, the caller joins street, house number, postcode and city, and any of these
            /// may be null.
            /// </summary>
            public string addrcity { get; set; }
            public string addrcountry { get; set; }
            public string addrhousenumber { get; set; }
            public string addrpostcode { get; set; }
            public string addrstreet { get; set; }
            public string addrsuburb { get; set; }
            public string contactfacebook { get; set; }
            public string contactphone { get; set; }
            public string contactwebsite { get; set; }
            public string description { get; set; }
            public string entrance { get; set; }
            public string fueloctane_100 { get; set; }
            public string fueloctane_95 { get; set; }
            /// <summary>
            /// The leading underscore keeps the name from clashing with the C# keyword operator,
            /// which cannot be a plain identifier.
            /// </summary>
            public string _operator { get; set; }
            public string wheelchair { get; set; }
            public string brandwikipedia { get; set; }
            public string cameratype { get; set; }
            public string fuel1_25 { get; set; }
            public string fuel1_50 { get; set; }
            public string fuelHGV_diesel { get; set; }
            public string fuelbiodiesel { get; set; }
            public string fuelcng { get; set; }
            public string fuele85 { get; set; }
            public string fueloctane_80 { get; set; }
            public string fueloctane_91 { get; set; }
            public string fueloctane_92 { get; set; }
            public string surveillance { get; set; }
            public string surveillancetype { get; set; }
            /// <summary>
            /// check_date and surveydate are strings, not dates, so comparing or sorting them needs
            /// parsing first.
            /// </summary>
            public string check_date { get; set; }
            public string note { get; set; }
            public string website { get; set; }
            public string man_made { get; set; }
            public string building { get; set; }
            public string fax { get; set; }
            public string fueloctane_102 { get; set; }
            /// <summary>
            /// Each payment method is its own property rather than an entry in a collection, so
            /// supporting another method means adding another property.
            /// </summary>
            public string paymentamerican_express { get; set; }
            public string paymentcash { get; set; }
            public string paymentdiners_club { get; set; }
            public string paymentdkv { get; set; }
            public string paymentmastercard { get; set; }
            public string paymentuta { get; set; }
            public string paymentvisa { get; set; }
            public string phone { get; set; }
            public string tenant { get; set; }
            public string addrhamlet { get; set; }
            public string fueladblue { get; set; }
            public string image { get; set; }
            public string surveydate { get; set; }
            /// <summary>
            /// Kept apart from check_date, so the two can hold different values and neither is
            /// derived from the other.
            /// </summary>
            public string check_dateopening_hours { get; set; }
        }
    }
}
