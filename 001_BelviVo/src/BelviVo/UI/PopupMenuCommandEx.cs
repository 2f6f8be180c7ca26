/*
 * Popup menu command that logs each execution with kG.UsageTracker. It stays disabled once a
 * feature check on QvxApp.ActualVersion or another kG.gJ0 object fails.
 */
using Eto;
using Eto.Forms;
using LanraVia;
using BelviVo.Gps;
using System;

namespace BelviVo.UI
{
    public class PopupMenuCommandEx : Command, kG.IFeatureFlags
    {
        /// <summary>
        /// The command starts allowed. An AllowedInitially value given in an object initializer is
        /// applied after this constructor runs, so it can turn _ok off.
        /// </summary>
        public PopupMenuCommandEx(EventHandler<EventArgs> executed) : base(executed) { _ok = true; }

        public string Text { get => MenuText; set => MenuText = value; }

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
                    return;
                }

                base.Enabled = value;
            }
        }

        protected override void OnExecuted(System.EventArgs e)
        {
            kG.UsageTracker.Track(kG.UsageTracker.Category.Execute, Text, 0);
            base.OnExecuted(e);
        }


        #region IButtonEx Members

        public kG.Feature Allowed { get; set; }
        public kG.Feature AllowedInitially { set { Allowed = value; SetAllowed(QvxApp.ActualVersion); } }

        public void SetAllowed(kG.gJ0 h)
        {
            if (Allowed == kG.Feature.None) { return; }
            // _ok is set before Enabled so that the setter's gate sees the new result. While _ok
            // stays false, a later Enabled = true has no effect.
            _ok = h.tBxI(Allowed);
            Enabled = _ok;
            MenuText = MenuText?.TogglePrefix(Helper._NoEntrySign, !_ok);
        }
        #endregion
    }
}
