/*
 * Shows a short status message in a horizontally centred panel, driven by RefreshData with the map
 * control, the text and a status in parameter[0], [1] and [2]. BusyNotSoSlow and BusyOkay start a
 * 500 ms timer that redraws the text with a moving dash bar. ReportOkay shows the text and starts
 * a one-shot 5 second timer that clears and hides the panel. Empty text hides the panel and stops
 * both timers. Timer callbacks run outside the render loop, so each one asks the map control for a
 * render.
 */
using LanraVia;
using kG;
using SylaNor.Maps.World;
using System.Threading.Tasks;
using System.Threading;

namespace SylaNor.Maps.Dashboard
{
    public class BusyPanel : DashTextPanel
    {
        private Timer _busyTimer;
        private Timer _closeTimer;
        private int _aniCount;
        private string _text;
        private IMapControlQvx1 _mapcontrol;
        private bool _busy1;
        private string _lasttext;

        public BusyPanel()
        {
            Element = SylaNor.Maps.Dashboard.DashElement.Busy;
            _backColor = Colors.SettingsPageBgColor;
            Allign = PanelAllign.DynamicWidth | PanelAllign.DynamicHeight | PanelAllign.CenterHorizontally;
            X = 0;
            Y = 0;
            Height = 16;
            Width = 100;
            _padding = 10;
            base.FontSize = 11;
        }

        public override DashElement Element { get; }

        public async override Task RefreshData(params object[] parameter)
        {
            eReportStatus msg = (eReportStatus)parameter[2];
            _mapcontrol = (IMapControlQvx1)parameter[0];
            _text = (string)parameter[1];
            // While a close timer is pending, empty text is ignored, so a reported result stays
            // visible for its full 5 seconds.
            if (_closeTimer != null && string.IsNullOrEmpty(_text))
            {
                return;
            }
            // Once BusyOkay has been accepted, only BusyForced can replace it until the close
            // timer clears _busy1.
            if (_busy1 && msg != eReportStatus.BusyForced)
            {
                return;
            }
            _busy1 = msg == eReportStatus.BusyOkay;
            if (msg == eReportStatus.ReportOkay)
            {
                _busyTimer?.Dispose();
                _closeTimer?.Dispose();
                // Period 0 makes this a one-shot timer that fires once after 5000 ms.
                _closeTimer = new Timer(OnCloseTimerElapsed, null, 5000, 0);
                Hidden = false;
                SetText(_text);
                return;
            }
            Hidden = string.IsNullOrEmpty(_text);
            if (Hidden)
            {
                _busyTimer?.Dispose();
                _closeTimer?.Dispose();
                _closeTimer = null;
                return;
            }
            if (msg == eReportStatus.BusyNotSoSlow || msg == eReportStatus.BusyOkay)
            {
                _aniCount = 0;
                _busyTimer?.Dispose();
                // Due time 0 draws the first frame at once, then every 500 ms.
                _busyTimer = new Timer(OnAnimationTick, null, 0, 500);
            }
            else
            {
                SetText(_text);
            }
        }

        private void OnAnimationTick(object a)
        {
            int num = 6;
            if (_aniCount > 5)
            {
                _aniCount = 1;
            }
            // Dashes plus spaces always total 12 characters, so the string length stays constant.
            // With _aniCount 2 this gives text + "." + "--" + 10 spaces. The first cycle runs
            // 0..5, and later cycles run 1..5.
            string text = _text + "." + new string('-', _aniCount) + new string(' ', num - _aniCount + num);
            text = "[" + text + "[";
            _aniCount++;
            SetText(text);
            Hidden = false;
            _mapcontrol.RenderLoopController(eRenderLoopFlags.Render);
        }

        private void OnCloseTimerElapsed(object a)
        {
            _closeTimer.Dispose();
            _closeTimer = null;
            SetText("");
            Hidden = true;
            // Clearing _busy1 lets the next non-forced status through.
            _busy1 = false;
            _mapcontrol.RenderLoopController(eRenderLoopFlags.Render);
        }
    }
}
