namespace BelviVo.UI.Icons
{
    /// <summary>
    /// The colouring an icon is drawn for; Normal is the colouring of the day theme.
    /// </summary>
    public enum DayNightStyle
    {
        Normal,
    }
}
