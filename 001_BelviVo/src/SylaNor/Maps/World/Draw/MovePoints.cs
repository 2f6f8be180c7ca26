/*
 * Lets the user drag editable point marks (route waypoints, trackpoints, calibration points,
 * waypoints, drawings, photos) to new map positions, and resize a world's dashboard by dragging.
 * Mouse events reach Mousedown, and Mousemove forwards to it as a Drag. Hovering highlights the
 * first candidate found by IsPossibleNextPoint, and a Drag picks that candidate up on the
 * rubberband. Hovers during a move snap and track the target, and the next Drag drops it: undo
 * history is recorded where the type supports it, the move is applied, and saving or recalculation
 * follows. The move state lives in _movableObject, _movingObject, _newCoordinate and _drawOnce,
 * and every IsActive assignment clears all four.
 */
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Maps;
using LanraVia.Localization;
using System.Collections.Generic;
using BelviVo.UI;
using System.Threading.Tasks;
using System;
using BelviVo;
using Eto.Forms;
using SylaNor.Maps.Dashboard;
using OpenTK;
using BelviVo.UI.Maps;

namespace SylaNor.Maps.World.Draw
    {
    #region Moves MARKs and waypoints
    public class MovePoints : IDrawInMap
        {
        StatusButton _button;
        DrawManager _manager;
        string _defaultCursor;

        string cursor;
        public string CursorName
            {
            get
                {
                return cursor;
                }
            private set
                {
                // The manager is notified on every assignment, even when the cursor name does not
                // change.
                cursor = value;
                _manager.CursorChanged();
                }
            }


        public MovePoints(StatusButton a, DrawManager b)
            {
            _defaultCursor = AppResources.CrossCursor;
            // 'M' is the key that activates this tool.
            KeyForActivation = 'M';
            _manager = b;
            _button = a;
            }

        #region IDrawIn

        public string UsePointCommandLabel => AppResources.DrawMove;
        public bool CanUsePoint { get; }
        public char KeyForActivation { get; }

        bool _isActive;

        public bool IsActive
            {
            get
                {
                return _isActive;
                }
            // Switching either on or off drops any pending move without applying it. The button
            // status is set through Application.Instance.Invoke so it changes on the UI thread.
            set
                {
                _movingObject = null;
                _movableObject = null;
                _drawOnce = false;
                _isActive = value;
                Application.Instance.Invoke(() => _button.Status = _isActive ? StatusButton.eStatus.Editing : StatusButton.eStatus.Normal);
                }
            }

        /// <summary>
        /// Check whether this object is movable, possible.
        /// Editable, has coordinates and belongs to the same project as its parent
        /// </summary>
        /// <param name="objs"></param>
        /// <returns></returns>
        public bool IsPossibleNextPoint(List<IMarkEx> objs)
            {
            // A null or empty list never yields a candidate.
            if (objs == null || objs.Count == 0)
                return false;

            // While a move is in progress no new candidate is searched and _movableObject keeps
            // its last value, so the Hover and Drag branches fall through to the in-progress
            // handling.
            if (_movingObject != null)
                return false;

            // && binds tighter than ||, so any IWorld qualifies unconditionally. Other objects
            // qualify only if they are editable, mark a point and are selectable together with
            // their parent. Find takes the first match in list order and returns null if there is
            // none.
            _movableObject = objs.Find(o =>
                o.IsEditable()
                && o.Mark is IMarkPoint && ProjectManagerControl.SelectableInPmUi(o, o.Parent())
                || o is IWorld
                );

            return _movableObject != null;
            }


        IMarkEx _movingObject;
        IMarkEx _movableObject;

        /// <summary>
        /// Reports a geometry change for the moved object; it is run on the UI thread after a
        /// simple point is dropped.
        /// </summary>
        private async Task UpdateAfter()
            {
            await QvxApp.CommandManager.UpdateAfterChange(new Selection(_movingObject), null, WhatsChanging.Geometry);
            }

        /// <summary>
        /// The snapped drop target. It stays null from the start of a move until the first hover,
        /// and a drop while it is null ends the move without changing anything.
        /// </summary>
        Coordinate _newCoordinate;

        /// <summary>
        /// REsponse to user pointing to a mark or a point,
        /// changing _movingMark,_newCoordinate
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="rubberband"></param>
        /// <param name="magnet"></param>
        /// <param name="coo"></param>
        async public Task Mousemove(
            List<IMarkEx> objects,
            Rubberband rubberband,
            Magnet magnet,
            Coordinate coo)
            {
            // Marks this sequence as started by a mouse move, so dropping or escaping it
            // deactivates the tool. The event is then handled as a Drag click.
            _drawOnce = true;

            await Mousedown(
                new CurrentMouseKeysStatus { state = eMouseStatus.Drag },
                coo,
                objects,
                rubberband,
                magnet);
            }

        private bool _drawOnce;

        /// <summary>
        /// REsponse to user pointing to a mark or a point,
        /// changing _movingMark,_newCoordinate
        /// </summary>
        /// <param name="mouse"></param>
        /// <param name="coo"></param>
        /// <param name="objects"></param>
        /// <param name="rubberband"></param>
        /// <param name="magnet"></param>
        async public Task<bool> Mousedown(
                CurrentMouseKeysStatus mouse,
                Coordinate coo,
                List<IMarkEx> objects,
                Rubberband rubberband,
                Magnet magnet)
            {
            // Returns true when the event was consumed; an inactive tool consumes nothing.
            if (IsActive)
                {
                if (mouse.state == eMouseStatus.Hover)
                    {
                    if (IsPossibleNextPoint(objects))
                        {
                        CursorName = AppResources.FindCursor;

                        // A world is highlighted at the cursor, and a point at its own coordinate.
                        // The cast holds because a non-world candidate passed the IMarkPoint test.
                        var coord = _movableObject is IWorld
                            ? coo
                            : (_movableObject.Mark as IMarkPoint).Coordinate
                            ;

                        magnet.ShowHighlight(coord);

                        return false;
                        }

                    if (_movingObject != null)
                        {
                        // Escape abandons the move; nothing was changed yet, so nothing needs
                        // undoing.
                        if (mouse.Key(27))       //escape
                            {
                            _movingObject = null;
                            rubberband?.Hide();
                            if (_drawOnce)
                                IsActive = false;
                            }
                        else
                            {
                            // Each hover re-snaps, so the value used at the drop is the one from
                            // the last hover.
                            _newCoordinate = magnet.Snap(
                                    coo,
                                    objects);

                            rubberband?.Update(
                                _newCoordinate,
                                WhatsChanging.Geometry   //force redraw
                                );
                            }

                        return true;
                        }

                    // Hover over nothing movable with no move in progress restores the default
                    // cursor.
                    CursorName = _defaultCursor;
                    }
                else if (mouse.state == eMouseStatus.Dragging)
                    {
                    // A drag only resizes when the candidate is a world. The dashboard is resized
                    // by the mouse delta and a render is requested. The same panel is then passed
                    // to ChainPanel on both the map and navigation dashboard settings. Other
                    // candidates fall through and the method returns false.
                    if (IsPossibleNextPoint(objects) && _movableObject is IWorld)
                            {
                            var dash = (_movableObject as IWorld).GetDashboard();
                            dash.Resize(mouse.Dx, mouse.Dy);
                            mouse.PutPrev();
                            QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
                            QvxApp.Settings.Maps.MapDashbord.ChainPanel(dash);
                            QvxApp.Settings.Maps.NaviDashbord.ChainPanel(dash);

                            return true;
                            }

                    }
                else if (mouse.state == eMouseStatus.Drag)
                    {
                    //show it as drag
                    if (IsPossibleNextPoint(objects))
                        {
                        // The candidate becomes the moving object. Because IsPossibleNextPoint
                        // returns false from now on, the next Drag reaches the drop branch.
                        _movingObject = _movableObject;
                        // Clears a target left over from a previous move so it cannot be applied
                        // to this one.
                        _newCoordinate = null;
                        rubberband.StartMoving(
                            _movingObject,
                            false,
                            coo);

                        CursorName = _defaultCursor;

                        return true;
                        }

                    if (_movingObject == null)
                        {
                        // A Drag with no candidate and no move in progress is not consumed.
                        return false;
                        }
                    else
                        {
                        //user has drop it
                        //	remove dragged,copied mark
                        //draw clean mark

                        //get parent BEFORE move, because the object itself is also moved!
                        //move the object

                        //move the object with all dependencies
                        if (_newCoordinate != null)
                            {
                            CursorName = AppResources.RecalculateCursor;

                            //for single objects, just move it
                            //for dependent objects, move it and update the rest

                            if (_movingObject is RouteWaypointEx)
                                {
                                // The route is recorded in undo history as a whole. The waypoint
                                // is placed exactly at the target, and the whole route is
                                // recalculated with progress reported through the manager.
                                var parent = (_movingObject as IMarkPointEx).Parent;

                                //copy it
                                QvxApp.UndoManager.AddHistory(parent, WhatsChanging.Geometry, null);

                                //move it
                                (_movingObject.Mark as IMarkPoint).Move(_newCoordinate);
                                await QvxApp.CommandManager.CalculateRouteCmd(
                                    parent,
                                    _manager.ReportProgress, 
                                    true);
                                }
                            else if (_movingObject is TrackpointEx)
                                {
                                // The trackpoint is placed exactly at the target, and its track is
                                // flagged for recalculation. The point is saved first and the
                                // track afterwards.
                                var parent = (_movingObject as IMarkPointEx).Parent;

                                //copy it
                                QvxApp.UndoManager.AddHistory(parent, WhatsChanging.Geometry, null);

                                //move it
                                (_movingObject.Mark as IMarkPoint).Move(_newCoordinate);
                                ((IMarkEx)parent).NeedRecalc = true;
                                await _movingObject.Save(true);

                                QvxApp.CommandManager.SaveTrackAndUpdate(parent, true);
                                }
                            else if (_movingObject is CalpointEx)
                                {
                                // The geographic target is converted to world and then to map XY
                                // through the rubberband's shape, because calibration points are
                                // stored in map coordinates. No undo history is recorded here, and
                                // the calibration update runs on the UI thread.
                                var cp = _movingObject as CalpointEx;
                                var world = rubberband.WorldShape.GeoToWorld(_newCoordinate);
                                var xy = rubberband.WorldShape.WorldToXY(world);
                                cp.PointMoved(xy);
                                await Application.Instance.Invoke<Task>(async () =>
                                {
                                await QvxApp.CommandManager.UpdateAfterChange(new Selection(cp.ParentMap), null, WhatsChanging.Calibration);
                                });
                                }
                            else if (_movingObject is WaypointEx ||
                                     _movingObject is DrawingEntityEx ||
                                     _movingObject is PhotoEx)
                                {
                                // These marks shift by the drag offset instead of jumping to the
                                // target. For example, if InitPoint is 10,20 and the snapped
                                // target is 12,25, the coordinate moves by 2,5, so whatever offset
                                // the grab had from the mark is kept.
                                QvxApp.UndoManager.AddHistory(_movingObject, WhatsChanging.Geometry, null);

                                //waypoint is a simple point
                                (_movingObject.Mark as IMarkPoint).Coordinate += _newCoordinate - rubberband.InitPoint;

                                await _movingObject.Save(true);

                                await Application.Instance.Invoke<Task>(UpdateAfter);
                                }
                            }

                        // Cleanup runs whether or not a target was set, so the tool never stays in
                        // moving state after a drop.
                        CursorName = _defaultCursor;
                        _movingObject = null;
                        rubberband?.Hide();
                        if (_drawOnce)
                            IsActive = false;
                        }

                    // Any Drag that reaches here counts as handled, including a drop that changed
                    // nothing.
                    return true;
                    }
                else
                    {
                    // Other mouse states only reset the cursor and are not consumed.
                    CursorName = _defaultCursor;
                    }
                }

            return false;
            }

        #endregion
        }

    #endregion

    }
