using kG;

namespace SylaNor.Maps.Dashboard
{
    /// <summary>
    /// The program's colours for the dashboard panels, as pixels (blue, green, red, alpha).
    /// </summary>
    public static class Colors
    {
        public static readonly VGP<byte> White = new VGP<byte>(255, 255, 255, 255);
        public static readonly VGP<byte> Black = new VGP<byte>(0, 0, 0, 255);

        /// <summary>
        /// Text on the panels.
        /// </summary>
        public static readonly VGP<byte> TextColor = new VGP<byte>(0, 0, 0, 255);

        /// <summary>
        /// Background of the panels, as on the settings pages; the A variant lets the map shine
        /// through.
        /// </summary>
        public static readonly VGP<byte> SettingsPageBgColor = new VGP<byte>(240, 240, 240, 255);
        public static readonly VGP<byte> SettingsPageBgColorA = new VGP<byte>(240, 240, 240, 200);

        /// <summary>
        /// Background of a field that needs attention, e.g. a near manoeuvre.
        /// </summary>
        public static readonly VGP<byte> DashFieldColor = new VGP<byte>(160, 255, 255, 255);
    }
}
