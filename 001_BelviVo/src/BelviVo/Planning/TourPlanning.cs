/*
 * Runs the planning modes (routes, round trips, tour downloads, tracks, waypoints, drawings, map
 * print and map export) and keeps at most one planner control active at a time. Each static toggle
 * button calls SetPlanningMode with its own mode, and that method swaps the shared _activePlanner,
 * shows or hides its left panel and unchecks the other toggles. The context menu, CloseIfActive,
 * RestartIfActive and the header toolbar all act on that same planner state. CloseIfActive and
 * DeleteIfEmpty share skipcloseifactive, so that a delete started after closing a planner does not
 * close it a second time.
 */
using System;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Localization;
using QvLoc;
using Eto.Forms;
using System.Diagnostics.Contracts;
using ReportProgressDelegate = LanraVia.ReportProgressDelegate;
using Eto.Drawing;

namespace BelviVo.Planning
{
    public class TourPlanning
    {
        /// <summary>
        /// Each toggle's callback passes its own Mode and the new checked state to SetPlanningMode,
        /// so every toggle goes through the same switching logic. Only the Print toggle has a
        /// shortcut, the control key plus P.
        /// </summary>
        static TourPlanning()
        {  
                    
            PlanNewRouteCommand = new UI.CheckButtonEx(onoff =>  {  SetPlanningMode(Mode.NewRoute, onoff); }, AppResources.PlanNewRoute,
                Keys.None,  FileResources.Planning_RouteHollow, FileResources.Planning_Route, kG.Feature.PlanningRts);

            PlanNewRoundTripCommand = new UI.CheckButtonEx(onoff => {  SetPlanningMode(Mode.Roundtrip, onoff); }, AppResources.CreateRoundTrip,
                Keys.None, FileResources.Planning_RouteRoundTripOutline, FileResources.Planning_Route, kG.Feature.PlanningRts);

            DownloadToursCommand = new UI.CheckButtonEx(onoff => {  SetPlanningMode(Mode.Download, onoff); }, AppResources.DownloadTours,
                Keys.None, FileResources.Planning_DownloadToursOutline, FileResources.Planning_Route, kG.Feature.DownloadTours);

            PlanNewTrackCommand = new UI.CheckButtonEx(onoff =>  {  SetPlanningMode(Mode.NewTrack, onoff); }, AppResources.PlanNewTrack,
                Keys.None, FileResources.Planning_TrackHollow, FileResources.Planning_Route, kG.Feature.PlanningTrsWps);

            PlanNewDrawingCommand = new UI.CheckButtonEx(onoff =>  { SetPlanningMode(Mode.NewDrawing, onoff); }, "Draw " + AppResources.PlanNewDrawing,
                Keys.None, FileResources.Planning_DrawingOutline, FileResources.Planning_Route, kG.Feature.Drawings);

            PlanNewWpsCommand = new UI.CheckButtonEx(onoff =>  { SetPlanningMode(Mode.NewWps, onoff); }, AppResources.PlanNewWps,
                Keys.None, FileResources.Planning_PinHollow, FileResources.Planning_Route, kG.Feature.PlanningTrsWps);

            PrintMapCommand = new UI.CheckButtonEx(onoff => {  SetPlanningMode(Mode.PrintMap, onoff); }, QvLoc.Resources.Resources7.r0177,
                UI.CommandManager.ControlKey | Keys.P, FileResources.Planning_PrintOutline, FileResources.Planning_Print, kG.Feature.Print);

            ExportMapCommand = new UI.CheckButtonEx(onoff => {  SetPlanningMode(Mode.ExportMap, onoff); }, AppResources.MapExport + " (beta)",
                Keys.None, FileResources.Planning_ExportMapOutline, FileResources.Planning_Print, kG.Feature.MapExport);
        }

        /// <summary>
        /// Holds the mode from the last SetPlanningMode call, whether that call activated or
        /// deactivated it. The next call compares against it to decide whether the other toggles
        /// must be unchecked.
        /// </summary>
        private static Mode _mode;
        private static RouteWaypoint _point;
        /// <summary>
        /// Holds the planner control that is currently shown, or null when no mode is active. The
        /// context menu, CloseIfActive and RestartIfActive all read it.
        /// </summary>
        private static ITourPlanner _activePlanner;

        /// <summary>
        /// These are public so toolbars can host them. SetPlanningMode unchecks every toggle except
        /// the one for the mode it is switching to.
        /// </summary>
        public static UI.CheckButtonEx PlanNewRouteCommand;
        public static UI.CheckButtonEx PlanNewRoundTripCommand;
        public static UI.CheckButtonEx DownloadToursCommand;
        public static UI.CheckButtonEx PlanNewTrackCommand;
        public static UI.CheckButtonEx PlanNewWpsCommand;
        public static UI.CheckButtonEx PrintMapCommand;
        public static UI.CheckButtonEx PlanNewDrawingCommand;
        public static UI.CheckButtonEx ExportMapCommand;

