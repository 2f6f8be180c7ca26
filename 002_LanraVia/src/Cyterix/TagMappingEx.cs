using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace LanraVia.Cyterix
{
    /// <summary>
    /// Which OSM tags go into a vector map and from which zoom: a Mapsforge tag-mapping file,
    /// with "osm-tag" entries (key, value, zoom-appear) under "pois" and "ways". Own additions:
    /// "zoom-disappear" on an osm-tag, and "simplification" entries (tag, resolution,
    /// zoom-simple, zoom-full) for ways that get simplified lines at low zoom.
    /// </summary>
    public class TagMappingEx
    {
        /// <summary>
        /// Zoom used when an entry has no zoom-disappear: the item stays visible at every zoom.
        /// </summary>
        public const float MaxZoom = 32;

        class OsmTag
        {
            public string KeyValue;
            public float ZoomAppear;
            public float ZoomDisappear;
        }

        readonly Dictionary<string, List<OsmTag>> _tags = new Dictionary<string, List<OsmTag>>();
        readonly HashSet<string> _keys = new HashSet<string>();

        /// <summary>
        /// Keys whose values make up the labels, e.g. "name", "name:de".
        /// </summary>
        public List<string> LabelKeys { get; set; } = new List<string> { "name" };

        public List<SimplificationRule> SimplificationRules { get; } = new List<SimplificationRule>();

        public TagMappingEx(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            var defaultzoom = ReadFloat(root, "default-zoom-appear", 16);
            foreach (var kind in new[] { "pois", "ways" })
            {
                var list = new List<OsmTag>();
                foreach (var group in root.Elements().Where(e => e.Name.LocalName == kind))
                {
                    foreach (var t in group.Descendants().Where(e => e.Name.LocalName == "osm-tag"))
                    {
                        var key = ((string)t.Attribute("key"))?.Trim().ToLower();
                        var value = ((string)t.Attribute("value"))?.Trim().ToLower();
                        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) continue;
                        _keys.Add(key);
                        list.Add(new OsmTag
                        {
                            KeyValue = key + "=" + value,
                            ZoomAppear = ReadFloat(t, "zoom-appear", defaultzoom),
                            ZoomDisappear = ReadFloat(t, "zoom-disappear", MaxZoom)
                        });
                    }
                    foreach (var s in group.Descendants().Where(e => e.Name.LocalName == "simplification"))
                    {
                        SimplificationRules.Add(new SimplificationRule
                        {
                            Tag = ((string)s.Attribute("tag"))?.Trim().ToLower(),
                            // Flags start at 1: 0 means a way takes part in no simplification.
                            Flag = SimplificationRules.Count + 1,
                            Resolution = ReadFloat(s, "resolution", 0.001f),
                            MinZoomSimple = ReadFloat(s, "zoom-simple", 0),
                            MinZoomFull = ReadFloat(s, "zoom-full", defaultzoom)
                        });
                    }
                }
                _tags[kind] = list;
            }
        }

        static float ReadFloat(XElement e, string attribute, float defaultvalue)
        {
            var a = (string)e.Attribute(attribute);
            return float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultvalue;
        }

        /// <summary>
        /// Whether any entry uses this (lower-case) key.
        /// </summary>
        public bool UseKey(string key)
        {
            return _keys.Contains(key);
        }

        /// <summary>
        /// Tags as "k1=v1, k2=v2," give the lowest zoom-appear of the entries they hold, or null
        /// when they hold none.
        /// </summary>
        public float? GetMinZoom(string tags, string pois_or_ways)
        {
            var found = Matching(tags, pois_or_ways).ToList();
            if (found.Count == 0) return null;
            return found.Min(t => t.ZoomAppear);
        }

        /// <summary>
        /// The highest zoom-disappear of the entries the tags hold; MaxZoom when they hold none.
        /// </summary>
        public float GetMaxZoom(string tags, string pois_or_ways)
        {
            var found = Matching(tags, pois_or_ways).ToList();
            if (found.Count == 0) return MaxZoom;
            return found.Max(t => t.ZoomDisappear);
        }

        IEnumerable<OsmTag> Matching(string tags, string pois_or_ways)
        {
            if (string.IsNullOrEmpty(tags) || !_tags.TryGetValue(pois_or_ways, out var list)) yield break;
            var all = ", " + tags.TrimEnd(',') + ",";
            foreach (var t in list)
            {
                if (all.Contains(" " + t.KeyValue + ",")) yield return t;
            }
        }

        /// <summary>
        /// Gives the line the zoom range of its style and, when a simplification rule takes its
        /// tags, that rule's flag; the full line then shows from the rule's MinZoomFull on.
        /// </summary>
        public void SetZoomAndSimplification(StyleTags styletags, Line line)
        {
            line.LatLons.Boundingbox.Z0 = styletags.Z0;
            line.LatLons.Boundingbox.Z1 = styletags.Z1;
            line.Flags = 0;
            var all = ", " + styletags.Tags + ",";
            foreach (var rule in SimplificationRules)
            {
                if (!string.IsNullOrEmpty(rule.Tag) && all.Contains(" " + rule.Tag + ","))
                {
                    line.Flags = rule.Flag;
                    if (line.LatLons.Boundingbox.Z0 < rule.MinZoomFull)
                        line.LatLons.Boundingbox.Z0 = rule.MinZoomFull;
                    break;
                }
            }
        }

        /// <summary>
        /// Whether the tags of a map item are worth showing in its popup: not for the styles a
        /// map made from own marks uses ("qvwp=", "qvtrack=").
        /// </summary>
        public static bool CheckTagShowInPopup(string tags)
        {
            return !string.IsNullOrEmpty(tags) && !tags.StartsWith("qv", StringComparison.OrdinalIgnoreCase);
        }
    }
}
