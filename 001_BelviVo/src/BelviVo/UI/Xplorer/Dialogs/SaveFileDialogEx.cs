/*
 * Wraps Eto's save dialog so each file purpose gets its own file-type filter and its own
 * remembered start location. AskSavePath takes the start file and filter choice from
 * FileDialogChoices and shows the dialog. On OK it writes the chosen path and filter index back
 * for the next call with the same purpose. ChangeToPurposeExtension reuses the same filter table
 * to put a file name onto the purpose's extension.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Eto.Forms;
using BelviVo.UI;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class SaveFileDialogEx : Eto.Forms.SaveFileDialog
    {
        public static String AskSavePath(FileDialogPurpose purpose, String title, String filenameandlastpath, Control currentcontrol)
        {
            // The start file name is split into a bare file name and a directory URI to fill the
            // dialog's two start properties.
            FileDialogChoice lfc = FileDialogChoices.GetStartFile(purpose, filenameandlastpath);

            Eto.Forms.SaveFileDialog sfd = new Eto.Forms.SaveFileDialog
            {
                Title = title,
                FileName = Path.GetFileName(lfc.Filename),
                Directory = new Uri(Path.GetDirectoryName(lfc.Filename)),
            };

            AddFilters(sfd.Filters, purpose);

            // Runs after AddFilters, because the restored index refers to the filters just added.
            FileDialogChoices.RestoreFilterIndex(sfd, lfc);

            if (sfd.ShowDialog(currentcontrol) == DialogResult.Ok)
            {
                FileDialogChoices.WriteStartFile(purpose, sfd.FileName, sfd.CurrentFilterIndex);
                return sfd.FileName;
            }

            // An empty string, not null, is returned for any dialog result other than Ok.
            return string.Empty;
        }

        public static String ChangeToPurposeExtension(String filename, FileDialogPurpose purpose)
        {
            if (string.IsNullOrEmpty(filename)) { return filename; }
            // The filters go into a throwaway collection only so the first extension can be read.
            // The purpose must be one that AddFilters handles, since otherwise the collection is
            // empty and indexing it throws. For ExportGpx, for example, the first extension of the
            // single added filter replaces the file's extension.
            System.Collections.ObjectModel.Collection<Eto.Forms.FileFilter> filters = new System.Collections.ObjectModel.Collection<Eto.Forms.FileFilter>();
            AddFilters(filters, purpose);
            return Path.ChangeExtension(filename, filters[0].Extensions[0]);
        }

        /// <summary>
        /// Each listed purpose adds exactly one filter. ExportMapPng and both screenshot purposes
        /// share one filter, and any other purpose adds nothing.
        /// </summary>
        private static void AddFilters(Collection<FileFilter> filters, FileDialogPurpose purpose)
        {
            switch (purpose)
            {
                case FileDialogPurpose.ExportMapCyterix:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170012), kG.lyn.QeBC(12644)));
                    break;

                case FileDialogPurpose.ExportMapQmz:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170046), kG.lyn.QeBC(12620)));
                    break;

                case FileDialogPurpose.ExportMapPng:
                case FileDialogPurpose.SaveScreenshot:
                case FileDialogPurpose.SaveScreenshotWiki:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170080), kG.lyn.QeBC(3430)));
                    break;

                case FileDialogPurpose.ExportMapJpg:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170104), kG.lyn.QeBC(3338)));
                    break;

                case FileDialogPurpose.ExportGpx:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(118966), kG.lyn.QeBC(144116)));
                    break;

                case FileDialogPurpose.ExportItn:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170128), kG.lyn.QeBC(170152)));
                    break;

                case FileDialogPurpose.ExportQmp:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170164), kG.lyn.QeBC(144128)));
                    break;

                case FileDialogPurpose.ExportKml:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170190), kG.lyn.QeBC(132074)));
                    break;

                case FileDialogPurpose.ExportKmz:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170200), kG.lyn.QeBC(170210)));
                    break;

                case FileDialogPurpose.ExportFit:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170222), kG.lyn.QeBC(170232)));
                    break;

                case FileDialogPurpose.ExportCsv:
                    filters.Add(new Eto.Forms.FileFilter(kG.lyn.QeBC(170244), kG.lyn.QeBC(170254)));
                    break;
            }
        }

        public SaveFileDialogEx()
        {
        }
    }
}
