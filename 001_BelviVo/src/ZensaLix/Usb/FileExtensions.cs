using BelviVo.Import;

namespace ZensaLix.Usb
{
    /// <summary>
    /// The search patterns of the files exchanged with a Garmin drive, and the ending of a GPX file.
    /// </summary>
    public static class FileExtensions
    {
        public const string GPXFiles = "*" + FileFormats.GPX;
        public const string TCXFiles = "*" + FileFormats.TCX;
        public const string FITFiles = "*" + FileFormats.FIT;
        public const string GPXExtWithDot = FileFormats.GPX;
    }
}
