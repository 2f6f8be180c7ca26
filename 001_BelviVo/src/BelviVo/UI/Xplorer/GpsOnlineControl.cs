/*
 * Shows live details of the GPS device behind the first selected mark, in a tab page that builds
 * its one multi-line information box only when first needed. Refresh binds the page to that
 * device's data provider, detaching any previous one first. The status, location and raw-data
 * events each store what they received and rebuild the whole text. LazyLoad runs Refresh once
 * content exists, and LazyUnLoad detaches the handlers so an unloaded page stops receiving
 * updates.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Geo;
using LanraVia.Gps;

namespace BelviVo.UI.Xplorer
{
    public class GpsOnlineControl : LazyTabPage, IDetails
    {
        private LabelTextbox _txtInfo;
        private DetailsControl _details;
        private CheckBox _setAsDefault;

        IGpsDataProvider _gps;
        private string _loc;
        private string _raw;

        public GpsOnlineControl(DetailsControl details)
        {
            _isScrollable = false;
            _details = details;
            Text = "GPS";

            // Content is built by CreateFunc only when the tab is first needed, so _txtInfo is
            // unset until then; Refresh and SaveChanges return early while NeedLazyLoad is set.
            CreateContentFunc = CreateFunc;
        }

        void AddGpsReceiver()
        {
            if (_gps != null)
            {
                _gps.OnGpsLocationChanged += _gps_OnGpsLocationChanged;
                _gps.OnGpsStatusChanged += _gps_OnGpsStatusChanged;
                _gps.OnRawData += _gps_OnRawData;
            }
        }
        void RemoveGpsReceiver()
        {
            if (_gps != null)
            {
                _gps.OnGpsLocationChanged -= _gps_OnGpsLocationChanged;
                _gps.OnGpsStatusChanged -= _gps_OnGpsStatusChanged;
                _gps.OnRawData -= _gps_OnRawData;
            }
        }

        void _gps_OnGpsStatusChanged(string status)
        {
            ToggleButton();
        }

        void _gps_OnGpsLocationChanged(Coordinate p)
        {
            // Only the latest location and raw data are kept; each event rebuilds the text from
            // these plus the provider's current status.
            _loc = p.ToStringLocation();
            ToggleButton();
        }

        void _gps_OnRawData(string data)
        {
            _raw = data;
            ToggleButton();
        }

        void ToggleButton()
        {
            string info = string.Empty;

            if (_gps != null)
            {
                HelperX.AddToString(ref info, "\n", _gps.Name);
                HelperX.AddToString(ref info, "\n", _gps.Info);
            }

            HelperX.AddToString(ref info, "\n", "Status: " + _gps.StatusText);
            HelperX.AddToString(ref info, "\n", "Location: " + _loc);
            HelperX.AddToString(ref info, "\n", _raw);

            // The text is set through Application.Instance.Invoke so the textbox is updated on the
            // UI thread whichever thread raised the GPS event.
            Application.Instance.Invoke(() => _txtInfo.Text = info);
        }

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        internal override void LazyUnLoad()
        {
            base.LazyUnLoad();
            RemoveGpsReceiver();
        }

        List<Eto.Forms.Command> IDetails.ToolbarCommands
        {
            get { return new List<Command> { }; }

        }

        public void Refresh()
        {
            if (NeedLazyLoad)
                return;

            // Detaching first keeps handlers from being attached twice to the same provider when
            // Refresh runs repeatedly.
            RemoveGpsReceiver();

            // The first selected mark is expected to be a GpsDevice; its provider becomes the
            // source of all later events.
            _gps = (_details._selection.MarkExFirstItem.Mark as GpsDevice).Gps;
            
            AddGpsReceiver();
            // The initial text shows only name and info; the first event replaces it with status,
            // location and raw data as well.
            _txtInfo.Text = _gps.Name  + "\n" + _gps.Info;
        }

        public void SaveChanges(ref WhatsChanging hoeWasChanged)
        {
            if (NeedLazyLoad)
                return;
        }

        Control CreateFunc()
        {
            _txtInfo = new LabelTextbox("Information", "", 40, 0, true);

            TableLayout vsrows = new TableLayout
            {
                Padding = new Padding(6),
                Spacing = new Size(3, 3),
            };
            

            vsrows.Rows.Add(_txtInfo);

            return vsrows;
        }



    }


}