        /// <summary>
        /// use this to save a new tour and add it to the current map
        /// </summary>
        /// <param name="tour">the empty tour</param>
        /// <returns>a selection of the saved tour</returns>
        internal static async Task<Selection> CreateTourSelection(IMarkEx tour)
        {
            // Style, view model and category are assigned before Save, so the saved record carries
            // them. After saving, the commands are updated and the selection is added to the
            // current map, if a map instance exists.
            DefaultStyles.ApplyDefaultStyle(tour.Mark);
            var selection = new Selection(tour);
            DefaultTables.AssignDefaultViewmodelAndCat(selection);
            selection.Save(true);
            await QvxApp.CommandManager.UpdateAfterNew(selection, false);
            QvxApp.MapsManager.ActiveInstance?.ShowInMap(selection, BelviVo.Settings.MapSettings.ShowInMapParameters.JustAddToMapCurrent);
            return selection;
        }



        #region Activation

        /// <summary>
        /// Switches the single active planner. Activation first drops any previous planner, then
        /// unchecks the other toggles, resolves the control, shows its panel and activates it.
        /// Example: with NewTrack active, checking NewRoute deactivates the track planner, unchecks
        /// Track, shows RoutePlanningControl and sets _mode to NewRoute.
        /// </summary>
        internal static async Task SetPlanningMode(Mode mode, bool active)
        {
            if (active && _activePlanner != null)
            {
                _activePlanner?.SetActive(false);
                _activePlanner = null;
            }

            // Showing or hiding a left panel resizes the map, so rendering is suspended until that
            // resize happens.
            QvxApp.MapsManager.NotifyUpdate(SylaNor.Maps.World.eRenderLoopFlags.RenderSuspendTillNextResize);
            
            // The panel name is the control's type name. Mode.Off and any mode not listed give an
            // empty name.
            var name = mode == Mode.Download ? nameof(DownloadToursControl): 
                        mode == Mode.NewRoute ? nameof(RoutePlanningControl) :
                        mode == Mode.Roundtrip ? nameof(RouteRoundtripControl) :
                        mode == Mode.NewTrack ? nameof(TrackPlanningControl) :
                        mode == Mode.NewWps ? nameof(WpsPlanningControl) :
                        mode == Mode.NewDrawing ? nameof(DrawingPlanningControl) :
                        mode == Mode.PrintMap ? nameof(PrintMapControl) :
                        mode == Mode.ExportMap ? nameof(PrintMapControlExport) :
                        string.Empty;

            // Deactivation path, reached when a toggle is unchecked and for Mode.Off from the
            // header menu or from CloseIfActive. It hides the panel for the mode and clears the
            // planner.
            if (!active)
            {
                QvxApp.MainWindow.ShowPanel(UI.MainWindowLayoutPosition.Left, name, active);
                    
                if (_activePlanner != null)
                {
                    await _activePlanner.SetActive(false);
                }
                    _activePlanner = null;
            }

            // Other toggles are unchecked only when the mode changes. The toggle for the requested
            // mode is left as it is.
            if (_mode != mode)
            {
                if (mode != Mode.NewRoute)
                    PlanNewRouteCommand.SetCheckedSilently(false);
                
                if (mode != Mode.Roundtrip)
                    PlanNewRoundTripCommand.SetCheckedSilently(false);
                
                if (mode != Mode.Download)
                    DownloadToursCommand.SetCheckedSilently(false);
                
                if (mode != Mode.NewTrack)
                    PlanNewTrackCommand.SetCheckedSilently(false);
               
                if (mode != Mode.NewWps)
                    PlanNewWpsCommand.SetCheckedSilently(false);

                if(mode != Mode.NewDrawing)
                    PlanNewDrawingCommand.SetCheckedSilently(false);
                    
                if (mode != Mode.PrintMap)
                    PrintMapCommand.SetCheckedSilently(false);

                if (mode != Mode.ExportMap)
                    ExportMapCommand.SetCheckedSilently(false);
            }
                

            if (active)
            {
                // Uses the Instance of the control that matches the mode. A mode not listed gives
                // null, and then no planner is activated.
                _activePlanner =    mode == Mode.NewRoute ?    (ITourPlanner)RoutePlanningControl.Instance : 
                                    mode == Mode.Roundtrip ?    (ITourPlanner)RouteRoundtripControl.Instance : 
                                    mode == Mode.Download ?    DownloadToursControl.Instance as ITourPlanner : 
                                    mode == Mode.NewTrack ?   (ITourPlanner)TrackPlanningControl.Instance : 
                                    mode == Mode.NewWps ?     (ITourPlanner)WpsPlanningControl.Instance : 
                                    mode == Mode.NewDrawing ?     (ITourPlanner)DrawingPlanningControl.Instance : 
                                    mode == Mode.PrintMap ?     (ITourPlanner)PrintMapControl.Instance : 
                                    mode == Mode.ExportMap ?     (ITourPlanner)PrintMapControlExport.Instance : 
                                    null;

                QvxApp.MainWindow.ShowPanel(UI.MainWindowLayoutPosition.Left, name, active);

                if (_activePlanner != null)
                    await (_activePlanner?.SetActive(active));
            }

            // Recorded on deactivation as well. For example, unchecking the NewRoute toggle leaves
            // _mode at NewRoute with _activePlanner null.
            _mode = mode;
        }

