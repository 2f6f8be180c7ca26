/*
 * Shows two modal dialogs that move a Selection to or from external data providers. The send
 * dialog gathers upload destinations and lets the user pick one. It shows that provider's own
 * parameter control and runs the send on a background task, marking the selection as sent. The
 * download dialog starts its own download at once, collects the local file paths, and hands them
 * to a callback only when every item succeeded. The last destination name picked is kept in a
 * static field that all send dialogs share, so the picker can reselect it by name.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.UI.Icons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using static LanraVia.Db.EnumsConsts;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class ExternalData
    {
        /// <summary>
        /// Shared by every send dialog; holds the name, not the provider, so a matching provider
        /// from a fresh scan can be preselected.
        /// </summary>
        static string _lastChoice;

        /// <summary>
        /// Show the send dialog
        /// </summary>
        public static void ShowSendDialog(Selection selection) => ShowSendDialog(selection, icDest: null);
        public static void ShowSendDialog(Selection selection, IExternalDataProvider icDest, Action aftersendaction = null) => ShowSendDialog1(selection, dest: icDest, aftersendaction: aftersendaction);


        /// <summary>
        /// Device providers come first, then connection providers are appended to the same list.
        /// NetDrop devices are added last, after awaiting a scan for the selection's datatype, and
        /// only when tBxI returns true for the NetDrop feature.
        /// </summary>
        static async Task<List<IExternalDataProvider>> GetAllSendDestinations(Selection selection)
        {
            var alldevices = QvxApp.DeviceManager.GetProvidersForUpload(selection);

            var connect = QvxApp.ConnectionManager.GetUploadProviders(selection);
            alldevices.AddRange(connect);

            if (QvxApp.ActualVersion.tBxI(kG.Feature.NetDrop))
            {
                //refresh netdrop
                await QvxApp.NetDropManager.Scan(selection.Datatype);
                alldevices.AddRange(QvxApp.NetDropManager.AvailableDevices);
            }

            return alldevices;
        }

        static async void ShowSendDialog1(Selection selection, IExternalDataProvider dest, Action aftersendaction)
        {
            // Clearing the flag means the first send from this dialog never asks the "sent
            // already" question.
            selection.SentOk = false;

            var btnSend = new Button { Text = AppResources.TextSend };
            // The refresh button is hidden when a destination was passed in, so the picker then
            // stays fixed to that one provider.
            var btnRefresh = new Button
            {
                ToolTip = AppResources.TextRefresh,
                Image = IconFactory.GetToolbarIcon("Sync", 0, 2),
                Size = EtoHelper.ButtomImageSize,
                Style = "small",
                Visible = dest == null
            };

            var progress = new ReportProgressControl(false, false, false);
            var destoptionspanel = new Panel();

            Control destoptions = null;

            OptionPicker<IExternalDataProvider> destpicker = new OptionPicker<IExternalDataProvider>(AppResources.TextDevice, pickerWidth: 250);
            // A new value swaps in that provider's parameter control and enables Send only for a
            // non-null provider. A null value empties the panel and stores null as the last
            // choice.
            destpicker.OnNewValue += (v) =>
            {
                dest = v;
                ExternalData._lastChoice = dest?.Name;

                destoptions = dest?.SendParameterControl(selection, progress.ReportProgress) as Control;
                destoptionspanel.Content = destoptions;
                btnSend.Enabled = dest != null;
            };

            async void filldestpicker(bool full)
            {
                progress.ReportProgress("Scanning...", eReportStatus.busy);
                btnRefresh.Enabled = false;

                // OnNewValue writes _lastChoice whenever the picker reports a value, so the name
                // is saved here and restored below, before it is used to reselect.
                string lastchoice = ExternalData._lastChoice;

                List<IExternalDataProvider> alldevices;
                // Without a full refresh and with a destination already set, the list holds only
                // that provider. Refresh passes full and always rescans.
                if (dest == null || full)
                    alldevices = await GetAllSendDestinations(selection);
                else
                    alldevices = new List<IExternalDataProvider> { dest };

                destpicker.ValueLabels = alldevices.Select(v => v.Name).ToList();
                destpicker.Values = alldevices;

                ExternalData._lastChoice = lastchoice;

                // Find yields null when no name matches, which leaves nothing selected.
                destpicker.SelectedItem = destpicker.Values.Find(d => d.Name == ExternalData._lastChoice);

                destpicker.SetLabel(DbHelper.CountRecords(eDatatypes.QlmLocationSet, alldevices.Count));

                // The text is empty when devices were found. The NetDrop worker status is appended
                // whenever the worker is inactive, even if devices were found.
                var sss = alldevices.Count == 0 ? string.Format(AppResources.SendNoDeviceFound, DbHelper.DatatypesToString(selection.Datatype)) : "";
                if (!QvxApp.NetDropManager.WorkerActive)
                {
                    sss += Environment.NewLine + Environment.NewLine + QvxApp.NetDropManager.WorkerStatus;
                }

                progress.ReportProgress(sss, eReportStatus.info);
                btnRefresh.Enabled = true;
            }

            // Not awaited; the scan runs while the dialog is built and shown.
            filldestpicker(full: false);

            btnRefresh.Click += (s, e) => filldestpicker(full: true);

            // Runs on the thread pool through Task.Run. Any exception becomes a message in the
            // progress control and a false result instead of escaping.
            async Task<bool> senddata()
            {
                try
                {
                    await QvxApp.DatabaseFactory.Send(selection, dest);
                    return true;
                }
                catch (Exception ex)
                {
                    string msg = HelperX.CreateExeptionMessage(ex);
                    progress.ReportProgress(msg, eReportStatus.error);
                    return false;
                }
            }

            async void btnSend_Click(object s, EventArgs e)
            {
                // Declining the confirmation returns without sending.
                if (selection.SentOk)
                {
                    if (!Helper.AskCancel(AppResources.DataWasSentAlready + Environment.NewLine + AppResources.QuestionSendAgain, null, MessageBoxDefaultButton.OK))
                        return;
                }

                progress.ReportProgress("Sending...", eReportStatus.busy);
                // Disabled while sending so a second click cannot start a parallel send;
                // re-enabled whether or not the send succeeded.
                btnSend.Enabled = false;

                var success = await Task.Run(senddata);

                btnSend.Enabled = true;

                if (success)
                {
                    selection.SentOk = true;
                    progress.ReportProgress(AppResources.TextSuccess, eReportStatus.info);
                    // The callback runs only after a successful send.
                    aftersendaction?.Invoke();
                }
            }

            btnSend.Click += btnSend_Click;

            var bottom = StandardLayouts.Table(StandardLayouts.StdLayoutV(null, btnSend), progress);
            var l = StandardLayouts.Table(StandardLayouts.StdLayoutV(destpicker, btnRefresh), destoptionspanel, bottom, new Padding(6), new Size(6, 6));

            var title = " — " + AppResources.TextSend;
            var description = string.Format("{0}", selection.ToString());

            // Only a Cancel button is added; sending happens through the embedded Send button.
            var dlg = new DialogEx(title, description, l, AppResources.DialogButtonCancel) { Size = new Size(550, 450) };
            QvxApp.Settings.Dialogs.LoadPosition(dlg);

            await dlg.ShowModalAsync();
        }

        public static async void Download(Selection selection, string destpath, Action<List<string>> actionafterdownload)
        {
            DialogEx dialog = null;
            var progress = new ReportProgressControl(false, false, false);

            var title = "TextDownload";
            var description = selection.ToString();
            var downloadhelp = "TextDownload" + Environment.NewLine + description + Environment.NewLine + "&Destination" + Environment.NewLine + destpath;

            var btnDownload = new Button { Text = "TextDownload" };

            var l = new StackLayout { Padding = 6, Spacing = 12, Orientation = Orientation.Vertical, Items = { downloadhelp, progress } };
            dialog = new DialogEx(AppResources.Global_Export, title, l, AppResources.DialogButtonCancel);
            QvxApp.Settings.Dialogs.LoadPosition(dialog);
            dialog.AbortButton.Text = AppResources.CloseButton;

            // Items are downloaded one after another, each awaited on the thread pool before the
            // next starts. Each item is expected to be a FileItem whose provider does the
            // download.
            async void btnDownload_clicl(object s, EventArgs e)
            {
                try
                {
                    progress.ReportProgress(AppResources.TextExecuting, eReportStatus.busy);
                    List<string> downloadedfiles = new List<string>();

                    //foreach one download task will be made
                    foreach (var markex in (List<IMarkEx>)selection)
                    {
                        await Task.Run(async () =>
                        {
                            //background task
                            var file = markex.Mark as FileItem;
                            if (await file.ExternalDataProvider.Download(file.Properties, destpath))
                            {
                                downloadedfiles.Add(file.Properties.LocalPathFile);
                            }
                        });
                    }

                    // Success means every item downloaded. For example, with 3 items and 2
                    // downloads the error text is shown, the dialog stays open and the callback is
                    // skipped.
                    if (selection.Count == downloadedfiles.Count)
                    {
                        progress.ReportProgress(AppResources.M_DoneSuccess, eReportStatus.info);
                        // Any failure to close is ignored so the callback still receives the file
                        // paths.
                        try { dialog.Close(); } catch (Exception) { }
                        actionafterdownload(downloadedfiles);
                    }
                    else
                        progress.ReportProgress($"txtErrors", eReportStatus.info);
                }
                catch (Exception ex)
                {
                    string msg = HelperX.CreateExeptionMessage(ex);
                    progress.ReportProgress(msg, eReportStatus.error);
                }
            }

            btnDownload.Click += btnDownload_clicl;


            // The download is started before the dialog is shown. The async handler returns at its
            // first await, so the modal dialog opens while files are still downloading.
            btnDownload.PerformClick();

            await dialog.ShowModalAsync();
        }
    }
}
