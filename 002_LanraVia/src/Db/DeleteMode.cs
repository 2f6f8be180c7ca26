namespace LanraVia.Db
{
    /// <summary>
    /// How marks are deleted: most modes move them to the trash bin (they keep their Id and can be
    /// restored); Force, ForceDelete, Complete and DontKeepId delete them for good. Silent and
    /// CheckSplits only tell the dialogs not to ask.
    /// </summary>
    public enum DeleteMode
    {
        Delete,
        Full,
        Silent,
        CheckSplits,
        DeleteDataToRecycler,
        DontKeepId,
        Force,
        ForceDelete,
        Complete,
    }
}
