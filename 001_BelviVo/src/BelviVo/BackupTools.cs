/*
 * Backs up database files in three ways. BackupDbs copies each selected file, renamed with the
 * current date and time, into a backup subfolder of the home directory and then shows a message.
 * AddToBackFolder copies into a backup subfolder under the database root and refreshes that folder
 * through the command manager. BackupIt zips every database and the home-directory files into one
 * archive from a modal progress dialog. CheckAutomaticBackupWarning compares the stored LastBackup
 * time with a warning interval and may call BackupIt, and only a finished archive in CreateAsync
 * moves LastBackup forward.
 */
using Eto;
using Eto.Drawing;
using Eto.Forms;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Localization;
using BelviVo.UI;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo
{
    internal class BackupTools
    {
        private static bool Error { get; set; }

        /// <summary>
        /// Runs the copying on a worker thread, and the progress start and end calls bracket it. If
        /// any copy throws, the remaining files are skipped, no success message is shown, and the
        /// error is logged as a diagnostic event.
        /// </summary>
        public static async Task BackupDbs(Selection selection)
        {
            try
            {
                QvxApp.MainWindow.ReportStatus("Backing up: " + selection.ToString(), eReportStatus.ProgressStart);

                // Output directory
                string folder = Path.Combine(QvxApp.HomeDir, AppResources.SubFolderName);

                await Task.Run(async () =>
                 {
                     Helper.CreateDirectory(folder);

                     // Process - Output fileName!
                     foreach (IMarkEx db in selection)
                     {
                         // Items whose Mark is not a FileItem, or whose Source is empty, are
                         // skipped silently.
                         string source = (db.Mark as FileItem)?.Source;

                         if (!string.IsNullOrEmpty(source))
                         {
                             string fileName = Path.GetFileName(source);
                             fileName = HelperX.AddNowToFilename(fileName);
                             fileName = Path.Combine(folder, fileName);

                             QvxApp.FileOperations.CopyFile(source, fileName, false, false);
                         }
                     }
                 });

                // Reached only when every copy succeeded. It lists the selection and the target
                // folder.
                Helper.ShowMessageBox("Backing up: " + AppResources.TextSuccess + "\n\n" + selection.ToString() + "\nit was Copied to:\n" + folder, MessageBoxType.Information);
            }
            catch (Exception ex)
            {
                QvxApp.Diagnose.AddEvent("e88cf0e5", EventType.Error, ex.Message, true);
            }
            finally
            {
                // Runs on success and on failure alike, so the status bar's progress indicator is
                // always ended.
                QvxApp.MainWindow.ReportStatus("", eReportStatus.ProgressEnd);
            }
        }

        /// <summary>
        /// Unlike BackupDbs, it targets the folder under DbRoot and shows no message. The folder is
        /// wrapped as a one-item selection so the command manager can refresh it.
        /// </summary>
        public static async Task AddToBackFolder(Selection selection)
        {
            try
            {
                QvxApp.MainWindow.ReportStatus("Backing up: " + selection.ToString(), eReportStatus.ProgressStart);

                await Task.Run(async () =>
                {
                    // Find Backup directory
                    string dir = Path.Combine(QvxApp.DbRoot, AppResources.SubFolderName);
                    var dirDb = new FolderEx(new FolderItem { Source = dir }, null);
                    Selection select2 = new Selection(dirDb);

                    if (!Directory.Exists(dir))
                    {
                        // Create and UpdateAfterNew
                        Helper.CreateDirectory(dir);
                        // Called with false only when the folder is first created here, before any
                        // file is copied into it.
                        await QvxApp.CommandManager.UpdateAfterNew(select2, false);
                    }

                    foreach (IMarkEx selectedDb in selection)
                    {
                        string source = (selectedDb.Mark as FileItem)?.Source;

                        if (!string.IsNullOrEmpty(source))
                        {
                            // Append the current Date/Time to the Filename
                            string fileName = Path.GetFileName(source);
                            fileName = HelperX.AddNowToFilename(fileName);

                            // Create directory path
                            fileName = Path.Combine(dir, fileName);

                            QvxApp.FileOperations.CopyFile(source, fileName, false, false);

                            // Called with true after each copied file, so the refresh happens once
                            // per file rather than once at the end.
                            await QvxApp.CommandManager.UpdateAfterNew(select2, true);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                QvxApp.Diagnose.AddEvent("e88cf0e5", EventType.Error, ex.Message, true);
            }
            finally
            {
                QvxApp.MainWindow.ReportStatus("", eReportStatus.ProgressEnd);
            }
        }

        /// <summary>
        /// Leaves cancel false unless the user picks Cancel in the prompt, or picks Yes and the
        /// backup fails. The whole check is skipped when warnings are turned off, when the interval
        /// is below one day, or when shutting down without questions.
        /// </summary>
        public static void CheckAutomaticBackupWarning(out bool cancel)
        {
            cancel = false;
            if (!QvxApp.Settings.XPlorer.NoBackupWarning && QvxApp.Settings.XPlorer.BackupWarningDays >= 1 && !QvxApp.ShutDownNoQuestions)
            {
                // A LastBackup before 2000, such as an unset DateTime, is set to now, so the first
                // run starts the interval instead of warning at once.
                if (QvxApp.Settings.XPlorer.LastBackup.Year < 2000)
                {
                    QvxApp.Settings.XPlorer.LastBackup = DateTime.Now;
                }
                else
                {
                    TimeSpan lastBackupDelta = DateTime.Now - QvxApp.Settings.XPlorer.LastBackup;
                    // For example, with BackupWarningDays 7, a last backup 8.5 days ago prompts,
                    // while one exactly 7 days ago does not.
                    if (lastBackupDelta.TotalDays > QvxApp.Settings.XPlorer.BackupWarningDays) // Backup every n Days
                    {
                        DialogResult dlgR = Helper.AskYesNoCancel(string.Format(Resources7.r6180, QvxApp.Settings.XPlorer.LastBackup.ToShortDateString()), AppResources.Backup, MessageBoxDefaultButton.Yes);
                        if (dlgR == DialogResult.Cancel)
                        {
                            cancel = true;
                        }
                        else if (dlgR == DialogResult.Yes)
                        {
                            // A failed archive sets cancel to true, just as Cancel does.
                            cancel = !BackupIt(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the success flag from CreateAsync. ok is captured by the Shown handler and stays
        /// true if that handler never writes it.
        /// </summary>
        public static bool BackupIt(bool autoclose)
        {
            DialogEx dialog = null;
            ReportProgressControl progress;
            TextBoxReadonly txtResults;
            TableLayout layout;
            bool ok = true;

            progress = new ReportProgressControl(false, false, false);
            txtResults = new TextBoxReadonly();

            layout = new TableLayout() { Padding = 6, Spacing = new Size(5, 5) };
            layout.Rows.Add(progress);
            layout.Rows.Add(txtResults.defaultRow());

            string caption = AppResources.Backup;
            string text = AppResources.Backup + " " + (autoclose ? AppResources.Wait : "");
            dialog = new DialogEx(caption, text, layout, AppResources.StopButton);

            dialog.AbortButton.Text = AppResources.CloseButton;

            dialog.CenterDialog(QvxApp.MainWindow);
            dialog.Owner = null;     // Show on top off all other forms
            // The backup starts only once the dialog is visible. Closing is blocked during the run
            // by disabling the close button.
            dialog.Shown += async (s, e) =>
              {
                  dialog.AbortButton.Enabled = false;
                  Tuple<string, bool> res = await CreateAsync(progress.ReportProgress);

                  txtResults.Text = res.Item1;
                  ok = res.Item2;

                  dialog.AbortButton.Enabled = true;
                  // With autoclose the dialog closes itself when done. Otherwise the listed
                  // entries stay visible until the user closes it.
                  if (autoclose)
                      dialog.Close();
              };

            dialog.Closing += async (s, e) =>
            {
            };

            // Blocks until the dialog closes, which is why ok can be read straight after.
            dialog.ShowModal();
            return ok;
        }

        /// <summary>
        /// Returns the text listing every archive entry with a true flag, or the exception message
        /// with false after showing it as a warning.
        /// </summary>
        private static async Task<Tuple<string, bool>> CreateAsync(ReportProgressDelegate progress)
        {
            string result = "";
            try
            {
                await Task.Run(() =>
                {
                    progress(AppResources.RetrievingDataBase, eReportStatus.ProgressStart);

                    // all dbs
                    var files = QvxApp.FileOperations.GetFiles(QvxApp.DbRoot, LanraVia.Files.Filetypes.Qvf, false, true);

                    //Rest
                    var files2 = QvxApp.FileOperations.GetFiles(QvxApp.HomeDir, "*.*", false, false);

                    // Output directory
                    string dir = System.IO.Path.Combine(QvxApp.HomeDir, AppResources.SubFolderName);
                    Helper.CreateDirectory(dir);

                    // The timestamp keeps names apart between runs. CreateNew throws if the name
                    // already exists, and that lands in the catch.
                    string fileName = "Backup_" + HelperX.NowToString() + ".zip";
                    string outputfile = System.IO.Path.Combine(dir, fileName);

                    int i = 0;
                    using (FileStream fileStream = new FileStream(outputfile, FileMode.CreateNew))
                    using (ZipArchive zip = new ZipArchive(fileStream, ZipArchiveMode.Update))
                    {
                        foreach (var file in files)
                        {
                            // The percentage uses integer division. With 4 files it reports 0, 25,
                            // 50 and 75, and then 99 for the remaining files. An empty list skips
                            // the loop, so no division by zero occurs.
                            progress(AppResources.CheckingForOpenDBsBeforeBackup + file.Name, eReportStatus.ProgressStart, i++ * 100 / files.Count);
                            // Any open database whose path matches the file, ignoring case, is
                            // closed before its file is added.
                            var db = QvxApp.DatabaseFactory.AllDbs.FirstOrDefault(v => v.Path.EqualCaseInvariant(file.LocalPathFile));
                            db?.Close();

                            // Database files go under a DB folder inside the archive, and
                            // home-directory files go at its root.
                            zip.CreateEntryFromFile(file.LocalPathFile, Path.Combine("DB", Path.GetFileName(file.LocalPathFile)));
                        }

                        progress(@"Adding log and rest files.", eReportStatus.ProgressStart, 99);
                        foreach (var file in files2)
                            zip.CreateEntryFromFile(file.LocalPathFile, Path.GetFileName(file.LocalPathFile));

                        foreach (ZipArchiveEntry item in zip.Entries)
                            HelperX.AddLine(ref result, item.FullName);

                        HelperX.AddLine(ref result, "Backup done to:" + outputfile);
                    }
                    progress("", eReportStatus.ProgressEnd);
                    // Skipped when an exception is thrown, so a failed archive does not reset the
                    // warning interval.
                    QvxApp.Settings.XPlorer.LastBackup = DateTime.Now;

                });
            }
            catch (Exception ex)
            {
                result = HelperX.CreateExeptionMessage(ex);
                Helper.ShowMessageBox(result, MessageBoxType.Warning);
                return new Tuple<string, bool>(result, false);
            }
            return new Tuple<string, bool>(result, true);
        }
    }
}
