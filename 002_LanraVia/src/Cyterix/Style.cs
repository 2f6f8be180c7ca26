/*
 * Collects the drawing styles matched for one tag set and records whether any came from way, node
 * or tile rules. AddStyle creates the list on first use and sets the flag for the given kind.
 * Reset clears the list and those three flags but leaves Unknown and the cached population
 * untouched. Population is parsed from the tags on first read and then cached. FixQvWp adjusts a
 * single style when the tags contain qvwp=.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Cyterix
{
    public class Style
    {
        public static int DRAWORDER_ACTIVEROUTE { get; set; } = 12000;

        public StyleTags Tags { get; set; }
        public bool Unknown { get; set; }
        public bool HasWayStyles { get; set; }
        public bool HasNodeStyles { get; set; }
        public bool HasTileStyles { get; set; }

        /// <summary>
        /// -1 marks the value as not yet computed.
        /// </summary>
        private int _population = -1;

        public bool HasAreas => Styles?.FirstOrDefault(s => s.IsArea) != null;
        public bool HasLineText => Styles?.FirstOrDefault(s => s.IsPolylineText) != null;

        public int Population
        {
            get
            {
                // Example: population 25400 gives 25, while a missing or unparsable value gives 0.
                // The result is cached, so later changes to the tags are not picked up.
                if (_population == -1)
                {
                    _population = 0;
                    if (Tags.Tags.Contains("population"))
                    {
                        int.TryParse(Tags.GetValue("population"), out _population);
                    }
                    _population /= 1000;
                }
                return _population;
            }
        }

        public List<SingleStyle> Styles { get; set; }

        public void AddStyle(SingleStyle style, string way_or_node_or_tile)
        {
            // The list is created before the null check, so adding a null style still leaves
            // Styles non-null.
            if (Styles == null)
            {
                Styles = new List<SingleStyle>();
            }
            if (style == null)
            {
                return;
            }
            Styles.Add(style);
            Unknown = false;
            // Any other kind string adds the style without setting a kind flag.
            if (way_or_node_or_tile == "way")
            {
                HasWayStyles = true;
            }
            else if (way_or_node_or_tile == "node")
            {
                HasNodeStyles = true;
            }
            else if (way_or_node_or_tile == "tile")
            {
                HasTileStyles = true;
            }
        }

        public void FixQvWp()
        {
            if (Styles == null)
                return;

            // Acts only when exactly one style exists; the Styles null test here always passes
            // because of the early return above.
            if (Tags.Tags.Contains("qvwp=") && Styles != null && Styles.Count == 1)
            {
                var s1 = Styles.First();
                // A MinZoom of 0 is raised to 1.
                if (s1.MinZoom == 0)
                {
                    s1.MinZoom = 1;
                }
                // Adds a clone with Flagstyle 3 next to the original, unless the original already
                // uses it.
                if (s1.Flagstyle != 3)
                {
                    var s2 = s1.Clone();
                    s2.Flagstyle = 3;
                    Styles.Add(s2);
                }
            }
        }

        public void Reset()
        {
            Styles = null;
            HasWayStyles = false;
            HasNodeStyles = false;
            HasTileStyles = false;
        }
    }
}
