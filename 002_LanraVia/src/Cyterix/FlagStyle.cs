namespace LanraVia.Cyterix
{
    /// <summary>
    /// Names of SingleStyle.Flagstyle values: an icon (IsPoi) and a text label (IsLabel), each
    /// drawn in Color with Color2 as line or halo.
    /// </summary>
    public static class FlagStyle
    {
        public const int IconColorLine = 3;
        public const int TextColorHaloColor = 2;
    }
}
