using Eto.Drawing;
using Eto.Forms;
using kG;
using LanraVia;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using System;

namespace BelviVo.UI
{
    /// <summary>Specialized button implementing <see cref="BelviVo.UI.Controls.ToolbarExExtensions"/></summary>
    /// <seealso cref="Eto.Forms.CheckCommand" />
    public class CheckButtonEx : CheckCommand, kJm
    {
        /// <summary>
        /// _ok means the licence allows use and _visible whether the toolbar button shows; both
        /// start true until SetAllowed runs.
        /// </summary>
        bool _ok;
        bool _visible;

        public StatusButton Button { get; private set; }
        /// <summary>Constructor for a menu and button of any kind.</summary>
        /// <param name="checkedaction">Called on Button press.</param>
        /// <param name="caption">Menu entry, tooltip, button-caption.</param>
        /// <param name="shortcut">Keyboard shortcut.</param>
        /// <param name="usvg">Icon name from toolicons folder.</param>
        /// <param name="buttonTxt">Button-caption.</param>
        /// <param name="allowed">Level of allowance.</param>
        public CheckButtonEx(Action<bool> checkedaction, string caption, Keys shortcut, string usvg, string buttonTxt = null, Feature allowed = Feature.None)
        {
            kG.pya.KLDsXz();
            _ok = true;
            _visible = true;
            CheckedChanged += (s, e) =>
            {
                // Returns early when the button already matches, which stops a second run when SetCheckedSilently
                // or the button sets Checked.
                if (Button.Checked == Checked) return;
                checkedaction?.Invoke(Checked);
                Button.Checked = Checked;
                // Reports the menu text with 1 for checked and 0 for unchecked.
                UsageTracker.Track(UsageTracker.Category.Execute, MenuText, Checked ? 1 : 0);
            };
            Shortcut = shortcut;
            MenuText = caption;
            ToolTip = caption;
            Image = IconFactory.GetToolbarIcon(usvg);
            // Button is made after the handler above is attached, so the handler must not run
            // during construction, or Button would still be null.
            Button = ToolbarExExtensions.CreateStatusButton(this, buttonTxt);
            Button.Click += (s, e) =>
            {
                // Toggling Checked raises CheckedChanged, which runs the action and syncs the
                // button; Execute then fires the command.
                Checked = !Checked;
                Execute();
            };
            AllowedInitially = allowed;
            qJp.nEs(this);
        }

        public bool IsChecked => Checked;
        /// <summary>
        /// Sets the state without calling the action, because Button is updated before Checked
        /// changes and the handler finds the two already match.
        /// </summary>
        public void SetCheckedSilently(bool c)
        {
            if (Button != null) Button.Checked = c;
            Checked = c;
        }

        /// <summary>
        /// Hides the base Enabled, so only calls made through this type apply the licence gate and
        /// update the button.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (!_ok) base.Enabled = false; else
                    base.Enabled = value;
                if (Button != null)
                {
                    Button.Enabled = base.Enabled;
                    Button.Visible = _visible;
                }
            }
        }

        public Feature Allowed { get; set; }

        public Feature AllowedInitially
        {
            set { Allowed = value; SetAllowed(QvxApp.ActualVersion); }
        }
        /// <summary>
        /// None means the command is not gated, so membership is ignored. A denied command is
        /// disabled, gets a prefix in its menu text and tooltip, and is unchecked.
        /// </summary>
        public void SetAllowed(gJ0 Membership)
        {
            if (Allowed == Feature.None) return;
            _visible = Membership.fBxf(Allowed);
            _ok = Membership.tBxI(Allowed);
            Enabled = _ok;
            MenuText = MenuText?.TogglePrefix(lyn.QeBC(10702), !_ok);
            ToolTip = ToolTip?.TogglePrefix(lyn.QeBC(10702), !_ok);
            if (!_ok) SetCheckedSilently(false);
        }
    }
}
