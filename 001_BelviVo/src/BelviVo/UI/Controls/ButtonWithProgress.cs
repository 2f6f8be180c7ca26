/*
 * Lays a button and a progress control side by side in a horizontal row. Clicks on the button are
 * raised again as this control's own Click event. ReportProgress hands callers a delegate that
 * reports into the progress control.
 */
using Eto.Forms;
using LanraVia;
using System;

namespace BelviVo.UI.Controls
{
    public class ButtonWithProgress : StackLayout
    {
        ReportProgressControl _progress;
        Button _button;

        public event EventHandler<EventArgs> Click;

        public ReportProgressDelegate ReportProgress
        {
            // Each read builds a new delegate, but every one is bound to the same progress
            // control.
            get { return new ReportProgressDelegate(_progress.ReportProgress); }
        }

        public ButtonWithProgress(string t, int width = 0, bool enabled = true, bool alwaysshow = false)
        {
            _progress = new ReportProgressControl(false, alwaysshow);
            _button = new ButtonEx() { Text = t, Enabled = enabled};
            // A width of 0 or less keeps the button's default size; a positive width also fixes
            // the height at 23.
            if (width > 0)
                _button.Size = new Eto.Drawing.Size(width, 23);
            _button.Click += _button_Click;
            base.Padding = 0;
            base.Spacing = 6;
            base.Orientation = Orientation.Horizontal;
            base.Items.Add(_button);
            base.Items.Add(new StackLayoutItem(_progress, VerticalAlignment.Center, true));
        }

        public bool Enabled
        {
            get => _button.Enabled;
            set => _button.Enabled = value;
        }

        private void _button_Click(object sender, EventArgs e)
        {
            Click?.Invoke(_button, EventArgs.Empty);
        }
    }

}
