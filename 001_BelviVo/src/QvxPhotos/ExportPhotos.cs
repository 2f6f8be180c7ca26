/*
 * Shows a modal dialog that writes the selected photos to an export folder kept in the photo
 * settings. The folder button and the label both read and update that one setting. The link opens
 * the folder. Clicking Export goes through the selection in order, reports progress, and stops
 * when `ReportProgress` returns false. Each output name is the prefix, an optional zero-padded
 * number and the photo's file name. The `ExportSize` setting decides between a plain copy and
 * re-encoding through the kG image types; re-encoded files get a new extension.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using Eto.Forms;
using Eto.Drawing;
using Path = System.IO.Path;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer.Dialogs;

namespace QvxPhotos
{
    public class ExportPhotos
    {
        public static async Task ShowDialog(LanraVia.Db.Selection selection,Action refresh_action)
        {
            Label lblFolder;
            ReportProgressControl progress;

            Imaging.ActionButton btnFolder = new Imaging.ActionButton() { Text = AppResources.ChooseFolder + L.blk3 };
            // An empty setting falls back to `ExportRoot`, so the label and the folder picker
            // always start with a path.
            if (string.IsNullOrEmpty(QvxApp.Settings.PhotoSettings.ExportFolder)) { QvxApp.Settings.PhotoSettings.ExportFolder = QvxApp.ExportRoot; }
            // `lblFolderlbl` and `lblFolder` refer to the same Label, and the folder button's
            // handler updates it.
            var lblFolderlbl = lblFolder = new Label { Text = QvxApp.Settings.PhotoSettings.ExportFolder };


            Eto.Forms.LinkButton lnkShowOnDisk= new Eto.Forms.LinkButton() { Text = AppResources.TextShowOnDisc };
            lnkShowOnDisk.Click += (s, e) =>
            {
                QvxApp.CommandManager.ShowOnDisk(QvxApp.Settings.PhotoSettings.ExportFolder);
            };
            Imaging.ActionButton btnExport = new Imaging.ActionButton() { Text = AppResources.Export };
            var progressbox = progress = new ReportProgressControl(true, true, false);

            btnFolder.Click += (s, e) =>
            {
                // A null or empty result, such as a cancelled dialog, leaves the setting and the
                // label unchanged.
                string selpath=SelectFolderDialogEx.Show(FileDialogPurpose.ExportPhotos, AppResources.ChooseFolder, QvxApp.Settings.PhotoSettings.ExportFolder, null);
                if (!string.IsNullOrEmpty(selpath))
                {
                    QvxApp.Settings.PhotoSettings.ExportFolder = selpath;
                    lblFolderlbl.Text = QvxApp.Settings.PhotoSettings.ExportFolder;
                }
            };

            btnExport.Click += async (s, e) =>
            {
                // The folder is checked at every click. If it is missing, only a message is shown
                // and nothing is written.
                if (!Directory.Exists(QvxApp.Settings.PhotoSettings.ExportFolder))
                {
                    progress.ReportProgress(L.blk10 + QvxApp.Settings.PhotoSettings.ExportFolder);
                    return;
                }

                try
                {
                    int i = 0;
                    // The numbering format is worked out once from the selection size before the
                    // loop.
                    var format = selection.Count.FormatLeadingZeros();
                    foreach (IMarkEx mark in selection)
                    {
                        Photo photo = mark.Mark as Photo;
                        // The percentage is computed before `i` is incremented. With 4 photos the
                        // reports read 1 at 0%, 2 at 25%, 3 at 50% and 4 at 75%.
                        int percent = (int)(i / (float)selection.Count * 100);

                        // A false return stops the export; files already written stay in the
                        // folder.
                        if (!progress.ReportProgress((++i) + L.blk8 + photo.Name, eReportStatus.Active, percent))
                        {
                            break;
                        }

                        // `i` has already been incremented, so numbering starts at 1.
                        string nrbefore = QvxApp.Settings.PhotoSettings.ExportAddNumbering ? string.Format(L.blk13 + format + L.blk14, i) + L.blk6 : "";
                        string outputfile = Path.Combine(QvxApp.Settings.PhotoSettings.ExportFolder, QvxApp.Settings.PhotoSettings.ExportPrefix + nrbefore + photo.Filename);

                        // Size 0 always copies. Size -1 copies JPEG files and re-encodes the
                        // others. Any other value goes to the re-encoding branch.
                        if (QvxApp.Settings.PhotoSettings.ExportSize == 0 || (QvxApp.Settings.PhotoSettings.ExportSize == -1 && photo.PathFile.IsJpgFile()))
                        {
                            // no change for original jpegs
                            QvxApp.FileOperations.CopyFile(photo.PathFile, outputfile, false, true);
                        }
                        else
                        {
                            // Only the first item of the tuple from `LoadImage` is converted.
                            kG.RasterImage image = kG.EtoBitmapConverter.ToRasterImage((await HelperPhotos.LoadImage(photo, true)).Item1);
                            // -1 converts without resizing.
                            if (QvxApp.Settings.PhotoSettings.ExportSize > 0)
                                image = image.mS(QvxApp.Settings.PhotoSettings.ExportSize);
                            // The extension is replaced after the prefix and number are added, so
                            // the rest of the name stays the same as the copied form.
                            outputfile = Path.ChangeExtension(outputfile, L.blk15);
                            kG.ImageCodec.Save(image.Pixels, outputfile);
                        }

                    }
                    progress.ReportProgress(AppResources.TextDone);
                }
                catch (Exception ex)
                {
                    // An exception ends the export of the remaining photos and is shown as an
                    // error in the progress control.
                    progress.ReportProgress(ex.Message, eReportStatus.Error);
                ;
                }
            };

            StackLayout destinationpanel = StandardLayouts.StdLayoutVLRStd(StandardLayouts.StdLayoutV(btnFolder, lblFolder), lnkShowOnDisk, QvxApp.Settings.PhotoSettings.CreateExportControl(), StandardLayouts.StdLayoutV(btnExport), progressbox);

            DialogEx dialog = new DialogEx(L.blk16, L.blk17 + selection, destinationpanel, AppResources.TextClose, null, true, true) { Size = new Eto.Drawing.Size(350, 350) };
            dialog.HideKeepOpen();
            // The dialog is awaited, so `ShowDialog` completes only when it closes.
            await dialog.ShowModalAsync();
        }
    }
}
