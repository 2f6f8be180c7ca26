namespace BelviVo
{
    /// <summary>
    /// Names of the toolbar icons the diagram pages load through IconFactory; each answers its own
    /// name, which is the icon's file name.
    /// </summary>
    public static class yyG
    {
        public const string toolbarOptions = nameof(toolbarOptions);
    }
}
