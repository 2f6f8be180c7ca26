namespace BelviVo.UI.Calibration
{
    /// <summary>
    /// The sources under which the EPSG imports store their records in the projections database
    /// (ProjParams.Source), and the names the projection picker shows for them.
    /// </summary>
    public static class QvxEpsgImport
    {
        public const string Name = "EPSG";
        public const string EpsgIOImportName = "epsg.io";
        public const string EpsgDatumsImport = "EPSG datums";
        public const string NameLocalized = "EPSG";
        public const string NameDatumsLocalized = "EPSG datums";
    }
}
