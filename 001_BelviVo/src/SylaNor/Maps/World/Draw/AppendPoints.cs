/*
 * Adds points to an editable track, route, drawing or waypoint on the map with the mouse. While
 * nothing is being extended, mouse moves look for an eligible object under the cursor and
 * highlight whichever of its end points is nearer. A mouse-down on that highlight starts appending
 * at that end and draws a rubberband line from it. Later mouse-downs insert the clicked coordinate
 * into the parent object, taking on any point the Magnet snapped to on the last move, then record
 * an undo step and save. The IsActive setter clears this state, and StartFromPlanner skips the
 * pick by appending straight to a tour planner's mark.
 */
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using BelviVo;
using BelviVo.Planning;
using BelviVo.UI;
using BelviVo.UI.Maps;
using SylaNor.Maps.OTK;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SylaNor.Maps.World.Draw
{
    public class AppendPoints : IDrawInMap
    {
        private static int wpcounter;
        private StatusButton _button;
        private DrawManager _manager;

        private string cursor;
        private string _defaultCursor;
        private bool _isActive;
        private ITourPlanner _tourPlanner;

        /// <summary>
        /// End point of _parent picked on the last mouse move; the next qualifying mouse-down turns
        /// it into _appendingObject.
        /// </summary>
        private IMarkEx _appendableObject;
        /// <summary>
        /// Non-null while an append is running; it makes IsPossibleNextPoint fail, so later clicks
        /// add points instead of starting a new append.
        /// </summary>
        private IMarkEx _appendingObject;
        /// <summary>
        /// Object that receives the points; every IsPossibleNextPoint call that gets past its
        /// guards overwrites it, possibly with null.
        /// </summary>
        private IMarkEx _parent;
        /// <summary>
        /// 0 inserts before the first point and int.MaxValue appends after the last.
        /// </summary>
        private int _insertIdx;
        private OpenTK.Graphics.Color4 _col4;
        /// <summary>
        /// Set by Mousemove for one-shot use; ending the append then switches the tool off.
        /// </summary>
        private bool _drawOnce;

        public AppendPoints(StatusButton a, DrawManager b)
        {
            _defaultCursor = "cview_appendpoint";
            KeyForActivation = 'A';
            _manager = b;
            _button = a;
        }

        public string CursorName
        {
            get => cursor;
            // Each change is reported to the manager so the shown cursor follows it.
            private set
            {
                cursor = value;
                _manager.CursorChanged();
            }
        }
        public string UsePointCommandLabel => AppResources.DrawAddPoints;
        public bool CanUsePoint => _appendingObject != null;

        public char KeyForActivation { get; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Switching either way drops any append in progress and detaches the tour planner.
                _appendingObject = _appendableObject = _parent = null;
                _drawOnce = false;
                _isActive = value;
                _tourPlanner = null;

                // The button status is set through the UI application's Invoke, so the setter can
                // be used off the UI thread.
                Eto.Forms.Application.Instance.Invoke(() => _button.Status = _isActive ? StatusButton.eStatus.on : StatusButton.eStatus.off);
            }
        }

        /// <summary>
        /// Starts an append at the end of the planner's mark without the hover-and-click pick,
        /// coloured by the mark's first style colour.
        /// </summary>
        public void StartFromPlanner(ITourPlanner it)
        {
            _tourPlanner = it;
            _appendingObject = it.MarkEx;
            _parent = it.MarkEx;
            _insertIdx = int.MaxValue;
            _col4 = HelperOGL.ToColor4((_parent.Mark as IMarkStyle).Color1);
        }

        private bool FindAppendableObject(List<IMarkEx> objects, Coordinate point)
        {
            // Example: 40 m from the first point and 90 m from the last picks the first point and
            // sets _insertIdx to 0; on a tie the last point wins.
            if (IsPossibleNextPoint(objects))
            {
                IMarkEx first = _parent.FirstPoint();
                IMarkEx last = _parent.LastPoint();

                if (first == null || last == null) return false;

                var cfirst = Calculations.CalcDistanceMeter(point, first.Coordinate());
                var clast = Calculations.CalcDistanceMeter(point, last.Coordinate());

                _appendableObject = cfirst < clast ? first : last;
                _insertIdx = cfirst < clast ? 0 : int.MaxValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fails while an append runs; otherwise picks the first editable route, track or waypoint
        /// that the project manager can select, and sets _parent to it.
        /// </summary>
        public bool IsPossibleNextPoint(List<IMarkEx> objects)
        {
            if (objects == null) return false;
            if (_appendingObject != null) return false;

            _parent = objects.
                Find(o => o.IsEditable() && (o is RouteEx || o is TrackEx || o is WaypointEx) &&
                    ProjectManagerControl.SelectableInPmUi(o, o.Parent()));

            return _parent != null;
        }

        /// <summary>
        /// Replays the move as a mouse-down on the first object's coordinate, so the list must hold
        /// at least one object and the passed point is ignored.
        /// </summary>
        public async Task Mousemove(List<IMarkEx> objects, Rubberband rubberband, Magnet magnet, Coordinate point)
        {
            _drawOnce = true;
            point = objects[0].Coordinate();
            await Mousedown(new CurrentMouseKeysStatus { state = eMouseStatus.mousedown }, point, objects, rubberband, magnet);
        }

        public async Task<bool> Mousedown(CurrentMouseKeysStatus mouse, Coordinate coo, List<IMarkEx> objects, 
            Rubberband rubberband0, Magnet magnet)
        {
            bool haschanged = false;
            bool ispointinserted = false;
            DrawingEntityType newtype = DrawingEntityType.Trackpoint;

            // Round trip planning runs with no rubberband, so every rubberband call below is
            // skipped.
            bool isrouteroundtrip = _tourPlanner is RouteRoundtripControl;
            Rubberband rubberband = isrouteroundtrip ? null : rubberband0;
            if (IsActive)
            {
                if (mouse.state == eMouseStatus.mousemove)
                {
                    if (FindAppendableObject(objects, coo))
                    {
                        CursorName = "cview_appendpoint_white"; // don't change this. alpha has problems in cursor display

                        magnet.ShowHighlight((_appendableObject.Mark as IMarkPoint).Coordinate);
                        
                    }
                    else if (_appendingObject != null)
                    {
                        // Key 27 asks the parent to stop point entry; if AddPoint with a null
                        // point returns false, the append ends and the cursor resets, and the
                        // event counts as handled either way.
                        if (mouse.Key(27))
                        {
                            rubberband?.Hide();

                            if (!(_parent as IMarkWithPointsEx).AddPoint(null, int.MaxValue))
                            {
                                _appendingObject = null;
                                // In one-shot mode, started by Mousemove, finishing the append
                                // also switches the tool off.
                                if (_drawOnce)
                                    IsActive = false;
                                CursorName = _defaultCursor; // don't change this. alpha has problems in cursor display
                            }

                            return true;
                        }


                        // Snap also remembers any point it landed on, and the next mouse-down
                        // copies that point into the new one.
                        var hypo = magnet.Snap(coo, objects);
                        rubberband?.Update(hypo, WhatsChanging.Points);
                        CursorName = _defaultCursor;
                    }
                    else
                        CursorName = _defaultCursor;

                    return false;
                }
                else if (mouse.state == eMouseStatus.mousedown)
                {
                    // First click on a highlighted end: the append starts from that end point.
                    if (IsPossibleNextPoint(objects))
                    {
                        _appendingObject = _appendableObject;
                        _col4 = HelperOGL.ToColor4((_parent.Mark as IMarkStyle).Color1);

                        var point = _appendableObject.Coordinate();
                        rubberband?.Start(_col4, point, point, DrawingEntityType.Trackpoint);

                        return true;
                    }
                    else if (_parent != null)
                    {
                        bool needrubberinit = true;

                        CursorName = "cview_appendpoint_highlight"; // don't change this. alpha has problems in cursor display

                        await DemTools.GetElevationIfZero(coo);

                        // Handed to each AddHistory call; when it runs it points _parent at the
                        // selection's first item and undoes the rubberband, and if it runs before
                        // this method ends, needrubberinit stops the rubberband from restarting.
                        void AddPointCall(Selection s)
                        {
                            _parent = s.MarkExFirstItem;
                            rubberband?.Undo();
                            needrubberinit = false;
                        }

                        if (_parent is TrackEx tr)
                        {
                            var p = new Trackpoint() {Coordinate = coo};

                            magnet.ApplySnappedPoint(p);
                            tr = _parent as TrackEx;
                            QvxApp.UndoManager.AddHistory(tr, WhatsChanging.Points, AddPointCall);
                            tr.InsertPoint(p, _insertIdx);
                            QvxApp.CommandManager.SaveTrackAndUpdate(tr, false, false);
                        }
                        else if (_parent is DrawingEx drawing)
                        {
                            var p = new Trackpoint() {Coordinate = coo};

                            magnet.ApplySnappedPoint(p);

                            QvxApp.UndoManager.AddHistory(_parent, WhatsChanging.Points, AddPointCall);

                            // Only the drawing branch sets haschanged; a true result hides the
                            // rubberband below instead of restarting it.
                            haschanged = (_parent as IMarkWithPointsEx).AddPoint(p, _insertIdx);
                            QvxApp.CommandManager.SaveAndUpdate(_parent);

                            // The next rubberband segment then uses the drawing's style colour and
                            // entity type for new entities.
                            _col4 = HelperOGL.ToColor4((_parent as DrawingEx).NewEntityStyle.Color1);
                            newtype = (_parent as DrawingEx).NewEntityType;
                        }
                        else if (_parent is RouteEx r)
                        {
                            var pr = new RouteWaypoint() {Coordinate = coo};

                            magnet.ApplySnappedPoint(pr);
                            var rt = _parent as RouteEx;

                            QvxApp.UndoManager.AddHistory(rt, WhatsChanging.Points, AddPointCall);
                            // A round trip keeps only the newly clicked point before the route is
                            // recalculated.
                            if (isrouteroundtrip) rt.ClearPoints();
                            rt.InsertRouteWp(pr, _insertIdx, false);

                            await QvxApp.CommandManager.CalculateRouteCmd(rt, _manager.ReportProgress, true);
                        }
                        else if (_parent is WaypointEx)
                        {
                            // Waypoints are not extended: each click makes a separate waypoint in
                            // the parent's category, saves it, shows it on the map and passes it
                            // to the tour planner if one is set.
                            var wp = new Waypoint {Coordinate = coo, IdCat = _parent.Mark.IdCat};

                            magnet.ApplySnappedPoint(wp);

                            await QvxApp.Settings.Gps.StoreLastLocation(wp);

                            var wpx = new WaypointEx(wp, _parent.Viewmodel);
                            await wpx.Save(true);
                            QvxApp.UndoManager.AddHistory(wpx, WhatsChanging.New, null);

                            await QvxApp.CommandManager.UpdateAfterNew(new Selection(wpx), false);

                            QvxApp.MapsManager.ActiveInstance?.ShowInMap(new Selection(wpx), BelviVo.Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);

                            if (_tourPlanner != null)
                                await _tourPlanner.AddPoint(wp, null, null);

                            wp = null;
                            wpx = null;
                        }

                        if (haschanged)
                            rubberband?.Hide();
                        else if (needrubberinit)
                            rubberband?.Start(_col4, coo, coo, newtype);

                        CursorName = _defaultCursor;

                        return true;
                    }

                    return false;
                }

                // Any other mouse state only restores the default cursor.
                CursorName = _defaultCursor;
            }

            return false;
        }
    }
}
