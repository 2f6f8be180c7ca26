namespace kG
{
    /// <summary>
    /// What vCo.AHb does to a pixel grid: mirror it (Vertical swaps top and bottom, Horizontal left
    /// and right) or bring its pixels to 32-bit BGRA (Format32bppArgb).
    /// </summary>
    public enum sC4
    {
        Vertical,
        Horizontal,
        Format32bppArgb
    }
}
