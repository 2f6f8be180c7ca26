// Replacement for ExifLibrary: one Exif tag of a photo with its name, value and readable text.
namespace ExifLibrary
{
    public class ExifProperty
    {
        private readonly string _text;

        internal ExifProperty(ExifTag tag, string name, object value, string text)
        {
            Tag = tag;
            Name = name;
            Value = value;
            _text = text;
        }

        public ExifTag Tag { get; }

        public string Name { get; }

        public object Value { get; }

        /// <summary>
        /// The entry as the file holds it, for a tag read from a file; written back unchanged.
        /// </summary>
        internal ExifSegment.Entry Raw { get; set; }

        public override string ToString()
        {
            if (_text != null)
            {
                return _text;
            }
            if (Value is MathEx.UFraction32[] values)
            {
                return string.Join(" ", values);
            }
            if (Value is byte b)
            {
                return ((char)b).ToString();
            }
            return Value?.ToString() ?? "";
        }
    }
}
