/*
 * Draws a mark's segments as a graph in a render scene, using each coordinate's longitude as the
 * horizontal position and its latitude as the height above a baseline. Render stores the baseline,
 * the horizontal offsets and the fill flag in fields and builds the segment colors. RenderSegments
 * then maps every point through CoordinateToPixel, which reads those fields, so they must be set
 * first. After mapping, it draws an optional filled area, the outline, the label line and the
 * inner line, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Maps.Projection;
using LanraVia.Cyterix;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using Imaging;
using Eto.Drawing;
using ScreenProjector = kG.ScreenProjector;



namespace SylaNor.Maps.Source
{
    public class XYMapSource:ScreenProjector, IDisposable
    {

        public event EventHandler Disposed;

        /// <summary>
        /// Set by Render and read by CoordinateToPixel and the fill step, so they hold the values
        /// from the latest Render call.
        /// </summary>
        private int _widthY;
        private int _heightGraph;
        private float _offsetX;
        private bool _fillElev;
        private ISegmentColors _segmentColors;

        public IRenderObject RenderObjectScreen { get; set; }
        public List<IRenderObject> RenderObjectsWorld { get; set; }

        /// <summary>
        /// Always reports false.
        /// </summary>
        public void TryReadStatus(out bool foreGround)
        {
            foreGround = false;
        }

        public virtual void OnBeforeRender()
        {
        }

        public virtual void OnAfterRender()
        {
        }


        public void Render(IMark apIMark, Segments segments, IRenderScene scene, int level, float offsetX, int widthY, bool fillElev)
        {
            _heightGraph = level;
            _offsetX = offsetX;
            _widthY = widthY;
            _fillElev = fillElev;
           
            // The field is passed by reference so the call can fill or replace the reused color
            // set.
            SegmentColors.Create(apIMark, segments, false, ref _segmentColors);

            RenderSegments(apIMark, segments, _segmentColors, scene, this, 2, null);
        }
        private void RenderSegments(IMark apIMark, Segments segments, ISegmentColors segmentColors, IRenderScene scene, ScreenProjector mapsource,
           int flagLevelStyle, LocationArea area)
        {
            Segments tmpsegments;
            // Clipping applies only when an area is given and there are more than 100 points. The
            // area is enlarged 1.3 times first, and nothing is drawn if no segment survives.
            if (area != null && segments.CountPoints > 100)
            {
                tmpsegments = Clipping.ClipSegmentsAtTile(segments, area.Scale(1.3, false));
                if (tmpsegments.Count == 0)
                    return;
            }
            else
                tmpsegments = segments;

            // Holds the first and last flat point index of each segment in pairs. For segments of
            // 3 and 4 points it becomes [0,2,3,6].
            int[] indize = new int[tmpsegments.Count * 2];


            List<float> xlist = new List<float>();
            List<float> ylist = new List<float>();

            int count = 0;

            int ind = -1;

            foreach (Segment segment in tmpsegments)
            {
                indize[++ind] = count;

                for (int i = 0; i < segment.Count; i++)
                {
                    float x, y;
                    mapsource.CoordinateToPixel(segment[i].Coordinate, out x, out y);

                    xlist.Add(x);
                    ylist.Add(y);
                }
                indize[++ind] = count + segment.Count - 1;
                count += segment.Count;
            }
            float[] xes = xlist.ToArray();
            float[] yes = ylist.ToArray();

            // A single segment is drawn as one run, so no index pairs are passed.
            if (tmpsegments.Count == 1)
                indize = null;

            // Closes the line down to the baseline for the fill. With points (0,5),(10,3) and
            // baseline 20, it appends (10,20),(0,20),(0,5).
            if (_fillElev && xlist.Count > 0)
            {
                List<float> xes2 = new List<float>(xlist);
                List<float> yes2 = new List<float>(ylist);
                xes2.Add(xlist.Last());
                xes2.Add(xlist.First());
                xes2.Add(xlist.First());
                yes2.Add(_heightGraph);
                yes2.Add(_heightGraph);
                yes2.Add(ylist.First());

                SingleStyle sStyle = new SingleStyle()
                {
                    Color = HelperX.Rgb2Color(213, 234, 182),
                    Flagstyle = 1,
                    Draworder = 9,
                };

                scene.DrawPolygon(flagLevelStyle, xes2.ToArray(), yes2.ToArray(), sStyle, null, null, true);
            }

            if (apIMark.RenderOuterColor())
            {
                SingleStyle st = apIMark.ToOutlineLineStyle();

                scene.DrawPolygon(flagLevelStyle, xes, yes, st, null, indize, false);
            }

            // The label line is drawn two levels above the base unless bit 2 of the mark's style
            // flags is set.
            if (HelperX.IsFlagNotSet((apIMark as IMarkStyle).Flagstyle, 2))
            {
                SingleStyle st = apIMark.ToLineLabelStyle();
                scene.DrawPolygon(flagLevelStyle + 2, xes, yes, st, apIMark.Name, indize: indize);
            }
            if (segmentColors == null && apIMark.RenderInnerColor())
            {
                SingleStyle innerStyle = apIMark.ToInnerLineStyle();
                scene.DrawPolygon(flagLevelStyle + 1, xes, yes, innerStyle, null, indize);
            }
            else if (segmentColors != null)
            {
                // n walks the flat point arrays. The n-- after each segment makes the next one
                // start on the previous segment's last point, so segments of 3 and 2 points use
                // indices 0..2 and 2..3.
                int n = 0;
                for (int s = 0; s < segmentColors.Segments.Count; s++)
                {
                    Segment segment = segmentColors.Segments[s];

                    float[] x = new float[segment.Count];
                    float[] y = new float[segment.Count];
                    for (int p = 0; p < segment.Count; p++)
                    {
                        x[p] = xes[n];
                        y[p] = yes[n];
                        n++;
                    }

                    n--;
                    SingleStyle innerStyle = segmentColors.Styles[s];
                    if (innerStyle != null)
                        scene.DrawPolygon(flagLevelStyle + 1, x, y, innerStyle);
                }
            }
        }
        /// <summary>
        /// Larger latitude gives a smaller y, so it sits higher above the baseline: with baseline
        /// 200 and latitude 50, y is 150.
        /// </summary>
        public void CoordinateToPixel(Coordinate coordinat, out float x, out float y)
        {
            y = (float)(_heightGraph - coordinat.Latitude);
            x = (float)(_offsetX + _widthY + coordinat.Longitude);
        }

        /// <summary>
        /// Only raises Disposed; no resources are released here.
        /// </summary>
        public void Dispose()
        {
            Disposed?.Invoke(this, null);
        }
    }
}
