using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Localization
{
    /// <summary>
    /// The languages offered to the user and the display text of enum values, both read from the
    /// AppResources resources.
    /// </summary>
    public static class LocalizedStrings
    {
        /// <summary>
        /// When set, languages whose translation is unfinished are offered as well; the shipped
        /// resources hold none, so both lists are the same.
        /// </summary>
        public static bool AllCulturesAdmin { get; set; }

        /// <summary>
        /// Language codes that resources ship for: the language of the neutral resources.
        /// </summary>
        public static List<string> AllSupportedCultures
        {
            get { return new List<string> { AppResources.ResourceLanguage }; }
        }

        public static List<string> AllSupportedCulturesNames
        {
            get { return AllSupportedCultures.Select(c => new System.Globalization.CultureInfo(c).NativeName).ToList(); }
        }

        /// <summary>
        /// Flag icons of the languages; none ship with the resources.
        /// </summary>
        public static List<string> AllSupportedCultureFlagResources
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// The text under the key enum_{type}_{value}; a value without one shows its own name.
        /// </summary>
        public static string LocalizeEnum(Enum value)
        {
            if (value == null)
                return string.Empty;
            string text = AppResources.ResourceManager.GetString("enum_" + value.GetType().Name + "_" + value, AppResources.Culture);
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }
    }
}
