using System.Collections.Generic;
using Eto.Forms;
using LanraVia.Db;
using static LanraVia.Db.DefaultDbs;
using LanraVia.Navi.Profiles;

namespace kG
{
    /// <summary>
    /// The settings of one edition of the program: its licence tiers, names, links, databases, maps and routing profiles.
    /// </summary>
    public interface pAz
    {
        /// <summary>
        /// The tier that holds while no licence unlocks another.
        /// </summary>
        gJ0 None { get; }
        List<gJ0> AllQvxVersions { get; }
        bool AllowDemo { get; }
        bool ShowControlsNotAllowed { get; }
        bool FullAccountDialog { get; }
        string AppName { get; }
        /// <summary>
        /// The name of the edition's icon among the program's images.
        /// </summary>
        string Icon { get; }
        string RootFolder { get; }
        string Impressum { get; }
        string WikiBase { get; }
        string UpdateXml { get; }
        string UpdateTxt { get; }
        string ShopName { get; }
        string ShopWelcome { get; }
        /// <summary>
        /// The shop page, or with a parameter the shop page for it.
        /// </summary>
        string NBml(string UrlParameter);
        void CBxG(MenuItemCollection Tools);
        List<DbType> StandardDbs { get; }
        int MaxCountDbs { get; }
        void vBmC(ViewModel p, bool EnableRedundantOverview, out string InfoDownload);
        string GetTourenPortalUser { get; }
        List<IMarkEx> Maps { get; }
        List<Profile> RoutingProfiles { get; }
        List<Profile> RoutingProfilesNoSubscription { get; }
        Profile DefaultRoutingProfile { get; }
    }
}
