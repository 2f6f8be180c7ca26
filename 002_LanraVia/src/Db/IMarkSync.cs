namespace LanraVia.Db
{
    /// <summary>
    /// A mark that is synchronised with another store; it may keep its own dates when saved.
    /// </summary>
    public interface IMarkSync
    {
        bool KeepDates { get; set; }
    }
}
