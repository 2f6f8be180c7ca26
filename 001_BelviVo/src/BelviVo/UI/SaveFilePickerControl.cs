using System.IO;
using Eto.Forms;
using LanraVia.Export;
using LanraVia.Localization;
using BelviVo.UI.Xplorer.Dialogs;

namespace BelviVo.UI
{
    /// <summary>
    /// The file an export writes to: a text box with the path and a button that opens the save
    /// dialog for the purpose.
    /// </summary>
    public class SaveFilePickerControl : Panel
    {
        private readonly TextBox _path = new TextBox();

        public SaveFilePickerControl(FileDialogPurpose purpose, int height)
        {
            Purpose = purpose;
            Height = height;

            var browse = new Button { Text = "..." };
            browse.Click += (s, e) =>
            {
                var file = SaveFileDialogEx.AskSavePath(Purpose, string.Empty, Value, this);
                if (!string.IsNullOrEmpty(file))
                    Value = file;
            };

            Content = new TableLayout(new TableRow(new TableCell(_path, true), browse));
        }

        public FileDialogPurpose Purpose { get; set; }

        public string Value
        {
            get { return _path.Text; }
            set { _path.Text = value; }
        }

        /// <summary>
        /// Proposes name, made a valid file name, in the folder of the last file, with the
        /// extension of the purpose.
        /// </summary>
        public void InitFileName(string lastFile, string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            var folder = string.IsNullOrEmpty(lastFile) ? string.Empty : Path.GetDirectoryName(lastFile);
            Value = SaveFileDialogEx.ChangeToPurposeExtension(Path.Combine(folder, name), Purpose);
        }

        /// <summary>
        /// True when filename may be written: it does not exist yet, or the user agrees to
        /// overwrite it. path is the file to write.
        /// </summary>
        public bool CheckForOverwrite(string filename, out string path)
        {
            path = filename;
            if (!File.Exists(filename))
                return true;
            return MessageBox.Show(string.Format(AppResources.MessageExistsOverwrite, filename), MessageBoxButtons.YesNo, MessageBoxType.Question) == DialogResult.Yes;
        }

        public bool ConfirmOverwrite(MarksExportParameter parameter)
        {
            return CheckForOverwrite(parameter.File, out _);
        }
    }
}
