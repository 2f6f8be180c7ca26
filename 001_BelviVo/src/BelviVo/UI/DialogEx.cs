/*
 * Builds a modal dialog around caller-supplied content: a description row on top, the content row
 * taking spare height, and a bottom bar with a keep-open checkbox, a help link, an optional extra
 * link, then OK and Cancel. OK exists only when an action is passed, and Cancel unless it is
 * suppressed. When position restoring is enabled, the stored position is loaded before the dialog
 * loads and saved as it closes.
 */
using Eto.Drawing;
using Eto.Forms;
using QvLoc.Resources;
using LanraVia.Localization;
using System;

namespace BelviVo.UI
{
    /// <summary>
    /// An Eto-Dialog with standard buttons (OK/Cancel) an optional wiki link.
    /// </summary>
    public class DialogEx : Dialog
    {
        /// <summary>
        /// The OK handler reads this checkbox, and the dialog stays open after the action while it
        /// is checked.
        /// </summary>
        CheckBox _checkboxKeepopen;
        bool _restorePosition;
        LinkButton _extraLink;

        public DialogEx(string title, string description, Control content) : this(title, description, content, null, null) { }

        public DialogEx(string title, string description, Control content, string wikichapter) : this(title, description, content, wikichapter, null) { }

        /// <summary>
        /// A null okaction leaves DefaultButton unset and noCancelButton leaves AbortButton unset.
        /// Methods below that use those buttons assume they were created.
        /// </summary>
        public DialogEx(string title, string description, Control content, string wikichapter,
            Action okaction = null, // If != null then we show a default button, otherwise none
            bool resizable = true,
            bool restoreposition = true,
            bool noCancelButton = false

            )
        {
            Title = title;
            Owner = QvxApp.MainWindow;
            Icon = QvxApp.MainWindow.Icon;
            MinimumSize = new Size(300, 200);
            this.Size = new Size(400, 350);
            Resizable = resizable;
            _restorePosition = restoreposition;


            _checkboxKeepopen = new CheckBox { Text = Resources7.r2229 };

            Button ok = null;

            if (okaction != null)
            {
                ok = new Imaging.ActionButton { Text = AppResources.DialogOk };
                // The action runs before the close check, so it also runs when the dialog stays
                // open.
                ok.Click += (s, e) => { okaction(); if (!_checkboxKeepopen.Checked.Value) Close(); };
                DefaultButton = ok;
            }

            Button cancel = null;
            if (!noCancelButton)
            {
                cancel = new Imaging.ActionButton { Text = AppResources.DialogCancel };
                cancel.Click += (s, e) => { Close(); };
                AbortButton = cancel;
            }

            // The help link is hidden for a null or empty chapter, so its handler cannot run with
            // one.
            var help = new LinkButton { Text = AppResources.HelpPageTitle, Visible = !string.IsNullOrEmpty(wikichapter) };
            help.Click += (s, e) => Helper.WikiPageBrowse(wikichapter);

            _extraLink = new LinkButton { Visible = false };

            var sp = new TableLayout
            {
                Padding = new Padding(6, 12, 6, 6),
                Spacing = new Size(6, 0),
            };


            // ok and cancel may be null here, which leaves their cells empty.
            sp.Rows.Add(new TableRow(_checkboxKeepopen, help, _extraLink, null, ok, cancel));

            var st = new TableLayout
            {
                Padding = Padding.Empty
            };

            st.Rows.Add(new TableRow(StandardLayouts.Control(description)));
            // ScaleHeight gives extra vertical space to the content rather than the description or
            // button bar.
            st.Rows.Add(new TableRow(content) { ScaleHeight = true });
            st.Rows.Add(new TableRow(sp));

            Content = st;
        }

        public void ShowExtraLink(string text, string link) { 
            // Each call adds another handler without removing earlier ones.
            _extraLink.Click += (s, e1) => Helper.OpenApp(link);
            _extraLink.Text = text;
            _extraLink.Visible = true;
        }

        public void SetCancelCaption() {
            // Requires a cancel button, since AbortButton is only set when noCancelButton was
            // false.
            AbortButton.Text = AppResources.DialogCancel;
        }

        public void SetCloseCaption() {
            AbortButton.Text = AppResources.CloseButton;
        }

        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            if(_restorePosition)
            {
                // PreLoad runs before the dialog is shown, so the saved position applies without a
                // visible jump.
                QvxApp.Settings.Dialogs.LoadPosition(this);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_restorePosition)
            {
                QvxApp.Settings.Dialogs.SavePosition(this);
            }
        }

        public void SubscribeShownFocus() {
            // Binds the private Focus handler below, which needs DefaultButton and thus an
            // okaction.
            Shown += Focus;
        }

        public void HideKeepOpen()
        {
            _checkboxKeepopen.Visible = false;
            // Clearing the check as well as hiding it makes OK always close the dialog.
            _checkboxKeepopen.Checked = false;
        }

        public void ShowKeepOpen()
        {
            _checkboxKeepopen.Visible = true;
            _checkboxKeepopen.Checked = true;
        }

        void Focus(object s, EventArgs e)
        {
            DefaultButton.Focus();
        }
    }
}
