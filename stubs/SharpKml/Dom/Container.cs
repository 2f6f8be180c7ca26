// Replacement for SharpKml: a feature holding other features (folder, document).
using System.Collections.Generic;

namespace SharpKml.Dom
{
    public abstract class Container : Feature
    {
        private readonly List<Feature> _features = new List<Feature>();

        public IEnumerable<Feature> Features => _features;

        public void AddFeature(Feature feature)
        {
            _features.Add(feature);
        }
    }
}
