using BelviVo;
using SylaNor.Maps.World;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo.RTree;

namespace SylaNor.Maps.Scene
{
    /// <summary>
    /// Places labels on polylines, keeps one label per text and skips unrotated labels that overlap
    /// already placed ones.
    /// </summary>
    public class SkiaLabelRenderer
    {
        /// <summary>
        /// When true, both duplicate removal and the overlap test are skipped.
        /// </summary>
        readonly bool _dontUseTree;
        
        public SkiaLabelRenderer(bool dontUseTree)
        {
            _dontUseTree = dontUseTree;
        }

        /// <summary>
        /// computes the label position on a segment of a polyline
        /// </summary>
        /// <param name="p0">start position of the segment</param>
        /// <param name="p1">end position of the segment</param>
        /// <param name="minsize">minimum size of the segment in order to add a label</param>
        /// <param name="angle">the angle of the segment</param>
        /// <param name="pt">the label point</param>
        /// <param name="size">the size of the segment</param>
        /// <returns>true if the segment is long enough for a label, false otherwise</returns>
        bool LabelPositionsForPolyline(SKPoint p0, SKPoint p1, float minsize, out double angle, out SKPoint pt, out double size)
        {
            angle = 0;
            pt = new SKPoint();
            float zoom = 1;
            size = Calculations.CalcDistDegreeQuick(p0.X, p0.Y, p1.X, p1.Y)*zoom;
            if (size < minsize) return false;
            angle = Calculations.CalAngleCourse(p0.X, p0.Y, p1.X, p1.Y);
            // Folds the course into -90..90 so text never reads upside down. For example, 135
            // becomes -45 and -120 becomes 60.
            if(angle < -90)
            {
                angle = angle + 180;
            }else if (angle > 90)
            {
                angle = angle - 180;
            }
            pt = new SKPoint() { X = (p0.X + p1.X)/2, Y = (p0.Y + p1.Y)/2 };
            return true;
        }

        float WidthString(LanraVia.Cyterix.SingleStyle l, float fontfactor)
        {
            return l.Size * fontfactor * QvxApp.Settings.Maps.RenderScaleFactor;
        }

        /// <summary>
        /// renders the labels of the text elements
        /// </summary>
        /// <param name="canvas">the SkiaSharp canvas the labels to draw</param>
        /// <param name="textelements">the elements holding the labels to render</param>
        /// <param name="fontfactor">the label size</param>
        public void Render(SKCanvas canvas, SKRect canvasrect, List<SceneElementSK> textelements, float fontfactor)
        {
            foreach (var ele in textelements)
            {
                var size = SkiaRenderer.vwy(ele.Style, fontfactor, 1f).MeasureText(ele.Label);
                if (ele.Style.IsPolylineText)
                {
                    var p = ele.Points[0];
                    // The longest segment that fits the label sets position, angle and draw order.
                    // Draw order stays 0 if no segment is long enough.
                    ele.Draworder = 0;
                    for (int i = 0; i < p.Length-1; i++)
                    {
                        if(LabelPositionsForPolyline(p[i], p[i+1], size, out var angle, out var pt, out var distance)
                            && (int)(distance*100000) > ele.Draworder)
                        {
                            ele.Point1 = pt;
                            ele.Angle = angle;
                            // Segment length scaled to an int. For example, 0.0012 gives 120.
                            // Lengths under 0.00001 truncate to 0 and the label is dropped.
                            ele.Draworder= (int)(distance*100000);
                        }
                    }
                }
            }

            // Sorting by label, then longest first, puts each label's best-placed element at the
            // head of its group.
            var elementsToRender = textelements.Where(e => e.Draworder > 0).OrderBy(e=>e.Label).ThenByDescending(e=>e.Draworder).ToList();
            // Clear the duplicates

            if (!_dontUseTree)
            {
                string laststring = "";
                int found = 0;
                // One element per label survives; the rest get a null label and are filtered out
                // below.
                int cpmax = 1;
                
                foreach (var el in elementsToRender)
                {
                    if (laststring != el.Label)
                    {
                        laststring = el.Label;
                        found = 0;
                    }
                    if (++found > cpmax)
                    {
                        el.Label = null;
                    }
                }
            }

            var rt = new RTreeOverlap();
            foreach (var ele in elementsToRender.Where(e => e.Label != null).OrderBy(e=>e.Label))
            {
                if (ele.Angle != 0)
                {
                    // Restores the canvas matrix after the rotation so later labels are drawn
                    // unrotated.
                    using (new SKAutoCanvasRestore(canvas))
                    {
                        canvas.RotateDegrees((float)(ele.Angle),ele.Point1.X,ele.Point1.Y);
                        SkiaRenderer.DrawLabel(canvas, ele, fontfactor);
                    }
                }
                else
                {
                    if(!_dontUseTree)
                        if (rt.IsOverlapping(ele.Point1.X, ele.Point1.Y, ele.Label.Length * 20, 20, "", default(RTreeOverlap.eCheckMode), true, true))
                            continue;
                    SkiaRenderer.DrawLabel(canvas, ele, fontfactor);
                }
            }
        }
    }
}
