/*
 * Runs GPS navigation toward a destination and feeds the map dashboard with either a compass arrow
 * or turn-by-turn instructions. A destination enters through Calculate, which wraps it in a route
 * starting at the current fix and either computes it, activates it, or opens a route dialog first.
 * If there is no fix yet, StartStop parks it in the pending field until NewCalcPendingNavi is
 * called. Once OnInfoSelected activates a route, each NewLocation call moves it along, refreshes
 * the dashboard, and may auto-recalculate or auto-zoom. StopNavigationAndMaps asks the user, then
 * clears every piece of navigation state.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi;
using BelviVo.Native;
using BelviVo.UI;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using BelviVo.UI.Icons;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SylaNor.Maps.World;
using SylaNor.Maps.Dashboard;

namespace BelviVo.Gps
{
    // NaviManager handles location for both states: navigation on or off
    // -> outputs in dashboard: directional arrow on the compass OR detailed navi instruction
    public class NaviManager
    {
        /// <summary>
        /// The mark the user chose to navigate to. It is hidden on the map while its generated
        /// route is shown, and shown again on stop.
        /// </summary>
        IMarkEx _originalDest = null;
        /// <summary>
        /// A destination waiting for a GPS fix. Setting it alone makes IsNavigating true and puts
        /// the button into Preparing.
        /// </summary>
        IMarkEx _pendingDest = null;
        /// <summary>
        /// Reverse route built once per navigation by Calculate, reused by GoBack while navigation
        /// is on.
        /// </summary>
        RouteEx _gobackRoute = null;
        RouteEx _active = null;
        /// <summary>
        /// Last lost-route state shown, so vibration and the button update fire only when that
        /// state changes.
        /// </summary>
        bool _lostRoute;
        int _lastDistMeter;
        /// <summary>
        /// Guards CalcRecalcRoute so an auto and a manual recalculation cannot overlap.
        /// </summary>
        bool _busyRecalc;

        MyLocationManager _locationManager { get; set; }

        MapWindowDashboard _dashboard => _locationManager.Dashboard;
        Coordinate _location => _locationManager.Location;

        public bool IsNavigating => _active != null || _pendingDest != null;
        /// <summary>
        /// One-shot timer that restores the zoom saved in _alt.
        /// </summary>
        Timer autozoomResetTimer;
        /// <summary>
        /// Map altitude saved before auto-zoom. Zero means auto-zoom is not active.
        /// </summary>
        float _alt;

        internal bool IsInAutoZoom => _alt > 0;

        public NaviManager(MyLocationManager a)
        {
            _active = null;
            _locationManager = a;
        }

        /// <summary>
        /// Offers to stop only after the active route reports arrival. StopNavigationAndMaps still
        /// asks for confirmation.
        /// </summary>
        internal void cleanup()
        {
            if (_active == null) return;
            if (!_active.Navi.Status.Arrived) return;
            StopNavigationAndMaps();
        }

        /// <summary>
        /// Turns the navigation instruction panel on or off. Hides the whole dashboard when neither
        /// it nor the GPS display is visible, and registers the instruction click handler.
        /// </summary>
        void ShowArrow(bool v)
        {
            _dashboard.ShowNaviInstructions = v;
            _dashboard.Hidden = !_dashboard.ShowGpsCurrent && !_dashboard.ShowNaviInstructions;
            _dashboard.SetParameter(DashElement.NaviInstructions, new DashPopupDelegate(OnDashClick_NaviInstructions));

            QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
        }

        /// <summary>
        /// Builds the dashboard context menu. While navigating it holds six entries: separators,
        /// details, recalc, go back and stop. Details, recalc and go back are enabled only once a
        /// route is active.
        /// </summary>
        public void OnDashClick_NaviInstructions(object a)
        {
            var z = new ContextMenuEx();
            if (_active != null || _pendingDest != null)
            {
                var f1 = new ButtonMenuItem(CmdStop_Execute) { Text = AppResources.NaviStop };
                var f2 = new ButtonMenuItem(MenuItemRecalc_Click) { Text =AppResources.NaviRecalc, Enabled = _active != null };
                var f3 = new ButtonMenuItem(CmdBack_Execute) { Text = AppResources.NaviGoBack, Enabled = _active != null };
                var f4 = new ButtonMenuItem(OpenDetails_Click) { Text = AppResources.Properties + "...", Image = IconFactory.GetToolbarIcon("oeroute", 0), Enabled = _active != null };
                z.Items.Add(new SeparatorMenuItem());
                z.Items.Add(f4);
                z.Items.Add(f2);
                z.Items.Add(f3);
                z.Items.Add(new SeparatorMenuItem());
                z.Items.Add(f1);
            }
            else
            {
                // The non-navigating branch adds exactly one item, so the Count check below runs
                // that goto command right away instead of showing a menu.
                if (QvxApp.CommandManager.Selection.CanNavigate)
                    z.Items.Add(_locationManager.GotoSelectionCommand.CreateMenuItem());
                else
                    z.Items.Add(_locationManager.GotoCursorCommand.CreateMenuItem());
            }
            if (z.Items.Count == 1)
                z.Items.First().Command.Execute(null);
            else
                z.Show();
        }

        /// <summary>
        /// Pending destination or a lost route shows Preparing, which wins over Active. Only when
        /// neither applies and no route is active does the button return to Normal. The update is
        /// marshalled to the UI thread.
        /// </summary>
        void UpdateNaviButton()
        {
            Application.Instance.Invoke(() =>
            {
                if (_pendingDest != null || _lostRoute)
                {
                    _locationManager.StartNaviCommand.Button.Status = StatusButton.eStatus.Preparing;
                }
                else if (_active != null)
                {
                    _locationManager.StartNaviCommand.Button.Status = StatusButton.eStatus.Active;
                }
                else
                {
                    _locationManager.StartNaviCommand.Button.Status = StatusButton.eStatus.Normal;
                }
            });
        }

        internal bool StopNavigationAndMaps(string moreInfo = "")
        {
            // Prefers the active route, then the pending destination, for the confirmation text.
            var mark = _active != null ? _active : _pendingDest;
            var title = AppResources.NaviStop;
            if (!Helper.AskYesNo(title + ": " + mark.Mark.Name + moreInfo, title)) 
                return false;

            if (_originalDest != null)
            {
                _originalDest.Hidden = false;
                QvxApp.MapsManager.Active._mapControlQvm3.UpdateMark(_originalDest, WhatsChanging.Hidden);
                _originalDest = null;
            }
            // A pending destination is the user's own mark and is kept. Only a generated route is
            // deleted.
            if (!DbExtensions.IsSame(mark, _pendingDest))
            {
                Delete.EditX(mark, DeleteMode.Silent);
            }
            ShowArrow(false);
            _active = null;
            _pendingDest = null;
            _gobackRoute = null;
            UpdateNaviButton();
            QvxApp.Settings.Navi.ActiveRouteUid = "";
            // Passes no navi status, so the compass falls back to a plain arrow.
            _dashboard.SetParameter(DashElement.Compass, _locationManager.Location, null, _dashboard.Parent.ViewDirection);
            return true;
        }

        /// <summary>
        /// Asks the active route for a recalculation variant and runs it through Calculate. Calls
        /// made while one is running return immediately.
        /// </summary>
        async Task CalcRecalcRoute(bool auto_recalc = false)
        {
            if (_busyRecalc) return;
            _busyRecalc = true;
            var routeex = _active.GetRecalcRoute(null);
            await Calculate(routeex, auto_recalc);
            _busyRecalc = false;
        }

        async void MenuItemRecalc_Click(object sender, EventArgs e)
        {
            await CalcRecalcRoute();
        }

        /// <summary>
        /// Prefers the reverse route saved by Calculate. Otherwise it builds a back route from the
        /// track log with the current navi profile settings. Back routes carry the BackTour flag,
        /// so going back from one is refused.
        /// </summary>
        void GoBack()
        {
            if (_active.Navi.Status.IsBusy) return;
            if (_active.Mark.Flags.IsFlagSet(QueryFlags.BackTour))
            {
                Helper.ShowMessageBox(AppResources.NaviBackAlready);
                return;
            }
            RouteEx route = null;
            if (IsNavigating && _gobackRoute != null)
                route = _gobackRoute;
            else if (_locationManager.TrackLog != null)
            {
                route = new RouteEx(_locationManager.TrackLog.Mark, _locationManager.TrackLog.Viewmodel, QvxApp.Settings.Navi.ProfileFlags, (int)QvxApp.Settings.Navi.ProfileMoreOptions, QvxApp.Settings.Navi.RouterDb, QvxApp.Settings.Navi.Truck).GetBackRoute(true);
                route.Destination = AppResources.NaviTrackBack;
            }
            if (route == null)
                return;
            // For example, with the route's last waypoint 80 m from the current position, the user
            // is told they are still at the start and nothing is calculated.
            if (route.RWPs.Count == 0 || Calculations.CalcDistanceMeter(route.RWPs[route.RWPs.Count - 1].Coordinate, _location) < 100)
            {
                Helper.ShowMessageBox(AppResources.NaviBackStillAtStart);
                return;
            }
            route.Mark.Flags |= QueryFlags.BackTour;
            Calculate(route);
        }


        private void OpenDetails_Click(object sender, EventArgs e)
        {
            Info(_active, "m+x-route-info", typeof(RoadbookControl), false);
        }

        /// <summary>
        /// Activates a route. It deletes the previous generated route if it is a different one,
        /// hides the original destination mark and adds the new route to the map. It then feeds the
        /// current fix in right away so the dashboard is filled before the next NewLocation. The
        /// route's UID is stored in settings.
        /// </summary>
        internal async void OnInfoSelected(RouteEx active)
        {
            if (_active != null && !_active.IsSame(active))
            {
                await Delete.EditX(_active, DeleteMode.Silent);
            }

            if (_originalDest != null)
            {
                _originalDest.Hidden = true;
                QvxApp.MapsManager.Active._mapControlQvm3.UpdateMark(_originalDest, WhatsChanging.Hidden);
            }
            _active = active;
            await QvxApp.MapsManager.Active._mapControlQvm3.AddMark(_active);
            ShowArrow(true);
            if (_location != null)
            {
                var status = _active.Navi.ProcessNewLocation(_location);
                ShowNaviDashboard(status);
            }
            UpdateNaviButton();
            QvxApp.Settings.Navi.ActiveRouteUid = UID.Create(_active).ToStringRelativePath(QvxApp.DatabaseFactory);
        }

        /// <summary>
        /// Opens the route info dialog. Confirming in it activates the selected route, and closes
        /// the dialog too when closeonsuccess is set.
        /// </summary>
        void Info(RouteEx routeex, string infomessage, Type selectedtab, bool closeonsuccess)
        {
            Action<Selection> action = (s) =>
            {
                OnInfoSelected(s.MarkExFirstItem as RouteEx);
                if (closeonsuccess)
                    QvxApp.XplorerManager.InfoDialogs.CloseMarkInfos(s.MarkExFirstItem);
            };
            QvxApp.XplorerManager.InfoDialogs.ShowRouteInfo(routeex, action, infomessage, selectedtab, null).ShowModalAsync();
        }

        void CmdStop_Execute(object sender, EventArgs e)
        {
            StopNavigationAndMaps();
        }

        void CmdBack_Execute(object sender, EventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Records the destination as pending, starts GPS and shows a waiting-for-fix message with
        /// the destination name.
        /// </summary>
        public void StartStop(IMarkEx dest)
        {
            _pendingDest = dest;
            _locationManager.StartGpsCommand();
            _dashboard.SetParameter(DashElement.NaviInstructions, AppResources.NaviWaitingFix + "\r\n" + dest?.Mark.Name);
            UpdateNaviButton();
            ShowArrow(true);
        }

        /// <summary>
        /// Meant to run once a fix arrives. It calculates the parked destination automatically
        /// without a dialog.
        /// </summary>
        public async Task NewCalcPendingNavi()
        {
            if (_pendingDest != null)
            {
                await Calculate(_pendingDest, true);
                UpdateNaviButton();
            }
        }

        /// <summary>
        /// Turns a destination into an active navigation route. Any exception is caught and the
        /// call just ends.
        /// </summary>
        public async Task Calculate(IMarkEx dest, bool auto_calculate = false)
        {
            try
            {
                _pendingDest = null;
                RouteEx routeex;

                // A mark already flagged as a navi route is used as-is. Anything else is cloned or
                // wrapped in a new route so the user's mark is never modified.
                if (dest.Mark.Flags.IsFlagSet(QueryFlags.NaviRoute))
                {
                    _originalDest = null;
                    routeex = dest as RouteEx;
                }
                else
                {
                    // Keeps the first destination across recalculations, so stop can restore it
                    // later.
                    if (_originalDest == null)
                        _originalDest = dest;
                    routeex = dest is RouteEx ? (dest as RouteEx).Clone as RouteEx : new RouteEx(dest.Mark, dest.Viewmodel, QvxApp.Settings.Navi.ProfileFlags, (int)QvxApp.Settings.Navi.ProfileMoreOptions, QvxApp.Settings.Navi.RouterDb, QvxApp.Settings.Navi.Truck);
                }
                if (routeex.PointsCount == 0)
                {
                    Helper.ShowMessageBox("(181552)" + AppResources.MessNoPointsNav);
                    return;
                }
                // Without a fix, the destination is parked in _pendingDest and the method leaves.
                if (!_locationManager.HasLocation)
                {
                    StartStop(dest);
                    return;
                }    
                var sp = new RouteWaypoint() { Name = "(118370)", Coordinate = _locationManager.Location, Datetime = DateTime.UtcNow, Visible = true };

                // The current position is inserted as the first waypoint after
                // ModifyStartIfAlreadyHalfway has adjusted the route.
                routeex.ModifyStartIfAlreadyHalfway(dest, _locationManager.Location, Network.IsNetworkAvailable());
                routeex.RWPs.Insert(0, sp);
                routeex.SetStartInstruction();
                // Built only once per navigation, so later recalculations keep the reverse of the
                // first route.
                if (_gobackRoute == null)
                {
                    _gobackRoute = routeex.CloneReverted();
                    _gobackRoute.RWPs.RemoveAt(0);
                }
                // Makes sure the route is placed in the standard temporary routes table before it
                // is saved.
                await QvxApp.DatabaseFactory.CheckStandardDbAndTable(routeex, DefaultDbs.DbType.Temp, DefaultDbs.GetTable(DefaultDbs.TableType.Routes));
                // Stripping the prefix before prepending it keeps exactly one copy when an already
                // generated route is recalculated.
                routeex.Mark.Name = "(181598)" + dest.Mark.Name.Replace("(181598)", "");
                routeex.Mark.Flags |= QueryFlags.NaviRoute;
                DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Route, routeex.Mark);
                // Auto mode computes and activates the route only if the result is OK. A route
                // that needs no recalculation is saved and activated directly. Otherwise the route
                // dialog opens with a start hint.
                if (auto_calculate)
                {
                    var status = await routeex.CalculateAsync(ReportProgress);
                    if (status.ResultOk)
                    {
                        await routeex.Save(true);
                        OnInfoSelected(routeex);
                    }
                }
                else if (!routeex.NeedRecalc)
                {
                    await routeex.Save(true);
                    OnInfoSelected(routeex);
                }
                else
                {
                    string hint = "(5766)" + string.Format(AppResources.NaviStartHint, _locationManager.ActiveGpsName) + "(5766)";

                    Info(routeex, hint, typeof(RouteControl), true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Progress callback for CalculateAsync. It shows each progress text in the instruction
        /// slot, redraws, and always returns true.
        /// </summary>
        bool ReportProgress(string a, eReportStatus b = default, int c = 0)
        {
            _dashboard.SetParameter(DashElement.NaviInstructions, a);
            QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
            return true;
        }

        /// <summary>
        /// Bearing to the next route point, or 0 when no route is active.
        /// </summary>
        internal float GetVirtualTargetAngle()
        {
            if (_active != null)
            {
                return (float)_active.Navi.Status.NextBearingDegree;
            }
            return 0;
        }

        // Gets the navi status, then sends dashboard messages
        void ShowNaviDashboard(NaviStatus a)
        {
            // Drops statuses that are not the active route's current one, for example one from a
            // replaced route.
            if (!a.Equals(_active?.Navi.Status))
                return;
            if (a.Arrived)
                QvxApp.Settings.Navi.ActiveRouteUid = "";
            // On a lost route, the maneuver texts are replaced by a lost message. The direction
            // text depends on whether auto-recalc is enabled.
            if (a.LostRoute)
            {
                a.Symbol = eManeuver.Destination;
                a.NextInfo2 = AppResources.NaviMessRouteLost;
                a.NextInfo3 = "";
                a.DestDistanceText = string.Empty;
                a.DestArrivalText = string.Empty;
                if (QvxApp.Settings.Navi.AutoRecalc)
                    a.NextDirectionText = AppResources.NaviMessRecalc;
                else
                    a.NextDirectionText = AppResources.NaviMessRouteNeedRecalc;

                a.Blabla = a.NextDirectionText;
            }
            if (_lostRoute != a.LostRoute)
            {
                Hardware.Vibrate();
                _lostRoute = a.LostRoute;
                UpdateNaviButton();
            }
            // Vibrates on each update while the next maneuver is under 30 seconds away and speed
            // is above 5.
            if (a.NextSeconds < 30 && _location.Speed > 5)
            {
                Hardware.Vibrate();
            }
            if (!_location.IsOk)
            {
                a.NextInfo2 = AppResources.TextNoGpsPosition;
            }
            _dashboard.SetParameter(DashElement.NaviInstructions, a, _location);
            _dashboard.SetParameter(DashElement.Compass, _location, a, _dashboard.Parent.ViewDirection);
        }

        /// <summary>
        /// False with no active route, while a calculation is busy, or when a finished result has
        /// no directions or track. Also false without a valid fix, or at speeds under 0.1.
        /// </summary>
        bool AcceptNewLocation
        {
            get
            {
                if (_active == null)
                    return false;
                // still calculating
                if (_active.Navi.Status.IsBusy)
                {
                    return false;
                }
                if (_active.Navi.Status.ResultOk)
                {
                    // A successful result without directions or track gives nothing to follow.
                    if (_active.Navi.ResultDirectons.Count == 0 || _active.Navi.ResultTrack.Count == 0)
                    {
                        return false;
                    }
                }
                // ignore new location when GPS is off
                if (!_location.IsOk)
                {
                    return false;
                }
                // ignore new GPS if not moving
                if (_location.Speed < 0.1)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Per-fix entry point. It advances the route, updates the dashboard, then optionally
        /// recalculates and auto-zooms.
        /// </summary>
        public async Task NewLocation()
        {
            if (!AcceptNewLocation)
                return;

            var status = _active.Navi.ProcessNewLocation(_location);
            ShowNaviDashboard(status);

            // Auto-recalc needs a lost route, the setting enabled and a previously successful
            // result.
            if (status.LostRoute && QvxApp.Settings.Navi.AutoRecalc && status.ResultOk)
                await CalcRecalcRoute(true);

            if (QvxApp.Settings.Navi.AutoZoom)
                NewLocation_AutoZoom(status);
        }

        /// <summary>
        /// When the status requests an area, the current altitude is saved once and the view is set
        /// to that width around the map center. Any pending restore is cancelled. When the area
        /// drops back to 0 while zoomed, a restore is scheduled.
        /// </summary>
        void NewLocation_AutoZoom(NaviStatus status)
        {
            if (status.AutozoomAreaWidth > 0)
            {
                if (_alt == 0)
                {
                    _alt = QvxApp.MapsManager.ActiveInstance._mapControlQvm3.AltWorld;
                    var area = new LocationArea(QvxApp.MapsManager.ActiveInstance._mapControlQvm3.Center, status.AutozoomAreaWidth);
                    QvxApp.MapsManager.ActiveInstance._mapControlQvm3.CurrentVisibleMapDetail = area;
                    QvxApp.MapsManager.ActiveInstance._mapControlQvm3.UpdateMark(_active, WhatsChanging.Geometry);
                    autozoomResetTimer?.Dispose();
                }
            }
            else if (_alt != 0)
            {
                // Due after 2000 ms with an infinite period, so it fires once.
                autozoomResetTimer = new Timer(AutoZoomRestore, null, 2000, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Timer callback that puts back the saved altitude and clears _alt, ending auto-zoom as
        /// IsInAutoZoom reports it.
        /// </summary>
        private void AutoZoomRestore(object state)
        {
            if (_alt != 0)
            {
                QvxApp.MapsManager.ActiveInstance._mapControlQvm3.AltWorld = _alt;
                QvxApp.MapsManager.ActiveInstance._mapControlQvm3.UpdateMark(_active, WhatsChanging.Zoom);
            }
            _alt = 0;
            autozoomResetTimer.Dispose();
        }
    }
}
