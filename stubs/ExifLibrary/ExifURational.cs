// Replacement for ExifLibrary: an Exif tag holding one unsigned rational (altitude, direction...).
namespace ExifLibrary
{
    public class ExifURational : ExifProperty
    {
        internal ExifURational(ExifTag tag, string name, MathEx.UFraction32 value, string text)
            : base(tag, name, value, text)
        {
        }

        public new MathEx.UFraction32 Value => (MathEx.UFraction32)base.Value;

        public float ToFloat()
        {
            return (float)Value;
        }
    }
}
