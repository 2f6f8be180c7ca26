/*
 * Draws a track or route as a polyline, choosing the vertex geometry and the drawing path from the
 * mark's style flags. It also owns optional child renderers for direction arrows, breaks and point
 * dots. Update builds geometry into a pending slot and asks the map control to render. Place tests
 * the newest geometry against the viewport and forwards to the children. Render swaps the pending
 * geometry in, draws the line with depth testing off, then draws the children on top.
 */
using OpenTK.Graphics.OpenGL;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Navi;
using BelviVo;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Drawing;
using ScreenVector = kG.IntRectangle;
using VboGeometries = SylaNor.Maps.OTK.VboGeometries;

namespace SylaNor.Maps.Scene {
    public class PolylineRenderer : IRenderObject {
        IVertexArray _vertexArray;
        IVertexArray _newVA;
        private ShaderProgram _shader;
        IMapControlQvx1 _mapControl;

        IMarkStyle _style;
        bool _isOutside;
        bool _segmentedColors;
        bool _isDashed;
        ScreenVector _viewportRect;

        ArrowsRenderer _arrowsRenderer;
        DotsRenderer _dotsRenderer;
        BreaksRenderer _breaksRenderer;
        bool _needFullsegments;

        public PolylineRenderer(IMapControlQvx1 a) {
            this._mapControl = a;
        }

        public void Update(object input, WhatsChanging what) {
            IMark mark = ((IMarkEx)input)?.Mark;
            _style = mark as IMarkStyle;

            Segments seg;
            if (mark is Track t) {
                seg = (input as TrackEx).Track;
            }
            else if (mark is Route r) {
                seg = (input as RouteEx).Track;
            }
            else {
                // Marks that are neither a Track nor a Route return here, leaving the previous
                // geometry, children and flags untouched.
                return;
            }
            // Under navigation the segments are clipped from the point before the next target
            // index, within a radius equal to the diagonal of the current map detail in meters.
            if (what==WhatsChanging.Navigation) {
                NaviStatus status = (input as RouteEx).Navi.Status;
                double radius = _mapControl.CurrentMapDetail.DiagonalInMeter;
                seg = seg.ClipSegment(status.NextTrpIndex - 1, radius);
            }

            EnumsConsts.eFlagsStyle flags = (EnumsConsts.eFlagsStyle)_style.Flagstyle;

            // Each flag creates its child renderer on first use and updates it with the same
            // segments and style; clearing the flag disposes and drops that child.
            if (flags.HasFlag(EnumsConsts.eFlagsStyle.DirectionArrows)) {
                if (_arrowsRenderer == null)
                    _arrowsRenderer = new ArrowsRenderer(_mapControl);
                _arrowsRenderer.Update(new List<object> { seg, _style }, what);
            }
            else {
                _arrowsRenderer?.Dispose();
                _arrowsRenderer = null;
            }

            if (flags.HasFlag(EnumsConsts.eFlagsStyle.Breaks)) {
                if (_breaksRenderer == null)
                    _breaksRenderer = new BreaksRenderer(_mapControl);
                _breaksRenderer.Update(new List<object> { seg, _style }, what);
            }
            else {
                _breaksRenderer?.Dispose();
                _breaksRenderer = null;
            }

            if (flags.HasFlag(EnumsConsts.eFlagsStyle.TrpDots)) {
                if (_dotsRenderer == null)
                    _dotsRenderer = new DotsRenderer(_mapControl);
                _dotsRenderer.Update(new List<object> { seg, _style }, what);
            }
            else {
                _dotsRenderer?.Dispose();
                _dotsRenderer = null;
            }

            _isDashed = false;
            _segmentedColors = false;

            // PlainLine, PlainPoints and Dashed are checked in that order, so the first flag found wins.
            // Per-segment colours are only tried when none of them is set.
            if (flags.HasFlag(EnumsConsts.eFlagsStyle.PlainLine)) {
                _newVA = VboGeometries.Polylines.GetVboUniDashedPolylinesFromCoords(seg, this._mapControl.WorldShape, false);
            }
            else if (flags.HasFlag(EnumsConsts.eFlagsStyle.PlainPoints)) {
                _newVA = VboGeometries.Polylines.GetVboUniDashedPolylinesFromCoords(seg, this._mapControl.WorldShape, true);
            }
            else if (flags.HasFlag(EnumsConsts.eFlagsStyle.Dashed)) {
                _isDashed = true;
                _newVA = VboGeometries.Polylines.GetVboUniPolylinesFromCoords(seg, this._mapControl.WorldShape);
            }
            else {
                ISegmentColors segColor = null;
                _segmentedColors = SegmentColors.Create(mark, seg, true, ref segColor);
                if (_segmentedColors) {
                    _newVA = VboGeometries.Polylines.GetVboColouredPolylinesFromCoords(seg, this._mapControl.WorldShape, segColor);
                }
                else {
                    _newVA = VboGeometries.Polylines.GetVboUniPolylines2FromCoords(seg, this._mapControl.WorldShape);
                }
            }

            // Reset so the new geometry is drawn until the next Place checks it against the
            // viewport.
            _isOutside = false;
            _mapControl.RenderLoopController(eRenderLoopFlags.Render);
        }

