/*
 * Presents the databases held on a GPS device as a tree node whose children and grid rows both
 * come from one receive call on the device. GetCursor fetches marks from the receiver, sorts them
 * by the current column, filters them by name, wraps each in a grid item and caches the result in
 * _cursor until RequestSortingFiltering clears it. AddChildren reuses that cached cursor, so the
 * tree children and the grid rows share one fetch, and only file marks become child Database
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using BelviVo.UI.Icons;

namespace BelviVo.UI.Xplorer
{
    public class GpsDbsGridItem : ListPresenterTreeItem
    {
        GpsDevice _device;

        public GpsDbsGridItem(GpsDevice device) : base(new GpsDeviceEx(device))
        {
            _device = device;
            CanHaveTreeChildren = true;
            Expand();
        }

        public override string SortKey
        {
            get
            {
                // The key is built from the device's runtime type name, so two devices of the same
                // type get the same key.
                return "GraveyardTreeItem:" + _device.GetType().Name;
            }
        }

        protected override Image Icon
        {
            get
            {
                return IconFactory.GetXplorerBitmap(IconFactory.Gui.GpsReceiver);
            }
        }

        protected override async Task AddChildren()
        {
            // No progress callback or cancellation is passed, and a cached cursor is reused
            // without refetching; Children is cleared only after the await, so the old children
            // stay visible until the fetch ends.
            var dbs = await GetCursor(null, CancellationToken.None);
            Children.Clear();
            // GetCursor yields null when the receive call throws, leaving the node with no
            // children.
            if (dbs == null)
                return;

            foreach (ListPresenterGridItem item in dbs)
            {
                // Marks that are not FileItem are skipped.
                if (item.Mark is FileItem)
                    Children.Add(new Database((FileItem)item.Mark));
            }
        }

        public override void RequestSortingFiltering()
        {
            // Dropping the cache makes the next GetCursor receive from the device again, applying
            // the current sort column and filter.
            _cursor = null;
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken toke)
        {
            if (_cursor != null)
                return _cursor;

            try
            {
                Busy = true;
                var r = (await _device.Gps.Receive()).Select(m => m.Mark);

                // Sorting runs before filtering, and each step materializes its result with
                // ToList.
                if (_sortColumn != null)
                    r = _sortColumn.Sort(r).ToList();
                if (!String.IsNullOrEmpty(QueryFilter))
                    r = r.Where(m => m.Name.ContainsCaseInvariant(QueryFilter)).ToList();

                var items = r.Select(m => new ListPresenterGridItem(m));

                _cursor = new System.Collections.ObjectModel.ObservableCollection<object>(items);

            }
            catch (Exception e)
            {
                // _cursor was null on entry, so after a failure the caller receives null.
                Helper.ExceptionHandler(e);
            }

            // Busy is cleared outside the try, so it resets on both the success and the failure
            // path.
            Busy = false;

            return _cursor;
        }

        public override List<GridColumn> GetColumns()
        {
            // The column list is rebuilt on every call and also stored in _columns.
            _columns = new List<GridColumn> {
                PresenterExtensions.ImageTextIconNameColumn,
                PresenterExtensions.FilePropertiesSizeBytesColumn,
                PresenterExtensions.ModifiedColumn,
            };
            return _columns;
        }
    }
}
