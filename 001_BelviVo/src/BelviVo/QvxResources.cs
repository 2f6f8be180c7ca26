namespace BelviVo
{
    /// <summary>
    /// Names of the menu icons the explorer's context menus load through IconFactory; each answers
    /// its own name, which is the icon's file name.
    /// </summary>
    public static class QvxResources
    {
        public const string file = nameof(file);
    }
}
