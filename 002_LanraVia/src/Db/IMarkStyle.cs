namespace LanraVia.Db
{
    /// <summary>
    /// Colors, sizes and symbol of a mark as it is drawn.
    /// </summary>
    public interface IMarkStyle
    {
        int Color1 { get; set; }
        int Color2 { get; set; }
        int Size1 { get; set; }
        int Size2 { get; set; }
        string Symbol { get; set; }
        int Flagstyle { get; set; }
        MarkStyleEx MarkStyleEx { get; set; }
    }
}
