using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;
using BelviVo.UI;
using System;
using LanraVia.Localization;

namespace BelviVo
{

    /// <summary>
    /// Static splash screen; there is only one at a time, held in _window.
    /// </summary>
    public class SplashScreen
    {
        static UI.Controls.SplashWindow _window;

        static Label _label;

        static System.Threading.Timer _closeTimer;

        /// <summary>
        /// set the window which is to be hidden when the splash screen appears
        /// </summary>
        /// <param name="form"></param>
        public static void HideOnSplash(Form form)
        {

        }

        static Control CreateContentControl()
        {
            var bitmap = IconFactory.BitmapFromVersion(QvxApp.ActualVersion);
            var iconView = new ImageView { Image = bitmap };

            // title
            Label titleLabel = new Label();
            titleLabel.Text = HelperAssemblies.AssemblyVersionString;

            // _label must exist before this runs, or the stack layout receives null in its place.
            var layoutProjects = StandardLayouts.StdLayoutVLRStd(_label,
                null,
                titleLabel);

            var layout = new TableLayout();
            layout.Padding = 6;
            layout.Rows.Add(iconView);
            layout.Rows.Add(new TableRow(layoutProjects));

            return layout;
        }

        /// <summary>
        /// display a new localized status entry in the splah screen
        /// </summary>
        /// <param name="status"></param>
        public static void Status(string status)
        {
            // Calls made before the label exists, or after it is gone, are ignored.
            if (_label == null)
                return;

            _label.Text = status;
            Helper.RedrawPlease();
        }

        static public void Hide()
        {
            if (_window == null)
                return;

            _window.Close();
            // Cleared so that repeated Hide or HideIn calls do nothing.
            _window = null;
        }


        /// <summary>
        /// hid ethe splash screen after the given time in millisextends
        /// </summary>
        /// <param name="ms"></param>
        static public void HideIn(int ms)
        {
            if (_window == null) return;

            Status(StringTable.Get(141244));

            // A one-shot timer whose callback runs on a pool thread, so closing is marshalled to
            // the UI thread.
            _closeTimer = new System.Threading.Timer(delegate
            {
                Eto.Forms.Application.Instance.Invoke(() =>
                {
                    Hide();
                });

            }, null, ms, System.Threading.Timeout.Infinite);
        }
    }
}
