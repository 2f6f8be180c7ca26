/*
 * Shows a folder picker that opens in the directory last stored for the given purpose and returns
 * the chosen folder, or null on cancel.
 */
using LanraVia.Localization;
using Eto.Forms;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class SelectFolderDialogEx : Eto.Forms.SelectFolderDialog
    {
        public static string Show(FileDialogPurpose p, string title, string filter, Control sender)
        {
            var f = FileDialogChoices.GetStartDirectory(p,filter);
            SelectFolderDialog dialog = new SelectFolderDialog
            {
                Title = title,
                Directory = f.Filename
            };
            if (dialog.ShowDialog((Window)null) == DialogResult.Ok)
            {
                // Stores the choice so the next call with this purpose starts there.
                FileDialogChoices.WriteStartFile(p, dialog.Directory, 0);
                return dialog.Directory;
            }
            return null;
        }
    }
}
