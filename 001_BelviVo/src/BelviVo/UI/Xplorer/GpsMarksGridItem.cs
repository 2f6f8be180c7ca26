/*
 * Presents one GPS device's marks as a node that receives data from the device when it is first
 * used. _readGpsMarks stores the received data in a temporary database, which becomes both the
 * device's DataAsTempViewmodel and this node's viewmodel, and lists its categories in _cats.
 * AddChildren turns each category into a Table child, and GetCursor turns each one into a
 * CatListItem row. Once the temp viewmodel exists, later reads return at once and reuse _cats.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Gps;
using BelviVo.UI.Controls;
using BelviVo.UI.Dialogs;
using BelviVo.UI.Icons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Features = kG.Feature;


namespace BelviVo.UI.Xplorer
{
    public class GpsMarksGridItem : ListPresenterTreeItem
    {
        private GpsDevice _device;

        public GpsMarksGridItem(GpsDevice device) : base(new GpsDeviceEx(device))
        {
            _device = device;
            CanHaveTreeChildren = true;
            Expand();
        }

        List<Categorie> _cats;
        EnumsConsts.eDatatypes _dt;
        protected override Image Icon => IconFactory.GetXplorerBitmap("GpsWaypoint");
        protected override async Task AddChildren()
        {
            try
            {
                // A receive already in progress leaves the current children untouched.
                if (Busy)
                    return;
                await _readGpsMarks();

                Children.Clear();
                foreach (Categorie c in _cats)
                    Children.Add(new Table(new CatEx(c, _device.Gps.DataAsTempViewmodel)));
                return;
            }
            catch (Exception)
            {
            }
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate a = null, CancellationToken b = default(CancellationToken))
        {
            // Returns null instead of waiting while a receive is running.
            if (Busy)
                return null;
            await _readGpsMarks();
            if (CanHaveTreeChildren)
            {
                // _cats stays null when the feature is missing or nothing has been received yet,
                // and null is returned in that case.
                if (_cats == null)
                    return null;
                var c = _cats.Select(d => new Database.CatListItem(d, _device.Gps.DataAsTempViewmodel));
                _cursor = new ObservableCollection<object>(c);
            }
            return _cursor;
        }

        /// <summary>
        /// Each guard returns without receiving: the GpsSendReceive feature is missing, data
        /// already sits in a temp viewmodel, a receive is running, or a cursor is already built.
        /// </summary>
        private async Task _readGpsMarks()
        {
            if (!QvxApp.AccountManager.HasFeature(kG.Feature.GpsSendReceive))
                return;
            if (_device.Gps.DataAsTempViewmodel != null)
                return;
            if (Busy)
                return;
            if (_cursor != null)
                return;

            try
            {
                Busy = true;
                // Old categories are cleared before the receive, so an empty or failed receive
                // leaves an empty list instead of stale entries.
                _cats?.Clear();
                var d = await _device.Gps.Receive();
                // Null or empty data creates no temp database, so DataAsTempViewmodel stays null
                // and the next call receives again.
                if (d?.Count > 0)
                {
                    if (CanHaveTreeChildren)
                    {
                        var source = _device.Source;
                        _device.Gps.DataAsTempViewmodel = QvxApp.DatabaseFactory.CreateSaveTempDb(source, d);
                        MarkEx.Viewmodel = _device.Gps.DataAsTempViewmodel;
                        _cats = _device.Gps.DataAsTempViewmodel.GetCategories(false).ToList();
                    }
                    else
                    {
                        // Without tree children the received marks become grid rows directly and
                        // are cached in _cursor.
                        IEnumerable<ListPresenterGridItem> r = d.Select(m => new ListPresenterGridItem(m.Mark));
                        _cursor = new ObservableCollection<object>(r);
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.LogException(exc);
            }
            // This line is reached after the catch as well, so Busy is reset whether the receive
            // succeeded or threw.
            Busy = false;
        }

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();
            if (CanHaveTreeChildren)
            {
                _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
                _columns.Add(PresenterExtensions.CreateColumn("NUMBER_COLUMN", "#", "PropertiesCount"));
                return _columns;
            }
            else
            {
                if (_dt != EnumsConsts.eDatatypes.Unknown)
                    _columns = ListColumns.GetGridColumns(_dt);
            }
            return _columns;
        }
    }

}
