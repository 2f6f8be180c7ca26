namespace BelviVo.Import
{
    /// <summary>
    /// The file endings the import tells its formats by, lower case with the dot, as
    /// Path.GetExtension gives them. ERR_FILE_FORMAT is the ending of a database file and ERX that
    /// of its companion file, the two kinds the migration imports as whole databases.
    /// </summary>
    public static class FileFormats
    {
        public const string ERR_FILE_FORMAT = ".ext_db1";
        public const string ERX = ".ext_db2";
        public const string ZIP = ".zip";
        public const string GPX = ".gpx";
        public const string PNA = ".pna";
        public const string JPG = ".jpg";
        public const string DNG = ".dng";
        public const string TCX = ".tcx";
        public const string NMEA = ".nmea";
        public const string QVE = ".qve";
        public const string ITN = ".itn";
        public const string FIT = ".fit";
    }
}
