// Replacement for SharpKml: the <StyleMap> element, a list of pairs.
using System.Collections;
using System.Collections.Generic;

namespace SharpKml.Dom
{
    /// <summary>
    /// Adding pairs is internal here, unlike SharpKml's public Add.
    /// </summary>
    public class StyleMapCollection : StyleSelector, IEnumerable<Pair>
    {
        private readonly List<Pair> _pairs = new List<Pair>();

        internal void Add(Pair pair)
        {
            _pairs.Add(pair);
        }

        public IEnumerator<Pair> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
