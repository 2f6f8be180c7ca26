/*
 * A tab that builds its content lazily and edits the calibration of the selected map. Refresh
 * loads the single selected MapEx into the calibration control, or null when the selection holds
 * more than one item. Each calibration edit notifies the details control and sets _caliChanged.
 * SaveChanges uses that flag to decide whether to copy the control's calibration onto every item
 * in the selection.
 */
using System.Collections.Generic;
using Eto.Forms;
using LanraVia.Db;
using BelviVo.UI.Calibration;

namespace BelviVo.UI.Xplorer
{
    public class CalibrationPage : LazyTabPage, IDetails
    {
        private CalibrationControl _calibrationControl;
        private DetailsControl _details;

        private bool _caliChanged = false;

        public CalibrationPage(DetailsControl details)
        {
            _details = details;

            _isScrollable = true;

            Text = LanraVia.Localization.AppResources.CaliText;

            // Refresh and SaveChanges check NeedLazyLoad before touching _calibrationControl,
            // which exists only once this function has run.
            CreateContentFunc = CreateContentLazy;
        }


        private Control CreateContentLazy()
        {
            _calibrationControl = new CalibrationControl();
            _calibrationControl.OnCalibrationChanged += OnCalibrationChanged;

            return _calibrationControl.GetLayout(false);
        }

        private void OnCalibrationChanged(LanraVia.Maps.Projection.CalibrationInfo calibrationinfo)
        {
            _details.afterChange(true, true);
            // Stays set after a save, so later saves of this page also rewrite calibration.
            _caliChanged = true;
        }

        List<Command> IDetails.ToolbarCommands { get { return new List<Command>(); } }


        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        internal override void LazyUnLoad()
        {
            base.LazyUnLoad();
            // The null-conditional covers an unload before the content was ever created; otherwise
            // the map is cleared from the control.
            _calibrationControl?.LoadMapEx(null);
        }

        public void Refresh()
        {
            if (NeedLazyLoad) return;

            _calibrationControl.LoadMapEx(_details._selection.IsSingle ? _details._selection.MarkExFirstItem as LanraVia.Db.MapEx : null);
        }

        public void SaveChanges(ref WhatsChanging whatChanged)
        {
            if (NeedLazyLoad) return;
            if (_caliChanged == false) return;

            // Overwrites whatever whatChanged already held with the combined flags-and-calibration
            // value.
            whatChanged = WhatsChanging.MarkFlagsAndCalibration;

            for (int i = 0; i < _details._selection.Count; i++)
            {
                var map = _details._selection[i].Mark as MapItem;
                var cali = _calibrationControl.CalibrationInfo;
                if (cali != null) map.Calibration = cali;
                // A complete calibration places the map: its area follows the calibration points.
                if (cali != null && cali.IsCalibrated) cali.ComputeMapArea(map);
            }
        }

    }
}
