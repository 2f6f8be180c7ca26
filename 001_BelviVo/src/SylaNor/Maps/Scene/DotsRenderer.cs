/*
 * Draws a track's points as dots on the OpenGL map scene, thinned so their spacing suits the
 * current zoom. Update takes the segments and the style from a two-item list and builds the
 * geometry at once. Place rebuilds it when the map's degrees-per-pixel differs from the value
 * saved at the last build. PrepareShader only fills _newVA. Render adopts that array through
 * PrepareVertexArray and disposes the previous one, so building and drawing stay separate steps.
 */
using OpenTK;
using LanraVia.Db;
using LanraVia.Db.Style;
using BelviVo;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using LanraVia.Geo;
using Imaging;
using ScreenVector = kG.IntRectangle;
using VboGeometries = SylaNor.Maps.OTK.VboGeometries;

namespace SylaNor.Maps.Scene
{
    public class DotsRenderer : IRenderObject
    {
        IMapControlQvx1 _mapControl;
        Segments        _segments;
        IVertexArray    _vertexArray;
        IVertexArray    _newVA;
        ShaderProgram   _shader;
        IMarkStyle      _style;
        double          _resolutionDP;
        int             _pixel;

        public DotsRenderer(IMapControlQvx1 mapControl)
        {
            _pixel = 20;
            _mapControl = mapControl;
        }
        public void Update(object what, LanraVia.Db.WhatsChanging wc)
        {
            var params1 = what as List<object>;

            // The segments are kept unreduced, so each rebuild thins them afresh for the current
            // resolution.
            _segments = params1[0] as Segments;

            var style = params1[1] as IMarkStyle;
            // Uses the dots extra style merged with the base style; its Size1 sets the dot spacing
            // below.
            _style = style.MarkStyleEx.GetExtraStyle(style, LanraVia.Db.MarkStyleEx.WhichExtra.Dots);
            
            PrepareShader();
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
            // Stored so OnViewChanged rebuilds only when the zoom resolution changes.
            _resolutionDP = _mapControl.ResolutionDegreePerPixel;
            // The spacing in degrees is the dot's line-pixel size times the render scale times 5,
            // times degrees per pixel. For example, a size of 2 px with a scale of 1.5 gives 15
            // px, and at 0.0001 degrees per pixel dt is 0.0015 degrees.
            float st = _style.Size1.StyleSizeToLinePixel()*QvxApp.Settings.Maps.RenderScaleFactor;
            st *= 5;
            double dt = _resolutionDP*st;
            // dt is the reduction tolerance, and the second output of ReducedSimple is discarded.
            var seg = _segments.ReducedSimple(dt, out var _);
            _newVA = VboGeometries.Polylines.GetVboUniPolygonDotsFromCoords(seg, _mapControl.WorldShape);
        }

        /// <summary>
        /// Returns false only when no array has ever been built, which makes Render skip drawing.
        /// </summary>
        bool PrepareVertexArray()
        {
            if (_newVA != null)
            {
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, _newVA.IShaderType);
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
            // The array is queued on the map control for release instead of being disposed
            // directly.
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
