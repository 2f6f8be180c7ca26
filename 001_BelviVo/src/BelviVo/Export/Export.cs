/*
 * Builds the modal dialogs for exporting and printing a database selection. DispatchExportAsync
 * routes a selection by its data type: routes, waypoints and extents go to ShowExportDialog, and
 * media objects go to a separate photo export dialog. Both dialogs take their settings from
 * MarksExportParameter in the application settings. Each one creates an IDbExportDestination
 * through DbExportWorker.Create and places that destination's option control in its layout. A
 * button then runs the export and reports status through a ReportProgressControl, while the export
 * dialog writes format, file and separate-files choices back into the parameter.
 */
using Eto.Drawing;
using Eto.Forms;
using Imaging;
using LanraVia;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Localization;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelviVo.UI.Controls;

//! \brief           Bedienprozeduren zum exportieren nach GPX

namespace BelviVo.Export
{
    public class Export
    {
        static private string _exportFileName;

        /// <summary>
        /// ShowExportDialog and the photo dialog are called without awaiting, and ShowExportDialog
        /// is async void, so the returned task completes as soon as the dialog has been started,
        /// not when it closes.
        /// </summary>
        public static async Task DispatchExportAsync(LanraVia.Db.Selection source, Action refresh_action)
        {
            // Routes, Waypoints and Extent fall through to the same case, so all three share one
            // dialog.
            switch (source.Datatype)
            {
                case EnumsConsts.eDatatypes.Photos:
                    Helper.Todo("create représentant photos");
                    break;
                case EnumsConsts.eDatatypes.Routes:
                case EnumsConsts.eDatatypes.Waypoints:
                case EnumsConsts.eDatatypes.Extent:
                    ShowExportDialog(source, refresh_action);
                    break;
                case EnumsConsts.eDatatypes.Mediaobjects:
                    QvxPhotos.ExportPhotos.ShowDialog(source, refresh_action);
                    break;
                default:
                    Helper.Todo("Einfach weglassen: " + source.Datatype.ToString());
                    break;
            }
        }

        public static async Task PrintSelectionAsync(LanraVia.Db.Selection source)
        {
            ShowPrintDialog(source);
        }

        /// <summary>
        /// Builds the print dialog around a CSV destination created once, when the dialog opens.
        /// Every click of the print button reuses that same destination.
        /// </summary>
        public static async void ShowPrintDialog(LanraVia.Db.Selection selection)
        {
            // form definition starts here ----------------------------------------------------------------------------------------------------------------------------

            ReportProgressControl progress = new ReportProgressControl();

            var control_width = 100;

            ButtonWithEnableControl btnExport = new ButtonWithEnableControl()
            {
                Text = AppResources.TextPrint,
                Width = control_width
            };

            // Global Settings

            MarksExportParameter parameter = QvxApp.Settings.MarksExportParameter;

            //Printer Settings

            PrinterSettingsControl printerSettings = new PrinterSettingsControl(true);

            // event handlers ------------------------------------------------

            IDbExportDestination dest = null;

            // The list prints as CSV; the format last chosen for export is kept in the settings.
            var exportFormat = parameter.Format;
            parameter.Format = MarksExportFormat.CSV;

            // The destination is created while Format is temporarily CSV. It must be created
            // before the restore on the next line.
            dest = DbExportWorker.Create(parameter, progress.ReportProgress, selection);
            parameter.Format = exportFormat;

            btnExport.Click += async (s, e) =>
            {

                progress.ReportProgress(AppResources.TextImplementing);


                try
                {

                    // Sends the selection to the destination together with the static printer
                    // settings; the printerSettings instance created above is used only for
                    // layout.
                    await dest.Export(selection, PrinterSettingsControl.Settings);

                    progress.ReportProgress(AppResources.TextSuccess, eReportStatus.SUCCESS);

                }
                catch (Exception ex)
                {
                    // Any exception ends this click as a failure message in the progress control
                    // instead of propagating out of the event handler.
                    string exceptionMsg = ex.CreateExeptionMessage();

                    progress.ReportProgress(exceptionMsg, eReportStatus.FAILURE);
                }

                // Runs after both the success and the failure path, so the button is enabled again
                // whatever the outcome.
                btnExport.Enabled = true;
            };


            // layout formatting ----------------------------------------------------------------------

            var exportControlLayout = StandardLayouts.StdLayoutV(

                btnExport,
                progress,
                new Padding(6, 0, 0, 0)
            );

            var printLayout = StandardLayouts.StdLayoutV(

                printerSettings,
                new Padding(6, 10 + 0, 0, 0)
            );


            // The destination's own option control forms the third part of the table, so what is
            // shown there depends on the CSV destination.
            TableLayout dlgLayout = StandardLayouts.Table(

                exportControlLayout,
                printLayout,
                dest.GetOptionControl(),
                new Padding(6)
            );

            string headline = AppResources.ExportToImage + ": " + AppResources.TextPrint;
            string title = AppResources.TextPrintLists + " " + selection.ToString();

            var dialog = new DialogEx(headline, title, dlgLayout, AppResources.TextClose, null)
            {
                Size = new Eto.Drawing.Size(550, 450)
            };
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
        }

