/*
 * Shows a borderless, fixed-size, light grey window with the given content, centred on the main
 * screen's working area.
 */
using Eto;
using Eto.Forms;
using Eto.Drawing;

namespace BelviVo.UI.Controls
{
    public class SplashWindow : Form
    {
        public SplashWindow(Control content, int width, int height)
        {
            WindowStyle = WindowStyle.None;
            BackgroundColor = Eto.Drawing.Colors.LightGrey;
            Resizable = false;
            Content = content;
            ShowInTaskbar = false;
            Width = width;
            Height = height;
            // Half the spare width and height gives the offset, so a 1920×1040 area and a 400×300
            // window give (760, 370).
            Location = new Point((int)(EtoHelper.MainScreen.WorkingArea.Width - width) / 2, (int)(EtoHelper.MainScreen.WorkingArea.Height - height) / 2);
        }
    }
}
