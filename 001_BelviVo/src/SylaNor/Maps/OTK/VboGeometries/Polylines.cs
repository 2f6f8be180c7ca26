/*
 * Turns map polylines into OpenGL vertex arrays and draws them. Each builder maps geographic
 * coordinates to world positions through IWorldShape (GeoToWorld plus Offset) and appends them to
 * a VertexBuffer. It then builds an index list for its primitive mode (lines, lines with
 * adjacency, line strip or points) and wraps the result in a VertexArray tagged with the shader
 * type meant to draw it. Line inputs are first split into Segments at their OuterInnerIdx
 * boundaries. RenderPolyline and RenderPolylineDashed then set width, color and dash uniforms,
 * scaled by the app's render scale factor, and draw an array built here.
 */
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using SylaNor.Maps.World.Shape;
using Line = LanraVia.Cyterix.Line;

namespace SylaNor.Maps.OTK.VboGeometries
{
    public class Polylines
    {
        /// <summary>
        /// Without OuterInnerIdx, the whole coordinate list becomes one segment. With it, each pair
        /// of neighbouring entries marks a half-open range [idx[a-1], idx[a]). For example, {0,3,5}
        /// gives segments of points 0–2 and 3–4, and an array with a single entry gives no
        /// segments.
        /// </summary>
        private static Segments GetSegmentsFromCoords(Line line)
        {
            int[] outerInnerIdx = line.LatLons.OuterInnerIdx;
            var ll = line.LatLons;

            var segments = new Segments();

            if (outerInnerIdx is null)
            {
                var s = new Segment();
                segments.Add(s);
                foreach (var m in ll)
                {
                    s.Add(new LL { Lat = m.Lat, Lon = m.Lon });
                }
            }
            else
            {
                for (int a = 1; a < outerInnerIdx.Length; a++)
                {
                    var s = new Segment();
                    segments.Add(s);
                    for (int b = outerInnerIdx[a - 1]; b < outerInnerIdx[a]; b++)
                    {
                        s.Add(new LL { Lat = ll[b].Lat, Lon = ll[b].Lon });

                    }
                }
            }

            return segments;
        }

        /// <summary>
        /// A minimal IMarkPoint that carries only latitude and longitude, with Coordinate built
        /// from them. Every other member throws NotSupportedException, so any code that reads more
        /// than the coordinate from these points fails.
        /// </summary>
        private class LL : IMarkPoint
        {
            public double Lat { get; set; }
            public double Lon { get; set; }

