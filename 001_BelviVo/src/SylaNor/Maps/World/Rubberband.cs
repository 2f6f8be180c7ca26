/*
 * Draws a temporary outline as a line strip over the map while the user draws a shape or drags an
 * object. Start stores the color, the end points and the drawing mode, and marks the vertex buffer
 * stale. Render rebuilds the shader and the five-vertex buffer on demand through EnsureBuffers,
 * and Update then rewrites the vertex positions from the pointer. That order matters: Update does
 * nothing until a Render after Start has built the buffer. Update draws a rectangle, a circle, a
 * moved bounding box, or a two-segment line from the start through the pointer to the end.
 * StartMoving picks the end points from the neighbours of a dragged track or route point. Undo
 * goes back to the start point saved by the previous Start.
 */
using kG;
using OpenTK;
using System;
using OpenTK.Graphics;
using LanraVia.Db;
using LanraVia.Geo;
using SylaNor.Maps;
using SylaNor.Maps.OTK;
using System.Collections.Generic;
using System.Linq;
using SylaNor.Maps.World.Shape;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World {
    // der Gummizug
    public class Rubberband : SylaNor.Maps.World.IRenderObject {
        SylaNor.Maps.OTK.VertexBuffer<SylaNor.Maps.OTK.ColouredVertex> _vertexBuffer = null;
        SylaNor.Maps.OTK.VertexArray<SylaNor.Maps.OTK.ColouredVertex> _vertexArray = null;
        SylaNor.Maps.OTK.ShaderProgram _shader = null;
        IMapControlQvx1 _mapControl = null;
        Color4 _color = new Color4();     // die Farbe (Alpha wird vergrößert, wenn weniger als 0.5)
        Coordinate _c0 = null;         // der Startpunkt
        Coordinate _c1 = null;         // der Endpunkt
        bool _isInit = false;
        /// <summary>
        /// When set, this is the bounding box of a dragged drawing entity, and Update draws it
        /// shifted by the pointer movement.
        /// </summary>
        LocationArea _boundingBox = null;

        /// <summary>
        /// Selects which branch of Update computes the vertex positions.
        /// </summary>
        DrawingEntityType _drawMode;

        public Rubberband(IMapControlQvx1 mapControl) {
            _mapControl = mapControl;
        }
        public LanraVia.Geo.Coordinate InitPoint {
            get { return _c0; }
        }
        /// <summary>
        /// These hold the end points of the band that was visible before the last Start; they are
        /// null if the band was hidden then.
        /// </summary>
        LanraVia.Geo.Coordinate _undoC0 = null;
        LanraVia.Geo.Coordinate _undoC1 = null;

        public void Restart(Coordinate coordinate) {
            // Keeps the color and mode and collapses both ends onto the given coordinate.
            Start(_color, coordinate, coordinate, _drawMode);
        }
        public void Undo() {
            // With no saved start point the band is hidden; otherwise it restarts as a zero-length
            // band at the previous start.
            if (_undoC0 == null) {
                Hide();
            } else {
                Start(_color, _undoC0, _undoC0, _drawMode);
            }
        }
        public void Start(Color4 color, Coordinate start, Coordinate end, DrawingEntityType mode = DrawingEntityType.Line) {
            // The old end points are captured before they are overwritten below.
            _undoC0 = this.Hidden ? null : _c0;
            _undoC1 = this.Hidden ? null : _c1;
            // The old vertex array goes to the map control's AddDisposable instead of being
            // disposed here. Clearing the buffer makes EnsureBuffers rebuild it with the new
            // color.
            if (_vertexArray != null) _mapControl.AddDisposable(_vertexArray);
            _vertexBuffer = null;   //Beim nächsten Rendern einen neuen bauen

            _color = color;
            // An alpha of 0.2 is raised to 0.5; an alpha of 0.8 stays.
            if (_color.A < 0.5f)
                _color.A = 0.5f;
            _c0 = start;
            _c1 = end;
            // The Coordinate objects passed in are modified, so the caller's coordinates also end
            // up with altitude 0.
            _c0.Altitude = 0;
            _c1.Altitude = 0;

            _drawMode = mode;
            // Cleared so a plain Start draws a line; StartMoving sets the box again after Start
            // for drawing entities.
            _boundingBox = null;

            Hidden = false;
        }

        //Gib den Markkonstellationen verschieden Eigenschaften
        public void StartMoving(IMarkEx movingObject, bool isNew, Coordinate mouse) {
            IMarkEx _movingObject = movingObject;

            // Null when the mark is not an IMarkPoint.
            Coordinate origin = (_movingObject.Mark as IMarkPoint)?.Coordinate;
            Hidden = false;
            _boundingBox = null;
            try {
                if (_movingObject is WaypointEx || _movingObject is PhotoEx || _movingObject is CalpointEx)  //Punkte
                {
                    Color4 color = HelperOGL.ToColor4((_movingObject.Mark as IMarkStyle).Color1);
                    // A zero-length band at the point; Update then draws from the point to the
                    // pointer.
                    Start(color, origin, origin);
                } else if (_movingObject is TrackpointEx) //Trackpunkt
                  {
                    IMarkWithPointsEx track = (_movingObject as IMarkPointEx).Parent;

                    Color4 color = HelperOGL.ToColor4((track.Mark as IMarkStyle).Color1);

                    // IndexOf gives -1 when the point is not part of the track yet.
                    int index = track.Track.IndexOf(_movingObject.Mark as IMarkPoint);
                    int p0 = 0;           //Index des Vorgängers
                    int p1 = 0;    //Index des Nachfolgers

                    // A new point is treated as the last one: Pos 5 gives index 4, and the band
                    // runs from point 3 to the pointer.
                    if (index == -1 || isNew)      //Trackpunkt noch nicht im Track drin -> der letzte Trackpunkt nach dem Hinzufüngen
                    {
                        index = (_movingObject.Mark as IMarkPoint).Pos - 1;
                        p0 = index - 1;
                        p1 = index;
                    } else {
                        int countPoints = track.Track.CountPoints;
                        // One point uses it for both ends; the first point anchors to point 1 and
                        // the last to the second-to-last. Otherwise both neighbours are used: with
                        // 10 points, index 4 gives point 3 to the pointer to point 5.
                        if (countPoints == 1) {
                            p0 = p1 = 0;
                        } else if (index == 0) {
                            p0 = p1 = 1;
                        } else if (index == (countPoints - 1))  //index gefunden => es gibt mind 1 Punkt
                          {
                            p0 = p1 = countPoints - 2;
                        } else {
                            p0 = index - 1;
                            p1 = index + 1;
                        }
                    }

                    Coordinate c0 = track.Track.GetPoint(p0).Coordinate;
                    Coordinate c1 = track.Track.GetPoint(p1).Coordinate;
                    Start(color, c0, c1);
                } else if (_movingObject is RouteWaypointEx)        //Stationspunkt der Route
                  {
                    RouteEx route = (RouteEx)(_movingObject as IMarkPointEx).Parent;
                    // Only the route's stations are indexed, so the neighbours are the adjacent
                    // stations.
                    List<RouteWaypoint> stations = route.JustStations();

                    Color4 color = HelperOGL.ToColor4((route.Mark as IMarkStyle).Color1);


                    int index = stations.FindIndex(w => w.Equals(_movingObject.Mark));   //index des Markpunktes in parents.Mark
                    int p0 = 0;        //Index des Vorgängers
                    int p1 = 0;    //Index des Nachfolgers

                    if (index == -1)        //Stationspunkt noch nicht im Track drin = der letzte Stationspunkt nach dem Hinzufügen
                    {
                        index = (_movingObject.Mark as RouteWaypoint).Pos - 1;
                        p0 = index - 1;
                        p1 = index;
                    } else {
                        // The same neighbour rule as for track points, applied to the station
                        // list.
                        int countPoints = stations.Count();
                        if (countPoints == 1) {
                            p0 = p1 = 0;
                        } else if (index == 0) {
                            p0 = p1 = 1;
                        } else if (index == (countPoints - 1)) {
                            p0 = p1 = countPoints - 2;
                        } else {
                            p0 = index - 1;
                            p1 = index + 1;
                        }
                    }
                    Coordinate c0 = stations[p0].Coordinate;
                    Coordinate c1 = stations[p1].Coordinate;
                    Start(color, c0, c1);
                } else if (_movingObject is DrawingEntityEx) {
                    Color4 color = HelperOGL.ToColor4((_movingObject.Mark as IMarkStyle).Color1);
                    // The band starts at the pointer, so the pointer offset in Update moves the
                    // entity's segment box.
                    var boundingBox = (_movingObject.Mark as DrawingEntity).Segment.BoundingBox;
                    origin = mouse;
                    Start(color, origin, origin);
                    // Must follow Start, because Start clears _boundingBox.
                    _boundingBox = boundingBox;
                } else {
                    // Any other mark kind hides the band.
                    Hidden = true;
                }        //Nur bei Elementen mit Position verfügbar
            } catch (Exception ex) { }
        }
        //origin: aktuelle Mausposition, _c0: verschiebe bzw. neuer Mittelpunkt der neuen Form, _c1: verschiebe der zweite Koordinate

        public void Update(object position, WhatsChanging change) {
            if (Hidden)
                return;
            try {
                Coordinate origin = position as Coordinate;
                // Until a Render has built the buffer, pointer updates are ignored.
                if (_vertexBuffer != null) {
                    if (_drawMode == DrawingEntityType.Rectangle) {
                        // The corners are built from the start point and the pointer: (lat0,
                        // lonP), (latP, lonP), (latP, lon0). The fifth vertex repeats the first to
                        // close the strip.
                        Coordinate a0 = new Coordinate(_c0.Latitude, origin.Longitude);
                        Coordinate b0 = new Coordinate(origin.Latitude, _c0.Longitude);
                        Vector3 f = WorldShape.GeoToWorld(_c0);
                        Vector3 s = WorldShape.GeoToWorld(a0);
                        Vector3 t = WorldShape.GeoToWorld(origin);
                        Vector3 fo = WorldShape.GeoToWorld(b0);

                        _vertexBuffer.SetPosition(0, f);
                        _vertexBuffer.SetPosition(1, s);
                        _vertexBuffer.SetPosition(2, t);
                        _vertexBuffer.SetPosition(3, fo);
                        _vertexBuffer.SetPosition(4, f);
                    } else if (_drawMode == DrawingEntityType.Circle) {
                        Coordinate p0 = new Coordinate(_c0.Latitude, origin.Longitude);
                        Coordinate p1 = new Coordinate(origin.Latitude, _c0.Longitude);

                        // The returned points are written into consecutive vertex slots starting
                        // at 0.
                        List<Coordinate> circlePoints = Calculations.CalcCirclePoints(p0, p1, 8);
                        for (int i = 0; i < circlePoints.Count; i++) {
                            Vector3 p = WorldShape.GeoToWorld(circlePoints[i]);
                            _vertexBuffer.SetPosition(i, p);
                        }
                    } else if (_boundingBox != null) {
                        // The offset between the pointer and the drag start is added to each
                        // corner, so the box follows the pointer.
                        var translation = origin - _c0;
                        Vector3 nw = WorldShape.GeoToWorld(_boundingBox.Northwest + translation);
                        Vector3 ne = WorldShape.GeoToWorld(_boundingBox.Northeast + translation);
                        Vector3 se = WorldShape.GeoToWorld(_boundingBox.Southeast + translation);
                        Vector3 sw = WorldShape.GeoToWorld(_boundingBox.Southwest + translation);
                        _vertexBuffer.SetPosition(0, nw);
                        _vertexBuffer.SetPosition(1, ne);
                        _vertexBuffer.SetPosition(2, se);
                        _vertexBuffer.SetPosition(3, sw);
                        _vertexBuffer.SetPosition(4, nw);
                    } else {
                        Vector3 f = WorldShape.GeoToWorld(_c0);
                        Vector3 fo = WorldShape.GeoToWorld(_c1);
                        Vector3 s = WorldShape.GeoToWorld(origin);
                        _vertexBuffer.SetPosition(0, f);
                        _vertexBuffer.SetPosition(1, s);
                        _vertexBuffer.SetPosition(2, fo);
                        // Repeating the end point makes the last strip segments zero length, so
                        // the visible shape is start, pointer, end. When start and end are equal,
                        // the two segments overlap.
                        _vertexBuffer.SetPosition(3, fo);
                        _vertexBuffer.SetPosition(4, fo);
                    }

                    // Applies the changed positions to the vertex array used for drawing.
                    _vertexArray.Update(_shader);
                }
            } catch (Exception ex) {
            }
        }

        void EnsureBuffers() {
            if (_shader == null) {
                _shader = new ShaderProgram(new ShaderColor());
            }

            if (_vertexBuffer == null) {
                // The stride of 28 bytes is 3 position floats plus 4 color floats. The color
                // attribute below starts after the 12 position bytes.
                _vertexBuffer = new VertexBuffer<ColouredVertex>(28, 8, 2);

                // Five vertices in the band color, at the origin until Update places them.
                _vertexBuffer.AddVertex(new ColouredVertex(Vector3.Zero, _color));
                _vertexBuffer.AddVertex(new ColouredVertex(Vector3.Zero, _color));
                _vertexBuffer.AddVertex(new ColouredVertex(Vector3.Zero, _color));
                _vertexBuffer.AddVertex(new ColouredVertex(Vector3.Zero, _color));
                _vertexBuffer.AddVertex(new ColouredVertex(Vector3.Zero, _color));

                // A line strip through vertices 0 to 4, so the rectangle and box outlines close on
                // vertex 4.
                ushort[] indices = { 0, 1, 2, 3, 4 };
                _vertexBuffer.SetIndices(indices, OpenTK.Graphics.OpenGL.BeginMode.LineStrip);

                _vertexArray = new VertexArray<ColouredVertex>(_vertexBuffer,
                        new[] { new VertexAttribute(lyn.QeBC(4984), 3, OpenTK.Graphics.OpenGL.VertexAttribPointerType.Float, 28, 0),
                                    new VertexAttribute(lyn.QeBC(5006), 4, OpenTK.Graphics.OpenGL.VertexAttribPointerType.Float, 28, 12),   //Offsets beziehen sich auf gesamte Vertex
                        });
                _vertexArray.Update(_shader);
            }
        }

        public void Render(Matrix4 projection_matrix, Matrix4 view_matrix) {

        }
        public void Render(List<System.Tuple<string, object>> shader_params) {
            if (Hidden == true) return;

            EnsureBuffers();

            _shader.SetUniformVariables(shader_params);
            // Depth testing is off while the band draws, so other geometry cannot hide it; it is
            // switched back on afterwards.
            OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
            _vertexArray.Render();
            OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.DepthTest);
        }

        public void Hide() {
            Hidden = true;
        }

        public bool Hidden { get; set; }
        public bool RenderLast { get; set; }
        public void Dispose() {
            // Only the vertex array is released; the buffer and shader are not touched here.
            if (_vertexArray != null) _vertexArray.Dispose();
        }

        public void Place(IRenderObject renderObject, ScreenVector state, bool value) {
        }

        public int GetOrder() {
            return 0;
        }

        public bool CanInteract(OpenTK.Vector3 screenPosition, Coordinate coordinate, ref List<object> found) {
            return false;
        }

        public bool IsMouseOver { get; set; }

        public void SetRenderLoopFlags(eRenderLoopFlags flags) {
        }

        public OpenTK.Vector3 Location { get; set; }
        public OpenTK.Vector4 Rotation { get; set; }
        public OpenTK.Vector3 Size { get; set; }


        public bool IsChanging { get; set; }

        public bool Selected { get; set; }

        public string Key { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Supplies the geographic-to-world conversion used by Update; the getter is internal.
        /// </summary>
        public IWorldShape WorldShape { internal get; set; }
    }
}
