/*
 * Colors each track point through a per-point lookup rather than a numeric range, and splits every
 * input segment into pieces of one color with matching line styles. Subclasses only implement
 * GetSpecificColor. The constructor calls it once per point and keeps the results in point order
 * for GetColor1. Unless render_ogl_context is true, it also cuts each segment wherever the color
 * changes.
 */
using System;
using System.Collections.Generic;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Osm;

namespace LanraVia.Db.Style
{
    public abstract class SpecificColors : ISegmentColors
    {
        public Segments Segments { get; private set; } = new Segments();
        public List<SingleStyle> Styles { get; private set; } = new List<SingleStyle>();

        public abstract int GetSpecificColor(IMarkPoint point);

        /// <summary>
        /// pos counts points across all input segments in their original order.
        /// </summary>
        public int GetColor1(int pos)
        {
            return _colors[pos];
        }

        public List<Tuple<float, int>> LegendValueColors { get; private set; }

        List<int> _colors;

        public SpecificColors(IMark mark, Segments segments, bool render_ogl_context)
        {
            // mark must implement IMarkStyle, because the line width is read from it for every new
            // piece.
            IMarkStyle markstyle = mark as IMarkStyle;

            // Carries over between input segments, so each segment's first point is compared with
            // the previous segment's last color.
            int? currentcolor = null;
            int col = 0;
            _colors = new List<int>();

            Segment newseg = null;
            SingleStyle newstyle = null;
            Action check_new_seg = () =>
            {
                newseg = new Segment();
                newstyle = new SingleStyle()
                {
                    Size = markstyle.Size1.StyleSizeToLinePixel(),
                    Linecap = 1,
                };
            };
            Action<int> set_both = (col_) =>
            {
                if (newstyle == null)
                    return;
                newstyle.Color = col_;
                Styles.Add(newstyle);
                Segments.Add(newseg);
            };

            foreach (var seg in segments)
            {
                check_new_seg();
                foreach (var tp in seg)
                {
                    col = GetSpecificColor(tp);
                    _colors.Add(col);

                    if (!currentcolor.HasValue)
                        currentcolor = col;
                    // With render_ogl_context set only _colors gains entries; the pieces stay
                    // without points.
                    if (render_ogl_context) continue;
                    {
                        newseg.Add(tp);

                        // A color change closes the piece with the previous color and restarts
                        // with the same point, so neighbouring pieces join without a gap.
                        if (col != currentcolor.GetValueOrDefault())
                        {
                            set_both(currentcolor.Value);
                            check_new_seg();
                            newseg.Add(tp);
                            currentcolor = col;
                        }
                    }
                }

                // Closes the final piece of each input segment with its color.
                if (currentcolor.HasValue)
                    set_both(currentcolor.Value);
            }
        }
    }

    public class SurfaceColors : SpecificColors
    {
        public SurfaceColors(IMark mark, Segments segments, bool render_ogl_context)
            : base(mark, segments, render_ogl_context)
        {
        }

        public override int GetSpecificColor(IMarkPoint point)
        {
            // A point that is not a Trackpoint passes a null surface to TagsSurface.GetColor,
            // whose result is cast to an int color.
            var x = (point as Trackpoint)?.Surface;
            return (int)TagsSurface.GetColor(x);
        }
    }

}