            public int Pos { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public int Id { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public int IdParent { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double Alt { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double Depth { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double Course { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double Speed { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double TotalMeters { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public double TotalSeconds { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
            public System.DateTime Datetime { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }

            public Coordinate Coordinate { get => new Coordinate(Lat, Lon); set => throw new System.NotSupportedException(); }
        }

        internal static VertexArray<UniVertex> GetVboUniPolylinesFromCoords(Line line, IWorldShape worldShape)
        {
            return GetVboUniPolylinesFromCoords(GetSegmentsFromCoords(line), worldShape);
        }


        /// <summary>
        /// Builds plain line pairs inside each segment. For a segment of four points (max = 3), the
        /// indices are 0,1, 1,2, 2, 3, which make the pairs (0,1), (1,2) and (2,3). A two-point
        /// segment gives 0,1. pos runs across all segments, so the indices of later segments
        /// continue after the earlier ones.
        /// </summary>
        internal static VertexArray<UniVertex> GetVboUniPolylinesFromCoords(Segments segments, IWorldShape worldShape)
        {
            int nr = segments.Count;


            var vb = new VertexBuffer<UniVertex>(UniVertex.Size, segments.CountPoints, 4);
            var index = new System.Collections.Generic.List<uint>();

            // pos starts at -1 and is incremented before use, so it always indexes the vertex that
            // was just added.
            int pos = -1;

            foreach (var s in segments)
            {
             
                int max = s.Count - 1;
                for (int i = 0; i <= max; i++)
                {
                    var vertex = (worldShape.GeoToWorld(s[i].Coordinate) + worldShape.Offset);
                    vb.AddVertex(new UniVertex(vertex));
                    pos++;
                    index.Add((uint)pos);
                    if (i < max - 1)
                        index.Add((uint)(pos + 1));
                }
            }


            vb.SetIndices(index.ToArray(), BeginMode.Lines);
            var va = new VertexArray<UniVertex>(vb, new[] {
               new VertexAttribute (ShaderPolylinesUni.a_position, 3, VertexAttribPointerType.Float, UniVertex.Size, 0, false)}
               ) { IShaderType = typeof(OTK.ShaderDashedLinePlain) };

            return va;

        }

        internal static VertexArray<UniVertex> GetVboUniPolylines2FromCoords(Line line, IWorldShape worldShape)
        {
            return GetVboUniPolylines2FromCoords(GetSegmentsFromCoords(line), worldShape);
        }


        /// <summary>
        /// Builds a LinesAdjacency index list, in which each group of four indices is (previous,
        /// start, end, next) for one edge, giving the shader both neighbours of the edge. The
        /// segments are first simplified, while the buffer is still sized from the unreduced point
        /// count.
        /// </summary>
        internal static VertexArray<UniVertex> GetVboUniPolylines2FromCoords(Segments segments, IWorldShape worldShape)
        {
            var vb = new VertexBuffer<UniVertex>(UniVertex.Size, segments.CountPoints, 4);
            var index = new System.Collections.Generic.List<uint>();

            int pos = -1;
            // The tolerance for ReducedSimple is 2 meters converted to degrees; the count of
            // original points it reports is not used here.
            var reduced = segments.ReducedSimple(Calculations.MeterToDegree(2), out int oldPoints);
            var start = BeginMode.LinesAdjacency;
            foreach (var s in reduced)
            {

                int max = s.Count - 1;
                for (int i = 0; i <= max; i++)
                {
                    var vertex = (worldShape.GeoToWorld(s[i].Coordinate) + worldShape.Offset);
                    vb.AddVertex(new UniVertex(vertex));
                    // At step i, pos still indexes vertex i-1, so each group describes the edge
                    // from vertex i-1 to vertex i, and i = 0 adds no group. For a segment of four
                    // points starting at vertex 0, the groups are {1,0,1,2}, {0,1,2,3} and
                    // {1,2,3,2}: a missing neighbour at either end is replaced by the other end of
                    // the edge. A two-point segment gives {1,0,1,0}, and a single point gives the
                    // degenerate group {0,0,0,0}.
                    if(max == 0) // this is just a point, only one points
                    {
                        index.AddRange(new uint[] { 0, 0, 0, 0 });
                    } else if( i == 1 && max == 1) // only two indexes
                    {
                        index.AddRange(new uint[] { (uint)(pos + 1), (uint)pos, (uint)(pos + 1), (uint)pos });
                    } else if (i == 1) // first index
                    {
                        index.AddRange(new uint[] { (uint)(pos + 1), (uint)pos, (uint)(pos + 1), (uint)(pos + 2) });
                    }
                    else if (i == max) // last index
                    {
                        index.AddRange(new uint[] { (uint)(pos - 1), (uint)pos, (uint)(pos + 1), (uint)(pos) });
                    }
                    else if (i > 1)
                    {
                        index.AddRange(new uint[] {(uint)(pos-1),(uint)(pos),(uint)(pos+1),(uint)(pos+2) });
                    }
                    pos++;
                }
            }

            vb.SetIndices(index.ToArray(), start);
            var va = new VertexArray<UniVertex>(vb, new[] {
               new VertexAttribute (ShaderPolylinesUni.a_position, 3, VertexAttribPointerType.Float, UniVertex.Size, 0, false)}
               ) { IShaderType = typeof(OTK.ShaderPolylinesUni) };

            return va;

        }



        /// <summary>
        /// Adds every vertex once, with indices running in order across all segments. The flag
        /// chooses the primitive: true draws the vertices as points, false draws one line strip
        /// through all indices, which also joins the last point of one segment to the first point
        /// of the next.
        /// </summary>
        internal static VertexArray<UniVertex> GetVboUniDashedPolylinesFromCoords(Segments segments, IWorldShape worldShape, bool connect)
        {
            int nr = segments.Count;


            var vb = new VertexBuffer<UniVertex>(UniVertex.Size, segments.CountPoints, 4);
            var index = new System.Collections.Generic.List<uint>();

            int pos = -1;

            foreach (var s in segments)
            {

                int max = s.Count - 1;
                for (int i = 0; i <= max; i++)
                {
                    var vertex = (worldShape.GeoToWorld(s[i].Coordinate) + worldShape.Offset);
                    vb.AddVertex(new UniVertex(vertex));
                    pos++;
                    index.Add((uint)pos);



                }
            }

            vb.SetIndices(index.ToArray(), connect ? BeginMode.Points : BeginMode.LineStrip);

            var va = new VertexArray<UniVertex>(vb, new[] {
               new VertexAttribute (ShaderPointsLinesPlain.a_position, 3, VertexAttribPointerType.Float, UniVertex.Size, 0, false)}
               ) { IShaderType = typeof(OTK.ShaderPointsLinesPlain) };

            return va;

        }




        /// <summary>
        /// Uses the same adjacency grouping as GetVboUniPolylines2FromCoords, but on the unreduced
        /// segments, and gives every vertex its own color.
        /// </summary>
        internal static VertexArray<ColouredVertex> GetVboColouredPolylinesFromCoords(Segments segments, IWorldShape worldShape, ISegmentColors colors)
        {
            var vb = new VertexBuffer<ColouredVertex>(ColouredVertex.Size, segments.CountPoints, 4);
            var index = new System.Collections.Generic.List<uint>();

            int pos = -1;
            foreach (var s in segments)
            {

                int max = s.Count - 1;
                for (int i = 0; i <= max; i++)
                {
                    var vertex = (worldShape.GeoToWorld(s[i].Coordinate) + worldShape.Offset);
                    // pos + 1 is the running index of the vertex being added across all segments,
                    // so colors are looked up by global vertex position, not by position within a
                    // segment.
                    var oglcolor = HelperOGL.ToColor4(colors.GetColor1(pos + 1));
                    vb.AddVertex(new ColouredVertex(vertex, oglcolor));

                    if (max == 0) // this is just a point, only one points
                    {
                        index.AddRange(new uint[] { 0, 0, 0, 0 });
                    }
                    else if (i == 1 && max == 1) // only two indexes
                    {
                        index.AddRange(new uint[] { (uint)(pos + 1), (uint)pos, (uint)(pos + 1), (uint)pos });
                    }
                    else if (i == 1) // first index
                    {
                        index.AddRange(new uint[] { (uint)(pos + 1), (uint)pos, (uint)(pos + 1), (uint)(pos + 2) });
                    }
                    else if (i == max) // last index
                    {
                        index.AddRange(new uint[] { (uint)(pos - 1), (uint)pos, (uint)(pos + 1), (uint)(pos) });
                    }
                    else if (i > 1)
                    {
                        index.AddRange(new uint[] { (uint)(pos - 1), (uint)(pos), (uint)(pos + 1), (uint)(pos + 2) });
                    }
                    pos++;
                }
            }

            vb.SetIndices(index.ToArray(), BeginMode.LinesAdjacency);
            // Each vertex holds a 3-float position at offset 0 followed by a 4-float color at
            // offset Vector3.SizeInBytes (12 bytes), with a stride of ColouredVertex.Size.
            var va = new VertexArray<ColouredVertex>(vb, new[] {
               new VertexAttribute (ShaderPolylinesColors.a_position, 3, VertexAttribPointerType.Float, ColouredVertex.Size, 0, false),
               new VertexAttribute (ShaderPolylinesColors.a_color, 4, VertexAttribPointerType.Float, ColouredVertex.Size, Vector3.SizeInBytes, false)}
               ) { IShaderType = typeof(OTK.ShaderPolylinesColors) };

            return va;

        }


        /// <summary>
        /// Each tuple becomes two vertices and one line pair, so n tuples give 2n vertices and 2n
        /// indices. The indices are ushort, so at most 65,536 vertices can be addressed, and beyond
        /// that pos wraps around to 0.
        /// </summary>
        internal static VertexArray<UniVertex> GetVboUniPolygonArrowsFromCoords(System.Collections.Generic.List<System.Tuple<Coordinate, Coordinate>> coords, IWorldShape worldShape)
        {
            var vb = new VertexBuffer<UniVertex>(UniVertex.Size, coords.Count * 2, 2);
            var index = new System.Collections.Generic.List<ushort>();

            ushort pos = 0;
            foreach (var t in coords)
            {

                var vertex = (worldShape.GeoToWorld(t.Item1) + worldShape.Offset);
                vb.AddVertex(new UniVertex(vertex));

                var vertex2 = (worldShape.GeoToWorld(t.Item2) + worldShape.Offset);
                vb.AddVertex(new UniVertex(vertex2));

                index.Add(pos);
                index.Add((ushort)(pos + 1));
                pos += 2;
            }


            vb.SetIndices(index.ToArray(), BeginMode.Lines);
            var va = new VertexArray<UniVertex>(vb, new[] {
               new VertexAttribute (ShaderPolylinesUni.a_position, 3, VertexAttribPointerType.Float, UniVertex.Size, 0, false)}
               ) { IShaderType = typeof(OTK.ShaderPolylineArrows) };

            return va;

        }



        /// <summary>
        /// Adds one vertex and one index per point, in order, and draws them as points; like the
        /// arrow builder, it uses ushort indices.
        /// </summary>
        internal static VertexArray<UniVertex> GetVboUniPolygonDotsFromCoords(Segments segments, IWorldShape worldShape)
        {
            var vb = new VertexBuffer<UniVertex>(UniVertex.Size, segments.CountPoints,2);
            var index = new System.Collections.Generic.List<ushort>();
            ushort pos = 0;
            foreach (var s in segments)
            {
                foreach (var sp in s)
                {
                    var vertex = (worldShape.GeoToWorld(sp.Coordinate) + worldShape.Offset);
                    vb.AddVertex(new UniVertex(vertex));

                    index.Add(pos);
                    pos++;
                }
            }
            vb.SetIndices(index.ToArray(), BeginMode.Points);
            var va = new VertexArray<UniVertex>(vb, new[] {
               new VertexAttribute (OTK.ShaderPolylinesUni.a_position, 3, VertexAttribPointerType.Float, UniVertex.Size, 0, false)}
               ) { IShaderType = typeof(OTK.ShaderPolylineDots) };

            return va;
        }

        /// <summary>
        /// The line width is the style size in line pixels × RenderScaleFactor × scale. For
        /// example, 3 px with a factor of 2 and a scale of 1 gives 6. A width of 0 returns before
        /// the array is enabled.
        /// </summary>
        internal static void RenderPolyline(OTK.ShaderProgram shader, IVertexArray va, IMarkStyle style, float scale, float outlinewidth)
        {
            float width = style.Size1.StyleSizeToLinePixel() * BelviVo.QvxApp.Settings.Maps.RenderScaleFactor * scale;


            if (width == 0) return;

            va.Enable();

            shader.SetUniformF(ShaderPolylineDots.u_width, width);

            // The outer pass draws first with Color2 and the scaled outline width; the inner pass
            // then draws the same array with Color1 and an outline of 0 on top of it. This order
            // keeps the inner color visible over the outline.
            if (style.RenderOuterColor())
            {
                var outercolor = HelperOGL.ToVector4(HelperOGL.ToColor4(style.Color2));
                shader.SetUniformF(ShaderPolylineDots.u_outlinewidth, outlinewidth * BelviVo.QvxApp.Settings.Maps.RenderScaleFactor * scale);
                shader.SetUniformF(ShaderPolylineDots.u_color, outercolor);
                va.Draw();
            }

            if (style.RenderInnerColor())
            {
                var innercolor = HelperOGL.ToVector4(HelperOGL.ToColor4(style.Color1));
                shader.SetUniformF(ShaderPolylineDots.u_outlinewidth, 0f);
                shader.SetUniformF(ShaderPolylineDots.u_color, innercolor);
                va.Draw();
            }
            // Disable pairs with the Enable above, so the array stays bound for both draw passes
            // and is released after them.
            va.Disable();


        }


        /// <summary>
        /// Uses the same width formula as RenderPolyline, but sets the native line width and then
        /// draws with a fixed dash of 5 and gap of 3, plus the given resolution, through a single
        /// Render call.
        /// </summary>
        internal static void RenderPolylineDashed(OTK.ShaderProgram shader, IVertexArray va, IMarkStyle style, float scale, Vector2 resolution)
        {
            float width = style.Size1.StyleSizeToLinePixel() * BelviVo.QvxApp.Settings.Maps.RenderScaleFactor * scale;

            if (width == 0) return;
            Vector4 color = HelperOGL.ToVector4(HelperOGL.ToColor4(style.Color1));

            // GL.LineWidth is set only when the color's alpha is above zero, so a fully
            // transparent color leaves the current line width unchanged.
            if (color.W > 0)
                GL.LineWidth(width);
            shader.SetUniformF(ShaderPolylinesUni.u_resolution, resolution);
            shader.SetUniformF(ShaderPolylinesUni.u_dash_size, 5);
            shader.SetUniformF(ShaderPolylinesUni.u_gap_size, 3);
            shader.SetUniformF(ShaderPolylinesUni.u_color, color);
            va.Render();

        }
    }
}
