// Replacement for ExifLibrary: the Exif tags of a photo, to which ExifFile adds the GPS tags it
// writes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExifLibrary
{
    public class ExifPropertyCollection : IEnumerable<ExifProperty>
    {
        private readonly List<ExifProperty> _items = new List<ExifProperty>();

        internal void Add(ExifProperty property)
        {
            _items.Add(property);
        }

        public bool Remove(ExifProperty property)
        {
            return _items.Remove(property);
        }

        /// <summary>
        /// A rational value, such as an altitude.
        /// </summary>
        public void Add(ExifTag tag, float value)
        {
            _items.Add(new ExifURational(tag, tag.ToString(), MathEx.UFraction32.FromFloat(value), null));
        }

        /// <summary>
        /// Three rationals: degrees, minutes and seconds, or hours, minutes and seconds.
        /// </summary>
        public void Add(ExifTag tag, float d, float m, float s)
        {
            MathEx.UFraction32[] values = new[] { d, m, s }.Select(MathEx.UFraction32.FromFloat).ToArray();
            _items.Add(new ExifProperty(tag, tag.ToString(), values, null));
        }

        /// <summary>
        /// A one-letter value, such as a hemisphere reference ('N', 'S', 'E', 'W').
        /// </summary>
        public void Add(ExifTag tag, byte value)
        {
            _items.Add(new ExifProperty(tag, tag.ToString(), value, null));
        }

        public IEnumerator<ExifProperty> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
