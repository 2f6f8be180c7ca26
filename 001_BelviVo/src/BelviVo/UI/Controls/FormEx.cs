/*
 * Builds owned dialog windows on an Eto form that cannot be minimized or maximized, and can
 * restore and store their position. One constructor takes ready-made content. The other wraps the
 * content in a three-row table: a header label, the stretching content, and a bottom bar with a
 * help link and an optional OK button. Both constructors set a position flag. OnPreLoad reads it
 * to load a stored position before the window shows, and OnClosing reads it to save the position,
 * both through the shared dialog settings.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.ComponentModel;

namespace BelviVo.UI.Controls
{
    public class FormEx : Form
    {
        bool _restorePosition;
        public FormEx(string title, Control content, bool resizable = true, bool restorePosition = true)
        {
            Title = title;
            // This constructor needs QvxApp.MainWindow to be set, since it reads the window's Icon
            // without the check the other constructor makes.
            Owner = QvxApp.MainWindow;
            Icon = QvxApp.MainWindow.Icon;
            MinimumSize = new Size(300, 200);
            Resizable = resizable;
            Maximizable = false;
            Minimizable = false;
            Content = content;
            ShowInTaskbar = false;
            _restorePosition = restorePosition;
            this.SizeChanged += (s, e) =>
            {
            };
        }
        /// <summary>
        /// FormEx()
        ///  This is a standardized use of an Eto form.
        /// </summary>
        /// <param name="title">Window Title</param>
        /// <param name="header">Header, top "label" row</param>
        /// <param name="content">The inner content of the dialig</param>
        /// <param name="okaction">if action is null, no OK buton is added</param>
        /// <param name="resizable">If this dialog is resizable</param>
        public FormEx(string title, string header, Control content, string wikichapter, System.Action okaction = null, bool resizable = true, bool restorePosition = true)
        {
            Title = title;

            // Owner and icon are set only when a main window exists, so this constructor also
            // works before the main window is created.
            if (QvxApp.MainWindow != null)
            {
                Owner = QvxApp.MainWindow;
                Icon = QvxApp.MainWindow.Icon;
            }

            Maximizable = false;
            Minimizable = false;
            ShowInTaskbar = false;
            MinimumSize = new Size(300, 200);

            Resizable = resizable;
            _restorePosition = restorePosition;
            Button okbutton = null;

            if (okaction != null)
            {
                okbutton = new Button() { Text = LanraVia.Localization.AppResources.DialogOk };
                // The action runs before Close, so it sees the dialog still open. If the action
                // throws, Close is not reached and the dialog stays open.
                okbutton.Click += (a, b) => { okaction(); this.Close(); };
            }

            var infobutton = new LinkButton() { Text = LanraVia.Localization.AppResources.HelpPageTitle };

            // The link is always placed in the bottom row but is hidden when no chapter name is
            // passed.
            infobutton.Visible = !string.IsNullOrEmpty(wikichapter);
            infobutton.Click += (s, e) => { Helper.OpenApp(wikichapter); };

            var bottombuttons = new TableLayout
            {
                Padding = new Padding(6, 12, 6, 6),
                Spacing = new Size(6, 0),
            };
            // The null middle cell leaves an empty cell between the help link and the OK button.
            // With no okaction the last cell is null as well.
            bottombuttons.Rows.Add(new TableRow(infobutton, null, okbutton));

            var table = new TableLayout
            {
                Padding = 0,
            };
            table.Rows.Add(new TableRow(StandardLayouts.Control(header)));
            // ScaleHeight gives this row the extra height when the dialog grows, so the header and
            // button rows keep their size.
            table.Rows.Add(new TableRow(content) { ScaleHeight = true });
            table.Rows.Add(new TableRow(bottombuttons));

            Content = table;
        }

        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            // Running in OnPreLoad applies the stored position before the window first appears.
            if (_restorePosition)
                QvxApp.Settings.Dialogs.LoadPosition(this);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The save happens after base.OnClosing and does not check e.Cancel, so it also runs
            // when a handler cancelled the close.
            if (_restorePosition)
                QvxApp.Settings.Dialogs.SavePosition(this);
        }
    }
}
