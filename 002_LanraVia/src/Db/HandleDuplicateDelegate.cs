namespace LanraVia.Db
{
    /// <summary>
    /// Asks how to save a mark whose name is already taken in its table (query: the name); null
    /// when the user cancels.
    /// </summary>
    public delegate DuplicateConflicts.Solution HandleDuplicateDelegate(string query, Selection selection);
}
