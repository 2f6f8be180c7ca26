// Stands in for MapsforgeSharp's Tag (Mapsforge map reader and renderer, not served by a
// registry): one OSM tag "key=value".
namespace MapsforgeSharp.Core.Model
{
    public class Tag
    {
        public string Key { get; }
        public string Value { get; }
        public string KeyValue => Key + "=" + Value;

        /// <summary>Splits at the first '='; without one the whole text is the key and the value is empty.</summary>
        public Tag(string keyValue)
        {
            int split = keyValue.IndexOf('=');
            if (split < 0)
            {
                Key = keyValue;
                Value = "";
            }
            else
            {
                Key = keyValue.Substring(0, split);
                Value = keyValue.Substring(split + 1);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is Tag other && other.Key == Key && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(Key, Value);
        }
    }
}
