namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Pieces of the explorer's icon names: the dot before a file extension and the base names of
    /// the device, folder and file icons, to which GridImages adds "_ro", "_opn" or "_err".
    /// </summary>
    public static class Consts
    {
        public const string DOT = ".";
        public const string SPECIALICON_GPS = "sp:gps";
        public const string SPECIALICON_FOLDER = "sp:folder";
        public const string SPECIALICON_FILE = "sp:file";
    }
}
