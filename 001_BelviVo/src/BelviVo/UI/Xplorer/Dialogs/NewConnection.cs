/*
 * Builds modal dialogs that collect settings for a new cloud or FTP connection and pass the
 * resulting Db.Connection to a callback supplied by the caller. Run chooses a dialog from the
 * connection type. Each dialog stacks labelled inputs vertically and wraps them in a DialogEx,
 * together with an "Add" label and a local function. That function reads the current control
 * values, builds the connection and invokes refresh_action. The cloud dialog and the host/port
 * dialog keep Add disabled until a "test connection" click reports a successful Connect.
 */
using Eto.Drawing;
using Eto.Forms;
using ZensaLix.Cloud;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Localization;
using Provider = LanraVia.Live.Cloud.Providers;
using LanraVia.Db;
using Db = LanraVia.Db;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class NewConnection
    {
        /// <summary>
        /// Connection types other than QlikCloud and Ftp match no case, so the task completes
        /// without showing a dialog or calling refresh_action.
        /// </summary>
        public static async Task Run(Db.ConnectionType connectiontype, Action<Db.Connection> refresh_action)
        {
            switch (connectiontype)
            {
                case Db.ConnectionType.QlikCloud:
                    await ShowNewCloudConnection(refresh_action);
                    break;

                // Ftp opens the dialog built around FtpConnectionParameter, whose IpPort value
                // becomes the connection's Source.
                case Db.ConnectionType.Ftp:
                    await ShowNewQvmConnection(refresh_action);
                    break;
            }
        }

        static async Task ShowNewQvmConnection(Action<Db.Connection> refresh_action)
        {
            const int W_LABEL = 60;
            const int W_TEXTBOX = 160;
            var textboxName = new LabelTextbox("name:", AppResources.NewQvmConnection, W_LABEL, W_TEXTBOX);
            var ftpparams = new FtpConnectionParameter();

            var layout = new StackLayout()
            {
                Padding = 6,
                Spacing = 6,
                Orientation = Orientation.Vertical,
                Items =
                {
                    textboxName,
                    ftpparams,
                }
            };

            // Passed to DialogEx as the action for its "Add" button. It reads the textbox and
            // parameters when it runs, so the stored values are whatever the controls hold at that
            // moment. The name is trimmed of surrounding whitespace.
            void abortFtp()
            {
                var conn = new Db.Connection()
                {
                    Connectiontype = Db.ConnectionType.Ftp,
                    Source = ftpparams.IpPort,
                    Name = textboxName.Text.Trim(),
                };
                refresh_action(conn);
            }

            var dialog = new DialogEx(AppResources.ConnNewCloud, AppResources.FtpHintLanravia, layout, "Add", abortFtp, true, true)
            {
                Size = new Size(350, 300)
            };
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
        }

        static async Task ShowNewCloudConnection(Action<Db.Connection> refresh_action)
        {
            const int W_LABEL = 60;
            const int W_TEXTBOX = 160;
            // Declared before the click handler so the lambda can capture the variable. It is
            // assigned further down, before the dialog is shown, so any click that happens while
            // the dialog is open sees it set.
            DialogEx dialog = null;
            var textboxName = new LabelTextbox("name:", AppResources.NewCloudConnection, W_LABEL, W_TEXTBOX);
            var providerpicker = new OptionPicker<Provider>("provider:", W_LABEL, W_TEXTBOX);
            // ValueLabels and Values are parallel lists: the label at index i names Values[i], so
            // "Auth0" stands for Provider.Auth0.
            providerpicker.ValueLabels = new List<string> { "Qlik Sense Cloud", "Auth0" };
            providerpicker.Values = new List<Provider> { Provider.Qlik, Provider.Auth0 };
            // Preselects the first value, Provider.Qlik, so SelectedItem has a value even if the
            // user never opens the picker.
            providerpicker.SelectedItem = providerpicker.Values.First();
            var report = new ReportProgressControl(false, false);
            var btnTest = new Button() { Text = "test connection" };
            btnTest.Click += async (s, e) =>
            {
                var provider = providerpicker.SelectedItem;
                report.ReportProgress(AppResources.TextConnecting + ": " + provider.ToString(), eReportStatus.Busy);
                // A new client is created on every click, with an empty parameter string. Nothing
                // from it is kept: the connection built on Add records only the provider and the
                // name.
                var client = CloudTools.CreateCloudServices(providerpicker.SelectedItem, parameter: "");

                var isupdated = await client.Connect();
                if (isupdated)
                    report.ReportProgress("\u2705", eReportStatus.Ready);
                else
                    report.ReportProgress(client.StatusText, eReportStatus.Failed);

                // Each test sets the Add button from its own result, so a failed retest disables a
                // button that an earlier success had enabled.
                dialog.DefaultButton.Enabled = isupdated;
            };

            var layout = new StackLayout()
            {
                Padding = 6,
                Spacing = 6,
                Orientation = Orientation.Vertical,
                Items =
                {
                    textboxName,
                    providerpicker,
                    btnTest,
                    report,
                }
            };

            void abortCloud()
            {
                var conn = new Db.Connection()
                {
                    Connectiontype = Db.ConnectionType.QlikCloud,
                    Cloudprovider = providerpicker.SelectedItem,
                    Name = textboxName.Text.Trim(),
                };
                refresh_action(conn);
            }

            dialog = new DialogEx(AppResources.ConnNewCloud, "oauth2-client", layout, "Add", abortCloud, true, true)
                {
                    Size = new Size(350, 250)
                };
            // Starting disabled means the user cannot add a cloud connection before at least one
            // test has succeeded.
            dialog.DefaultButton.Enabled = false;
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
        }

        /// <summary>
        /// Same flow as the cloud dialog, except the test targets an FtpClient pointed at the
        /// address and port typed into the two textboxes.
        /// </summary>
        static async Task ShowNewFtpConnection(Action<Db.Connection> refresh_action)
        {
            const int W_LABEL = 60;
            const int W_TEXTBOX = 160;
            DialogEx dialog = null;
            var textboxName = new LabelTextbox("name:", AppResources.NewQvmConnection, W_LABEL, W_TEXTBOX);
            var textboxIp = new LabelTextbox("url", "http://xxx.yyy.nnn.mmm", W_LABEL, W_TEXTBOX);
            var textboxPort = new LabelTextbox("port", "4242", W_LABEL, W_TEXTBOX);
            var report = new ReportProgressControl(false, false);
            var btnTest = new Button() { Text = "test connection" };
            btnTest.Click += async (s, e) =>
            {
                var url = textboxIp.Text.Trim() + ':' + textboxPort.Text.Trim();
                report.ReportProgress(AppResources.TextConnecting + ": " + url, eReportStatus.Busy);
                var cloud = new FtpClient(url);
                var isupdated = await cloud.Connect();
                if (isupdated)
                    report.ReportProgress("\u2705", eReportStatus.Ready);
                else
                    report.ReportProgress(cloud.StatusText, eReportStatus.Failed);

                dialog.DefaultButton.Enabled = isupdated;
            };

            var layout = new StackLayout()
            {
                Padding = 6,
                Spacing = 6,
                Orientation = Orientation.Vertical,
                Items =
                {
                    textboxName,
                    textboxIp,
                    textboxPort,
                    btnTest,
                    report,
                }
            };

            void abortCloud()
            {
                var conn = new Db.Connection()
                {
                    Connectiontype = Db.ConnectionType.Ftp,
                    Source = textboxIp.Text.Trim() + ':' + textboxPort.Text.Trim(),
                    Name = textboxName.Text.Trim(),
                };
                refresh_action(conn);
            }

            dialog = new DialogEx(AppResources.ConnNewCloud, AppResources.FtpHintLanravia, layout, "Add", abortCloud, true, true)
                {
                    Size = new Size(350, 250)
                };
            // Add stays disabled until a test click sets it from a successful Connect.
            dialog.DefaultButton.Enabled = false;
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
        }
    }
}
