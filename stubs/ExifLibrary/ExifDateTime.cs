// Replacement for ExifLibrary: an Exif tag holding a date or a date and time.
using System;

namespace ExifLibrary
{
    public class ExifDateTime : ExifProperty
    {
        internal ExifDateTime(ExifTag tag, string name, DateTime value, string text)
            : base(tag, name, value, text)
        {
        }

        public new DateTime Value => (DateTime)base.Value;
    }
}
