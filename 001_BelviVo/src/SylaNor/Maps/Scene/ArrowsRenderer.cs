/*
 * Draws direction arrows along a track's segments, using the arrow variant of a mark style. Update
 * stores the segments and style and builds the arrow geometry. Place rebuilds it whenever the map
 * resolution has changed. Render first swaps any newly built vertex array in for the current one
 * and then draws it.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using BelviVo;
using SylaNor.Maps.OTK;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Drawing;
using ScreenVector = kG.IntRectangle;
using VboGeometries = SylaNor.Maps.OTK.VboGeometries;

namespace SylaNor.Maps.Scene {
    public class ArrowsRenderer : IRenderObject {
        IMapControlQvx1 _mapControl;
        Segments _segments;
        IVertexArray _vertexArray;
        IVertexArray _newVA;
        ShaderProgram _shader;

        IMarkStyle _style;

        double _resolutionDP;
        /// <summary>
        /// Arrow spacing in screen pixels: 200 from the constructor, then 100 under navigation or
        /// 150 otherwise once Update runs.
        /// </summary>
        int _pixel;

        public ArrowsRenderer (IMapControlQvx1 a) {
            this._mapControl = a;
            _pixel = 200;
        }

        public void Update(object p, WhatsChanging what) {
            List<object> l = p as List<object>;
            // The input list must hold the segments first and the mark style second; the arrows
            // use the style's extra arrow style, with its Size1 made five times larger.
            _segments = l[0] as Segments;
            IMarkStyle mark = l[1] as IMarkStyle;
            var es = mark.MarkStyleEx.GetExtraStyle(mark, MarkStyleEx.WhichExtra.Arrows);
            _style = new MarkStyle(es);
            _style.Size1 *= 5;
            _pixel = what == WhatsChanging.Navigation ? 100 : 150;
            createArrows();
        }

        public void Place(IRenderObject renderObject, ScreenVector viewportRect, bool matrixChanged) {
            if (_resolutionDP != _mapControl.ResolutionDegreePerPixel) {
                createArrows();
            }
        }

        void createArrows() {
            _resolutionDP = _mapControl.ResolutionDegreePerPixel;
            // Spacing is turned into degrees at the current zoom: 0.0001 degrees per pixel times
            // 150 pixels gives 0.015 degrees between subdivision points.
            double len = _resolutionDP * _pixel;
            List<Tuple<Coordinate, Coordinate>> arrows = new List<Tuple<Coordinate, Coordinate>>();

            foreach (Segment seg in _segments) {
                arrows.AddRange(seg.SubDivideDegree(len));
            }

            // The result waits in _newVA until the next Render adopts it.
            _newVA = VboGeometries.Polylines.GetVboUniPolygonArrowsFromCoords(arrows, _mapControl.WorldShape);
        }
        /// <summary>
        /// Adopts a pending vertex array by disposing the old one, binding the new one to its
        /// cached shader and clearing the pending slot. Otherwise it only refetches the shader for
        /// the current array. It returns false only when nothing has been built yet.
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
            if (!beta())
                return;

            var shaderParams = new Tuple<string, object>("WorldOffset", _mapControl.WorldShape.Offset);
            _shader.SetUniformVariables(shader_params, shaderParams);

            VboGeometries.Polylines.RenderPolyline(_shader, _vertexArray, _style, 1f, 3f);
        }

        public void Dispose() {
            if (_vertexArray != null) {
                _mapControl.AddDisposable(_vertexArray);
            }
        }

        public OpenTK.Vector3 Size { get; set; }

        public bool Hidden { get; set; }
        public bool RenderLast { get; set; }

        public bool IsMouseOver { get; set; }

        public string Name { get; set; }

        public bool CanInteract(OpenTK.Vector3 _target, Coordinate target, ref List<object> map_object) {
            return false;
        }
    }
}
