/*
 * Offers static entry points that let the user import data: database packages into a folder, files
 * of one datatype into a category, GPS files, device data, and a bulk migration from a chosen
 * folder. Import routes a folder destination to ImportDatabases and a category destination through
 * ImportIntoCategory and ImportFilesInto to ImportFiles. ImportFiles and Migrate build modal
 * dialogs and run ImportManager off the UI thread, reporting through a ReportProgressControl whose
 * Summary is copied into a read-only text box at the end. The static RefreshAction and the
 * DefaultDest property, which is evaluated again on every read, are shared by several entry
 * points.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.DragDrop;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Navi;
using BelviVo.Database;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;

namespace BelviVo.Import
{
    [SuppressMessage("ReSharper", "ConvertClosureToMethodGroup")]
    public class ImportDialogs
    {
        /// <summary>
        /// Runs once, before any static member is used. The async lambda becomes an async void
        /// Action, so callers of RefreshAction do not wait for UpdateAfterNew to finish.
        /// </summary>
        static ImportDialogs()
        {
            RefreshAction = async s =>
            {
                await QvxApp.CommandManager.UpdateAfterNew(s, true);
            };
        }

        public ImportDialogs()
        {
        }

        /// <summary>
        /// Getter-only, so the static constructor is the only place it is assigned.
        /// </summary>
        private static Action<Selection> RefreshAction { get; }

        /// <summary>
        /// Uses the current selection when it is a single folder. Otherwise it wraps a new folder
        /// item at the root connection's source. For example, with a category selected, imports
        /// land in the root folder. Each read builds the value again.
        /// </summary>
        private static Selection DefaultDest
        {
            get
            {
                if (QvxApp.CommandManager.Selection.IsSingleFolder)
                    return QvxApp.CommandManager.Selection;

                return new Selection(DbHelper.NewMarkEx(new FolderItem{Source = ConnectionManager.RootConnection.Source}, null, QvxApp.DatabaseFactory, null));
            }
        }

        /// <summary>
        /// A null destination returns at once. A selection that is neither a single folder nor a
        /// single category does nothing.
        /// </summary>
        public static async Task Import(Selection destination)
        {
            if (destination == null)
                return;

            if (destination.IsSingleFolder) // Layer or Folder
                await ImportDatabases(destination, RefreshAction);
            else if (destination.IsSingleCategorie)
                await ImportIntoCategory(destination, RefreshAction);
        }

        public static async Task ImportDbs()
        {
            await ImportDatabases(DefaultDest, RefreshAction);
        }

        public static async Task ImportGps()
        {
            // A null result ends the method without importing or refreshing.
            var files = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportGpsData, AppResources.ImportSelectFile, "", QvxApp.MainWindow);
            if (files == null)
                return;

            // Passing DefaultDest as createdbindestfolder makes ImportFiles create one mark per
            // successful file under that folder, instead of collecting ImportedMarks.
            await ImportFiles(files.ToArray(), new List<EnumsConsts.eDatatypes> {EnumsConsts.eDatatypes.Devicegps}, DefaultDest);
            // Runs only after the import dialog has closed, because ImportFiles awaits
            // ShowModalAsync. The refresh itself is not awaited.
            RefreshAction(DefaultDest);
        }

        /// <summary>
        /// Accounts and their licences are imported in the account dialog.
        /// </summary>
        public static async Task ImportAccountsView()
        {
            await kG.P7p.smn();
        }

        public static async Task ImportFromDevice(Selection device)
        {
            // Both conditions are needed because the lookup after the paste reads the name of the
            // first item's viewmodel.
            if (!device.CanDownload || device.MarkExFirstItem.Viewmodel == null)
            {
                Helper.ShowMessageBox("The data of this device cannot be imported.", MessageBoxType.Information);
                return;
            }

            // The device is copied into DefaultDest. The new database is looked up and revealed
            // only when the paste reports success.
            if (await QvxApp.CommandManager.Execute_pasteaction(device, DefaultDest, DropAction.Copy))
            {
                // Matches by viewmodel name and skips temporary databases. Find returns the first
                // match.
                var db = QvxApp.DatabaseFactory.AllDbs.Find(d => d.Name == device.MarkExFirstItem.Viewmodel.Name && !d.IsTemp);
                // An Md4 UID built from the database path lets the tree expand down to that
                // database and select it.
                var uid = new UID {Datatype = EnumsConsts.eDatatypes.Md4, Path = db.Path};
                await QvxApp.XplorerManager.Active.TreeControl.ExpandAndSelect(uid, null, false);
            }
        }

        /// <summary>
        /// Each file is tried with every datatype in the list, in order, so one file can add marks
        /// more than once. The returned selection is filled inside the dialog's Shown handler and
        /// is returned once the modal dialog closes.
        /// </summary>
        public static async Task<Selection> ImportFiles(string[] files, List<EnumsConsts.eDatatypes> datatypes, Selection createdbindestfolder = null)
        {
            var newmarks = new Selection();
            var progress = new ReportProgressControl(false, true, false);

            #region dialog
            var labelresult = new TextBoxReadonly();
            var layout = StandardLayouts.Table(progress, labelresult);
            var dialog = new DialogEx(QvLoc.Resources.Resources7.r4150, AppResources.Importing + AppResources.TextFiles, layout, AppResources.TextClose);
            #endregion

            #region start import
            // Kept as an async lambda and started from the Shown handler, so the progress control
            // is on screen before any work begins.
            Action importaction = async () =>
            {
                var factory = new ImportManager(null);
                // The counter is incremented before formatting, so with three files the messages
                // count 1, 2 and 3.
                var i = 0f;
                // The loop runs on the thread pool. A false result from ReportProgress ends it,
                // but this is checked only before each file, so a cancel during a file still lets
                // all datatypes for that file finish.
                await Task.Run(async () =>
                {
                    foreach (var filepath in files)
                    {
                        if (!progress.ReportProgress(string.Format(AppResources.ImportFilesI, ++i, files.Count()) + filepath, eReportStatus.INFO))
                            break;
                        foreach (var dt in datatypes)
                        {
                            if (await factory.ImportFile(filepath, dt, null, null, false))
                            {
                                if (createdbindestfolder == null)
                                {
                                    // Without a destination folder, the factory's ImportedMarks
                                    // are read after each successful ImportFile call.
                                    var f = factory.ImportedMarks;
                                    if (f != null)
                                        newmarks.AddRange(f);
                                }
                                else
                                {
                                    // With a destination folder, the mark is built from the file
                                    // path under that folder.
                                    var f = factory.CreateNewMarkEx(filepath, createdbindestfolder, null);
                                    if (f != null)
                                    {
                                        newmarks.Add(f);
                                    }  
                                }
                            }
                        }
                    }
                });
                // On a clean success (at least one mark, no factory error, not cancelled) the
                // dialog closes by itself. In every other case it stays open and shows an
                // explanation.
                if (newmarks.Count > 0 && !factory.HasError && !progress.WasCancelled)
                {
                    dialog.Close();
                    return;
                }

                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                if (newmarks.Count == 0)
                {
                    // The message names each attempted datatype and the file count. AddToString
                    // then appends factory.Error after a blank line.
                    var txt = string.Format(AppResources.ImportNothingFound, string.Join(", ", datatypes.Select(d => DbHelper.DatatypesToString(d))), DbHelper.CountRecords(EnumsConsts.eDatatypes.File, files.Count()));
                    HelperX.AddToString(ref txt, Environment.NewLine + Environment.NewLine, factory.Error);
                    labelresult.Text = txt;
                    // The null-conditional makes the comparison false when CantImportMarks is
                    // null, so the extra list appears only when it has entries.
                    if (factory.CantImportMarks?.Count > 0)
                    {
                        string other = string.Join(", ", factory.CantImportMarks.Select(d => DbHelper.DatatypesToString(d.Datatype)));
                        labelresult.Text += Environment.NewLine + Environment.NewLine + AppResources.ImportOtherTypes + Environment.NewLine + other;
                    }
                }
                else
                {
                    // Reached when some marks were created despite an error or a cancel.
                    labelresult.Text = AppResources.ImportHasErrorMessage + Environment.NewLine + factory.Error;
                }

                // The cancel notice is put in front of whichever message was chosen above.
                if (progress.WasCancelled)
                {
                    labelresult.Text = AppResources.TextCancelled + Environment.NewLine + labelresult.Text;
                }
            };
            #endregion

            #region start
            dialog.HideKeepOpen();

            dialog.Shown += (s, e) =>
            {
                importaction();
            };

            // Returns when the dialog is closed, either by the success path or by the user.
            await dialog.ShowModalAsync();
            #endregion
            return newmarks;
        }

        public static async Task ImportFilesInto(string[] files, Selection destination)
        {
            try
            {
                // Only the category's own datatype is tried, and no destination folder is passed,
                // so the marks come from ImportedMarks.
                var nn = await ImportFiles(files, new List<EnumsConsts.eDatatypes> {destination.CategorieDatatype});
                if (nn.Count > 0)
                {
                    // Viewmodel and category are assigned before the info dialog is shown.
                    DefaultTables.AssignViewmodelAndCat(nn, destination);
                    // The info dialog receives this callback. For each MapEx whose MapItem URL
                    // ends in ".ux5" (any case), it imports the file at the real path into the
                    // router database.
                    Action<Selection> refresher = async s =>
                    {
                        foreach (IMarkEx e in s)
                        {
                            if (e is MapEx)
                            {
                                if (e.Mark is MapItem mark && mark.Url.EndsWithCaseInvariant(".ux5"))
                                {
                                    await RouterDbFactory.Import(Rootfolder.ToRealPath(mark.Url), null);
                                }
                            }
                        }
                    };
                    QvxApp.XplorerManager.InfoDialogs.ShowInfo(nn, refresher, string.Format(AppResources.ImportSaveHint, nn.ToString(), destination.ToString()));
                }
            }
            catch (Exception e)
            {
                // Exceptions from the import, the assignment or ShowInfo are handled here, so
                // ImportIntoCategory and Import never see them.
                Helper.ExceptionHandler(e);
            }
        }

        private static async Task ImportIntoCategory(Selection destination, Action<Selection> refresh_action)
        {
            // The purpose of the file dialog follows the category's datatype.
            var fc = FileDialogChoices.DatatypeToPurpose(destination.CategorieDatatype);
            var files = OpenFileDialogEx.GetOpenFilenames(fc, AppResources.ImportSelectFile, "", QvxApp.MainWindow);
            if (files == null)
                return;

            await ImportFilesInto(files.ToArray(), destination);
        }

        public static async Task Migrate()
        {
            #region dialog
            // Declared before the handlers that capture it. It is assigned just before the dialog
            // is shown, so any click already sees the instance.
            DialogEx dialog = null;
            var title = AppResources.Migrate1;
            var info = AppResources.Migrate2;
            var startfolder = "";

            var bChooseFolder = new Button {Text = AppResources.ChooseFolder + QvLoc.Resources.Resources6.r4000111};
            var lblFolder = new Label {Text = startfolder};
            var bSearch = new Button {Text = AppResources.TextSearch};
            var lblSearch = new Label {Text = ""};

            // Each Tag is the filter string passed to GetFiles during the search. Only the last
            // box starts checked.
            var chkAll = new List<CheckBox>
            {
                new CheckBox { Text = AppResources.ttxrPRD, Tag = QvxApp.ActualVersion.Name },
                new CheckBox { Text = AppResources.ImportGps, Tag = QvLoc.Resources.Resources6.r4200 },
                new CheckBox { Text = AppResources.RoutesPins, Tag = AnlId.Resources.Resources6.l1312600 },
                new CheckBox { Text = AppResources.ImportOtherTypes, Tag = AnlId.Resources.Resources6.it920922 },
                new CheckBox { Text = AppResources.Itinero + " " + AppResources.TextSteeringFiles, Tag = AnlId.Resources.Resources6.l140220 },
                new CheckBox { Text = AppResources.TextPhoto, Tag = AnlId.Resources.Resources6.mdm201308 },
                new CheckBox { Text = AppResources.TextMaps, Tag = AnlId.Resources.Resources6.a120124 },
                new CheckBox { Text = AppResources.MasterMapTile + " (" + AppResources.MasterMapFormat + ")", Tag = AnlId.Resources.Resources6.l100322 },
                new CheckBox { Text = AppResources.TextCommas, Tag = AnlId.Resources.Resources6.csv110509 , Checked = true}
            };
            var chkSelectAll = new CheckBox {Text = AppResources.SelectAll};
            chkSelectAll.CheckedChanged += (s, e) =>
            {
                foreach (var cb in chkAll)
                    cb.Checked = chkSelectAll.Checked;
            };

            var progress = new ReportProgressControl(false, false, false);
            var txtResults = new TextBoxReadonly();

            StackLayout layout = null;
            // With the feature, all nine boxes and Select All are shown. Without it, only indices
            // 0, 1 and 8 appear. The hidden boxes stay in chkAll but stay unchecked, because
            // Select All is not shown in that layout.
            if (QvxApp.ActualVersion.tBxI(kG.Feature.ImportOther))
            {
                layout = StandardLayouts.StdLayoutVLRStd(
                    new Label {Text = info},
                    StandardLayouts.StdLayoutV(bChooseFolder, lblFolder),
                    StandardLayouts.StdLayoutV(chkAll[0], chkAll[1]),
                    StandardLayouts.StdLayoutV(chkAll[2], chkAll[3], chkAll[4]),
                    StandardLayouts.StdLayoutV(chkAll[5], chkAll[6], chkAll[7]),
                    StandardLayouts.StdLayoutV(chkAll[8], chkSelectAll),
                    StandardLayouts.StdLayoutV(bSearch, lblSearch),
                    progress,
                    new StackLayoutItem(txtResults, HorizontalAlignment.Stretch, true));
            }
            else
            {
                layout = StandardLayouts.StdLayoutVLRStd(
                    new Label {Text = info},
                    StandardLayouts.StdLayoutV(bChooseFolder, lblFolder),
                    StandardLayouts.StdLayoutV(chkAll[0], chkAll[1]),
                    StandardLayouts.StdLayoutV(chkAll[8]),
                    StandardLayouts.StdLayoutV(bSearch, lblSearch),
                    progress,
                    new StackLayoutItem(txtResults, HorizontalAlignment.Stretch, true));
            }
            #endregion

            #region choose folder
            bChooseFolder.Click += async (s1, e1) =>
            {
                // A null path keeps the previously chosen folder.
                var folderpath = SelectFolderDialogEx.Show(FileDialogPurpose.ImportDbs, AppResources.ImportSelectFolder, null, dialog);
                if (folderpath != null)
                {
                    startfolder = folderpath;
                    lblFolder.Text = folderpath;
                }
            };
            #endregion

            // Shared by the search and start handlers. Each search replaces it, so the start
            // handler always uses the latest search.
            var files = new List<string>();

            #region search
            bSearch.Click += async (s1, e1) =>
            {
                // Searching needs an existing folder. Otherwise a prompt is shown and nothing
                // changes.
                if (string.IsNullOrEmpty(startfolder) || !Directory.Exists(startfolder))
                {
                    txtResults.Text = AppResources.ImportSelectFile;
                    return;
                }

                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                progress.Summary = "";
                txtResults.Text = progress.Summary;
                // The start button stays disabled while searching and is enabled again only if
                // files were found.
                dialog.DefaultButton.Enabled = false;

                files = new List<string>();
                foreach (var cb in chkAll)
                {
                    // Checked is a nullable bool, hence .Value.
                    if (!cb.Checked.Value)
                        continue;

                    var filter = (string) cb.Tag;
                    var label = cb.Text;
                    // The filters are searched one after another, each awaited, so the appends to
                    // files never overlap. A failure is reported for that filter and the loop goes
                    // on.
                    await Task.Run(() =>
                    {
                        try
                        {
                            var found = QvxApp.FileOperations.GetFiles(startfolder, filter, false, true).Select(p => p.LocalPathFile).ToList();
                            files.AddRange(found);
                            progress.ReportProgress(label + ": " + found.Count, eReportStatus.INFO);
                        }
                        catch (Exception ex)
                        {
                            progress.ReportProgress(ex.Message, eReportStatus.FAILED);
                        }
                    });
                }

                progress.ReportProgress(AppResources.TextTotalNumbersOfFiles + files.Count, eReportStatus.REMOVE_LASTINFO);
                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                txtResults.Text = progress.Summary;
                dialog.DefaultButton.Enabled = files.Count > 0;
            };
            #endregion

            #region start
            // Passed to DialogEx as the action of its default (start) button.
            Action startImport = async () =>
            {
                kG.UsageTracker.Track(kG.UsageTracker.Category.Info, "Migration started", 0, "");
                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                progress.Summary = "";
                txtResults.Text = progress.Summary;
                progress.ReportProgress(AppResources.Importing, eReportStatus.INFO);

                IMarkEx folder = null;
                var folderpath = "";
                var factory = new ImportManager(progress.ReportProgress);
                try
                {
                    // Every run imports into a new folder under the root, named "Import_" plus the
                    // current date string.
                    folderpath = Path.Combine(ConnectionManager.RootConnection.Source, "Import_" + HelperX.DateToString(DateTime.Now, false));
                    Helper.CreateDirectory(folderpath, "");
                    // This folder mark is the parent for every mark created below and is what the
                    // dialog shows at the end.
                    folder = DbHelper.NewMarkEx(new FolderItem {Source = folderpath}, null, QvxApp.DatabaseFactory, null);

                    // Both package kinds are imported straight into the new folder's path, first
                    // one extension and then the other.
                    await factory.ImportPackages(files.Where(f => f.EndsWithCaseInvariant(".ext_db1")).ToList(), folderpath);
                    await factory.ImportPackages(files.Where(f => f.EndsWithCaseInvariant(".ext_db2")).ToList(), folderpath);

                    // Each file becomes its own map, named after the file with dots turned into
                    // underscores, so "a.ext_a" becomes "a_ext_a".
                    foreach (var ext in new List<string> {".ext_a", ".ext_b", ".ext_c", ".ext_d"})
                    {
                        foreach (var file in files.Where(f => f.EndsWithCaseInvariant(ext)).ToList())
                        {
                            await factory.ImportToNewMap(file, null, null);
                            var name = Path.GetFileName(file).Replace(".", "_");
                            factory.CreateNewMarkEx(name, new Selection(folder), null);
                        }
                    }

                    // All files of one extension share one target path. For ".ext_e", Replace
                    // gives "_ext_e", so the target is "Import__ext_e" inside the new folder.
                    foreach (var ext in new List<string> {".ext_e", ".ext_f", ".ext_g"})
                    {
                        var target = Path.Combine(folderpath, "Import_" + ext.Replace(".", "_"));
                        foreach (var file in files.Where(f => f.EndsWithCaseInvariant(ext)).ToList())
                        {
                            await factory.ImportToNewMap(file, null, null);
                            factory.CreateNewMarkEx(target, new Selection(folder), null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    progress.ReportProgress(ex.Message, eReportStatus.FAILED);
                }

                // When the failure came before the folder mark was created, folder is still null
                // here.
                await QvxApp.ConnectionManager.RefreshRootAsync();
                await QvxApp.XplorerManager.ShowSomething(folder);
                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                txtResults.Text = progress.Summary;
                // After a run, the start button stays disabled until a new search enables it.
                dialog.DefaultButton.Enabled = false;
            };
            #endregion

            #region exec dialog
            kG.UsageTracker.Track(kG.UsageTracker.Category.Info, AppResources.glTXt, 0, "");
            // The dialog is built with "Cancel" as its close caption and startImport as its
            // default action.
            dialog = new DialogEx(AppResources.MigrateFrom, title, layout, "Cancel", startImport, true, true, true);
            dialog.Size = new Size(500, 550);
            dialog.DefaultButton.Text = AppResources.StartImport;
            dialog.ShowKeepOpen();
            await dialog.ShowModalAsync();
            #endregion
        }

        /// <summary>
        /// Opens the package picker right away. Each click of the button imports the chosen
        /// packages into the destination folder's source path.
        /// </summary>
        private static async Task ImportDatabases(Selection destination, Action<Selection> refresh_action)
        {
            DialogEx dialog = null;

            var file = string.Format(AppResources.TextImportInto, AppResources.DatabasesText, destination.ToString());
            #region dialog
            var buttonToImport = new Button {Text = AppResources.ImportSelectFile + QvLoc.Resources.Resources6.r4000111};
            var progress = new ReportProgressControl(false, false, false);
            var txtResults = new TextBoxReadonly();

            var layout = new TableLayout {Padding = 6, Spacing = new Size(5, 5)};
            layout.Rows.Add(new TableRow(file));
            layout.Rows.Add(new StackLayout {Items = {new StackLayoutItem(buttonToImport, HorizontalAlignment.Left)}});
            layout.Rows.Add(progress);
            layout.Rows.Add(txtResults.defaultRow());
            #endregion
            #region start

            buttonToImport.Click += async (s1, e1) =>
            {
                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);

                var files = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportDbs, AppResources.ImportSelectFile, "", dialog);
                if (files == null)
                    return;

                progress.Summary = "";

                var factory = new ImportManager(progress.ReportProgress);
                // The cast relies on the destination being a single folder, which Import and
                // DefaultDest both ensure.
                var path = ((FolderItem) destination.MarkFirstItem).Source;

                // The return value is the number of imported databases. Only a positive count
                // reports success and refreshes the destination.
                var ret = await factory.ImportPackages(files, path);

                if (ret > 0)
                {
                    progress.ReportProgress(string.Format(AppResources.ImportSuccessful, DbHelper.CountRecords(EnumsConsts.eDatatypes.Md4, ret)), eReportStatus.FINISHED);
                    refresh_action(destination);
                }

                progress.ReportProgress("", eReportStatus.REMOVE_LASTINFO);
                txtResults.Text = progress.Summary;
                // Switches the dialog's button caption once the import has finished.
                dialog.SetCloseCaption();
            };
            #endregion
            #region exec dialog
            dialog = new DialogEx(QvLoc.Resources.Resources7.r3200, "Import databases", layout, AppResources.TextClose);
            dialog.HideKeepOpen();
            // The click is triggered before ShowModalAsync, so the file picker opens before the
            // dialog itself appears.
            buttonToImport.PerformClick();
            await dialog.ShowModalAsync();
            #endregion
        }
    }
}
