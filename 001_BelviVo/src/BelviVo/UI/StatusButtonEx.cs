/*
 * Command that owns a status button for a toolbar group, logs executions with kG.UsageTracker, and
 * hides, disables or marks itself based on feature checks. The button exists only after
 * ToolbarGroup is set. A tooltip assigned earlier is buffered and handed to the button at that
 * point. The Enabled setter copies both the gated enabled state and the feature visibility onto
 * the button.
 */
using Eto.Forms;
using LanraVia;
using System;
using BelviVo.Gps;
using Eto.Drawing;
using BelviVo.UI.Controls;

namespace BelviVo.UI
{
    public class StatusButtonEx : Command, kG.IFeatureFlags, kG.kJm
    {
        private StatusButton _button;
        public StatusButton Button { get; set; }
        private string _toolbargroup;
        public StatusButtonEx(EventHandler<EventArgs> executed) : base(executed)
        {
            _ok = true; _visible = true;
            kG.qJp.nEs(this);
        }
        /// <summary>
        /// Setting Text also sets the tooltip, so if this happens before ToolbarGroup, the text
        /// lands in the buffered tooltip.
        /// </summary>
        public string Text { get => MenuText; set { MenuText = value; ToolTip = value; } }
        public string ToolbarGroup
        {
            set
            {
                _toolbargroup = value;
                Button = this.CreateStatusButton(_toolbargroup);
                Button.ToolTip = _tmpToooltip;
                //must do as command text is bound to label event if we use images
                if (Image == null) { Button.Text = Text; }
            }
        }


        private bool _ok;
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                if (!_ok)
                {
                    base.Enabled = false;
                }
                else
                {
                    base.Enabled = value;
                }

                if (Button != null)
                {
                    Button.Enabled = base.Enabled;
                    Button.Visible = _visible;
                }

            }
        }

        //encapsulate tooltip such that it can be set before the control is created (we may not know when it is tzhe create event occurs)
        private string _tmpToooltip;
        public string ToolTip
        {
            // Reads null until the button exists, even if a tooltip has been buffered.
            get => Button?.ToolTip;
            set
            {
                if (Button != null)
                {
                    Button.ToolTip = value;
                }
                else
                {
                    _tmpToooltip = value;
                }
            }
        }


        protected override void OnExecuted(System.EventArgs e)
        {
            // The logged name falls back from Text to the tooltip, and then to an empty string.
            // The button status is logged as an int, or as 0 when there is no button.
            string sButton = !string.IsNullOrEmpty(Text) ? Text : ToolTip;
            if (string.IsNullOrEmpty(sButton)) { sButton = ""; }
            kG.UsageTracker.Track(kG.UsageTracker.Category.Execute, sButton, (int?)Button?.Status ?? 0);
            base.OnExecuted(e);
        }


        #region IButtonEx Members

        private kG.Feature _allowed;
        /// <summary>
        /// Every assignment reapplies the check against QvxApp.ActualVersion. As a result,
        /// AllowedInitially runs SetAllowed twice and then clears Button.Tag when
        /// ActualVersion.tBxI(kG.Feature.OnlyQvNotEr) is false.
        /// </summary>
        public kG.Feature Allowed { get => _allowed; set { _allowed = value; SetAllowed(QvxApp.ActualVersion); } }
        public kG.Feature AllowedInitially { set { Allowed = value; SetAllowed(QvxApp.ActualVersion); if (Button != null && !QvxApp.ActualVersion.tBxI(kG.Feature.OnlyQvNotEr)) { Button.Tag = null; } } }

        private bool _visible = true;
        public void SetAllowed(kG.gJ0 h)
        {
            if (Allowed == kG.Feature.None) { return; }
            // Visibility comes from h.fBxf and enabling from h.tBxI, so a button can stay visible
            // while disabled. Both results reach the button through the Enabled setter on the next
            // line.
            _visible = h.fBxf(Allowed);
            _ok = h.tBxI(Allowed);
            Enabled = _ok;
            MenuText = MenuText?.TogglePrefix(Helper._NoEntrySign, !_ok);
            // Before the button exists, ToolTip reads null, so this line stores null in the
            // buffered tooltip. An earlier tooltip therefore survives only if ToolbarGroup is set
            // before a non-None Allowed.
            ToolTip = ToolTip?.TogglePrefix(Helper._NoEntrySign, !_ok);
            if (!_ok && Button != null) { Button.Status = StatusButton.eStatus.Normal; }
        }
        #endregion
    }
}
