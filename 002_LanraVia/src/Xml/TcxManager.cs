/*
 * Does all its parsing in the constructor, loading the whole stream as an XDocument. Elements are
 * matched by local name alone, so any namespace is accepted. A run goes into Marks only when at
 * least one of its points had a Position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LanraVia.Db;

namespace LanraVia.Xml
{
    /// <summary>
    /// Reads a Training Center file (TCX): each activity or course becomes a track, each lap or
    /// track element of it a segment; points without a position are left out.
    /// </summary>
    public class TcxManager
    {
        public List<IMarkEx> Marks { get; } = new List<IMarkEx>();

        public TcxManager(Stream stream)
        {
            var doc = XDocument.Load(stream);
            var runs = doc.Descendants().Where(e => e.Name.LocalName == "Activity" || e.Name.LocalName == "Course");
            foreach (var run in runs)
            {
                // The name falls back from the Id child to Name, then the Sport attribute, then an
                // empty string; a Course with only a Name of Loop is named Loop.
                var name = Child(run, "Id") ?? Child(run, "Name") ?? run.Attribute("Sport")?.Value ?? "";
                var track = new TrackEx(new Track { Name = name, Info = run.Attribute("Sport")?.Value ?? "" }, null);
                int count = 0;
                foreach (var segment in run.Descendants().Where(e => e.Name.LocalName == "Track"))
                {
                    // Fp marks the first kept point of each Track element; a skipped point without
                    // Position leaves first set, so the next positioned point gets it.
                    bool first = true;
                    foreach (var point in segment.Elements().Where(e => e.Name.LocalName == "Trackpoint"))
                    {
                        var position = point.Elements().FirstOrDefault(e => e.Name.LocalName == "Position");
                        if (position == null)
                            continue;
                        // HeartRateBpm holds its number in a Value child; missing values become 0
                        // through Number, and the int casts truncate, e.g. a cadence of 87.9 gives
                        // 87.
                        var trp = new Trackpoint
                        {
                            Info = "",
                            Lat = Number(Child(position, "LatitudeDegrees")),
                            Lon = Number(Child(position, "LongitudeDegrees")),
                            Alt = Number(Child(point, "AltitudeMeters")),
                            HeartBeatsPerMinute = (int)Number(point.Elements().FirstOrDefault(e => e.Name.LocalName == "HeartRateBpm") is XElement hr ? Child(hr, "Value") : null),
                            StepsPerMinute = (int)Number(Child(point, "Cadence")),
                            Fp = first,
                        };
                        // Times without an offset count as UTC, others are converted to UTC; a
                        // missing or unparsable Time leaves Datetime unset.
                        if (DateTime.TryParse(Child(point, "Time"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time))
                            trp.Datetime = time;
                        track.Track.AddPoint(trp);
                        first = false;
                        count++;
                    }
                }
                if (count > 0)
                    Marks.Add(track);
            }
        }

        /// <summary>
        /// Only the first direct child with that local name is used; deeper elements are not
        /// searched.
        /// </summary>
        static string Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }

        static double Number(string value)
        {
            // Anything but an invariant-culture float makes double.Parse throw, which fails the
            // whole constructor.
            if (string.IsNullOrEmpty(value)) return 0;
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
