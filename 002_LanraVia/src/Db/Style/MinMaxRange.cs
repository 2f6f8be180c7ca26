/*
 * Colors each point of a track by where a numeric value falls between a minimum and a maximum. The
 * value is mapped to a hue running from 225 at the minimum down to 0 at the maximum. The base
 * constructor does all the work: it fills the legend, stores one color per point in point order
 * for GetColor1, and, unless render_ogl_context is true, cuts each input segment into pieces of
 * one color, each with a matching style. Subclasses only supply the value of a point and, when the
 * caller gives no bounds, the min and max.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Cyterix;

namespace LanraVia.Db.Style
{
    /// <summary>
    /// The constructor calls GetValue, and GetMin/GetMax when bounds are null, before a subclass
    /// constructor body runs, so those overrides cannot rely on fields assigned in that body.
    /// </summary>
    public abstract class MinMaxRangeColors : ISegmentColors
    {
        public Segments Segments { get; private set; } = new Segments();
        public List<SingleStyle> Styles { get; private set; } = new List<SingleStyle>();

        /// <summary>
        /// pos indexes the points of all input segments flattened in their original order; an index
        /// at or beyond the point count throws.
        /// </summary>
        public virtual int GetColor1(int pos)
        {
            return _colors[pos];
        }

        /// <summary>
        /// Value and color pairs for the legend, normally eleven evenly spaced entries from min to
        /// max.
        /// </summary>
        public List<Tuple<float, int>> LegendValueColors { get; private set; }

        List<int> _colors;

        public MinMaxRangeColors(IMark mark, Segments segments, bool render_ogl_context,
            float? min = null, float? max = null)
        {
            // Only null bounds are taken from the data; subclasses that pass explicit bounds never
            // have GetMin or GetMax called here.
            if (!min.HasValue)
                min = GetMin(segments);
            if (!max.HasValue)
                max = GetMax(segments);

            // mark must implement IMarkStyle, because markstyle is dereferenced for the line width
            // each time a new piece starts.
            IMarkStyle markstyle = mark as IMarkStyle;

            // currentcolor is not reset between input segments, so each segment's first point is
            // compared against the color the previous segment ended with.
            int? currentcolor = null;
            int col = 0;
            _colors = new List<int>();

            Segment newseg = null;
            SingleStyle newstyle = null;
            // Starts a fresh piece with its own style, using the mark's size as line width and
            // Linecap 1.
            Action check_new_seg = () =>
            {
                newseg = new Segment();
                newstyle = new SingleStyle()
                {
                    Size = markstyle.Size1.StyleSizeToLinePixel(),
                    Linecap = 1,
                };
            };
            // Closes the current piece by giving its style the color and appending both, so
            // Styles[i] always describes Segments[i].
            Action<int> set_both = (col_) =>
            {
                if (newstyle == null)
                    return;
                newstyle.Color = col_;
                Styles.Add(newstyle);
                Segments.Add(newseg);
            };

            // LEGENDE
            LegendValueColors = new List<Tuple<float, int>>();
            // Example: min 0 and max 100 give diff 10 and values 0, 10, ..., 100; the diff/3 slack
            // keeps the last step despite float drift, and 110 ends the loop.
            var diff = (max - min) / 10;
            if (diff > 0)
                for (var val = min; val <= max + diff / 3; val += diff)
                {
                    // The fraction is rounded to two places, so at most 101 hues occur; value 50
                    // in 0..100 gives pos 0.5 and hue 112.5.
                    var pos = Math.Round(((val - min) / (max - min)).Value, 2);
                    col = HelperX.Hsb2Color(225 - ((float)pos * 225), 1, 1, 1);
                    LegendValueColors.Add(new Tuple<float, int>(val.Value, col)); // colors as hsb
                }
            else
                for (var i = 0; i <= 10; i++)
                {
                    LegendValueColors.Add(new Tuple<float, int>(0, HelperX.Rgb2Color(0, 0, 0)));
                }

            foreach (var seg in segments)
            {
                check_new_seg();
                foreach (var step in seg)
                {
                    var value = GetValue(step);
                    // Same mapping as the legend; with caller-given bounds a value outside
                    // min..max gives pos below 0 or above 1 and a hue outside 0..225.
                    var pos = Math.Round(((value - min) / (max - min)).Value, 2);
                    col = HelperX.Hsb2Color(225 - ((float)pos * 225), 1, 1, 1);
                    _colors.Add(col);

                    // The first point fixes the starting color, so it cannot trigger a split.
                    if (!currentcolor.HasValue)
                        currentcolor = col;

                    // With render_ogl_context set only _colors gains an entry per point; the
                    // pieces built below receive no points.
                    if (render_ogl_context) continue;
                    {
                        newseg.Add(step);
                        // On a color change the finished piece is closed with the old color and a
                        // new one starts with this same point, so neighbouring pieces share a
                        // point and the line has no gap: colors A, A, B give [p0,p1,p2] in A, then
                        // [p2] continuing in B.
                        if (col != currentcolor.GetValueOrDefault())
                        {
                            set_both(currentcolor.Value);
                            check_new_seg();
                            newseg.Add(step);
                            currentcolor = col;
                        }
                    }
                }

                // Closes the last piece of each input segment, even one that holds only the
                // boundary point.
                if (currentcolor.HasValue)
                    set_both(currentcolor.Value);
            }
        }

        protected abstract float GetValue(IMarkPoint point);
        protected abstract float GetMin(Segments segments);
        protected abstract float GetMax(Segments segments);
    }

    public class AltitudeColors : MinMaxRangeColors
    {
        public AltitudeColors(IMark mark, Segments segments, bool render_ogl_context)
            : base(mark, segments, render_ogl_context)
        {
        }

        /// <summary>
        /// The bounds span every point of every segment.
        /// </summary>
        protected override float GetMax(Segments segments)
        {
            return (float) segments.Max(s => s.Max(p => p.Alt));
        }

        protected override float GetMin(Segments segments)
        {
            return (float) segments.Min(s => s.Min(p => p.Alt));
        }

        protected override float GetValue(IMarkPoint point)
        {
            return (float)point.Alt;
        }
    }

    public class SpeedColors : MinMaxRangeColors
    {
        public SpeedColors(IMark mark, Segments segments, bool render_ogl_context)
            : base(mark, segments, render_ogl_context)
        {
        }

        protected override float GetMax(Segments segments)
        {
            return (float)segments.Max(s => s.Max(p => p.Speed));
        }

        protected override float GetMin(Segments segments)
        {
            return (float)segments.Min(s => s.Min(p => p.Speed));
        }

        protected override float GetValue(IMarkPoint point)
        {
            return (float)point.Speed;
        }
    }

    public class PaceColors : MinMaxRangeColors
    {
        private readonly float _max;

        /// <summary>
        /// Both bounds are required here, so the zero-returning GetMin and GetMax are never
        /// consulted; values are pace converted from speed.
        /// </summary>
        public PaceColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max)
            : base(mark, segments, render_ogl_context, min, max)
        {
            _max = max;
        }

        protected override float GetMax(Segments segments)
        {
            return 0;
        }

        protected override float GetMin(Segments segments)
        {
            return 0;
        }

        protected override float GetValue(IMarkPoint point)
        {
            return (float)Units.SpeedToPace(point.Speed);
        }
    }

    public class HeartbeatsColors : MinMaxRangeColors
    {
        private readonly float _max;
        private readonly float _min;

        public HeartbeatsColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max)
            : base(mark, segments, render_ogl_context, min, max)
        {
        }

        protected override float GetMax(Segments segments)
        {
            return 0;
        }

        protected override float GetMin(Segments segments)
        {
            return 0;
        }

        protected override float GetValue(IMarkPoint point)
        {
            // A point that is not a Trackpoint yields null here and the member access throws.
            return (point as Trackpoint).HeartBeatsPerMinute;
        }
    }

    public class CadenceColors : MinMaxRangeColors
    {
        public CadenceColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max)
            : base(mark, segments, render_ogl_context, min, max)
        {
        }

        protected override float GetMax(Segments segments)
        {
            return 0;
        }

        protected override float GetMin(Segments segments)
        {
            return 0;
        }

        protected override float GetValue(IMarkPoint point)
        {
            // As with heart rate, points must be Trackpoint or this access throws.
            return (point as Trackpoint).StepsPerMinute;
        }
    }

    public class TemperatureColors : MinMaxRangeColors
    {
        public TemperatureColors(IMark mark, Segments segments, bool render_ogl_context)
            : base(mark, segments, render_ogl_context)
        {
        }

        protected override float GetMax(Segments segments)
        {
            // Calls GetValue during the base constructor; GetValue reads no instance state.
            return segments.Max(s => s.Max(p => GetValue(p)));
        }

        protected override float GetMin(Segments segments)
        {
            return segments.Min(s => s.Min(p => GetValue(p)));
        }

        protected override float GetValue(IMarkPoint point)
        {
            // Points that are not Trackpoint, or have no temperature, count as 0, and that 0 also
            // enters the min and max.
            return (point as Trackpoint)?.Temperature ?? 0;
        }
    }

    public class PaceColors00 : MinMaxRangeColors
    {
        public PaceColors00(IMark mark, Segments segments, bool render_ogl_context)
            : base(mark, segments, render_ogl_context)
        {
        }

        double GetPace(double speed)
        {
            // Pace is 60 / speed, 0 for zero or negative speed, capped at GetMax: speed 5 gives
            // 12, speed 2 gives 30, which is capped to 15.
            if (speed <= 0)
                return 0;
            double pace = 1 / speed * 60;

            if (pace > GetMax(null))
                pace = GetMax(null);

            return pace;
        }

        protected override float GetMax(Segments segments)
        {
            // With the fixed range 0..15 the hue position is pace / 15, so a capped pace maps to
            // hue 0.
            return 15;
        }

        protected override float GetMin(Segments segments)
        {
            return 0;
        }

        protected override float GetValue(IMarkPoint point)
        {
            return (float)GetPace(point.Speed);
        }

        private double PaceMax(Segment seg)
        {
            return seg.Max(p => GetPace(p.Speed));
        }
        private double PaceMin(Segment seg)
        {
            return seg.Min(p => GetPace(p.Speed));
        }
    }
}
