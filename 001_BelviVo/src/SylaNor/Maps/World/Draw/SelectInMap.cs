/*
 * Lets the user draw a rectangle on the map with two clicks, then either passes the resulting area
 * to a callback or selects the points inside it. The first mouse-down stores a corner in _c1 and
 * starts a rubberband rectangle, mouse moves stretch it, and the second mouse-down builds a
 * LocationArea from both corners. With no callback, it searches visible, selectable tracks, then
 * routes, then waypoints, and stops at the first kind that yields points. The selected points are
 * reported on the UI thread. Setting IsActive clears any pending corner and shows the new state on
 * the status button, if one was given.
 */
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviVo;
using Eto.Forms;
using LanraVia.Localization;
using BelviVo.UI.Maps;
using BelviVo.UI;
using SylaNor.Maps.World.Draw;

namespace SylaNor.Maps.World.Draw
{
    /// <summary>
    /// Methods to interact with ROUTES-X. Which means: you can select data
    /// </summary>
    public class SelectInMap : IDrawInMap
    {
        Selection _trackex;
        StatusButton _button;

        /// <summary>
        /// First corner, held between the two clicks; null means no rectangle is in progress.
        /// </summary>
        Coordinate _c1;

        Color4 _color = Color4.Black;
        /// <summary>
        /// When set, a finished rectangle, or null on cancel, goes here instead of selecting marks,
        /// and the tool then deactivates itself.
        /// </summary>
        private Action<LocationArea> _afterselectAction = null;
        /// <summary>
        /// Select point only in area or enable after select action
        /// </summary>
        public SelectInMap(StatusButton a)
        {
            // In this mode the tool starts inactive, so it only reacts once IsActive is set from
            // outside; the button then mirrors that state.
            KeyForActivation = 'S';
            _button = a;
        }
        private bool _isActive;

        public SelectInMap(Action<LocationArea> a)
        {
            KeyForActivation = 'S';
            _afterselectAction = a;
            // Activates at once through the property, which also clears _c1, so the first click
            // starts a new rectangle.
            IsActive = true;
        }

        /// <summary>
        /// Both this and UsePointCommandLabel return the full name of the declaring type.
        /// </summary>
        public string CursorName { get { return MethodBase.GetCurrentMethod().DeclaringType.FullName; } }

        public string UsePointCommandLabel { get { return MethodBase.GetCurrentMethod().DeclaringType.FullName; } }

        public bool CanUsePoint { get; }

        public char KeyForActivation { get; }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                if (value == false)
                {
                    _isActive = false;
                }
                else if (value == true)
                {
                    _isActive = true;
                }

