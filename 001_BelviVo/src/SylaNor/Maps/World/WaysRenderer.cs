/*
 * Collects line geometry from drawing entities, segments or lat/lon lists into vertex arrays and
 * draws it with OpenGL. Each add stores a Way in a concurrent bag and sets a sort flag. Place
 * stores the viewport and recomputes which ways lie outside it. Render takes a sorted copy of the
 * bag and draws each visible way with either the dashed or the solid shader. CleanUp hands every
 * vertex array to the map control and starts with empty collections, while Update picks a
 * highlighted id that widens the matching way at render time.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Cyterix;
using SylaNor.Maps.OTK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static SylaNor.Maps.OTK.HelperOGL;
using ScreenVector = kG.IntRectangle;
using VboGeometries = SylaNor.Maps.OTK.VboGeometries;

namespace SylaNor.Maps.World
{
    /// <summary>
    /// Alle Wege werden für ein Render gesammelt und in den Grafikspeicher verschoben.
    /// </summary>
    public class WaysRenderer : IRenderObject
    {
        /// <summary>
        /// Solid lines use this shader, which draws the width itself through the "thickness"
        /// uniform.
        /// </summary>
        ShaderProgram _shader;
        /// <summary>
        /// Dashed lines use this shader instead, and their width is set with GL.LineWidth rather
        /// than a uniform.
        /// </summary>
        ShaderProgram _shaderDashed;
        IMapControlQvx1 _mapControl;
        ScreenVector _viewportRect;
        /// <summary>
        /// Only keys matter here. Only AddPolyline with a Line records an id, and Contains answers
        /// from these keys.
        /// </summary>
        ConcurrentDictionary<long, byte> _index = new ConcurrentDictionary<long, byte>();
        /// <summary>
        /// Ways can be added concurrently. The bag keeps no order, so Render never iterates it
        /// directly.
        /// </summary>
        ConcurrentBag<Way> _ways = new ConcurrentBag<Way>();
        /// <summary>
        /// Sorted snapshot of the bag built in setupShader. Render iterates this list.
        /// </summary>
        List<Way> _sortedWays;
        bool _needsort;
        /// <summary>
        /// Id of the way drawn 1.5 times wider; 0 means no way is highlighted.
        /// </summary>
        long _isHighlight = 0;

        public WaysRenderer(IMapControlQvx1 mapControl)
        {
            _mapControl = mapControl;
        }

        /// <summary>
        /// Scales every way's width at render time. It can be set from outside but only read by
        /// this class.
        /// </summary>
        public float LayerFactor { private get; set; } = 1f;

        public bool Contains(long id) => _index.ContainsKey(id);

        /// <summary>
        /// Returns some informations about the rendered content.
        /// </summary>
        public string Statistics
        {
            get
            {
                // Counts only ways inside the viewport. For example, ways with 10 and 5 points,
                // where the second lies outside, give 1 way and 10 points.
                int c = 0, pts = 0;
                {
                    foreach (var w in _ways)
                    {
                        if (!w.outsideview)
                        {
                            ++c;
                            pts += w.pointscount;
                        }
                    }
                }
                return $"Wege: {c} Mit insgesamt: {pts} Punkte";
            }
        }

        /// <summary>
        /// Changes the rendering for the entire DrawingEntity.
        /// </summary>
        public void ChangeEntity(DrawingEntity de, float linewidth = 1, int draworder = 0)
        {
            // Only the first way with this id changes, even where AddPolyline(Line, ...) added
            // several ways with the same id. Color and width reach the shader as uniforms, so the
            // buffer needs no rebind.
            var way = _ways.FirstOrDefault(q => q.id == de.Id);
            if (way != null)
            {
                var de2 = de as IMarkStyle;
                way.col = HelperOGL.ToVector4(HelperOGL.ToColor4(de2.Color1));
                way.width = de2.Size1.StyleSizeToLinePixel() * linewidth;
                way.draworder = draworder;
                _needsort = true;
            }
        }

        /// <summary>
        /// Add one line to the renderer.
        /// </summary>
        public void AddEntity(DrawingEntity de, float linewidth = 1, int draworder = 0)
        {
            // The viewport check uses the rectangle from the last Place call, or the default
            // rectangle before any call.
            var va = VboGeometries.Polylines.GetVboUniPolylines2FromCoords(de.SegmentFullGeometrie().AsSegments(), _mapControl.WorldShape);
            var ds = de as IMarkStyle;
            Way way = new Way
            {
                col = HelperOGL.ToVector4(HelperOGL.ToColor4(ds.Color1)),
                width = ds.Size1.StyleSizeToLinePixel() * linewidth,
                va = va,
                draworder = draworder,
                id = de.Id,
                pointscount = de.Segment.Count,
                outsideview = va.BoundingBox.IsOutsideViewport(_mapControl, _viewportRect)
            };

            _ways.Add(way);
            _needsort = true;
        }

        /// <summary>
        /// Add one line to the renderer.
        /// </summary>
        public void AddEntity(Segments segment, SingleStyle stil, float linewidth = 1, long wayid = 0)
        {
            // With no id given, the hash of the segments object becomes the id. This overload does
            // not record the id in _index.
            if (wayid == 0) wayid = segment.GetHashCode();

            var va = VboGeometries.Polylines.GetVboUniPolylines2FromCoords(segment, _mapControl.WorldShape);
            Way way = new Way
            {
                col = HelperOGL.ToVector4(HelperOGL.ToColor4(stil.Color)),
                width = stil.Size * linewidth,
                va = va,
                draworder = stil.Draworder,
                id = wayid,
                pointscount = segment.Count,
                outsideview = va.BoundingBox.IsOutsideViewport(_mapControl, _viewportRect)
            };

            _ways.Add(way);

            _needsort = true;
        }

        /// <summary>
        /// Adds one polylinie to the renderer.
        /// </summary>
        public void AddPolyline(Segment s, SingleStyle stil, float linewidth = 1, long wayid = 0)
        {
            // Wraps the single segment so the Segments overload can build it.
            Segments l = new Segments();
            l.Add(s);
            AddEntity(l, stil, linewidth, wayid);
        }

        /// <summary>
        /// Adds one polylinie to the renderer.
        /// </summary>
        public void AddPolyline(ListLatLon list, SingleStyle stil, float linewidth = 1)
        {
            // Gives the list a fresh random id and renders it with one style.
            Line line = new Line
            {
                LatLons = list,
                Id = DbExtensions.NewRandomID
            };
            var styleslist = new List<SingleStyle> { stil };

            AddPolyline(line, styleslist, linewidth);
        }

        /// <summary>
        /// Adds the line once for every style in the list.
        /// </summary>
        public void AddPolyline(Line pl, List<SingleStyle> styles, float linewidth)
        {
            // Dashed and solid ways need different geometry builders. Each array is built at most
            // once and shared by all ways of that kind, so three styles with two solid and one
            // dashed build two arrays.
            VertexArray<UniVertex> va_straight = null;
            VertexArray<UniVertex> va_dashed = null;

            foreach (var stil in styles)
            {
                Way way = new Way
                {
                    col = HelperOGL.ToVector4(HelperOGL.ToColor4(stil.Color)),
                    width = stil.Size * linewidth,
                    draworder = stil.Draworder,
                    id = pl.Id,
                    pointscount = pl.LatLons.Count
                };

                // A non-null Dashes array picks the dashed geometry and stores the dash values on
                // the way.
                if (stil.Dashes != null)
                {
                    if (va_dashed == null)
                        va_dashed = VboGeometries.Polylines.GetVboUniPolylinesFromCoords(pl, _mapControl.WorldShape);

                    way.va = va_dashed;
                    way.dashes = stil.Dashes;
                }
                else
                {
                    if (va_straight == null)
                        va_straight = VboGeometries.Polylines.GetVboUniPolylines2FromCoords(pl, _mapControl.WorldShape);

                    way.va = va_straight;
                }

                way.outsideview = way.va.BoundingBox.IsOutsideViewport(_mapControl, _viewportRect);

                _ways.Add(way);
            }

            _needsort = true;

            // The id is added once, after all styles, whatever their count.
            _index.TryAdd(pl.Id, 0);
        }

        public void CleanUp()
        {
            // A vertex array shared by several ways is passed once for each way that uses it.
            foreach (var way in _ways)
                _mapControl.AddDisposable(way.va);

            // New collections replace the old ones, and Hidden is reset so the next batch draws.
            _ways = new ConcurrentBag<Way>();
            _index = new ConcurrentDictionary<long, byte>();
            Hidden = false;
        }

        /// <summary>
        /// After lines were added or changed: they are sorted again and their buffers bound anew
        /// on the next render.
        /// </summary>
        public void Invalidate()
        {
            // Clearing ready makes Render call Update on every vertex array again.
            foreach (var way in _ways)
                way.ready = false;
            _needsort = true;
        }

        public void ClearOutsideFlags()
        {
            foreach (var way in _ways)
                way.outsideview = false;
        }

        /// <summary>
        /// The stored rectangle also serves the viewport checks of ways added later.
        /// </summary>
        public void Place(IRenderObject o, ScreenVector viewportRect, bool async)
        {
            _viewportRect = viewportRect;

            foreach (var way in _ways)
                way.outsideview = way.va.BoundingBox.IsOutsideViewport(_mapControl, viewportRect);
        }

        void setupShader()
        {
            // Both shaders are fetched lazily from the cache under this map control's id.
            if (_shader == null)
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, typeof(ShaderPolylinesUni));

            if (_shaderDashed == null)
                _shaderDashed = ShaderCache.GetCachedShader(_mapControl.UniqueId, typeof(ShaderDashedLinePlain));

            // The bag has no order, so it is copied and sorted by draworder before drawing; lower
            // values are drawn first and end up underneath. The flag is cleared before the copy,
            // so a line added meanwhile sets it again and is sorted in on the next render.
            if (_needsort || _sortedWays == null)
            {
                _needsort = false;
                _sortedWays = _ways.ToList();
                _sortedWays.Sort((a, b) => a.draworder.CompareTo(b.draworder));
            }
        }

        public void Render(List<Tuple<string, object>> shader_params)
        {
            if (Hidden)
                return;

            setupShader();
            // The hover bonus applies only when nothing is highlighted. A width of 2 with
            // LayerFactor 1 and the mouse over it draws at 3.
            var mouseover = IsMouseOver && _isHighlight == 0 ? 1.5f : 1f;

            var p1 = new Tuple<string, object>("Offset", _mapControl.WorldShape.Offset);
            var p2 = new Tuple<string, object>("Antialiasing", 0.5f);

            // Depth testing is off while lines draw. Afterwards it is always enabled and
            // multisampling always disabled, whatever they were before.
            GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
            GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Multisample);

            foreach (var way in _sortedWays)
            {
                // The first disposed array ends drawing for the rest of the sorted list.
                if (way.va.IsDisposed)
                    break;
                else
                    if (way.width != 0 && !way.outsideview)
                {
                    // The array is bound to the shader that matches its dash state. The ready flag
                    // prevents repeats until Invalidate.
                    if (!way.ready)
                    {
                        way.va.Update(way.HasDashes ? _shaderDashed : _shader);
                        way.ready = true;
                    }

                    // Highlight and hover multiply together with LayerFactor. A highlighted way of
                    // width 2 draws at 3 while hovering adds nothing.
                    var highlight = _isHighlight == way.id ? 1.5f : 1f;
                    var w = way.width * LayerFactor * mouseover * highlight;

                    if (way.HasDashes)
                    {
                        // The dash length and the gap come from the first two entries of the dash
                        // array.
                        _shaderDashed.SetUniformVariables(shader_params, p1);
                        _shaderDashed.SetUniform("ViewportSize", _mapControl.ViewportSize);
                        _shaderDashed.SetUniform("DashLength", way.dashes[0]);
                        _shaderDashed.SetUniform("DashSpace", way.dashes[1]);
                        _shaderDashed.SetUniform("color", way.col);
                        GL.LineWidth(w);
                    }
                    else
                    {
                        // Solid lines also get Antialiasing 0.5, and their width goes to the
                        // thickness uniform.
                        _shader.SetUniformVariables(shader_params, p1, p2);
                        _shader.SetUniform("color", way.col);
                        _shader.SetUniform("thickness", w);
                    }

                    way.va.Render();
                }
            }

            GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
            GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Multisample);
        }

        /// <summary>
        /// One drawable line with one style. Several ways may share a vertex array and an id.
        /// </summary>
        class Way : IRenderEntity
        {
            internal IVertexArray va;
            internal Vector4 col;
            internal float width;
            internal bool ready;
            internal int draworder;
            internal long id;
            internal int pointscount;
            internal bool outsideview;
            internal int[] dashes;
            /// <summary>
            /// Fewer than two dash entries means the way is drawn with the solid shader.
            /// </summary>
            internal bool HasDashes => dashes != null && dashes.Length >= 2;
            public override string ToString() => $"{draworder}, id: {id}";
        }

        /// <summary>
        /// Lines never answer ray hits.
        /// </summary>
        public bool CanInteract(Vector3 start, Coordinate currentPosition, ref List<object> ray_results) => false;

        public void Update(object mark, WhatsChanging what)
        {
            if (what == WhatsChanging.Visibility)
            {
                // A visibility change on a mark without the Notvisible flag highlights that
                // entity's WaysId. A hidden mark leaves the highlight as it was, and Undo clears
                // it.
                if ((mark as IMark).Flags.IsFlagNotSet((int)RouteWaypoint.eFlags.Notvisible))
                {
                    _isHighlight = (mark as DrawingEntity).WaysId;
                }
            }
            else if (what == WhatsChanging.Undo)
                _isHighlight = 0;
        }

        public Vector3 Size { get; set; } = new Vector3(0, 0, 0);

        /// <summary>
        /// Disables the whole rendering for this instance.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Not used in a WaysRenderer.
        /// </summary>
        public bool RenderLast { get; set; }
        public bool IsMouseOver { get; set; }
        public string Name { get; set; }

        public void Dispose()
        {
        }
    }

}
