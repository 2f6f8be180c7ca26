/*
 * Deletes explorer selections. The two short overloads delete a list or a single item through
 * Selection.Delete and then let the command manager update. The overload taking a Selection runs
 * the interactive path: it refuses the locator's live track, asks for confirmation, offers to
 * trash related map and photo files, and then dispatches by kind to external providers, whole
 * databases or folders, or per-datatype commands. The status bar is set busy while the work runs
 * and reset to ready on every exit from the try block, including cancellations and errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Localization;
using SylaNor.Maps.Source;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class Delete
    {
        /// <summary>
        /// An empty selection counts as success without deleting anything. A failed
        /// Selection.Delete returns false and skips the post-delete update.
        /// </summary>
        public static async Task<bool> EditX(List<IMarkEx> markex, DeleteMode deletemode)
        {
            var selection = new Selection(markex);
            if (selection.IsEmpty)
                return true;

            if (!selection.Delete(deletemode))
                return false;

            await QvxApp.CommandManager.UpdateAfterDelete(selection);

            return true;
        }

        public static async Task<bool> EditX(IMarkEx markex, DeleteMode deletemode)
        {

            // Unlike the list overload, there is no empty check here, so the result rests only on
            // Selection.Delete.
            var selection = new Selection(markex);

            if (!selection.Delete(deletemode))
                return false;
            await QvxApp.CommandManager.UpdateAfterDelete(selection);

            return true;
        }

        public static async Task EditX(Selection selection, Action refresh_action)
        {

            // The recording track is protected only while the locator is active. The message lists
            // the selection, and nothing is deleted.
            if (QvxApp.MyLocationManager.IsActive)
                if (selection.Any(m => m == QvxApp.MyLocationManager.TrackLog))
                {
                    Helper.ShowMessageBox("it is not possible to delete the trace the locator is currently recording" + Environment.NewLine + Environment.NewLine + selection, Eto.Forms.MessageBoxType.Error);
                    return;
                }


            // External items (cloud, FTP, file) are warned that the delete cannot be undone.
            // Database items get the trash hint only when whole folders or databases are selected.
            var question = selection.IsCloudOrFtpOrFile
                ?  string.Format(AppResources.MessageDeleteItems, selection) + Environment.NewLine + Environment.NewLine + AppResources.MessageNoUndo
                : string.Format(AppResources.MessageDeleteItemsFromDb, selection) + Environment.NewLine + Environment.NewLine + ((selection.IsFolders || selection.IsDbs) ? AppResources.MessageUndoTrash : "");


            var yes = AppResources.AppBarDeleteButtonText;
            // A new mark is deleted without asking.
            if (!selection.IsNewMark && !Helper.AskYesNo(question, yes, Eto.Forms.MessageBoxDefaultButton.Yes))
                return;

            try
            {
                QvxApp.MainWindow.ReportStatus(AppResources.TextDelete + " " + selection, eReportStatus.Busy);

                // Cancelling the related-files prompt aborts the whole delete. The finally block
                // still resets the status.
                if (!DeleteRelatedMapfiles(selection))
                    return;


                // EXTERNAL
                if (selection.IsCloudOrFtpOrFile)
                {
                    // Each external item is removed through its own provider, one after another,
                    // before the single refresh.
                    foreach (var m in selection)
                        await (m.Mark as FileItem).ExternalDataProvider.Remove(m);

                    // update then
                    refresh_action();
                    return;
                }






                // DB
                if (selection.IsFolders || selection.IsDbs)
                {
                    // Folders and databases go to the database factory as a whole and return
                    // before the datatype dispatch.
                    QvxApp.DatabaseFactory.DeleteDbs(selection);
                    refresh_action();
                    return;
                }

                // Locations, gadgets and the raw-value branch are handed to command manager
                // methods and do not call refresh_action here.
                if (selection.Datatype == EnumsConsts.eDatatypes.Location)
                    await QvxApp.CommandManager.DeleteLocations(selection);
                else if (selection.Datatype == EnumsConsts.eDatatypes.Gadgets)
                    QvxApp.CommandManager.DeleteGadgets(selection);
                else if (((int)selection.Datatype) == 0x01000000)
                    QvxApp.CommandManager.DeleteMapsForge(selection);
                else
                {
                    // The undo history is recorded before Selection.Delete runs, so it is taken
                    // while the items still exist. Both steps run off the UI thread.
                    await Task.Run(() =>
                    {
                        QvxApp.MainWindow.ReportStatus(AppResources.TextDelete + " tracks", eReportStatus.Busy);
                        QvxApp.UndoManager.AddHistory(selection, WhatsChanging.MarkDelete);
                        selection.Delete(DeleteMode.Full, QvxApp.FileOperations);
                    });

                    // This is reached only when the locator is inactive, because the active case
                    // returned earlier. Deleting its track log then requests a GPS reset.
                    if (selection.Any(m => m == QvxApp.MyLocationManager.TrackLog))
                        QvxApp.MyLocationManager.OnGpsResetRequested();

                    refresh_action();
                }
            }
            catch (Exception excp)
            {
                // Errors inside the try are reported through the helper rather than rethrown, so
                // the returned task completes normally.
                Helper.ExceptionHandler(excp, false);
            }
            finally
            {
                QvxApp.MainWindow.ReportStatus("", eReportStatus.Ready);
            }
        }


        /// <summary>
        /// Returns false if user cancels
        /// </summary>
        private static bool DeleteRelatedMapfiles(Selection selection)
        {
            // MAPS
            var pathList = new List<string>();
            // Maps contribute every file MapSourceFactory finds for them, and photos contribute
            // their single image path. Other items add nothing.
            foreach (var m in selection)
            {
                if (m is MapEx)
                {
                    var mps = MapSourceFactory.GetMapFiles(m);
                    pathList.AddRange(mps);
                }
                else if (m is PhotoEx)
                    pathList.Add((m.Mark as Photo).PathFile);
            }

            if (pathList.Count > 0)
            {
                long size = pathList.Sum(f => QvxApp.FileOperations.GetSize(f));

                // The size covers all paths, but at most ten are listed. For example, 13 files
                // show ten names plus a line for the 3 more.
                var text = string.Join(Environment.NewLine, pathList.Take(10));
                if (pathList.Count > 10)
                    HelperX.AddLine(ref text, string.Format(AppResources.AskMoreFiles, pathList.Count - 10));

                if (!string.IsNullOrEmpty(text))
                {
                    // The default button is No. No keeps the files and continues, Yes moves each
                    // file to the trash bin, and Cancel returns false to stop the caller.
                    var ans = Helper.AskYesNoCancel(string.Format(AppResources.AskDeleteRelatedMapfiles, Units.FormatSizeMem(size)) + Environment.NewLine + Environment.NewLine + text, defaultanswer: Eto.Forms.MessageBoxDefaultButton.No);

                    if (ans == Eto.Forms.DialogResult.Cancel)
                        return false;

                    if (ans == Eto.Forms.DialogResult.Yes)
                    {
                        foreach (var file in pathList)
                            QvxApp.FileOperations.DeleteToTrashbin(file);
                    }
                }
            }

            return true;
        }
    }
}
