/*
 * Shows route details with the info, links and style tabs, the options button and the name box
 * hidden, and the save button relabelled with the first item's name. Closing with unsaved changes
 * asks whether to cancel recalculation; confirming reloads the selection and removes the map
 * preview.
 */
using System;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;

namespace BelviVo.UI.Xplorer
{
    public class ActiveRouteDetailsControl : DetailsControl
	{
        public ActiveRouteDetailsControl(Action<Selection> calldetails, string nameofdetailsToremember) : base(null, calldetails, nameofdetailsToremember)
        {}

        public override Task ShowDetails(Selection selection, Type showthisTab = null)
        {
            // The tabs and buttons change as soon as base.ShowDetails returns, possibly before its
            // task completes. The base task is returned so callers can await the loading.
            Task t = base.ShowDetails(selection, showthisTab);
            _lazyTabControl.SetTabpageVisibility(typeof(InfoControl),false);
            _lazyTabControl.SetTabpageVisibility(typeof(LinksControl), false);
            _lazyTabControl.SetTabpageVisibility(typeof(StyleControl), false);
            _saveButton.Button.Image = Icons.IconFactory.GetToolbarIcon(LanraVia.hxK.QwF,0,2);
            _saveButton.Button.Text = LanraVia.hxK.QvPqW + selection.MarkFirstItem.Name;
            _optionsButton.Visible = false;
            _txtName.Visible = false;
            return t;
        }

        public override async Task<bool> CheckDirtySavedCancel()
        {
            // Returns false when nothing is pending or the changes were discarded, and true when
            // the user declines to cancel.
            if (_selection == null || !_selection.Dirty)
                return false;
            if (Helper.AskCancel(LanraVia.Localization.AppResources.NaviCancelRecalc, null, MessageBoxDefaultButton.OK))
            {
                // Dirty is cleared before Reload so the reloaded selection starts out clean.
                _selection.Dirty = false;
                _selection.Reload();
                unPreviewMap();
                return false;
            }
            return true;
        }

    }
}
