/*
 * Builds a modal dialog for editing live location sharing on a copy of the Live settings. The copy
 * becomes the app's settings and is saved only when the dialog invokes the action handed to it.
 * CreateLayout binds each setting control to that copy and re-evaluates the send button whenever
 * the ID, interval or key list changes. The send button shares the current position with the
 * edited settings, or reports why no position is available. The progress area opens with the
 * status of the share client's last result.
 */
using System;
using BelviVo.Settings;
using BelviVo.Settings.Controls;
using BelviVo.UI;
using Eto.Forms;
using kG;

using BelviVo.Live;

namespace BelviVo.Live
{
    public class ShareControl : TableLayout
    {
        public static void ShowDialog()
        {
            // Edits go to a copy, so the running settings stay untouched unless del runs; del
            // swaps in the whole Live object and then saves.
            var livesettings = QvxApp.Settings.Live.Copy();
            Action del = () =>
            {
                QvxApp.Settings.Live = livesettings;
                QvxApp.SaveSettings();
            };
            var dlg = new DialogEx(LanraVia.Localization.AppResources.TextShare, LanraVia.Localization.AppResources.TextShare,
                CreateLayout(livesettings), komzZiliziloz.eVg3njbNXLPNy, del, true, true, false)
            {
                DefaultButton = null,
                Size = new Eto.Drawing.Size(350, 400)
            };
            dlg.HideKeepOpen();
            dlg.ShowModal();
        }

        public static Control CreateLayout(LiveSettings settings)
        {
            var livesettings = settings;
            int wLabels = 100;
            var progress = new ReportProgressControl();
            progress.ReportProgress(QvxApp.LiveManager.ShareClient.LastResult.Status, LanraVia.eReportStatus.Info, 0);

            var btnSendNow = new Button() { Text = LanraVia.Localization.AppResources.ShareNow };

            // Enabled only when the ID is not blank, HelperAzure accepts the key list and the
            // interval is strictly above 10 seconds; an interval of exactly 10 keeps the button
            // disabled.
            Action updateaction = () => btnSendNow.Enabled = !string.IsNullOrWhiteSpace(livesettings.ShareMyID) 
                                                             && LanraVia.Live.Azure.HelperAzure.IsProperKeyList(livesettings.SharedKeys) 
                                                             && livesettings.ShareIntervallSeconds>10;

            var boolshare = new BoolSettingControl(LanraVia.Localization.AppResources.ShareMyLocation, livesettings, komzZiliziloz.ecJKMqeV5Y, 0);
            // The interval is bounded from 10 to 24*3600 = 86400 seconds, and each change re-runs
            // the enable check.
            var value1 = new NumericStepperSettingControl(LanraVia.Localization.AppResources.ShareIntervallSec, livesettings, komzZiliziloz.eligAE85dc, 10, 24 * 3600, 0, 10, 0, wLabels)
            {
                ValueChangedAction = (s, v) => updateaction()
            };

            var value2 = new NumericSettingControl<string>(komzAofpoCmat.ea2LNLbDsc, livesettings, komzZiliziloz.ejA6Eno0ln, 0, wLabels)
            {
                ValueChangedAction = (s,v) => updateaction()
            };

            var value3 = new NumericSettingControl<string>(LanraVia.Localization.AppResources.SharedKeys, livesettings, komzZiliziloz.eZZtQDRegm, 0, wLabels)
            {
                ValueChangedAction = (s, v) => updateaction()
            };

            // This value plays no part in the enable check, so it has no change callback.
            var value4 = new NumericSettingControl<string>(LanraVia.Localization.AppResources.TextSendMyStatus, livesettings, komzZiliziloz.eOKZHkNQFHDE, 0, wLabels);

            // Sends with the edited copy, so unsaved changes in the dialog already take effect
            // here.
            btnSendNow.Click += async (a, b) =>
            {
                if (QvxApp.MyLocationManager.HasLocation)
                {
                    await QvxApp.LiveManager.ShareLocation(QvxApp.MyLocationManager.Location, livesettings, progress.ReportProgress);
                }
                else
                {
                    // Without a position, the message says whether location is active but has no
                    // fix yet or is switched off.
                    if (QvxApp.MyLocationManager.IsActive)
                    {
                        progress.ReportProgress(LanraVia.Localization.AppResources.TextNoGpsPosition, LanraVia.eReportStatus.Info, 0);
                    }
                    else
                    {
                        progress.ReportProgress(LanraVia.Localization.AppResources.TextGpsIsOff, LanraVia.eReportStatus.Info, 0);
                    }
                }
            };

            // Runs once so the button state matches the loaded settings before any control
            // changes.
            updateaction();
            return StandardLayouts.StdLayoutVLRStd(boolshare, new Eto.Forms.Label(), value1, value2, value3, value4,
                new Eto.Forms.Label(), StandardLayouts.StdLayoutV(null, btnSendNow, null), progress);
        }
    }

    public class SendControl : TableLayout
    {
        public SendControl()
        {
        }
    }
}
