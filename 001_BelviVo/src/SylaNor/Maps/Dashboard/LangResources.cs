using System.Globalization;
using LanraVia.Localization;

namespace SylaNor.Maps.Dashboard
{
    /// <summary>
    /// The language resources the panels read their texts from.
    /// </summary>
    public static class LangResources
    {
        /// <summary>
        /// Gives LanraVia's resources the program's UI culture when they have none yet, so panels
        /// built on any thread show the chosen language.
        /// </summary>
        public static void Load()
        {
            if (AppResources.Culture == null)
            {
                AppResources.Culture = CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture;
            }
        }
    }
}
