/*
 * Ties a commercial map file to one user account. ImportSetUser opens the file and reads MapInfo's
 * ModuleId. If no owner is recorded yet, it confirms the purchase online, appends a tab and the
 * username, and writes ModuleId and Flags back to MapInfo. CheckUserIfCanOpen later requires that
 * owner to match the current user and can repeat the online check. Both return null on success and
 * an error text otherwise.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using LanraVia.Localization;
using LanraVia.Cyterix.Xml.MapsForge;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using LanraVia.Db;

namespace LanraVia.Cyterix
{
    public partial class VectorMap : IDisposable, LanraVia.Portal.IOnlinePortal
    {

        /// <summary>
        /// Error prefix whose wording names a page that differs by platform.
        /// </summary>
        private string QvShopLockedImportError => string.Format(AppResources.QvShopLockedImportError, PlatformDependant.IsQv7 ? AppResources.QvShopMyMaps : AppResources.MainSettingsPageTitle);


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<string> ImportSetUser(LanraVia.User.Authentification user)
        {
            if (!user.IsOk)
            {
                return this.QvShopLockedImportError + Environment.NewLine + "- invalid user";
            }

            OpenForRead();

            var moduleid = _map.GetModuleId();
            // An imported module id looks like "module\tuser", e.g. "m1\tuser1" splits into
            // ["m1","user1"]; a single part means no owner has been recorded yet.
            var moduleidconts = moduleid.Split('\t');
            if (moduleidconts.Length > 1)
            {
                if (moduleidconts[1] == user.Username)
                {
                    // Re-importing for the same owner succeeds without another online check.
                    return null;
                }
                else
                {
                    return this.QvShopLockedImportError + Environment.NewLine + "- map belongs to " + moduleidconts[1];
                }
            }

            // Only the part before the tab goes to the purchase check.
            if (!await Packages.QvShopCommercialMaps.OnlineCheckMap(moduleidconts[0], user))
            {
                return this.QvShopLockedImportError + Environment.NewLine + "- no purchase from " + user.Username;
            }

            var newmoduleid = moduleid + "\t" + user.Username;
            // Flags is written together with ModuleId, using whatever value _map holds after
            // SetModuleId.
            _map.SetModuleId(newmoduleid);
            string cmd = @"UPDATE MapInfo SET ModuleId=?, Flags=? WHERE Id=?";
            var args = new object[] { _map.ModuleId, _map.Flags, _map.Id };
            _connection.Execute(cmd, args);
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<string> CheckUserIfCanOpen(LanraVia.User.Authentification user, bool do_online_check)
        {
            // Maps that do not need activation open for anyone; the checks below apply only to
            // maps that do.
            if (this._map.NeedOnlineActivation)  //e.g commercial maps from qvshop
            {
                if (!user.IsOk)
                {
                    return this.QvShopLockedImportError + Environment.NewLine + "- invalid user";
                }

                var cmd = "SELECT * FROM MapInfo";
                // Reads the owner from the file rather than from _map, so a record passed to
                // OpenForRead cannot change the owner checked here.
                var mapitem = _connection.QueryVec<Db.MapItem>(cmd).FirstOrDefault();
                var act = mapitem.GetModuleId().Split('\t');
                // Exactly two tab-separated parts are required. An id that was never imported
                // gives one part, and the message reports that count.
                if (act.Length != 2)
                {
                    return "Can't open map." + Environment.NewLine + "- was not imported " + act.Length;
                }

                if (act[1] != user.Username)
                {
                    return this.QvShopLockedImportError + Environment.NewLine + "- map belongs to " + act[1];
                }

                if (do_online_check)
                {
                    if (!await Packages.QvShopCommercialMaps.OnlineCheckMap(act[0], user))
                    {
                        return this.QvShopLockedImportError + Environment.NewLine + "- no purchase from " + user.Username;
                    }
                }
            }
            return null;
        }
    }
}
