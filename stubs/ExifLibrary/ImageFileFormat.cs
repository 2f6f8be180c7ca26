// Replacement for ExifLibrary: the kinds of photo file that ExifFile opens.
namespace ExifLibrary
{
    public enum ImageFileFormat
    {
        Unknown,
        JPEG,
        TIFF
    }
}
