/*
 * Declares the settings and helpers one application build supplies: its known versions and trial
 * settings, branding texts and web addresses, update and installer locations, shop links, standard
 * databases with their count limit, routing profiles, the default search, server lookup, maps and
 * extra menu items. Callers read these members instead of fixed values, so another build only
 * needs another implementation.
 */
using System.Collections.Generic;
using Eto.Forms;
using LanraVia.Db;
using static LanraVia.Db.DefaultDbs;
using LanraVia.Navi.Profiles;
using LanraVia.Search;
using static LanraVia.Packages.QvFiles;
using LanraVia.User;

namespace kG
{

    public interface IApplicationVersions
    {
        IVersion None { get; }
        List<IVersion> AllQvxVersions { get; }
        IVersion TrialVersion { get; }
        string TrialKey { get; }
        bool AllowDemo { get; }
        bool ShowControlsNotAllowed { get; }
        bool FullAccountDialog { get; }

        string Icon { get; }
        string Impressum { get; }
        string AppName { get; }
        string WikiBase { get; }
        string Homepage { get; }
        string RootFolder { get; }

        string UpdateXml { get; }
        string UpdateTxt { get; }

        string ShopName { get; }
        /// <summary>
        /// Builds a shop address for one product id, such as an entry of ShopProductIds.
        /// </summary>
        string GetShopUrl(string productId);
        string ShopWelcome { get; }
        string ShopRenewalCoupon { get; }

        List<DbType> StandardDbs { get; }

        int MaxCountDbs { get; }
        /// <summary>
        /// Takes the current view model and returns its text through the out parameter message;
        /// MaxCountDbs is the count it goes with.
        /// </summary>
        void CheckDatabaseLimit(ViewModel viewModel, bool showMessage, out string message);

        List<Profile> RoutingProfiles { get; }
        List<Profile> RoutingProfilesNoSubscription { get; }
        Profile DefaultRoutingProfile { get; }
        string GetTourenPortalUser { get; }
        SearchParameter DefaultSearchParameter { get; }
        string InstallDownloadPath { get; }
        string InstallerMac { get; }

        string InstallerWin { get; }

        string PrivacyLink { get; }
        string[] ShopProductIds { get; }

        Server GetServer(Authentification authentification);

        List<IMarkEx> Maps { get; }

        List<rAY> AllPreviousSetups { get; }
        void AddMenuItems(MenuItemCollection items);
    }

}
