namespace LanraVia.Db
{
    /// <summary>
    /// Values shared by the editors of marks.
    /// </summary>
    public static class GlobalConst
    {
        /// <summary>
        /// Shown in an editor field when the selected marks hold different values.
        /// </summary>
        public const string MultibleValues = "<multiple>";
    }
}
