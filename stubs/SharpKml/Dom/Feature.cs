// Replacement for SharpKml: a KML feature (placemark, folder, document) with its name, description,
// style reference and inline styles.
using System;
using System.Collections.Generic;

namespace SharpKml.Dom
{
    public abstract class Feature : Element
    {
        private readonly List<StyleSelector> _styles = new List<StyleSelector>();

        public string Name { get; set; }
        public Description Description { get; set; }
        public Uri StyleUrl { get; set; }
        public IEnumerable<StyleSelector> Styles => _styles;

        public void AddStyle(StyleSelector style)
        {
            _styles.Add(style);
        }
    }
}