        /// <summary>
        /// Adds menu items only for marks that convert to a route waypoint. With no planner active
        /// it offers to start a new route at that point. While route planning is active it offers
        /// to append the point. In any other active mode it adds nothing.
        /// </summary>
        public static void AddContextMenuItems(MenuItemCollection items, IMark mark, ReportProgressDelegate progress)
        {
            RouteWaypoint rwp = mark.ToRwp();
            if (rwp != null)
            {
                if (_activePlanner == null)
                {
                    var menuItem = new UI.PopupMenuCommandEx(async delegate
                    {
                        // Activation is awaited first, so that _activePlanner is already the route
                        // planner when the point is added.
                        await SetPlanningMode(Mode.NewRoute, true);
                        await _activePlanner.AddPoint(rwp, null, progress);
                    })
                    {
                        Text = string.Format(AppResources.StartNewRouteHere, rwp.Name),
                        AllowedInitially = kG.Feature.EditInMap
                    };
                    items.Add(new SeparatorMenuItem());
                    // The command goes to the top of the menu, while the separator is appended at
                    // the end.
                    items.Add(menuItem, 0);
                    return;
                }
                if (_mode == Mode.NewRoute)
                {
                    var menuItem = new UI.PopupMenuCommandEx(async delegate
                    {
                        await _activePlanner.AddPoint(rwp, null, progress);
                    })
                    {
                        Text = string.Format(AppResources.AppendToRoute, rwp.Name),
                        AllowedInitially = kG.Feature.EditInMap
                    };
                    items.Add(new SeparatorMenuItem());
                    items.Add(menuItem, 0);
                }
            }
        }

        public static async Task CloseIfActive(IMarkEx markex)
        {
            // Closes the planner and removes the tour if it is still empty, but only when the
            // planner is editing this mark. The mark held in skipcloseifactive is ignored once,
            // and the field is cleared after every call.
            if (skipcloseifactive != markex && _activePlanner != null && _activePlanner.MarkEx.IsSame(markex))
            {
                await SetPlanningMode(Mode.Off, false);
                await DeleteIfEmpty(markex);
            }
            skipcloseifactive = null;
        }

        /// <summary>
        /// Only tours that are saved (nonzero Id) and have no points are deleted. Other mark types
        /// and unsaved tours are left alone.
        /// </summary>
        internal static async Task DeleteIfEmpty(IMarkEx markex)
        {
            if (!(markex is IMarkWithPointsEx tour))
                return;

            if (tour.Mark.Id == 0 || tour.CountPoints() > 0)
                return;

            // Set before the delete, so that a CloseIfActive call for this same mark is ignored
            // once.
            skipcloseifactive = markex;
            await UI.Xplorer.Dialogs.Delete.EditX(markex, LanraVia.Db.DeleteMode.CheckSplits);
        }

        /// <summary>
        /// Deactivates and then reactivates the planner bound to this mark. It does nothing for
        /// other marks or when no planner is active.
        /// </summary>
        public static async Task RestartIfActive(IMarkEx markex)
        {
            if (_activePlanner != null && _activePlanner.MarkEx.IsSame(markex))
            {
                await _activePlanner.SetActive(false);
                await _activePlanner.SetActive(true);
            }
        }
        #endregion

        #region UI

        /// <summary>
        /// Holds the mark whose next CloseIfActive call is ignored. DeleteIfEmpty sets it and
        /// CloseIfActive clears it.
        /// </summary>
        static IMarkEx skipcloseifactive;

        /// <summary>
        /// Builds a planner panel header with one button labelled with the title. The button opens
        /// a menu whose only item closes the active mode through SetPlanningMode with Mode.Off.
        /// </summary>
        internal static Control CreateHeaderToolbar(string title)
        {          
            Button burgerbutton =   UI.Controls.ToolbarExExtensions.CreateButton(title, string.Empty, FileResources.Settings_ControlsShort);
            burgerbutton.Click += (a,b) =>
            {
                var menu = new UI.ContextMenuEx();

                var closeme = new ButtonMenuItem();
                closeme.Text = AppResources.CloseButton;
                closeme.Click += (object sender, EventArgs args) =>
                {
                    SetPlanningMode(Mode.Off, false);
                };
                menu.Items.Add(closeme);

                menu.Show(burgerbutton);
            };
           
            // The toolbar holds just the menu button, with 0.85 as the value passed to the
            // toolbar.
            return new UI.Controls.GroupedButtonToolbar(0.85f,  burgerbutton);
        
        }
        #endregion
    }
}
