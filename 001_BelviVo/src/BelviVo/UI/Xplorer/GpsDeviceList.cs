/*
 * Keeps a tree node in step with the GPS devices known to QvxApp.DeviceManager. GetCursor
 * snapshots the manager's providers as one row per device. AddChildren then sends each row to one
 * of two places: devices with both the database and the location capability go to the connection
 * manager as GpsDbsGridItem entries, and the rest become GpsMarksGridItem children here. Each
 * device-list event drops the cursor, rebuilds both sets and reloads the node in the owning tree.
 */
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;
using System.Threading.Tasks;
using System.Collections.Generic;
using LanraVia.Db;
using LanraVia.Gps;
using BelviVo.UI.Dialogs;
using LanraVia;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System;

namespace BelviVo.UI.Xplorer
{
    public class GpsDeviceList : ListPresenterTreeItem
    {
        public override string SortKey => "0";

        ListPresenter _ownerTree;

        /// <summary>
        /// Node of the connected GPS devices; it follows the device manager's list.
        /// </summary>
        public GpsDeviceList(GpsDeviceListItem item, ListPresenter ownertree) : base(new GpsDeviceListEx(item))
        {
            _ownerTree = ownertree;
            CanHaveTreeChildren = true;
            QvxApp.DeviceManager.OnDeviceListChanged += OnGpsProvidersChanged;
            Expand();
        }

        protected override async Task RefreshThis()
        {
            QvxApp.Diagnose.AddEvent("GpsDeviceList", LanraVia.Diagnose.EventType.Information, "Refreshing GPS devices", false);
            // Only the manager is refreshed here; the node itself is rebuilt through
            // OnGpsProvidersChanged.
            await QvxApp.DeviceManager.Refresh();
        }

        private async void OnGpsProvidersChanged(
            List<IGpsDataProvider> added,
            List<IGpsDataProvider> removed)
        {
            try
            {
                // Any exception from collapsing is ignored so that the rebuild below still runs.
                Expanded = false;
            }
            catch (Exception)
            {
            }
            // Clearing the cursor first makes GetCursor read the new provider list instead of
            // returning the cached rows.
            CloseCursor();
            await AddChildren();

            Expand();
            _ownerTree.ReloadItem(this, true);
            await QvxApp.CommandManager.UpdateAfterChange(new Selection(MarkEx), null, WhatsChanging.Any);
        }

        protected override Image Icon => BelviVo.UI.Icons.IconFactory.GetXplorerBitmap("GpsDevice");

        bool _hasqvma;
        protected override async Task AddChildren()
        {
            IEnumerable<object> lgp = await GetCursor();
            try
            {
                Children.Clear();
                // The connection manager's GPS database entries are cleared together with
                // Children, so each rebuild starts from empty on both sides.
                QvxApp.ConnectionManager.RemoveGpsDbsItems(); _hasqvma = false;

                foreach (ListPresenterGridItem i in lgp)
                {
                    // A row that fails here, for example one whose Mark is not a GpsDevice, is
                    // skipped and the loop carries on with the rest.
                    try
                    {
                        var d = (GpsDevice)i.Mark;
                        // Devices with these caps have their files under a "connection" tree node
                        if (d.Gps.Capabilities.HasFlag(Capabilities.HasDb | Capabilities.HasLocation))
                        {
                            var cg = new GpsDbsGridItem(d);
                            QvxApp.ConnectionManager.AddTreeItem(cg);
                            _hasqvma = true;
                        }
                        else
                        {
                            Children.Add(new GpsMarksGridItem(d));
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        object gpslock = new object();
        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate a = null, CancellationToken b = default)
        {
            if (_cursor != null)
                return _cursor;

            // With no provider list the cursor stays null and null is returned.
            if (QvxApp.DeviceManager.Providers != null)
            {
                // The ObservableCollection enumerates the projection inside the lock, so every
                // GpsDevice wrapper is created while gpslock is held.
                lock (gpslock)
                {
                    var d = QvxApp.DeviceManager.Providers.Select(m => new ListPresenterGridItem(new GpsDevice(m, QvxApp.MapCacheRoot)));
                    _cursor = new ObservableCollection<object>(d);
                }
            }
            return _cursor;
        }

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();
            _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
            return _columns;
        }

        void OnBusyChanged(bool a, string b)
        {
            Busy = a;
        }
    }
}
