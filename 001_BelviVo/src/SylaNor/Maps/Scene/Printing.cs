/*
 * Exports a mark's segments to a print or export scene. Every segment point is projected to pixels
 * and appended to parallel x and y arrays. The indices array records where each segment starts and
 * ends, so DrawPolygon can tell the segments apart. The outline, inner line and label are drawn as
 * layers glpoly, glpoly+1 and glpoly+2. When segmentColors is given, each coloured piece is drawn
 * on the inner layer in place of the single inner colour.
 */
using SylaNor.Maps.Export;
using SylaNor.Maps.OTK;
using SkiaSharp;
using System.Collections.Generic;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Db.Style;
using System.Linq;
using Imaging;
using ScreenProjector = kG.ScreenProjector;

namespace SylaNor.Maps.Scene
{
    public class Printing
    {
        internal static void DrawSegments(IMark mark, Segments segments, ISegmentColors segmentColors, IRenderScene mapPrinterControl, ScreenProjector xyc, int glpoly, LocationArea bbox, MapExportParameter mep)
        {
            // Holds two entries per segment, its first and last index in the joined arrays;
            // segments of 3 and 4 points give 0, 2, 3, 6.
            var indices = new int[segments.Count * 2];

            var xlist = new List<float>();
            var ylist = new List<float>();

            var ccount = 0;
            // Starts at -1 so that the pre-increment writes index 0 first.
            var idx = -1;
            foreach (var seg in segments)
            {
                indices[idx += 1] = ccount;
                for (int i = 0; i < seg.Count; i++)
                {
                    xyc.CoordinateToPixel(seg[i].Coordinate, out var a, out var b);
                    xlist.Add(a);
                    ylist.Add(b);
                }
                indices[idx += 1] = ccount+seg.Count - 1;
                ccount += seg.Count;
            }

            float[] xy = xlist.ToArray();
            float[] yx = ylist.ToArray();
            // Fewer than two projected points leave nothing to draw, so the export is not started.
            if (xy.Length <= 1)
                return;
            // A single segment needs no index list, so null is passed.
            if (segments.Count == 1)
                indices = null;

            mapPrinterControl.StartExportMapmarks(mep);

            if (mark.RenderOuterColor())
            {
                var outerStyle = mark.ToOutlineLineStyle(1f);
                mapPrinterControl.DrawPolygon(glpoly, xy, yx, outerStyle, null, indices, false);
            }

            if (segmentColors == null && mark.RenderInnerColor())
            {
                var innerStyle = mark.ToInnerLineStyle(1f);
                mapPrinterControl.DrawPolygon(glpoly + 1, xy, yx, innerStyle, null, indices, false);
            }

            // The label is drawn unless flag 2 is set; the cast requires the mark to also be an
            // IMarkStyle.
            if (HelperX.IsFlagNotSet((mark as IMarkStyle).Flagstyle, 2))
            {
                var style = mark.ToLabelStyleExtra(150001, 1f);
                mapPrinterControl.DrawPolygon(glpoly + 2, xy, yx, style, mark.Name, indices, false);
            }

            if (segmentColors != null)
            {
                for (var i = 0; i < segmentColors.Segments.Count; i++)
                {
                    var seg = segmentColors.Segments[i];
                    var xyz = new float[seg.Count];
                    var yxz = new float[seg.Count];
                    for (var j = 0; j < seg.Count; j++)
                    {
                        xyc.CoordinateToPixel(seg[j].Coordinate, out xyz[j], out yxz[j]);
                    }
                    var style = segmentColors.Styles[i];
                    // Pieces without a style are skipped.
                    if (style != null)
                        mapPrinterControl.DrawPolygon(glpoly + 1, xyz, yxz, style, null, null, false);

                }
            }
        }
    }
}