                // Every assignment, even of the current value, discards a half-drawn rectangle.
                _c1 = null;
                if (_button != null)
                {
                    _button.Status = (_isActive ?
                    StatusButton.eStatus.Active :
                    StatusButton.eStatus.Normal);
                }
            }
        }

        /// <summary>
        /// Select in a map an area for selecting mapmarks
        /// </summary>
        public async Task<bool> Mousedown(CurrentMouseKeysStatus mouse, Coordinate coo, List<IMarkEx> ms, Rubberband rubberband, Magnet magnet)
        {
            if (IsActive == false)
                return false;

            // Key 27 cancels only in callback mode: the callback gets null and the rubberband is
            // hidden. Without a callback the key does nothing and the method returns false.
            if (mouse.Key(27))
            {
                if (_afterselectAction != null)
                {
                    _afterselectAction(null);
                    IsActive = false;
                    rubberband.Hidden = true;
                }
            }
            else
            {
                // Moves only stretch the rubberband and fall through to return false; only
                // mouse-down reports the event as handled.
                if (mouse.state == eMouseStatus.Move)
                {
                    rubberband.Update(coo, WhatsChanging.Moving);
                }

                if (mouse.state == eMouseStatus.MouseDown)
                {
                    // Click order, for example: the first click at A starts a zero-size rectangle
                    // A–A, and the second click at B closes it as A–B.
                    if (_c1 == null)
                    {
                        _c1 = coo;
                        rubberband.Start(_color, coo, coo, DrawingEntityType.Rectangle);
                    }
                    else
                    {
                        // The two corners, in click order, become the area's coordinate list.
                        CoordinateList cl = new CoordinateList();
                        cl.Add(_c1);
                        cl.Add(coo);
                        LocationArea area = new LocationArea(cl);

                        if (_afterselectAction != null)
                        {
                            _afterselectAction(area);
                            IsActive = false;
                        }
                        else
                        {
                            // isfound gates the later regions, so at most one kind of data is
                            // selected. Tracks win over routes, and routes win over waypoints.
                            bool isfound = false;

                            #region tracks
                            if (isfound == false)
                            {
                                // Only the first visible, selectable track whose bounding box
                                // meets the area is examined. If none of its points fall inside,
                                // the routes are tried next, even if a later track would have
                                // matched.
                                var tr = QvxApp.MapsManager.Active._mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Track).Where(t => ProjectManagerControl.SelectableInPmUi(t)).Where(t => t.BoundingBox.IsIntersecting(area)).Where(t => t.Hidden == false).FirstOrDefault();
                                if (tr != null)
                                {

                                    var trs = tr.Track.GetPointsInArea(area).Select(t => new TrackpointEx( t as Trackpoint,tr as TrackEx));
                                    // Count() runs the lazy query, and AddRange below runs it
                                    // again.
                                    isfound = trs.Count() > 0;
                                    if (isfound)
                                    {
                                        var sel = new Selection();
                                        sel.AddRange(trs);
                                        // Invoke runs the message box and the selection update on
                                        // the UI thread, because this async handler may run
                                        // elsewhere.
                                        Application.Instance.Invoke(() =>
                                        {
                                            Helper.ShowMessageBox(string.Format(AppResources.SelectedPointsFrom, sel.ToString(), tr.Mark.Name));
                                            QvxApp.CommandManager.UpdateAfterSelectionChanged(sel, null, SelectionCreator.Map);
                                        });
                                    }
                                }
                            }
                            #endregion

                            #region routes
                            if (isfound == false)
                            {
                                var rt = QvxApp.MapsManager.Active._mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Route).Where(r => ProjectManagerControl.SelectableInPmUi(r)).Where(r => r.BoundingBox.IsIntersecting(area)).Where(t => t.Hidden == false).FirstOrDefault();
                                if (rt != null)
                                {
                                    // Each route waypoint is tested one by one with IsPointIn,
                                    // while the track points come from GetPointsInArea.
                                    var rws = (rt as RouteEx).RWPs.Where(r => area.IsPointIn(r.Coordinate)).Select(r => new RouteWaypointEx(r, rt as RouteEx));
                                    isfound = rws.Count() > 0;
                                    if (isfound)
                                    {
                                        var sel = new Selection();
                                        sel.AddRange(rws);
                                        Application.Instance.Invoke(() =>
                                        {
                                            Helper.ShowMessageBox(string.Format(AppResources.SelectedPointsFrom, sel.ToString(), rt.Mark.Name));
                                            QvxApp.CommandManager.UpdateAfterSelectionChanged(sel, null, SelectionCreator.Map);
                                        });
                                    }
                                }
                            }
                            #endregion

                            #region waypoints
                            if (isfound == false)
                            {
                                // Waypoints skip the selectable and bounding-box filters. All
                                // visible waypoints whose coordinate lies in the area are selected
                                // together, not just the first.
                                var wp = QvxApp.MapsManager.Active._mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Waypoint).Where(w => !w.Hidden && area.IsPointIn(w.Mark.Coordinate()));
                                if (wp.Count() > 0)
                                {
                                    isfound = true;
                                    Selection sel = new Selection(wp);
                                    Application.Instance.Invoke(() =>
                                    {
                                        Helper.ShowMessageBox(string.Format(AppResources.SelectedPoints, sel.ToString()));
                                        QvxApp.CommandManager.UpdateAfterSelectionChanged(sel, null, SelectionCreator.Map);
                                    });
                                }
                            }
                            #endregion
                        }

                        // Both modes end here. In callback mode the IsActive assignment above has
                        // already cleared _c1.
                        rubberband.Hidden = true;
                        _c1 = null;
                    }
                    // While active, every mouse-down counts as handled, whether or not anything
                    // was selected.
                    return true;
                }
            }

            return false;
        }

       /// <summary>
       /// Always false, so this tool never accepts a next point.
       /// </summary>
       public bool IsPossibleNextPoint(List<IMarkEx> a)
        {
            return false;
        }

        /// <summary>
        /// Left empty; rubberband movement is handled in Mousedown through the Move state.
        /// </summary>
        public async Task Mousemove(List<IMarkEx> ms,Rubberband rubberband, Magnet magnet,Coordinate coo)
        {
        }
    }
}
