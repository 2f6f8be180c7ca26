// Stands in for MapsforgeSharp's PointOfInterest (Mapsforge map reader and renderer, not served
// by a registry): a point with its layer and tags. Equal points have equal hash codes, so a
// cache keyed by the hash code finds a point again.
using System.Collections.Generic;
using System.Linq;
using MapsforgeSharp.Core.Model;

namespace MapsforgeSharp.Core.Datastore
{
    public class PointOfInterest
    {
        public int Layer { get; }
        public IList<Tag> Tags { get; }
        public LatLong Position { get; }

        public PointOfInterest(int layer, IList<Tag> tags, LatLong position)
        {
            Layer = layer;
            Tags = tags;
            Position = position;
        }

        public override bool Equals(object obj)
        {
            return obj is PointOfInterest other && other.Layer == Layer && Equals(other.Position, Position)
                && other.Tags.SequenceEqual(Tags);
        }

        public override int GetHashCode()
        {
            int hash = System.HashCode.Combine(Layer, Position);
            foreach (var tag in Tags)
                hash = System.HashCode.Combine(hash, tag);
            return hash;
        }
    }
}
