using kG;

namespace SylaNor.Maps.Dashboard
{
    /// <summary>
    /// The program's colours for the dashboard panels, as pixels (blue, green, red, alpha).
    /// </summary>
    public static class Colors
    {
        public static readonly Pixel<byte> White = new Pixel<byte>(255, 255, 255, 255);
        public static readonly Pixel<byte> Black = new Pixel<byte>(0, 0, 0, 255);

        /// <summary>
        /// Text on the panels.
        /// </summary>
        public static readonly Pixel<byte> TextColor = new Pixel<byte>(0, 0, 0, 255);

        /// <summary>
        /// Background of the panels, as on the settings pages; the A variant lets the map shine
        /// through.
        /// </summary>
        public static readonly Pixel<byte> SettingsPageBgColor = new Pixel<byte>(240, 240, 240, 255);
        public static readonly Pixel<byte> SettingsPageBgColorA = new Pixel<byte>(240, 240, 240, 200);

        /// <summary>
        /// Background of a field that needs attention, e.g. a near manoeuvre.
        /// </summary>
        public static readonly Pixel<byte> DashFieldColor = new Pixel<byte>(160, 255, 255, 255);
    }
}
