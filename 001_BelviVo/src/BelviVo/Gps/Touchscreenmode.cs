/*
 * Links a menu check command to a touch mode that makes the main window full screen and hides the
 * active map's toolbar, switched by the user or by GPS start and stop.
 */
using System;

namespace BelviVo.Gps
{
    internal class Touchscreenmode
    {
        public static Eto.Forms.CheckCommand TouchscreenmodeCommand;

        public static bool Active { get { return TouchscreenmodeCommand.Checked; } }

        static Touchscreenmode()
        {
            TouchscreenmodeCommand = new Eto.Forms.CheckCommand(OnToggled) { MenuText = QvLoc.Resources.Resources7.r0758 };
        }

        private static void OnToggled(object sender, EventArgs e)
        {
            SetMode(TouchscreenmodeCommand.Checked);
        }

        private static void SetMode(bool active)
        {
            try
            {
                QvxApp.MainWindow.Fullscreen = active;
                // The toolbar is only touched when a map instance exists.
                if (!QvxApp.MapsManager.IsEmpty)
                    QvxApp.MapsManager.ActiveInstance.Toolbar.Visible = !active;
                // Writing Checked back keeps the menu in step when the mode comes from GPS rather
                // than from the menu.
                TouchscreenmodeCommand.Checked = active;
            }
            catch (Exception) { }
        }

        public static void GpsStateChanged(bool gpsisrunning)
        {
            // Invoke runs the change on the UI thread, whichever thread reports the GPS state.
            Eto.Forms.Application.Instance.Invoke(delegate
            {
                // A GPS stop always leaves the mode; a start enters it only if the setting asks,
                // otherwise the mode stays unchanged.
                if (!gpsisrunning)
                    SetMode(false);
                else if (QvxApp.Settings.Gps.AlwaysActivateTouchscreenmode)
                    SetMode(true);
            });
        }
    }
}