        public void Place(IRenderObject renderObject, ScreenVector viewportRect, bool matrixChanged) {
            _viewportRect = viewportRect;
            // A pending array is preferred so that visibility is judged on the geometry Render is
            // about to adopt; with no geometry at all the children are not placed either.
            IVertexArray va = _newVA != null ? _newVA : _vertexArray;
            if (va != null) {
                _isOutside = va.BoundingBox.IsOutsideViewport(_mapControl, viewportRect);
                if (_arrowsRenderer != null)
                    _arrowsRenderer.Place(renderObject, viewportRect, matrixChanged);
                if (_dotsRenderer != null)
                    _dotsRenderer.Place(renderObject, viewportRect, matrixChanged);
                if (_breaksRenderer != null)
                    _breaksRenderer.Place(renderObject, viewportRect, matrixChanged);
            }
        }

        /// <summary>
        /// Same swap as in ArrowsRenderer: adopt and bind pending geometry while disposing the old
        /// array, or refresh the shader for the current one. False means nothing has been built.
        /// </summary>
        bool beta() {
            if (_newVA != null) {
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, _newVA.IShaderType);
                if (_vertexArray != null)
                    _vertexArray.Dispose();
                _vertexArray = _newVA;
                _vertexArray.Update(_shader);
                _newVA = null;
                return true;
            }
            else if (_vertexArray != null) {
                _shader = ShaderCache.GetCachedShader(_mapControl.UniqueId, _vertexArray.IShaderType);
                return true;
            }
            return false;
        }
        public void Render(List<Tuple<string, object>> shader_params) {
            // A hidden renderer returns before the swap, so pending geometry stays pending; an
            // outside one still swaps but draws nothing, its children included.
            if (Hidden) return;
            if (!beta())
                return;
            if (_isOutside)
                return;

            // Hovered lines are drawn 1.5 times as wide.
            float widthFactor = IsMouseOver ? 1.5f : 1.0f;

            var shaderParams = new Tuple<string, object>("WorldOffset", _mapControl.WorldShape.Offset);
            // LatScale is fixed at 0.5 and sent with WorldOffset on top of the caller's
            // parameters.
            var shaderParams2 = new Tuple<string, object>("LatScale", 0.5f);
            _shader.SetUniformVariables(shader_params, shaderParams, shaderParams2);
            // Depth testing stays off for the line and all three children, so they draw over
            // earlier content whatever its depth; it is turned back on at the end.
            GL.Disable(EnableCap.DepthTest);
            if (_segmentedColors) {
                // Width in pixels is the style size converted to line pixels, times the render
                // scale factor and the hover factor: 4 pixels at scale 1 while hovered gives 6. A
                // width of zero or less skips drawing.
                float lineWidth = _style.Size1.StyleSizeToLinePixel() * QvxApp.Settings.Maps.RenderScaleFactor*widthFactor;
                if (lineWidth > 0) {
                    _shader.SetUniform("thickness", lineWidth);
                    _vertexArray.Render();
                }
            }
            else if (_isDashed) {
                VboGeometries.Polylines.RenderPolylineDashed(_shader, _vertexArray, _style, widthFactor, _mapControl.ViewportSize);
            }
            else {
                // PlainLine, PlainPoints and the single-colour fallback geometry all reach this
                // call, with 4 as the last argument.
                VboGeometries.Polylines.RenderPolyline(_shader, _vertexArray, _style,widthFactor, 4f);
            }

            if (_arrowsRenderer != null)
                _arrowsRenderer.Render(shader_params);
            if (_dotsRenderer != null)
                _dotsRenderer.Render(shader_params);
            if (_breaksRenderer != null)
                _breaksRenderer.Render(shader_params);
            GL.Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// The line's own vertex array is handed to the map control through AddDisposable rather
        /// than disposed directly.
        /// </summary>
        public void Dispose() {
            if (_arrowsRenderer != null)
                _arrowsRenderer.Dispose();
            if (_dotsRenderer != null)
                _dotsRenderer.Dispose();
            if (_vertexArray != null) {
                _mapControl.AddDisposable(_vertexArray);
            }
        }

        public OpenTK.Vector3 Size { get; set; }

        public bool Hidden { get; set; }
        public bool RenderLast { get; set; }

        bool _isMouseOver;
        public bool IsMouseOver {
            get {
                return _isMouseOver;
            }
            set {
                _isMouseOver = value;
            }
        }

        public string Name { get; set; }

        public bool CanInteract(OpenTK.Vector3 _target, Coordinate target, ref List<object> map_object) {
            return false;
        }


    }
}
