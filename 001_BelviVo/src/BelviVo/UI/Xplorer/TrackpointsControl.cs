/*
 * A lazily built tab page that lists every trackpoint of the selected track in a reorderable
 * ListPresenter, flattened across its segments. The columns come from the trackpoint grid
 * definition. Refresh rebuilds the rows from the first selected mark, read as a TrackEx. After a
 * mouse down while the list has focus, its selected rows go to the command manager as a track
 * selection. The page also acts as the presenter's IPresenterExtra and supplies the context menu.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Geo;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo.UI.Xplorer
{
    public class TrackpointsControl : LazyTabPage, IDetails, IPresenterExtra
    {
        ListPresenter _stations;
        TrackEx _trackex;

        DetailsControl _details;
        bool _pointsChanged;

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public TrackpointsControl(DetailsControl detail)
        {
            _details = detail;
            CreateContentFunc = CreateGui;
            this.Text = AppResources.TextDbTrackpoints;
        }

        internal override bool CheckSelectionAfterMouseDown()
        {
            if (_stations != null && _stations.HasFocus)
            {
                // Builds a selection from the marks behind the selected rows.
                var selection = new Selection(_stations.SelectedItems.Select(i => (i as ListPresenterItem).MarkEx));

                // The count check passes for every non-null list, so an empty row selection is
                // forwarded as well. Returning true reports the mouse down as handled here.
                if (((List<IMarkEx>)selection)?.Count >= 0)
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(selection, null, SelectionCreator.Track);
                return true;
            }
            return false;
        }

        private void SetPointsChanged()
        {
            _pointsChanged = true;
            // Edits also notify the owning DetailsControl, so it can mark itself changed.
            _details.afterChange(true, true);
        }

        List<Command> IDetails.ToolbarCommands => new List<Command>();

        private void cd_TrailpointDescriptionChanged(TextControl sender)
        {
            _details.afterChange(true, true);
        }

        internal override void TabSelected()
        {
            base.TabSelected();
            if (NeedRefresh)
                Refresh();
        }

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        public void Refresh()
        {
            if (NeedLazyLoad)
                return;

            // Cleared here so that a later TabSelected does not rebuild the rows again.
            NeedRefresh = false;

            var root = new TreeGridItemCollection();

            // The cast expects the first selected mark to be a TrackEx, and there is no IsSingle
            // check.
            _trackex = (TrackEx)_details._selection.MarkExFirstItem;

            // Outer loop over segments, inner loop over their points: every point becomes one
            // top-level row, with no grouping.
            foreach (var s in _trackex.Track)
                foreach (var p in s)
                {
                    var item = new ListPresenterItem(new TrackpointEx((Trackpoint)p, _trackex));
                    root.Add(item);
                }

            _stations.DataStore = root;
        }


        public void SaveChanges(ref WhatsChanging deeper)
        {
            // deeper is only raised and stays untouched when no points changed.
            if (_pointsChanged)
                deeper = WhatsChanging.ContentSimple;
        }

        void IPresenterExtra.ContextmenuOpening(MenuItemCollection menu, ListPresenterItem item)
        {
            // A null item, such as a click on an empty area, adds no menu entries.
            if (item != null)
            {
                menu.Add(QvxApp.CommandManager.ShowInMapCommand.CreateMenuItem());
                menu.Add(new SeparatorMenuItem());
                menu.Add(QvxApp.CommandManager.CopyCommand.CreateMenuItem());
                menu.Add(new SeparatorMenuItem());
                menu.Add(QvxApp.CommandManager.DeleteCommand.CreateMenuItem());
            }
        }

        void IPresenterExtra.GotFocus()
        {
        }

        bool IPresenterExtra.ProcessDoubleClick()
        {
            // Returning false leaves double clicks to the presenter's default handling.
            return false;
        }

        async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
        {
            return false;
        }

        private Control CreateGui()
        {
            // Passing this registers the page as the presenter's IPresenterExtra; rows can be
            // reordered, but the reorder column is disabled.
            _stations = new ListPresenter(LanraVia.Db.SelectionCreator.TrackPoint, this, null, reorderable: true, reordercolumnenabled: false) { ShowHeader = true, SetCursorOnDoubleClick = true };

            var columns = ListColumns.GetGridColumns(EnumsConsts.eDatatypes.Trackpoint);

            foreach (var c in columns)
                _stations.Columns.Add(c);

            var tl = new TableLayout()
            {
                Padding = 6,
                Spacing = new Eto.Drawing.Size(3, 3),
            };
            tl.Rows.Add(_stations);
            return tl;
        }

    }
}
