/*
 * Draws the parts of a track that ExtractBreaks returns for the style's minimum and maximum break
 * duration, on the OpenGL map scene. Update takes a two-item list holding the segments and the
 * style. It keeps a reduced copy of the segments and a clone of the breaks settings, and it calls
 * PrepareShader when either differs from the stored one. PrepareShader only builds the new vertex
 * array. Render adopts that array later through PrepareVertexArray. Place also rebuilds when the
 * map's degrees-per-pixel differs from _resolutionDP.
 */
using OpenTK;
using static LanraVia.Db.MarkStyleEx;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using LanraVia.Geo;
using LanraVia.Db;
using Imaging;
using ScreenVector = kG.IntRectangle;
using VboGeometries = SylaNor.Maps.OTK.VboGeometries;

namespace SylaNor.Maps.Scene
{
    public class BreaksRenderer : IRenderObject
    {
        IMapControlQvx1 _mapControl;
        Segments        _segments;
        IVertexArray    _vertexArray;
        /// <summary>
        /// Holds geometry that PrepareShader built but Render has not yet adopted, so a rebuild
        /// never alters the array being drawn.
        /// </summary>
        IVertexArray    _newVA;
        ShaderProgram   _shader;
        IMarkStyle      _style;
        BreaksStyle     _breaksStyle;
        double          _resolutionDP;
        int             _pixel;
        /// <summary>
        /// Holds the point count of the last segments seen; Update uses a different count as its
        /// only sign that the track changed.
        /// </summary>
        int             _segCount;

        public BreaksRenderer(IMapControlQvx1 mapControl)
        {
            _pixel = 200;
            _mapControl = mapControl;
        }
        public void Update(object what, LanraVia.Db.WhatsChanging wc)
        {
            // The list must hold the segments at index 0 and the style at index 1; a null or
            // shorter list throws here.
            var params1 = what as List<object>;

            var segments = params1[0] as Segments;
            var count = segments.CountPoints;
            var segmentsChanged = false;
            if (_segCount != count)
            {
                // 50 metres, expressed in degrees, is the resolution passed to Reduced before
                // breaks are searched.
                var resDP = Calculations.MeterToDegree(50);
                _segCount = count;
                _segments = segments.Reduced(resDP);
                segmentsChanged = true;
            }
            var style = params1[1] as IMarkStyle;
            var breaks = style.MarkStyleEx.GetExtraStyle(WhichExtra.Breaks) as BreaksStyle;
            // This merged breaks style is wrapped in a new MarkStyle, which Render draws with.
            var st = style.MarkStyleEx.GetExtraStyle(style, WhichExtra.Breaks);
            _style = new MarkStyle(st);
            // Geometry is rebuilt when the segments or the breaks settings differ from the stored ones. The
            // drawing style alone changing does not rebuild it.
            if (segmentsChanged || !breaks.Equals(_breaksStyle))
            {
                // A clone is stored so that later changes to the caller's object still compare as
                // different in Equals.
                _breaksStyle = breaks.Clone();
                PrepareShader();
            }
        }

        public void Place(IRenderObject _, ScreenVector context, bool __)
        {
            if (_resolutionDP != _mapControl.ResolutionDegreePerPixel)
            {
                PrepareShader();
            }
        }

        void PrepareShader()
        {
            var breaksMin = _breaksStyle.DurationMinutesMin;
            var breaksMax = _breaksStyle.DurationMinutesMax;
            // Gathers the breaks of every segment into one Segment, which AsSegments converts for
            // the vertex builder.
            var data = new Segment();
            foreach (var seg in _segments)
            {
                var a = seg.ExtractBreaks(breaksMin, breaksMax);
                if (a.Count > 0)
                    data.AddRange(a);
            }
            _newVA = VboGeometries.Polylines
                .GetVboUniPolygonDotsFromCoords(data.AsSegments(), _mapControl.WorldShape);
        }

        /// <summary>
        /// Adopts any pending array and fetches the shader for it from the per-control cache keyed
        /// by UniqueId; returns false only when nothing has been built yet, so Render draws
        /// nothing.
        /// </summary>
        bool PrepareVertexArray()
        {
            if (_newVA != null)
            {
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, _newVA.IShaderType);
                // The old array is disposed before it is replaced, and the new one is then updated
                // with the shader.
                _vertexArray?.Dispose();
                _vertexArray = _newVA;
                _vertexArray.Update(_shader);
                _newVA = null;
                return true;
            }

            if (_vertexArray != null)
            {
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, _vertexArray.IShaderType);
                return true;
            }

            return false;
        }
        // ---- Overrides from Renderer.cs ----

        public void Render(List<Tuple<string, object>> shader_params)
        {
            if (!PrepareVertexArray())
                return;
            var Offset = new Tuple<string, object>("offset", _mapControl.WorldShape.Offset);
            _shader.SetUniformVariables(shader_params, Offset);
            VboGeometries.Polylines.RenderPolyline(_shader, _vertexArray, _style, 1, 3);
        }

        public void Dispose()
        {
            // The array is handed to the map control rather than disposed here, leaving its
            // release to the control.
            if (_vertexArray != null)
                _mapControl.AddDisposable(_vertexArray);
        }

        public bool CanInteract(Vector3 _, global::LanraVia.Geo.Coordinate __, ref List<object> ___) => false;

        public Vector3 Size { get; set; }
        public bool Hidden { get; set; }
        public bool RenderLast { get; set; }
        public bool IsMouseOver { get; set; }
        public string Name { get; set; }
    }
}
