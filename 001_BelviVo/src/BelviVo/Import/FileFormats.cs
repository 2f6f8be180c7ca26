namespace BelviVo.Import
{
    /// <summary>
    /// The file endings the import tells its formats by, lower case with the dot, as
    /// Path.GetExtension gives them. ERR_FILE_FORMAT is the ending of the program's own database
    /// files, the only ones the database factory opens; ERX is an ending that a new database's name
    /// drops.
    /// </summary>
    public static class FileFormats
    {
        public const string ERR_FILE_FORMAT = LanraVia.Files.Filetypes.Qvf;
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
