namespace LanraVia.Db
{
    /// <summary>
    /// A point mark that belongs to a mark with points (a route waypoint of its route...).
    /// </summary>
    public interface IMarkPointEx : IMarkEx
    {
        IMarkWithPointsEx Parent { get; set; }
    }
}
