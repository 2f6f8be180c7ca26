/*
 * Shows a delayed tooltip naming the map objects under the mouse. RefreshData must first receive
 * the objects-under-mouse collection and the map control, because the mouse path and both timer
 * callbacks use the stored control. Each mouse status then hides the panel, moves it beside the
 * cursor and restarts the show timer. When that timer fires, ShowTooltip builds text from the
 * found objects. If the text is not empty, it makes the panel visible and arms the hide timer,
 * which later hides the panel again.
 */
using kG;
using LanraVia.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VG = kG.Pixel<byte>;

namespace SylaNor.Maps.Dashboard
{
    public class ToolTipPanel : DashTextPanel
    {
        private Timer _timerShow, _timerHide;
        private int _showDelay, _hideDelay;
        private World.ObjectsUnderMouse _objectsUnderMouse;
        private IMapControlQvx1 _mapControlQvx1;
        private IMarkEx _markAtCursor;

        public ToolTipPanel()
        {
            Element = DashElement.Tooltip;
            _backColor = new VG(177, 255, 243, 250);
            _dontRender = true;
            Allign = PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;

            FontSize = 11;
            _showDelay = 300;
            _hideDelay = 5000;

            // Both timers start disabled, and Change arms them as one-shot timers; their callbacks
            // run on thread-pool threads, not on the caller's thread.
            _timerShow = new Timer(ShowTooltip, null, Timeout.Infinite, Timeout.Infinite);
            _timerHide = new Timer(HideTooltip, null, Timeout.Infinite, Timeout.Infinite);
        }

        public override DashElement Element { get; }

        public async override Task RefreshData(params object[] parameter)
        {
            if (parameter == null)
            {
                HideTooltip(null);
                return;
            }

            if (parameter[0] is World.ObjectsUnderMouse)
            {
                _objectsUnderMouse = (World.ObjectsUnderMouse)parameter[0];
                _mapControlQvx1 = (IMapControlQvx1)parameter[1];
                return;
            }


            if (parameter[0] is LanraVia.Maps.CurrentMouseKeysStatus)
            {
                LanraVia.Maps.CurrentMouseKeysStatus m = (LanraVia.Maps.CurrentMouseKeysStatus)parameter[0];
                _dontRender = true;
                // Places the panel 20 pixels right of and 20 pixels above the cursor; a cursor at
                // (100, 50) puts it at (120, 30).
                X = m.x + 20;
                Y = m.y - 20;
                // Re-arming on every mouse status postpones the tooltip, so it appears only after
                // 300 ms without a new status.
                _timerShow.Change(_showDelay, Timeout.Infinite);
                _mapControlQvx1.RenderLoopController(World.eRenderLoopFlags.Render);
                if (parameter.Length >= 2)
                {
                    if (parameter[1] is IMarkEx)
                        _markAtCursor = (IMarkEx)parameter[1];
                }
            }
        }

        void ShowTooltip(object myState)
        {
            if (_objectsUnderMouse._found.Count > 0)
            {
                // Logo points are skipped, and objects without a Mark contribute an empty string.
                var found = _objectsUnderMouse._found.Where(f => !(f is World.LogoPointEx));

                IEnumerable<string> t = found.Select(f => CreateText(f));
                string text = string.Join(LanraVia.Localization.AppResources.Seperator, t);


                if (!string.IsNullOrEmpty(text))
                {
                    SetText(text);
                    _dontRender = false;
                    _mapControlQvx1.RenderLoopController(World.eRenderLoopFlags.Render);

                    _timerHide.Change(_hideDelay, Timeout.Infinite);
                }


            }
        }

        string CreateText(IMarkEx f)
        {
            if (f.Mark == null)
                return string.Empty;
            if (f is TrackpointEx)
            {
                string color = LanraVia.Db.Style.SegmentColors.GetTooltipValue(f);
                // The trackpoint text holds its colour line plus distance info relative to the
                // mark last reported at the cursor.
                string targetinfo = ((TrackpointEx)f).PointDistInfo(_markAtCursor);
                string compose = string.Empty;
                LanraVia.HelperX.AddLine(ref compose, color);
                LanraVia.HelperX.AddLine(ref compose, targetinfo);
                return compose;

            }
            else if (f is RouteEx && f.MouseHit != null)
            {
                if (f.MouseHit.PointIdx.HasValue)
                {
                    return f.Mark.Name + Environment.NewLine + ((RouteEx)f).PointInfo(f.MouseHit.PointIdx.Value);
                }
            }
            return f.Mark.Name;
        }

        void HideTooltip(object myState)
        {
            _dontRender = true;
            _mapControlQvx1.RenderLoopController(World.eRenderLoopFlags.Render);

            // Stops the hide timer, so a hide triggered directly by a null RefreshData does not
            // fire again later.
            _timerHide.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
