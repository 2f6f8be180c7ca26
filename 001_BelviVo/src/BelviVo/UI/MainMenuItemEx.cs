/*
 * Menu item whose enabled state and text follow feature checks on a kG.gJ0 object, both for itself
 * and for its child items. Each click is recorded with kG.UsageTracker before the normal click
 * handling runs.
 */
using Eto.Forms;
using LanraVia;
using BelviVo.Gps;
using System.Linq;

namespace BelviVo.UI
{
    public class MainMenuItemEx : ButtonMenuItem, kG.IFeatureFlags, kG.kJm
    {
        public MainMenuItemEx() : base() {  _ok = true;kG.qJp.nEs(this); }

        /// <summary>
        /// Once SetAllowed sets this to false, writes to Enabled through this class keep the item
        /// disabled. Because Enabled is hidden with new, a write through a reference typed as the
        /// base class bypasses this check.
        /// </summary>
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

        protected override void OnClick(System.EventArgs e)
        {
            kG.UsageTracker.Track(kG.UsageTracker.Category.Execute, Text, 0);
            base.OnClick(e);
        }

        #region IButtonEx Members

        public kG.Feature Allowed { get; set; }
        /// <summary>
        /// Only stores the feature; nothing is applied until SetAllowed runs.
        /// </summary>
        public kG.Feature AllowedInitially { set => Allowed = value; }

        public void SetAllowed(kG.gJ0 h)
        {
            // Children whose commands carry feature flags are updated even when this item's own
            // Allowed is None. ToList copies the matching items before any of them is changed.
            foreach (var eitem in Items.Where(m => m.Command is kG.IFeatureFlags).ToList())
            {
                var item = eitem.Command as kG.IFeatureFlags;
                var show = h.tBxI(item.Allowed);
                eitem.Enabled = show;
                eitem.Text = eitem.Text.TogglePrefix(Helper._NoEntrySign, !show);
            }

            if (Allowed == kG.Feature.None) { return; }
            _ok = h.tBxI(Allowed);
            Enabled = _ok;
            base.Text = base.Text.TogglePrefix(Helper._NoEntrySign, !_ok);
        }

        #endregion
    }
}
