namespace SylaNor.Maps.Source
{
    /// <summary>
    /// How the tags of a vector map item join its name in a popup.
    /// </summary>
    public static class TagManager
    {
        /// <summary>
        /// Separator between an item's name and the tags that its popup shows.
        /// </summary>
        public const string Id = "\n";
    }
}
