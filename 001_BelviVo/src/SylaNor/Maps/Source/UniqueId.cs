namespace SylaNor.Maps.Source
{
    /// <summary>
    /// How the tags of a vector map item join its name to tell it from other items.
    /// </summary>
    public static class UniqueId
    {
        /// <summary>
        /// Separator between an item's name and the tags that make it unique.
        /// </summary>
        public const string Id = " ";
    }
}
