/*
 * Check command for popup menus that logs each change of the checked state as 1 or 0 with
 * kG.UsageTracker. A feature check can disable it and mark its text.
 */
using Eto;
using Eto.Forms;
using System;
using LanraVia;
using BelviVo.Gps;

namespace BelviVo.UI
{
    public class PopupMenuCheckCommand : CheckCommand, kG.IFeatureFlags
    {
        public PopupMenuCheckCommand(EventHandler<EventArgs> executed) : base(executed) { }

        public string Text { get => MenuText; set => MenuText = value; }

        protected override void OnCheckedChanged(EventArgs e)
        {
            kG.UsageTracker.Track(kG.UsageTracker.Category.Execute, Text, Checked ? 1 : 0);
            base.OnCheckedChanged(e);
        }

        #region IButtonEx Members

        public kG.Feature Allowed { get; set; }
        /// <summary>
        /// Assigning applies the check at once against QvxApp.ActualVersion. With Feature.None
        /// nothing changes, and no gate stops a later Enabled write from turning the command back
        /// on.
        /// </summary>
        public kG.Feature AllowedInitially { set { Allowed = value; SetAllowed(QvxApp.ActualVersion); } }

        public void SetAllowed(kG.gJ0 h)
        {
            if (Allowed == kG.Feature.None) { return; }
            var show = h.tBxI(Allowed);
            Enabled = show;
            MenuText = MenuText?.TogglePrefix(Helper._NoEntrySign, !show);
        }

        #endregion
    }
}
