/*
 * Holds the sections attached to a route, such as traffic incidents and alternative routes, and
 * turns them into summary text, detail text, a button icon and map hit markers. HasTraffic gates
 * the other members: without a delayed or closed section, the texts fall back to a no-messages
 * note and FindAtSection adds nothing. If Sections is null, HasTraffic is false and both texts are
 * empty. Each Section derives its own style and message text from SectionType, SimpleCategorie and
 * its meter and second values.
 */
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Navi
{
    public class MoreData
    {
        public List<Section> Sections { get; set; } = new List<Section>();

        public bool HasTraffic
        {
            get
            {
                // A null list counts as no traffic, so the text members below can use Sections
                // unchecked once HasTraffic is true.
                if (Sections == null) return false;
                // A road closure counts as traffic even with zero delay.
                return Sections.Any(s => s.DelaySeconds > 0 || s.SimpleCategorie == "ROAD_CLOSURE");
            }
        }

        public string TrafficSummary
        {
            get
            {
                if (HasTraffic)
                {
                    // Totals run over all sections, not only delayed ones.
                    var delay = Sections.Sum(s => s.DelaySeconds);
                    var length = Sections.Sum(s => s.LengthMeter);
                    var nd = Sections.Count(s => s.DelaySeconds > 0);
                    // The messages prefix is used only for more than one delayed section, and it
                    // is formatted with that count in the next line.
                    string si = nd > 1 ? AppResources.Messages + ", " : "";
                    // Length and delay are truncated and then increased by one, e.g. 2500 m and 90
                    // s give 3 km and 2 minutes.
                    return string.Format(AppResources.TrafficSummary, string.Format(si, nd), Math.Truncate(length / 1000.0) + 1, Math.Truncate(delay / 60.0) + 1);
                }
                if (Sections != null) return AppResources.NoMessagesOnRoute;
                return String.Empty;
            }
        }

        public string TrafficDetails
        {
            get
            {
                if (HasTraffic)
                {
                    // Delayed sections with a start position are listed as messages.
                    var items = Sections.Where(s => s.DelaySeconds > 0 && s.BeginInRouteMeter > 0);
                    // Sections with neither delay nor start position go under the detour heading.
                    var no_items = Sections.Where(s => s.DelaySeconds == 0 && s.BeginInRouteMeter == 0);
                    var str = items.Count() > 1 ? string.Format(AppResources.Messages + Environment.NewLine, items.Count()) : "";
                    foreach (var section in items) HelperX.AddLine(ref str, section.TrafficInfo + Environment.NewLine);
                    var details = no_items.Count() > 0 ? AppResources.TrafficDetour + ":" + Environment.NewLine : "";
                    // A text already in the detour block is skipped, so repeated texts appear only
                    // once.
                    foreach (var section in no_items.Where(s=> !details.Contains(s.TrafficInfo))) HelperX.AddLine(ref details, section.TrafficInfo + Environment.NewLine);
                    HelperX.AddLine(ref str, details);
                    return str;
                }
                if (Sections != null) return AppResources.NoMessagesOnRoute;
                return String.Empty;
            }
        }

        /// <summary>
        /// The grey icon name is chosen whenever there is no traffic.
        /// </summary>
        public string TrafficButtonIcon { get { if (!HasTraffic) return "124-grey-stau"; return "124-stau"; } }

        /// <summary>
        /// Appends a marker for sections found at a trackpoint's route distance or near a
        /// coordinate within delta; other parameter types add nothing.
        /// </summary>
        public void FindAtSection(object parameter, double delta, List<IMarkEx> hits)
        {
            if (!HasTraffic) return;
            if (parameter is Trackpoint)
            {
                var p = parameter as Trackpoint;
                double d = p.TotalMeters;
                // A trackpoint at zero distance is not matched.
                if (d > 0.0)
                {
                    var section = Sections.FirstOrDefault(s => HelperX.IsBetween(d, s.BeginInRouteMeter, s.BeginInRouteMeter + s.LengthMeter));
                    // Only the first section covering the distance is added, then the method
                    // returns.
                    if (section != null) { hits.Add(new InfoWaypointEx(null, section.TrafficInfoShort, section.TrafficInfo, section.Style)); return; }
                }
            }
            else if (parameter is Coordinate)
            {
                var p = parameter as Coordinate;
                foreach (var section in Sections)
                {
                    // Every section whose segment is hit adds a marker, so overlapping sections
                    // can give several.
                    var result = section.Segment.HitLine(p, delta, true);
                    if (result >= 0) hits.Add(new InfoWaypointEx(null, section.TrafficInfoShort, section.TrafficInfo, section.Style));
                }
            }
        }

        public void ClearAlternatives()
        {
            // Null-safe; drops only alternative sections, leaving traffic sections in place.
            Sections?.RemoveAll(s => s.SectionType == "ALTERNATIVE");
        }

        public class Section
        {
            public Segment Segment { get; set; } = new Segment();
            public string SectionType { get; set; }
            public string SimpleCategorie { get; set; }
            public double BeginInRouteMeter { get; set; }
            public double LengthMeter { get; set; }
            public double DelaySeconds { get; set; }
            /// <summary>
            /// Traffic sections map jam, road work and closure to their own styles and any other
            /// category to the warning style. Alternatives get a width-1 inner line style; other
            /// types give null.
            /// </summary>
            public SingleStyle Style
            {
                get
                {
                    if ((SectionType == "TRAFFIC"))
                    {
                        if ((SimpleCategorie == "JAM")) return StyleExtensions.StauStyle;
                        else if ((SimpleCategorie == "ROAD_WORK")) return StyleExtensions.BaustelleStyle;
                        else if ((SimpleCategorie == "ROAD_CLOSURE")) return StyleExtensions.RoadClosedStyle;
                        else return StyleExtensions.WarnungStyle;
                    }
                    if (SectionType == "ALTERNATIVE") return DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.AlternativeRoute).ToInnerLineStyle(1);
                    return null;
                }
            }

            public string TrafficInfo
            {
                get
                {
                    if ((SectionType == "TRAFFIC"))
                    {
                        if (DelaySeconds > 0)
                        {
                            if (BeginInRouteMeter > 0)
                            {
                                var si = "{0} nach {1} km. {2} Minuten Verzögerung auf einer Länge von {3} km.";
                                var name = SimpleCategorie == "JAM" ? "Stau" : SimpleCategorie == "ROAD_WORK" ? "Baustelle" : "Behinderung";
                                // The start kilometre is cast to int and so truncated, e.g. 12700
                                // m gives 12. The delay and length are rounded as in the summary.
                                return string.Format(si, name, (int)(BeginInRouteMeter / 1000.0), Math.Truncate(DelaySeconds / 60.0) + 1, Math.Truncate(LengthMeter / 1000.0) + 1);
                            }
                            else
                            {
                                var si = "{0}, {1} Minuten Verzögerung auf einer Länge von {2} km.";
                                var name = SimpleCategorie == "JAM" ? "Stau" : SimpleCategorie == "ROAD_WORK" ? "Baustelle" : "Behinderung";
                                return string.Format(si, name, Math.Truncate(DelaySeconds / 60.0) + 1, Math.Truncate(LengthMeter / 1000.0) + 1);
                            }
                        }
                        else if (SimpleCategorie == "ROAD_CLOSURE") return "Road closed";
                        // A traffic section with no delay that is not a closure returns its type
                        // text.
                        return SectionType;
                    }
                    return string.Empty;
                }
            }

            public string TrafficInfoShort
            {
                get
                {
                    string str = "";
                    if ((SectionType == "TRAFFIC")) HelperX.AddToString(ref str, " ", AppResources.TextTraffic);
                    else HelperX.AddToString(ref str, " ", SectionType.ToProperCase(true));
                    // Any category other than jam or road work is named as an obstruction, even
                    // for non-traffic sections.
                    HelperX.AddToString(ref str, " ", SimpleCategorie == "JAM" ? "Stau" : SimpleCategorie == "ROAD_WORK" ? "Baustelle" : "Behinderung");
                    return str;
                }
            }
            /// <summary>
            /// Equality compares start, length, category and delay only; SectionType and Segment
            /// are ignored.
            /// </summary>
            public override bool Equals(object obj)
            {
                Section other = (Section)obj;
                return BeginInRouteMeter == other.BeginInRouteMeter && LengthMeter == other.LengthMeter
                    && SimpleCategorie == other.SimpleCategorie && DelaySeconds == other.DelaySeconds;
            }
        }
    }
}
