// Replacement for ExifLibrary: an Exif tag holding bytes (undefined or byte data).
namespace ExifLibrary
{
    public class ExifByteArray : ExifProperty
    {
        internal ExifByteArray(ExifTag tag, string name, byte[] value, string text)
            : base(tag, name, value, text)
        {
        }

        public new byte[] Value => (byte[])base.Value;
    }
}
