/*
 * Shows a window that imports photo files, either into an existing photo table or into a new
 * database named by the user. The user fills a shared file list by searching a folder or by
 * picking files; both paths end in `searchdoneaction`, which enables Import only when files were
 * found. `startfolder` is shared state. It is changed by both pickers and then used for the
 * default database name, the progress display and the table names. The import goes through the
 * list with one `ImportManager`. In table mode it saves each file's imported marks into the
 * destination. Otherwise it creates database entries named from the text box, with one table name
 * per subfolder. It refreshes the explorer during the loop and once more at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo;
using BelviVo.Database;
using BelviVo.Import;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer.Dialogs;
using kG;
using Debug = System.Diagnostics.Debug;

namespace QvxPhotos
{
    public class ImportPhotos
    {
        public static void ShowDialog(LanraVia.Db.Selection destination0)
        {

            int labelwidth=120;

            FormEx dialog = null;

            // A photo selection is replaced by its parent, so later checks and saves use the
            // containing table or folder.
            LanraVia.Db.Selection destination = destination0.IsPhotos ? destination0.Parent : destination0;
            // This flag picks the import mode and hides the database-name box when photos go into
            // an existing table.
            bool destisphototable = destination.IsSingleCategorie && destination.CategorieDatatype == LanraVia.Db.EnumsConsts.eDatatypes.Photo;
            string startfolder = QvxApp.Settings.PhotoSettings.ImportFolder;

            // The new database's location is the first item's source for a single folder, and the
            // root connection's source otherwise.
            string dbpath = destination.IsSingleFolder ? destination.MarkFirstItem.Source : ConnectionManager.RootConnection.Source;
            string msg = destisphototable
                ? string.Format(AppResources.PhotoImportTable, destination)
                : string.Format(AppResources.PhotoImportNewDb, dbpath);

            // *** 3. Import source ***
            LabelTextbox dbnamecontrol = new LabelTextbox(L.blk2, "",labelwidth){Visible=!destisphototable};

            var btnSelectFolder=new Imaging.ActionButton{Text = AppResources.ChooseFolder + L.blk3};
            var btnSelectFiles=new Imaging.ActionButton{Text = AppResources.ImportSelectFile + L.blk3};
            var sourcepanel = StandardLayouts.StdLayoutV(btnSelectFolder, btnSelectFiles, null);

            Label description = new Label { Text = AppResources.PhotoImport1 };
            StackLayout clientcontent = StandardLayouts.StdLayoutVLRStd( description, sourcepanel);

            // Import stays disabled until a search or file pick produces at least one file.
            var btnImport = new Imaging.ActionButton { Text = AppResources.StartImport, Enabled = false };
            var progress = new ReportProgressControl(false,false,false){};
            var progresspanel = new Panel { Content = progress };

            var txtResults = new TextBoxReadonly();
            StackLayout dialogcontent = null;
            if (QvxApp.ActualVersion.tBxI(kG.Feature.ImportOther))
            {
                dialogcontent= StandardLayouts.StdLayoutVLRStd(clientcontent, 
                    QvxApp.Settings.PhotoSettings.CreateImportControl(labelwidth),
                    StandardLayouts.StdLayoutV(new StackLayoutItem(dbnamecontrol, true)),
                    StandardLayouts.StdLayoutV(btnImport ),
                    progresspanel,
                    new StackLayoutItem(txtResults, HorizontalAlignment.Stretch, true), HorizontalAlignment.Stretch);
            }
            #region action for searching files
            var _files = new List<string>();

            Action searchdoneaction = async () =>
            {
                progress.ReportProgress(string.Format(AppResources.PhotoImport2, _files.Count), eReportStatus.OK,0);
                progress.ReportProgress("", eReportStatus.OK);
                // The progress summary is copied into the read-only text box after the count is
                // reported.
                txtResults.Text = progress.Summary;
                btnImport.Enabled = _files.Count > 0;
                btnSelectFolder.Enabled = true;
                btnSelectFiles.Enabled = true;
                // This runs after every search or pick, so any name typed earlier is overwritten
                // with a name taken from `startfolder`.
                dbnamecontrol.Text = HelperX.NameFromFilename(startfolder);
            };

            // All three buttons stay disabled while the search runs, so a second search or an
            // import can't start.
            Action searchaction = async () =>
            { 
                progress.ReportProgress(L.blk4, eReportStatus.Active);
                progress.Summary = "";
                txtResults.Text = progress.Summary;
                btnImport.Enabled = false;
                btnSelectFolder.Enabled = false;
                btnSelectFiles.Enabled = false;
                _files = new List<string>();
                // The folder is searched once per legacy photo file type, and the filter is built
                // from each type's extension.
                List<Filetype> filetypes = Filetypes.GetFiletypes(Subtype.LegacyPhoto);
                foreach (Filetype ft in filetypes)
                {
                    string filter = L.blk5 + ft.Extension;
                    // Each search runs on a worker task and is awaited before the next type. An
                    // error is reported for that type only, and the search goes on with the next
                    // type.
                    await Task.Run(() =>
                    {
                        {
                            try
                            {
                                Thread.Sleep(50);

                                var newfiles = (from p in QvxApp.FileOperations.GetFiles(startfolder, filter, false, true)
                                    select p.LocalPathFile).ToList();
                                // The null-conditional check also covers a null result from
                                // `GetFiles`.
                                if (newfiles?.Count > 0)
                                {
                                    _files.AddRange(newfiles);
                                    progress.ReportProgress(ft.Name + L.blk6 +  newfiles.Count, eReportStatus.Active);
                                }
                            }
                            catch (Exception ex)
                            {
                                progress.ReportProgress(ex.Message, eReportStatus.Error);
                            }
                        }
                    });
                }
                searchdoneaction();
            }; 

            btnSelectFolder.Click +=async (s1, b1) => 
            {
                string path=SelectFolderDialogEx.Show(FileDialogPurpose.ImportPhotos, AppResources.PhotoImportSelectFolder, null, dialog);
                // A null path means nothing was chosen, so the folder, the setting and the current
                // list stay as they were.
                if (path != null)
                {
                        startfolder = path;
                        QvxApp.Settings.PhotoSettings.ImportFolder = startfolder;
                        searchaction();
                }
            };

            btnSelectFiles.Click += async (s1, b1) =>
            {
                progress.Summary = "";
                // A cancelled picker gives an empty list, which clears the earlier list and
                // disables Import.
                _files = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportPhotos, AppResources.PhotoImportSelectPhotos, startfolder, dialog) ?? new List<string>();
                if (_files.Count>0)
                {
                    // The first file's directory becomes `startfolder`, which is later used to
                    // shorten display names and to build table names.
                    startfolder = Path.GetDirectoryName(_files[0]);
                    QvxApp.Settings.PhotoSettings.ImportFolder = startfolder;
                }

                // Picked files need no search and go straight to the summary step.
                searchdoneaction();
            };
            #endregion
            System.Action importaction = async () => 
            {
                if (_files.Count == 0)
                {
                    return;
                }
                btnImport.Enabled = false;
                btnSelectFolder.Enabled = false;
                btnSelectFiles.Enabled = false;
                UsageTracker.Track(UsageTracker.Category.Command, L.blk7, 0, "");
                txtResults.Text = string.Format(AppResources.Importing, DbHelper.CountRecords(eDatatypes.Photo, _files.Count));
                // A new progress control with different constructor flags replaces the one in the
                // panel for the import run.
                progress = new ReportProgressControl(true, true, false);
                progress.ReportProgress("", eReportStatus.OK);
                progresspanel.Content = progress;
                DateTime t0 = DateTime.Now;
                int newdbstack = 0;

                IMarkEx newdb = null;
                try
                {
                    ImportManager import = new ImportManager(progress.ReportProgress);
                    int totalcountdone = 0;
                    foreach (string path in _files)
                    {
                        // The start folder and any leading or trailing slashes are removed for
                        // display: with `startfolder` "/pics", the path "/pics/trip/a.jpg" shows
                        // as "trip/a.jpg".
                        string display = path.ReplaceCaseInvariant(startfolder, "", StringComparison.OrdinalIgnoreCase).Trim(new[] { '\\', '/' });
                        // As in the search, the percentage uses the count before the increment, so
                        // the first file reports 0%.
                        int percent = (int)(totalcountdone / (float)_files.Count * 100);
                        // A false return stops the loop, but the refresh and summary after it
                        // still run.
                        if (!progress.ReportProgress((++totalcountdone).ToString() + L.blk8 + display, eReportStatus.Active, percent))
                        {
                            break;
                        }

                        if (destisphototable)
                        {
                            await import.ImportFile(path, eDatatypes.Photo);
                            var processingsel = new Selection(import.ImportedMarks);
                            DefaultTables.AssignViewmodelAndCat(processingsel, destination);
                            await processingsel.Save(true);
                        }
                        else
                        {
                            // The table name comes from the file's folder relative to
                            // `startfolder`; "/pics/trip/a.jpg" gives the directory "/pics/trip",
                            // which becomes "/trip" before `NameFromFilename`.
                            var tablename = HelperX.NameFromFilename(Path.GetDirectoryName(path).Replace(startfolder, ""));
                            var dbname = Path.Combine(dbpath, dbnamecontrol.Text);
                            await import.ImportFile(path, eDatatypes.Photo);
                            // Each file is saved through CreateNewMarkEx with the same name;
                            // only the last returned database is loaded below.
                            newdb =import.CreateNewMarkEx(dbname, QvxApp.ConnectionManager.RootAsSelection,tablename);
                        }


                        // The counter goes up in both modes and drives the refresh check below.
                        newdbstack++;
                        // refresh the table in the xplorer after the second and then every fifth file
                        if (newdbstack==2 | newdbstack % 5 == 0)
                        {
                            await QvxApp.CommandManager.UpdateAfterNew(destination, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception skips the remaining files and is reported as an error; the code
                    // below still refreshes and re-enables the buttons.
                    progress.ReportProgress(ex.Message, eReportStatus.Error);
                ;
                }


                //refresh xplorer
                if (destisphototable)
                {
                    // A final refresh covers files imported after the last refresh in the loop.
                    await QvxApp.CommandManager.UpdateAfterNew(destination, true);
                }
                else if(newdb!=null)
                {
                    // This branch runs only when at least one database entry was created.
                    await QvxApp.ConnectionManager.RefreshRootAsync();
                    await QvxApp.XplorerManager.ShowSomething(newdb);
                }


                TimeSpan ts = (DateTime.Now - t0);
                string durationse = ts.ToStringDuration();


                progress.ReportProgress("", eReportStatus.OK);
                txtResults.Text = AppResources.TextDone + L.blk9 + durationse + L.blk11 + progress.Summary;
                // The buttons are enabled again and the list is kept, so the same files can be
                // imported again.
                btnImport.Enabled = true;
                btnSelectFolder.Enabled = true;
                btnSelectFiles.Enabled = true;
            }; 
            btnImport.Click += (s, e) => importaction(); 



            UsageTracker.Track(UsageTracker.Category.Command, L.blk12, 0, "");
            dialog = new FormEx(L.blk12, msg, dialogcontent, AppResources.TextClose, null, true) { Minimizable = true, ShowInTaskbar = true, Size = new Eto.Drawing.Size(500, 550) };
            dialog.Size = new Eto.Drawing.Size(500, 550);
            // `Show` opens the window without waiting, so `ShowDialog` returns while the user is
            // still working in it.
            dialog.Show();
        }
    }
}
