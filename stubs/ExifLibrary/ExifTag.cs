// Replacement for ExifLibrary: the Exif tags that ExifFile reads and writes. A tag's value is its
// IFD (IFD0 1, Exif 2, GPS 3, interoperability 4, thumbnail 5) times 0x10000 plus its TIFF tag
// number; tags without a name here still keep that value.
namespace ExifLibrary
{
    public enum ExifTag
    {
        DateTimeOriginal = 0x29003,
        GPSLatitudeRef = 0x30001,
        GPSLatitude = 0x30002,
        GPSLongitudeRef = 0x30003,
        GPSLongitude = 0x30004,
        GPSAltitude = 0x30006,
        GPSTimeStamp = 0x30007,
        GPSImgDirection = 0x30011,
        GPSDateStamp = 0x3001D
    }
}
