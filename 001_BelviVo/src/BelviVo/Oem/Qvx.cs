/*
 * Holds the settings of one app edition as a single object read through pAz: version objects,
 * update and help strings, shop and account options, map layers, routing profiles and a list of
 * earlier setups. The constructor fills the get-only properties once and also registers routing
 * service keys, so creating an instance has effects outside it. Most list and profile properties
 * build new objects on each read, while Maps builds its list once and caches it in a field. Text
 * values come from numbered lyn.QeBC lookups, so changing one means changing the number passed.
 */
using Eto.Forms;
using kG;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.DefaultDbs;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using static LanraVia.Packages.QvFiles;
using LanraVia.Packages;
using LanraVia.Portal;
using LanraVia.User;
using BelviVo.UI.Map;
using System;
using System.Collections.Generic;

namespace BelviVo.Oem
{
    /// <summary>
    /// Combines get-only auto-properties, fixed in the constructor, with expression-bodied members
    /// that are recomputed on each access.
    /// </summary>
    class Qvx : pAz {

        /// <summary>
        /// Backing store for Maps; it stays null until the first read, and after that the same list
        /// is returned, so changes made to it last for the life of this instance.
        /// </summary>
        private List<IMarkEx> maps;

        /// <summary>
        /// pya.KLDsXz runs first, as in the other constructors here; everything after it assigns
        /// values that the get-only properties then keep.
        /// </summary>
        public Qvx()
        {
                        pya.KLDsXz();
            None = new jJ8();
            // Six version objects in a fixed order; None is separate and is not one of them.
            AllQvxVersions = new System.Collections.Generic.List<gJ0>()
            {
                new OJr(),
                new uJ4(),
                new VJV(),
                new nJc(),
                new nJS(),
                new cJo()
            };

            // Update, help and brand strings can only be set here, because their properties have
            // no setters.
            UpdateXml = lyn.QeBC(153282);

            UpdateTxt = lyn.QeBC(153390);
            WikiBase = lyn.QeBC(153500);
            // The three switches are constant true for this edition.
            AllowDemo = true;
            ShowControlsNotAllowed = true;
            FullAccountDialog = true;
            Icon = lyn.QeBC(153638);
            RootFolder = lyn.QeBC(153656);
            AppName = lyn.QeBC(134980);
            ShopName = lyn.QeBC(134788);
            ShopRenewalCoupon = lyn.QeBC(153676);

            // Enum.GetValues yields every DbType member, so every database type counts as
            // standard, and a member added to the enum joins this list without editing this line.
            StandardDbs = new List<DbType>((DbType[])Enum.GetValues(typeof(DbType)));
            // Limit of 100000 exposed through MaxCountDbs.
            MaxCountDbs = 100000;
            // Created once, so every read of DefaultSearchParameter returns this same object.
            DefaultSearchParameter = new LanraVia.Search.SearchParameter();
            // Registers the key for the newqvx slot with false as the second argument; each new
            // instance registers it again.
            NaviGraphhopper.SetApiKey(NaviGraphhopper.eApiKey.newqvx, false, lyn.QeBC(153716));
            // An empty string is passed as the NaviBing key.
            NaviBing.SetApiKey("", false);
        }
        /// <summary>
        /// Get-only auto-properties; only the constructor can assign them.
        /// </summary>
        public gJ0 None { get; }
        public List<gJ0> AllQvxVersions { get; }
        public string UpdateXml { get; }
        public string UpdateTxt { get; }
        public string WikiBase { get; }
        public bool AllowDemo { get; }
        public bool ShowControlsNotAllowed { get; }
        public bool FullAccountDialog { get; }
        public string Icon { get; }
        public string RootFolder { get; }
        public string Impressum { get; }
        public string AppName { get; }
        public string ShopName { get; }
        /// <summary>
        /// With a null or empty argument, a base string is joined to one of two suffixes chosen by
        /// HelperX.IsGerman, the first one when it is true; otherwise a different base string is
        /// joined to the argument. For example, an empty argument on a German system gives the base
        /// plus the first suffix, while "x" gives the other base followed by "x".
        /// </summary>
        public string NBml(string UrlParameter)
        {
            return string.IsNullOrEmpty(UrlParameter) ? lyn.QeBC(153726) + (LanraVia.HelperX.IsGerman ? lyn.QeBC(153818) : lyn.QeBC(153790)) : lyn.QeBC(134892) + UrlParameter;
        }
        /// <summary>
        /// Formatted on each read from AppResources.AccountWelcome, with ShopName as argument {0}.
        /// </summary>
        public string ShopWelcome => string.Format(AppResources.AccountWelcome, ShopName);
        public string ShopRenewalCoupon { get; }
        /// <summary>
        /// Receives the Tools menu items and leaves them as they are.
        /// </summary>
        public void CBxG(MenuItemCollection Tools)
        {

        }
        public List<DbType> StandardDbs { get; }
        public int MaxCountDbs { get; }
        /// <summary>
        /// Passes all three values to OnlineMapsPoisQv.CheckCreateContent, which assigns
        /// InfoDownload.
        /// </summary>
        public void vBmC(ViewModel p, bool EnableRedundantOverview, out string InfoDownload)
        {
            OnlineMapsPoisQv.CheckCreateContent(p, EnableRedundantOverview, out InfoDownload);
        }
        /// <summary>
        /// The authentification is applied to the object returned by MyQvShopMapsServer, and that
        /// same object goes back to the caller.
        /// </summary>
        public Server rBm3(Authentification a)
        {
            var ret = QvShopCommercialMaps.MyQvShopMapsServer;
            QvShopCommercialMaps.SetAuthentification64(ret, a);
            return ret;
        }
        /// <summary>
        /// Calls QvxApp.AccountManager.DX2 with eSearchWhere.easyROUTES on each read and returns
        /// its string.
        /// </summary>
        public string GetTourenPortalUser => QvxApp.AccountManager.DX2(eSearchWhere.easyROUTES);
        public List<IMarkEx> Maps
        {
            get
            {
                // Built on first read with eight entries in order, and the sixth is null, so code
                // that walks the list must accept null entries. The two DrawingEx entries sit on
                // layer 10001 with fixed flag values; only the first has a legend file, and the
                // last is named after EnumsConsts.InternalLayer.ScaleBar.
                if (maps == null) maps = new System.Collections.Generic.List<LanraVia.Db.IMarkEx>() {
                    MoreLayer.ItlPoi(lyn.QeBC(153842)),
                    MoreLayer.ItlPoi(lyn.QeBC(133552)),
                    MoreLayer.ItlPoi(lyn.QeBC(153882)),
                    MoreLayer.ItlPoi(lyn.QeBC(153910)),
                    new DrawingEx(new Drawing { Name = lyn.QeBC(152550), Info = lyn.QeBC(152608), Source = lyn.QeBC(152858), Layer = 10001, Flags = -2147483568 }, null) { LegendFile = lyn.QeBC(153938)},
                    null,
                    MoreLayer.ItlPoi(lyn.QeBC(154052)),
                    new DrawingEx(new Drawing { Name = EnumsConsts.InternalLayer.ScaleBar.ToString(), Flags = -2143289328, Layer = 10001 }, null) };
                return maps;
            }

        }
        public List<Profile> RoutingProfiles
        {
            get
            {
                // Each read returns a new list of six profiles, all with
                // OptionFlags.EngineGraphhopper: car, car with trailer, bicycle, bicycle with both
                // scenic flags, motorcycle, and walking. Changes to the returned list do not
                // affect later reads.
                return new List<Profile>
                {
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar | OptionFlags.Trailer),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleBicycle),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleBicycle | OptionFlags.ScenicRoutes |OptionFlags.ScenicRoutes2),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleMotorcycle),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleWalking)
                };
            }
        }
        public List<Profile> RoutingProfilesNoSubscription
        {
            get
            {
                // A three-profile subset of RoutingProfiles (car, car with trailer, walking),
                // built anew on each read.
                return new List<Profile>
                {
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar | OptionFlags.Trailer),
                    new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleWalking)
                };
            }
        }
        public Profile DefaultRoutingProfile
        {
            get
            {
                // Car profile with OptionFlags.AddPreferredRoads added, a flag that no profile in
                // the two lists carries; a new Profile is created on each read.
                return new Profile(OptionFlags.EngineGraphhopper | OptionFlags.VehicleCar| OptionFlags.AddPreferredRoads);
            }
        }
        public LanraVia.Search.SearchParameter DefaultSearchParameter { get; }

        /// <summary>
        /// Download and privacy strings are looked up again on each read.
        /// </summary>
        public string InstallDownloadPath => lyn.QeBC(154106);
        public string InstallerMac => lyn.QeBC(154186);
        public string InstallerWin => lyn.QeBC(154230);
        public string PrivacyLink => lyn.QeBC(154270);
        public List<rAY> AllPreviousSetups { get {
            return new System.Collections.Generic.List<rAY>() {
                new rAY { Version = new System.Version(1, 0, 7, 13), Date = new DateTime(2020, 6, 26), Download = lyn.QeBC(154348) },
                new rAY { Version = new System.Version(1, 0, 7, 14), Date = new DateTime(2020, 8, 18), Download = lyn.QeBC(154370) },
                new rAY { Version = new System.Version(1, 0, 7, 15), Date = new DateTime(2020, 8, 19), Download = lyn.QeBC(154392) },
                new rAY { Version = new System.Version(1, 0, 7, 16), Date = new DateTime(2020, 8, 24), Download = lyn.QeBC(154414) },
                new rAY { Version = new System.Version(1, 0, 7, 17), Date = new DateTime(2020, 8, 28), Download = lyn.QeBC(154436) },
                new rAY { Version = new System.Version(1, 0, 7, 18), Date = new DateTime(2020, 8, 31), Download = lyn.QeBC(154458) },
                new rAY { Version = new System.Version(1, 0, 7, 20), Date = new DateTime(2020, 9, 11), Download = lyn.QeBC(154480) },
                new rAY { Version = new System.Version(1, 0, 7, 21), Date = new DateTime(2020, 9, 15), Download = lyn.QeBC(154502) },
                new rAY { Version = new System.Version(1, 0, 7, 22), Date = new DateTime(2020, 10, 30), Download = lyn.QeBC(154524) },
                new rAY { Version = new System.Version(1, 0, 7, 23), Date = new DateTime(2020, 11, 8), Download = lyn.QeBC(154546) },
                new rAY { Version = new System.Version(1, 0, 7, 24), Date = new DateTime(2020, 11, 21), Download = lyn.QeBC(154568) },
                new rAY { Version = new System.Version(1, 0, 7, 25), Date = new DateTime(2020, 11, 22), Download = lyn.QeBC(154590) },
                new rAY { Version = new System.Version(1, 0, 7, 26), Date = new DateTime(2020, 11, 30), Download = lyn.QeBC(154612) },
                new rAY { Version = new System.Version(1, 0, 7, 27), Date = new DateTime(2020, 1, 12), Download = lyn.QeBC(154634) },
                new rAY { Version = new System.Version(1, 0, 7, 28), Date = new DateTime(2020, 2, 12), Download = lyn.QeBC(154656) },
                new rAY { Version = new System.Version(1, 0, 7, 29), Date = new DateTime(2020, 5, 12), Download = lyn.QeBC(154678) },
                new rAY { Version = new System.Version(1, 0, 8, 2), Date = new DateTime(2020, 7, 12), Download = lyn.QeBC(154700) },
                new rAY { Version = new System.Version(1, 0, 8, 3), Date = new DateTime(2020, 12, 17), Download = lyn.QeBC(154722) },
                new rAY { Version = new System.Version(1, 0, 8, 4), Date = new DateTime(2020, 12, 22), Download = lyn.QeBC(154744) },
                new rAY { Version = new System.Version(1, 0, 8, 5), Date = new System.DateTime(2020, 12, 26), Download = lyn.QeBC(154766) },
                new rAY { Version = new System.Version(1, 0, 8, 6), Date = new System.DateTime(2021, 1, 15), Download = lyn.QeBC(154788) },
                new rAY { Version = new System.Version(1, 0, 8, 7), Date = new System.DateTime(2021, 1, 17), Download = lyn.QeBC(154810) },
                new rAY { Version = new System.Version(1, 0, 9, 0), Date = new System.DateTime(2021, 1, 26), Download = lyn.QeBC(154832) },
                new rAY { Version = new System.Version(1, 0, 9, 1), Date = new System.DateTime(2021, 1, 27), Download = lyn.QeBC(154854) },
                new rAY { Version = new System.Version(1, 0, 9, 2), Date = new System.DateTime(2021, 1, 28), Download = lyn.QeBC(154876) },
                new rAY { Version = new System.Version(1, 0, 9, 3), Date = new System.DateTime(2021, 1, 29), Download = lyn.QeBC(154898) },
                new rAY { Version = new System.Version(1, 0, 9, 4), Date = new System.DateTime(2021, 1, 30), Download = lyn.QeBC(154920) },
                new rAY { Version = new System.Version(1, 0, 9, 5), Date = new System.DateTime(2021, 2, 4), Download = lyn.QeBC(154942) },
                new rAY { Version = new System.Version(1, 0, 9, 6), Date = new System.DateTime(2021, 2, 5), Download = lyn.QeBC(154964) },
                new rAY { Version = new System.Version(1, 0, 9, 7), Date = new System.DateTime(2021, 2, 12), Download = lyn.QeBC(154986) },
                new rAY { Version = new System.Version(1, 0, 9, 8), Date = new System.DateTime(2021, 2, 18), Download = lyn.QeBC(155008) },
                new rAY { Version = new System.Version(1, 0, 9, 9), Date = new System.DateTime(2021, 3, 3), Download = lyn.QeBC(155030) },
                new rAY { Version = new System.Version(1, 0, 9, 10), Date = new System.DateTime(2021, 3, 12), Download = lyn.QeBC(155052) },
                new rAY { Version = new System.Version(1, 0, 9, 11), Date = new System.DateTime(2021, 3, 17), Download = lyn.QeBC(155074) },
                new rAY { Version = new System.Version(1, 0, 9, 12), Date = new System.DateTime(2021, 5, 3), Download = lyn.QeBC(155096) },
                new rAY { Version = new System.Version(1, 0, 9, 14), Date = new System.DateTime(2021, 5, 8), Download = lyn.QeBC(155118) },
                new rAY { Version = new System.Version(1, 0, 9, 15), Date = new System.DateTime(2021, 5, 10), Download = lyn.QeBC(155140) },
                new rAY { Version = new System.Version(1, 0, 9, 16), Date = new System.DateTime(2021, 5, 16), Download = lyn.QeBC(155162) },
                new rAY { Version = new System.Version(1, 0, 9, 17), Date = new System.DateTime(2021, 5, 17), Download = lyn.QeBC(155184) },
                new rAY { Version = new System.Version(1, 0, 9, 18), Date = new System.DateTime(2021, 5, 18), Download = lyn.QeBC(155206) },
                new rAY { Version = new System.Version(1, 0, 9, 19), Date = new System.DateTime(2021, 5, 26), Download = lyn.QeBC(155228) },
                new rAY { Version = new System.Version(1, 0, 10, 1), Date = new System.DateTime(2021, 5, 31), Download = lyn.QeBC(155250) },
                new rAY { Version = new System.Version(1, 0, 10, 2), Date = new System.DateTime(2021, 6, 1), Download = lyn.QeBC(152418) },
                new rAY { Version = new System.Version(1, 0, 10, 3), Date = new System.DateTime(2021, 6, 4), Download = lyn.QeBC(155272) },
                new rAY { Version = new System.Version(1, 0, 10, 4), Date = new System.DateTime(2021, 7, 26), Download = lyn.QeBC(155294) },
                new rAY { Version = new System.Version(1, 0, 10, 5), Date = new System.DateTime(2021, 8, 21), Download = lyn.QeBC(155316) },
                new rAY { Version = new System.Version(1, 0, 11, 0), Date = new System.DateTime(2021, 11, 11), Download = lyn.QeBC(155338) },
                new rAY { Version = new System.Version(1, 0, 11, 1), Date = new System.DateTime(2021, 11, 13), Download = lyn.QeBC(155360) },
                new rAY { Version = new System.Version(1, 0, 11, 2), Date = new System.DateTime(2021, 11, 14), Download = lyn.QeBC(155382) },
                new rAY { Version = new System.Version(1, 0, 11, 3), Date = new System.DateTime(2021, 11, 18), Download = lyn.QeBC(152440) },
                new rAY { Version = new System.Version(1, 0, 12, 0), Date = new System.DateTime(2021, 11, 18), Download = lyn.QeBC(155404) },
                new rAY { Version = new System.Version(1, 0, 13, 0), Date = new System.DateTime(2022, 4, 15), Download = lyn.QeBC(155426) },
                new rAY { Version = new System.Version(1, 0, 13, 1), Date = new System.DateTime(2022, 4, 16), Download = lyn.QeBC(155448) },
                new rAY { Version = new System.Version(1, 0, 14, 1), Date = new System.DateTime(2022, 4, 21), Download = lyn.QeBC(155470) },
                new rAY { Version = new System.Version(1, 0, 14, 2), Date = new System.DateTime(2022, 4, 26), Download = lyn.QeBC(155492) },
                new rAY { Version = new System.Version(1, 0, 15, 0), Date = new System.DateTime(2022, 5, 2), Download = lyn.QeBC(155514) },
                new rAY { Version = new System.Version(1, 0, 15, 3), Date = new System.DateTime(2022, 6, 18), Download = lyn.QeBC(155536) },
                new rAY { Version = new System.Version(1, 0, 17, 1), Date = new System.DateTime(2022, 6, 21), Download = lyn.QeBC(155558) },
                new rAY { Version = new System.Version(1, 0, 18, 0), Date = new System.DateTime(2022, 8, 25), Download = lyn.QeBC(152462) },
                new rAY { Version = new System.Version(1, 0, 20, 1), Date = new System.DateTime(2022, 10, 27), Download = lyn.QeBC(155580) },
                new rAY { Version = new System.Version(1, 0, 21, 0), Date = new System.DateTime(2022, 11, 2), Download = lyn.QeBC(155602) },
                new rAY { Version = new System.Version(1, 0, 21, 1), Date = new System.DateTime(2022, 11, 15), Download = lyn.QeBC(155624) },
                new rAY { Version = new System.Version(1, 0, 22, 0), Date = new System.DateTime(2023, 2, 9), Download = lyn.QeBC(155646) },
                new rAY { Version = new System.Version(1, 0, 24, 0), Date = new System.DateTime(2023, 3, 9), Download = lyn.QeBC(152506) },
                new rAY { Version = new System.Version(1, 0, 25, 0), Date = new System.DateTime(2023, 4, 25), Download = lyn.QeBC(155668) },
                new rAY { Version = new System.Version(1, 0, 25, 1), Date = new System.DateTime(2023, 4, 26), Download = lyn.QeBC(155690) },
                new rAY { Version = new System.Version(1, 0, 26, 0), Date = new System.DateTime(2023, 6, 5), Download = lyn.QeBC(155712) },
                new rAY { Version = new System.Version(1, 0, 27, 0), Date = new System.DateTime(2023, 6, 15), Download = lyn.QeBC(155734) },
                new rAY { Version = new System.Version(1, 0, 27, 1), Date = new System.DateTime(2023, 12, 12), Download = lyn.QeBC(155756) },
                new rAY { Version = new System.Version(1, 0, 28, 0), Date = new System.DateTime(2023, 12, 13), Download = lyn.QeBC(155778) },
                new rAY { Version = new System.Version(1, 0, 29, 0), Date = new System.DateTime(2024, 1, 29), Download = lyn.QeBC(152528) }
            };
        } }
        /// <summary>
        /// Trial version, shop product ids, trial key and homepage are all null for this edition,
        /// so callers get null rather than empty values.
        /// </summary>
        public gJ0 TrialVersion => null;
        public string[] ShopProductIds => null;
        public string TrialKey => null;
        public string Homepage => null;
    }
}
