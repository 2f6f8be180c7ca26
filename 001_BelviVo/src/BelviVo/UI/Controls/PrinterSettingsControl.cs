/*
 * A button opens the print dialog and a label shows the chosen settings. Settings is static, so
 * all instances share one value, and each new instance resets it to fresh PrintSettings. A
 * confirmed dialog stores its result, refreshes the label and raises OnNewValue; a cancelled one
 * changes nothing.
 */
using Eto.Forms;
using System;

namespace BelviVo.UI.Controls
{
    public class PrinterSettingsControl : Panel
    {
        public delegate void ValueChangedDelegate(PrintSettings settings);
        public event ValueChangedDelegate OnNewValue;

        Button _printerButton;
        Label _printSettings;

        public static PrintSettings Settings { get; set; }

        public PrinterSettingsControl(bool maxWidth)
        {
            Settings = new PrintSettings();
            _printSettings = new Label { Text = Settings?.MorePrintSettings != null ? Settings.MorePrintSettings.ToString() : "<undefined>" };
            _printerButton = new ButtonEx() { Text = LanraVia.Localization.AppResources.Printersettings };
            _printerButton.Click += _printSettings_Click;

            // maxWidth only picks which of two StandardLayouts builders arranges the button and
            // the label.
            var layout = maxWidth ? StandardLayouts.StdLayoutV(_printerButton, _printSettings, new Eto.Drawing.Padding(0)) :
                StandardLayouts.StdLayoutVLRStd(_printerButton, _printSettings, new Eto.Drawing.Padding(0));

            Content = layout;
        }

        void ShowPrinterDialog()
        {
            var dialog = new PrintDialog { PrintSettings = Settings, AllowSelection = false, AllowPageRange = false };
            if (dialog.ShowDialog(Content) == DialogResult.Ok)
            {
                Settings = dialog.PrintSettings;
                UpdateControl();
            }
        }

        void UpdateControl()
        {
            // The label update and the event run through Application.Instance.Invoke, which runs
            // them on the UI thread.
            Application.Instance.Invoke(() =>
            {
                _printSettings.Text = Settings.MorePrintSettings == null ? "<undefined>" : Settings.MorePrintSettings.ToString();
                OnNewValue?.Invoke(Settings);
            });
        }

        private void _printSettings_Click(object sender, EventArgs e)
        {
            ShowPrinterDialog();
        }
    }
}
