namespace LanraVia.Cyterix
{
    /// <summary>
    /// Names of SingleStyle.Flagstyle values: a line (IsLine), a filled area (IsFilledArea), an
    /// icon (IsPoi) and a text label (IsLabel), each drawn in Color with Color2 as line or halo.
    /// </summary>
    public static class FlagStyle
    {
        public const int OneLineWithBorders = 0;
        public const int BackgroundFilled = 1;
        public const int IconColorLine = 3;
        public const int TextColorHaloColor = 2;
    }
}
