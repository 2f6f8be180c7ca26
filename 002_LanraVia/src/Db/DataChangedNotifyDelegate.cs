namespace LanraVia.Db
{
    /// <summary>
    /// Told by DataChangedNotifier what changed in which marks.
    /// </summary>
    public delegate void DataChangedNotifyDelegate(WhatsChanging whatchanged, Selection selection);
}