        /// <summary>
        /// Builds the file export dialog. The file, format and separate-files choices are stored in
        /// the shared parameter, and the export runs off the UI thread. Photos get a fixed Photo
        /// destination, and other selections get a format picker that rebuilds the destination on
        /// each change.
        /// </summary>
        public static async void ShowExportDialog(LanraVia.Db.Selection selection, Action refresh_action)
        {
            var control_width = 50;

            // One-line progress

            ReportProgressControl progress = new ReportProgressControl();

            // Primary Content

            Panel grpExportOptions = new Panel();

            IDbExportDestination dest = null;
            MarksExportParameter parameter = QvxApp.Settings.MarksExportParameter;

            SaveFilePickerControl filePicker = new SaveFilePickerControl(FileDialogPurpose.ExportGpx, control_width);

            // Seeds the picker from the last exported file, with the selection's text as the name.
            filePicker.InitFileName(parameter.File, selection.ToString());

            LinkButton btnOpenResult = new LinkButton { Text = AppResources.TextShowOnDisc };
            // Reads parameter.File when clicked, not when the dialog is built. After a
            // separate-files export it therefore points at the last file written.
            btnOpenResult.Click += (object sender, EventArgs args) => { QvxApp.CommandManager.ShowOnDisk(parameter.File); };

            // Splitting into separate files only makes sense for more than one element, so the box
            // is disabled for a single one. A saved true value still applies, though: a single
            // mark then goes through the loop and is written under its own name.
            CheckBox chkEachMarkSeparateFile = new CheckBox()
            {
                Text = AppResources.ExportSeparateFiles,
                Checked = parameter.EachMarkSeparateFile,
                Enabled = selection.Count > 1
            };
            chkEachMarkSeparateFile.CheckedChanged += (s, e) => { parameter.EachMarkSeparateFile = (bool)chkEachMarkSeparateFile.Checked; };

            var stackGlebuPlatsbergen = new Panel()
            { Padding = new Eto.Drawing.Padding(control_width + 6, 0, 0, 0), Content = chkEachMarkSeparateFile };

            // Ebenbild der Listbox Klasse

            List<MarksExportFormat> portable_collection;

            // The first feature check that passes decides the list of offered formats. If none
            // pass, the list is empty and the picker offers no format at all.
            if (QvxApp.ActualVersion.tBxI(kG.Feature.ExportOther))
            {
                portable_collection = new List<MarksExportFormat>() {
                        MarksExportFormat.GPX,
                        MarksExportFormat.GPX_Garmin,
                        MarksExportFormat.KML,
                        MarksExportFormat.GPX_TomTom,
                        MarksExportFormat.ITN_TomTom,
                        MarksExportFormat.CSV,
                        MarksExportFormat.QMP,
                        MarksExportFormat.CYTERIX,
                        MarksExportFormat.KMZ,};
            }
            else if (QvxApp.ActualVersion.tBxI(kG.Feature.ExportGpx))
            {
                portable_collection = new List<MarksExportFormat>() {
                        MarksExportFormat.GPX,
                        MarksExportFormat.GPX_Garmin,
                        MarksExportFormat.KML,
                        MarksExportFormat.GPX_TomTom
                    };
            }
            else if (QvxApp.ActualVersion.tBxI(kG.Feature.Basic))
            {
                portable_collection = new List<MarksExportFormat>() {
                        MarksExportFormat.GPX
                };
            }
            else
            {
                portable_collection = new List<MarksExportFormat>() { };
            }

            List<MarksExportFormat> combo_box_values = portable_collection;

            GroupBox fileExportOptionStack = null;

            // Content for Photos

            if (selection.IsPhotos)
            {
                // Photos always export in Photo format, so no format picker is shown. The
                // destination is created once here.
                parameter.Format = MarksExportFormat.Photo;
                dest = DbExportWorker.Create(parameter, progress.ReportProgress, selection);
                grpExportOptions.Content = dest.GetOptionControl();

                filePicker.Purpose = dest.FileDialogPurpose;

                btnOpenResult.Enabled = false;

                fileExportOptionStack = new GroupBox() { Text = AppResources.MenuFile, Content = StandardLayouts.StdLayoutVLRStd(filePicker, stackGlebuPlatsbergen, btnOpenResult) };

            }
            else

            // Content for Marks

            {
                var formatPicker = new OptionPicker<MarksExportFormat>(StringTable.Get(114700), control_width);
                // The labels are the enum names themselves, kept in the same order as the values.
                formatPicker.ValueLabels = (from v in combo_box_values select v.ToString()).ToList();
                formatPicker.Values = combo_box_values;
                // Each format change replaces the destination and its option panel. It also
                // updates the file dialog purpose, for example the file type offered, and disables
                // the open-on-disk link, because any earlier result belongs to another format.
                formatPicker.OnNewValue += (MarksExportFormat v) =>
                {
                    parameter.Format = formatPicker.SelectedItem;
                    dest = DbExportWorker.Create(parameter, progress.ReportProgress, selection);
                    grpExportOptions.Content = dest.GetOptionControl();

                    filePicker.Purpose = dest.FileDialogPurpose;

                    btnOpenResult.Enabled = false;

                };

                // Preselects the format used last. The value is not necessarily in the list for
                // the current feature level.
                formatPicker.SelectedItem = parameter.Format;

                fileExportOptionStack = new GroupBox() { Text = AppResources.MenuFile, Content = StandardLayouts.StdLayoutVLRStd(formatPicker, filePicker, stackGlebuPlatsbergen, btnOpenResult) };
            }

            ButtonWithEnableControl btnExport = new ButtonWithEnableControl() { Text = StringTable.Get(184374) };
            btnExport.Click += async (object s, EventArgs e) =>
            {
                progress.ReportProgress(StringTable.Get(191344));

                // The picked path is written to the shared parameter before the export. In
                // separate-files mode this path is overwritten per element below.
                parameter.File = filePicker.Value;

                bool ok = true;
                bool cancelled = false;

                // The export runs on a worker thread. ok and cancelled are captured locals that
                // are set there and read after the await.
                await Task.Run(async () =>
                {
                    try
                    {
                        if (parameter.EachMarkSeparateFile)
                        {
                            // Only the folder and extension of the chosen path are kept. For
                            // example, with C:\out\tour.gpx and a mark whose text is Alps, the
                            // file becomes C:\out\Alps.gpx, provided ProperFilename leaves Alps
                            // unchanged.
                            var folder = Path.GetDirectoryName(parameter.File);
                            string extension = Path.GetExtension(parameter.File);

                            foreach (var mx in selection)
                            {
                                // Each element is wrapped in its own one-element Selection so that
                                // it is exported and named on its own.
                                var sel = new LanraVia.Db.Selection(mx);

                                parameter.File = Path.Combine(folder, HelperX.ProperFilename(sel.ToString()) + extension);

                                if (filePicker.ConfirmOverwrite(parameter))
                                    await dest.Export(sel);
                                else
                                {
                                    // Declining to overwrite one file stops the whole loop. Files
                                    // written earlier in the loop remain on disk.
                                    cancelled = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (filePicker.ConfirmOverwrite(parameter))
                                await dest.Export(selection);
                            else
                            {
                                cancelled = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure sets ok to false, so neither the success message nor the
                        // refresh runs. The failure message stays shown in the progress control.
                        string exceptionMsg = ex.CreateExeptionMessage();
                        progress.ReportProgress(exceptionMsg, eReportStatus.FAILURE);
                        ok = false;
                    }
                }
                );

                btnExport.Enabled = true;

                // A cancel is checked before ok and is reported with success status. It skips
                // refresh_action and leaves the open-on-disk link disabled.
                if (cancelled)
                {
                    progress.ReportProgress(AppResources.TextCancelled, eReportStatus.SUCCESS);
                }
                else if (ok)
                {
                    progress.ReportProgress(AppResources.TextSuccess, eReportStatus.SUCCESS);
                    // The caller's refresh runs only after a completed, uncancelled export.
                    refresh_action();

                    btnOpenResult.Enabled = true;
                }
            };

            var exportingControlPanel = StandardLayouts.StdLayoutV(
                btnExport,
                progress,
                new Padding(6)
            );

            var finalPanel = StandardLayouts.StdLayoutVLRStd(
                    fileExportOptionStack,
                    exportingControlPanel,
                    grpExportOptions,
                    new Padding(6)
                )
            ;

            string headline = AppResources.ExportToGpxFile;
            // The title is made of two table strings placed around the selection's text.
            string title = StringTable.Get(175806) + selection.ToString() + StringTable.Get(184402);

            var dialog = new DialogEx(headline, title, finalPanel, AppResources.TextClose)
            {
                Size = new Eto.Drawing.Size(550, 450)
            };
            // The dialog is awaited here, so this method finishes only when the dialog closes.
            // Callers of this async void method cannot observe that, however.
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
        }
    }
}
