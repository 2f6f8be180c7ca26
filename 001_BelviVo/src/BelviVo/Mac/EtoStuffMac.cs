using Eto.Forms;

namespace BelviVo.Mac
{
    public static class EtoStuffMac
    {
        /// <summary>
        /// The Mac validates a menu item each time its menu opens; every item with a command then
        /// takes its enabled state from the command, so a command disabled while the menu was
        /// closed does not show as enabled.
        /// </summary>
        public static void FixEnableMenuItem()
        {
            FixEnableMenuItem<ButtonMenuItem>();
            FixEnableMenuItem<CheckMenuItem>();
            FixEnableMenuItem<RadioMenuItem>();
        }

        static void FixEnableMenuItem<T>() where T : MenuItem
        {
            Eto.Style.Add<T>(null, item => item.Validate += (sender, e) =>
            {
                if (item.Command != null)
                    item.Enabled = item.Command.CanExecute(item.CommandParameter);
            });
        }
    }
}
