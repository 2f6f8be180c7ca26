using LanraVia.Localization;

namespace SylaNor.Maps.Export
{
    /// <summary>
    /// Texts of the map export by resource key, with the English text the caller gives where the
    /// resources hold no such key.
    /// </summary>
    public static class MakeLang
    {
        public static string Get(string key, string text)
        {
            return AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? text;
        }
    }
}
