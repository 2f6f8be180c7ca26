/*
 * Context menu that uses the "desktoplike" style in touchscreen mode and is shown only when it has
 * items.
 */
using Eto.Forms;
using BelviVo.Gps;

namespace BelviVo.UI
{
    public class ContextMenuEx : ContextMenu
    {
        public ContextMenuEx() : base() 
        {
            if (Touchscreenmode.Active) { Style = "desktoplike"; }
        }

        public void Show(Control parent)
        {
            if (this.Items.Count == 0) { return; }
            // The count is checked again after this call, so the menu is not shown if no items
            // remain.
            kG.qJp.SEj(this.Items);
            if (this.Items.Count == 0) { return; }
            base.Show(parent);
        }

        /// <summary>
        /// Show popup: overload
        /// </summary>
        public void Show()
        {
            Show(null);
        }
    }
}
