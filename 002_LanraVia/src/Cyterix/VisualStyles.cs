namespace LanraVia.Cyterix
{
    /// <summary>
    /// Values of SingleStyle.Flagstyle for drawings that are not map data: None a line, Open a
    /// filled area, and Open | Alt (5) a label drawn without the R-tree check.
    /// </summary>
    public static class VisualStyles
    {
        public const int None = 0;
        public const int Open = 1;
        public const int Alt = 4;
    }
}
