namespace SQLite
{
    /// <summary>
    /// A row of sqlite_master: the name of a table.
    /// </summary>
    public class TableItem
    {
        public string name { get; set; }
    }
}
