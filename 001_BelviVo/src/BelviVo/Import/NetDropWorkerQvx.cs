/*
 * Acts as the platform worker for network drops: it describes where dropped data of each datatype
 * lands, imports a received DropPackage, and builds the settings control for listening. The
 * constructor stores the settings before assigning AllowedInitially. That order matters because
 * SetAllowed may write SettingsInstance.Listening. The private _ok flag, set by SetAllowed,
 * decides whether the settings control is enabled and what its status text says. DoImport either
 * saves a basic database selection directly or writes each FileEx to the temp directory and
 * imports it as a package.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.NetDrop;
using BelviVo.Settings.Controls;
using BelviVo.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Localization = LanraVia.Localization;

namespace BelviVo.Import
{
    public class NetDropWorkerQvx : LanraVia.NetDrop.IWorkerPlatform, kG.kJm
    {
        // The setting object
        public DropSettings SettingsInstance { get; set; }

        public NetDropWorkerQvx(DropSettings instance)
        {
            this.SettingsInstance = instance;
            this.AllowedInitially = kG.Feature.NetDrop;
            kG.qJp.nEs(this);
        }

        public object CreateSendParameterControl(string s)
        {
            return new Panel
            {
                Content = new Label { Text = s },
                Padding = new Eto.Drawing.Padding(6)
            };
        }

        public string GetDestinationInfo(EnumsConsts.eDatatypes datatype)
        {
            // Background skips the default-table lookup and uses a fixed label in place of the
            // table name.
            if (datatype == EnumsConsts.eDatatypes.Background)
            {
                return string.Format("Tracks for {0} for {1} in {2}", PlatformDependant.AppNameShort, DbHelper.DatatypesToString(datatype), "Background image");
            }
            var tname = DbHelper.GetDatabaseName(DefaultTables.GetDefaultTableForMenu(datatype).Item2, false);
            return string.Format("Tracks for {0} for {1} in {2}", PlatformDependant.AppNameShort, DbHelper.DatatypesToString(datatype), tname);
        }

        public async Task<string> DoImport(DropPackage package)
        {
            var s = "";
            try
            {
                var sel = package.Selection;
                // A basic database selection is saved in place and shown on the map; anything else
                // is treated as a list of files to import as packages.
                if (sel.IsBasicDatabaseMark)
                {
                    DefaultTables.AssignDefaultViewmodelAndCat(sel);
                    sel.Save(true);
                    var tname = DbHelper.GetDatabaseName(sel.MarkExFirstItem, true);
                    s = string.Format(Localization.AppResources.ImportSuccessful + "\n" + "GeoJSON tracks and/or waypoints into table \"{1}\"", sel.ToString(), tname);
                    await QvxApp.CommandManager.UpdateAfterNew(sel, false);
                    // Zoom to newly imported dataset on map
                    await QvxApp.XplorerManager.ShowSomething(sel.MarkExFirstItem);
                }
                else
                {
                    bool ok = false;
                    var up = new BelviVo.UI.ReportProgressNoControl();
                    try
                    {
                        var pkg = new BelviVo.Packages.PackageImporter();
                        // Save all the data items to files and import them
                        var l = (List<IMarkEx>)sel;
                        foreach (var i in l)
                        {
                            if (i is FileEx)
                            {
                                var fx = (i as FileEx);
                                var f = fx.WriteBytesToFile(QvxApp.TempDir);
                                var x = await pkg.ImportFile(f, up.ReportProgress, null, null, true);
                                // ok stays true once any file imports successfully, so a single
                                // success among failures still triggers the refresh.
                                if (x) ok = true;
                                System.IO.File.Delete(f);
                            }
                        }
                        if (ok)
                        {
                            await QvxApp.ConnectionManager.RefreshRootAsync();
                        }
                        // The returned text is the progress reporter's summary, whether or not any
                        // import succeeded.
                        s = up.Summary;
                    }
                    finally
                    {
                        up = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return s;
        }

        public object SettingsControl()
        {
            QvxApp.NetDropManager.CheckStillSameIP();
            var lblStatus = new Label();
            Action<string> statusaction = (status) =>
            {
                // The label update runs through Application.Invoke so it happens on the UI thread;
                // while the feature is not allowed, the text stays the not-available message
                // instead of the reported status.
                Eto.Forms.Application.Instance.Invoke(() =>
                 {
                     lblStatus.Text = !_ok ? Localization.AppResources.NetDropNotAvailable : status;
                 });
            };
            QvxApp.NetDropManager.OnWorkerStatusChanged += (s) => statusaction(s);
            // Shows the current status at once rather than waiting for the next change event.
            statusaction(QvxApp.NetDropManager.WorkerStatus);
            var ctl1 = new BoolSettingControl(Localization.AppResources.ActivateAppTitle,
                SettingsInstance, "Listening", 0) { Enabled = _ok };
            var cc = Localization.AppResources.NetDropHelp1;
            var lbl = new GroupBox()
            {
                Text = (cc.TogglePrefix(Helper._NoEntrySign, !_ok)),
                Content = StandardLayouts.StdLayoutVLRStd(ctl1, lblStatus)
            };
            return lbl;
        }
        private bool _ok;
        public kG.Feature Allowed { get; set; }

        /// <summary>
        /// Write-only: assigning it stores Allowed and immediately re-evaluates _ok against
        /// QvxApp.ActualVersion.
        /// </summary>
        public kG.Feature AllowedInitially
        {
            set
            {
                Allowed = value;
                SetAllowed(QvxApp.ActualVersion);
            }
        }

        public void SetAllowed(kG.gJ0 v)
        {
            // _ok takes the result of v.tBxI(Allowed); when that is false, the Listening setting
            // is forced off.
            _ok = v.tBxI(Allowed);
            if (!_ok)
            {
                // turn off listen it's not allowed in this version
                SettingsInstance.Listening = false;

            }
        }
    }
}
