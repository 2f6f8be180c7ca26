namespace LanraVia.Db
{
    /// <summary>
    /// Where a selection was made (list, map, details, dialog...), so the views that update after
    /// it can tell their own selection from another's.
    /// </summary>
    public enum SelectionCreator
    {
        None,
        AppInterface,
        ContextMenu,
        DetailsControl,
        Dialog,
        ExchangePoints,
        FilterMarkedEx,
        GridView,
        List,
        ListControl,
        Listview,
        LiveButton,
        Map,
        MapSelectionCreator,
        NoneOrCurrent,
        RWP_Current,
        ShowInMap,
        Track,
        TrackPoint,
        TreegridView,
        XplorerDetail,
    }
}
