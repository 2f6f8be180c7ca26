namespace LanraVia.Localization
{
    /// <summary>
    /// Attributes of a mark that the detail pages offer as check boxes: a track point that starts
    /// a segment (Trackpoint.Fp), a route point the device passes as an intermediate point
    /// (eFlags.IntermediatePoint), a photo whose position follows the map (eFlags.SyncGeoExif).
    /// </summary>
    public enum Qv2AttributeFlags
    {
        MarkIsTrackpointIsFirstInTrackpoints,
        MarkIsSpecialRouteIntermediatePoint,
        MarkSyncGeoJpgWithMap,
    }
}
