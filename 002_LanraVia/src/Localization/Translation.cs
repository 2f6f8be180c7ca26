namespace LanraVia.Localization
{
    public static class Translation
    {
        /// <summary>
        /// The AppResources text under the given key; text that is no key stands as it is.
        /// </summary>
        public static string Localize(string text)
        {
            return AppResources.ResourceManager.GetString(text, AppResources.Culture) ?? text;
        }
    }
}
