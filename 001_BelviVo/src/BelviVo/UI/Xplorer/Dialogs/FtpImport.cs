/*
 * Runs an FTP server from a modal dialog and keeps the database list in step with what clients
 * upload or delete. A checkbox starts the server on the entered port, using the destination's
 * first item Source as its folder, and stops it when cleared; closing the dialog also stops it.
 * Files whose content matches the data file type are opened or deleted through
 * QvxApp.DatabaseFactory, after which the caller's add_action or delete_action runs; other files
 * are only reported.
 */
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Live.Ftp;
using LanraVia.Localization;
using BelviVo.UI.Controls;
using ZensaLix.Cloud;
using System;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class FtpImport
    {
        #region FTP-Server

        public async static Task FtpSetup(Selection destselection, Action add_action, Action<Selection> delete_action)
        {
            int labelwidth = 60, textwidth = 160;

            var textboxUser = new LabelTextbox(LanraVia.Localization.AppResources.FtpUser, HelperSystem.GetUserName(), labelwidth, textwidth, false, false);
            var textboxPort = new LabelTextbox(LanraVia.Localization.AppResources.FtpPort, "2121", labelwidth, textwidth, false, true);

            var report = new ReportProgressControl();

            var _ftpServer = new ZensaLix.Cloud.FtpServer();
            _ftpServer.OnMessage += (message) => { report.ReportProgress(message); };
            _ftpServer.OnFileAdded += (file) =>
            {
                // Only files that Filetypes.MatchContent accepts as data files are opened;
                // add_action gets no argument, unlike delete_action.
                if (Filetypes.MatchContent(file, Subtype.Datafile))
                {
                    QvxApp.DatabaseFactory.OpenDatabase(file);
                    add_action();
                    report.ReportProgress("File added to Database: " + file);
                }
                else
                {
                    report.ReportProgress("File not matched" + Environment.NewLine + file);
                }
            };
            _ftpServer.OnFileDeleted += (file) =>
            {
                if (Filetypes.MatchContent(file, Subtype.Datafile))
                {
                    // The deleted path is wrapped as a FileEx so the same object goes to DeleteDbs
                    // and to the caller.
                    var fileel = FileEx.Create(file, QvxApp.DatabaseFactory);
                    QvxApp.DatabaseFactory.DeleteDbs(fileel);
                    delete_action(fileel);
                    report.ReportProgress("File deleted from Database" + Environment.NewLine + file);
                }
                else
                {
                    report.ReportProgress("File not matched" + Environment.NewLine + file);
                }
            };

            var checkbutton = new Eto.Forms.CheckBox() { Text = AppResources.FtpActivateServer };
            checkbutton.CheckedChanged += (s, e) =>
            {
                if (checkbutton.Checked.Value)
                {
                    // A text such as "2121" starts the server; anything TryParse rejects unchecks
                    // the box and leaves the port editable.
                    if (Int32.TryParse(textboxPort.Text, out var port))
                    {
                        var destinationfolder = destselection.MarkFirstItem.Source;
                        _ftpServer.Start(port, destinationfolder);
                        // Locked while the server runs so the shown port matches the one in use.
                        textboxPort.Enabled = false;
                    }
                    else
                    {
                        report.ReportProgress("Port falsch");
                        textboxPort.Enabled = true;
                        checkbutton.Checked = false;
                    }
                }
                else
                {
                    _ftpServer.Stop();
                    textboxPort.Enabled = true;
                }

            };

            var cont = new Eto.Forms.StackLayout() { Padding = 6, Spacing = 6, Orientation = Eto.Forms.Orientation.Vertical };
            cont.Items.Add(textboxUser);
            cont.Items.Add(textboxPort);
            cont.Items.Add(checkbutton);
            cont.Items.Add(report);

            var dialog = new DialogEx(AppResources.FtpSetup, AppResources.FtpSetup_help, cont, "Schließen");
            dialog.HideKeepOpen();
            // Stops the server however the dialog is closed, so it does not keep running after
            // FtpSetup returns.
            dialog.Closing += (s, e) => { _ftpServer?.Stop(); };

            await dialog.ShowModalAsync();
        }

        #endregion

    }
}
