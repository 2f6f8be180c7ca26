// Replacement for SharpKml: a <Pair> of a style map, referring to a style.
using System;

namespace SharpKml.Dom
{
    public class Pair
    {
        public Uri StyleUrl { get; set; }
    }
}
