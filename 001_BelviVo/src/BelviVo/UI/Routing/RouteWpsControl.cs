using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.DragDrop;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BelviVo.Planning;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer;
using IPA = kG.Feature;
using AppStrings = LanraVia.Localization.AppResources;

namespace BelviVo.UI.Routing
    {
    public class RouteWpsControl : IDragDrop, IPresenterExtra
        {
        #region Data

        private ListPresenter   _stations;

        private ExpanderEx      expStations;
        private ExpanderEx      expTools;
        private ExpanderEx      expRoundtrip;

        private bool            _pointsChanged  = false;

        private Selection       _selection;
        private RouteControl    _routeControl;

        private bool            _roundTrip;

        private ReportProgressControl                       toolsstatus;
        private SylaNor.Maps.Dems.GetElevationButton   elevationonlineButton;

        #endregion

        #region Construction

        public RouteWpsControl(RouteControl routeControl)
            {
            _routeControl = routeControl;
            }

            internal bool HandleStationsCommand()
            {
            if (_stations.HasFocus)
                {
                var selection = new Selection(_stations.SelectedItems.Cast<RwpTreeGridItem>().Select(i => i.MarkEx));
                // This test is true for any selection created here, because a count is never
                // negative. The command therefore runs whenever the list has focus, even if
                // nothing is selected.
                if (selection?.Count >= 0)
                    {
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(selection, null, LanraVia.Db.SelectionCreator.ExchangePoints);
                    }

                // Returns true whenever the list has focus, meaning the command was handled here,
                // even if it did nothing.
                return true;
                }
            return false;
            }
        #endregion

        #region Public

        public void CreateControl(TableLayout tableLayout, Control linksBuilder)
            {
            var planner     = (_routeControl._details._selection.MarkExFirstItem as RouteEx).TourPlanner;

            // The panel switches to round-trip mode only when the selected route's planner is a
            // RouteRoundtripControl. This decides the list header, the round-trip creator and the
            // one-row limit.
            _roundTrip      = planner is RouteRoundtripControl;

            toolsstatus     = new ReportProgressControl(false, false, false);

            var size = new Size(160, 23);
            var btnRename = new Button { Text = AppResources.Rename, ToolTip = AppResources.RenameRouteHint, Size = size };
            btnRename.Click += btnRename_Click;

            var btnRenumber = new Button { Text = AppResources.RenumberPoints, ToolTip = AppResources.RenumberPointsHint };
            btnRenumber.Click += btnRenumber_Click;

            var reverse = new Button { Text = AppResources.RouteRevert, Size = size };
            reverse.Click += btnRevert_Click;

            var optimize = new Button { Text = AppResources.RouteOptimize + AppResources.RouteOptimizeSub , ToolTip = AppResources.RouteOptimizeHint, Size = size };
            optimize.Click += Optimize_Click;

            elevationonlineButton = new SylaNor.Maps.Dems.GetElevationButton();
            elevationonlineButton.OnGetElevationsClicked += ElevationonlineButton_OnGetElevationsClicked;

            var btnSave     = new Button { Text = AppResources.TextSaveTrack, Size = size };
            btnSave.Click += SaveTrackOnTracker;

            expTools        = new ExpanderEx(AppResources.TextTools, false, true) { Header = AppResources.TextTools };
            // The full tool set needs the PlanningRtsEx edition. Other editions get only reverse
            // and the status display.
            if (QvxApp.ActualVersion.tBxI(IPA.PlanningRtsEx))
                expTools.Content=StandardLayouts.StdLayoutVLRStd(StandardLayouts.StdLayoutV(btnRename, btnRenumber), reverse, optimize, elevationonlineButton, btnSave, toolsstatus, new Padding(0));
            else
                expTools.Content=StandardLayouts.StdLayoutVLRStd(              reverse,                                                                                             toolsstatus, new Padding(0));

            _stations       = new ListPresenter(LanraVia.Db.SelectionCreator.ExchangePoints, this, this, true, true, true){Width = 250, ShowHeader = true, SetCursorOnDoubleClick = true };
            var imageNameColumn = PresenterExtensions.ImageTextIconNameColumn;
            imageNameColumn.HeaderText = _roundTrip ? AppResources.NaviStartpoint : AppResources.NaviStations;
            _stations.Columns.Add(imageNameColumn);

            var grpStations = StandardLayouts.StdLayoutVLRStd(_stations, null, new Padding(0));

            Control rndControl = null;
            if (_roundTrip)
                {   // Roundtrip Creator will only be used, if the Planner is consistent with roundtrip start point

                var distance    = new LabelNumericStepper(AppResources.TextLength + " [km]", 100, 1, 1000, 1, 0); 
                var direction   = new CircleStepper("", 0, 0, 70) { Enabled = false, PrintCOurse = false };

                var chkDirection = new CheckBox { Text = AppResources.TextDirectionCardinal };
                chkDirection.CheckedChanged += (a, b) => direction.Enabled = chkDirection.Checked.Value;

                var btnCreate = new Button { Text = AppResources.TextCreate };
                btnCreate.Click += (a, b) =>
                    {
                    var rr = _selection[0] as RouteEx;
                    if (rr.RWPs.Count == 0)
                        {
                        Helper.ShowMessageBox(AppResources.RoundtripNoStart, MessageBoxType.Information);
                        return;
                        }
                    var point = rr.RWPs[0];
                    point.IsStartpointRoundtrip = true; 
                    // The stepper works in kilometres and the waypoint stores metres, so a value
                    // of 100 km becomes 100000.
                    point.TotalMeters           = distance.Value * 1e3;
                    // A course of 0 means no direction is set, so a chosen direction is stored
                    // shifted by one. A stepper value of 0 becomes course 1 and stays distinct
                    // from "none".
                    point.Course                = chkDirection.Checked.Value ? direction.Value + 1 : 0;
                    // The route is cut back to its start point alone. The round trip is then
                    // rebuilt from that point's distance and course when the route is recalculated
                    // with track update.
                    rr.RWPs                     = new List<RouteWaypoint>() { point };

                    OnRoutePointsChanged(true);
                    };

                rndControl = StandardLayouts.StdLayoutVLRStd(grpStations, distance, StandardLayouts.StdLayoutV(chkDirection,direction), btnCreate, new Padding(0));
                }   // if roundtrip

            // A route with a planner shows its stations directly above the links. Without a
            // planner, the stations sit in a collapsed expander below the links.
            if (planner!=null)
                {
                expStations = new ExpanderEx(AppStrings.RoundTripStationsOrder, true, true);    
                tableLayout.Rows.Add(_roundTrip ? rndControl : grpStations);
                tableLayout.Rows.Add(linksBuilder);
                }
            else
                {
                expStations = new ExpanderEx(AppStrings.RoundTripStationsOrder, false, true) { Header = AppResources.TextDbRouteWPs, Content = grpStations };

                tableLayout.Rows.Add(linksBuilder);
                tableLayout.Rows.Add(expStations);
                }

            tableLayout.Rows.Add(expTools);
            }

        private void OnRoutePointsChanged(bool updateTrack = false)
            {   // Routepoints changed: the route (track) must be re-calculated
            // The flag stays set until CheckAndResetPointsChanged reads it. This lets a caller
            // learn that points changed since its last check.
            _pointsChanged = true;
            _routeControl.RecalculateRoute(updateTrack);
            }

        /// <summary>
        /// Returns true once per batch of changes and clears the flag, so a second call without new
        /// changes returns false.
        /// </summary>
        public bool CheckAndResetPointsChanged()
            {
            if (_pointsChanged)
                {
                _pointsChanged = false;
                return true;
                }
            return false;
            }

        public void SetSelection(Selection selection)
            {
            _selection = selection;

            // Editing stations needs exactly one route. With a multiple selection the expander is
            // disabled and collapsed so that its list cannot be used.
            expStations.Enabled = _selection.IsSingle;
            if (!expStations.Enabled)
                expStations.Expanded = false;

            UpdateAfterChange();
            }

        private void UpdateAfterChange()
            {
            if (_selection.IsSingle)
                {
                var routeex = _selection[0] as RouteEx;
                // Only waypoints with IsRelevant set are listed. Each one is wrapped with its
                // route so that selections made in the list refer back to this route.
                var list    = routeex.RWPs.Where(rwp => rwp.IsRelevant).Select(r => new RwpTreeGridItem(new RouteWaypointEx(r, routeex))); ;
                if (_roundTrip)
                    {
                    // A round trip shows only its start point, even if more relevant waypoints
                    // exist.
                    list = list.Take(1);    // dont allow Customer stations in a roundtrip
                    }
                _stations.DataStore = new TreeGridItemCollection(list);
                }
            else
                {
                _stations.Clear();
                }

            SetControlHeight();
            }

        private void SetControlHeight()
            {
            int height = _stations.RowHeight;
            // The row height is clamped to 15..25 first, so an unusual platform row height cannot
            // push the list size outside a sensible range.
            HelperX.Clip(ref height, 15, 25);

            // The list gets one row per item plus one for the header. At a row height of 20 with 8
            // items that is 180, and the result is then clipped to 100..300 pixels.
            var numitems    = _stations.DataStore==null ? 0 : _stations.DataStore.Count * height + height;
            
            HelperX.Clip(ref numitems, 100, 300);
                
            _stations.Size  = new Size(250, numitems);
            }

        #endregion
        #region IDragDrop

        bool IDragDrop.AllowInsert => true;

        /// <summary>
        /// The drop is allowed only when CopyPasteSelections accepts the source for this route. The
        /// context menu uses the same check for its paste entry.
        /// </summary>
        DropAction IDragDrop.DropAllowSelection(Selection selection, IMarkEx selectionCursor, DropAction defaultAction)
            {
            // Don't allow insert stations into other routes.            
            RouteEx selectedRoute   = _selection[0] as RouteEx;
            return CopyPasteSelections.CanPaste(selection, new Selection(selectedRoute), defaultAction);
            }

        async Task IDragDrop.DropSelection(Selection selection, IMarkEx target, DropAction dropAction, int insertIndex)
            {
            RouteEx route   = _selection[0] as RouteEx;

            int count = 0;
            foreach (var item in selection)
                {
                if (route.InsertOrMove(item.Mark, insertIndex, dropAction == DropAction.Move, out _))
                    {
                    count++;
                    // Advancing the index after each successful insert keeps the dropped points in
                    // their original order, so three points dropped at index 2 land at 2, 3 and 4.
                    // Items that fail to insert leave the index unchanged.
                    insertIndex++;
                    }
                }
            if (count > 0)
                {
                UpdateAfterChange();
                OnRoutePointsChanged();   // Update Track
                }
            }

        DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx target)
            {
            return DropAction.None;
            }

        async Task IDragDrop.DropFiles(string[] files, IMarkEx target)
            {
            }
        #endregion IDragDrop

        #region IPresenterExtra

        void IPresenterExtra.ContextmenuOpening(MenuItemCollection mic, ListPresenterItem clickedItem)
            {
            if (clickedItem != null)
                {
                var selectedpoints  = new Selection(_stations.SelectedItems.Cast<RwpTreeGridItem>().Select(i => i.MarkEx));

                var mi = new ButtonMenuItem { Text = AppResources.RouteStatistic + selectedpoints.ToString().Ellipse(40), Image = IconFactory.GetToolbarIcon("statistics", 0, 2) };
                mi.Click += (s,e) =>
                    {
                    Action<Selection> PointsChanged = SelectedPointsChanged;
                    QvxApp.XplorerManager.InfoDialogs.ShowInfo(selectedpoints, PointsChanged, parentdetail: _routeControl._details);
                    };

                var miRemove = new ButtonMenuItem { Text = AppResources.AppBarDeleteButtonText, Image = IconFactory.GetToolbarIcon("trash", 0, 2) };
                miRemove.Click += (s, e) =>
                    {
                    RouteEx route = _selection[0] as RouteEx;
                    foreach (IMarkEx marke in selectedpoints)
                        {
                        // Each selected entry is removed by its underlying waypoint. Entries that
                        // are not RouteWaypoints, or no longer in the list, remove nothing.
                        route.RWPs.Remove(marke.Mark as RouteWaypoint);
                        }
                    UpdateAfterChange();
                    OnRoutePointsChanged();      // Update Track
                    };

                var miZoomIn = new ButtonMenuItem { Text = AppResources.TextZoomInMap, Image = IconFactory.GetToolbarIcon("dir_right", 0, 2) };
                miZoomIn.Click += (s, e) =>
                    {
                    QvxApp.MapsManager.Active._mapControlQvm3.CurrentVisibleMapDetail = selectedpoints.BoundingBox;
                    };

                var miGo = new ButtonMenuItem { Text = AppResources.TextShowInMap, Image = IconFactory.GetToolbarIcon("lens", 0, 2) };
                miGo.Click += (s, e) =>
                    {
                    QvxApp.MapsManager.Active._mapControlQvm3.Center = selectedpoints.Startpoint;
                    };

                // The default menu entries are replaced only when a row was clicked. A click on
                // empty space keeps them and just gets the paste entry.
                mic.Clear();
                mic.Add(mi);
                mic.Add(new SeparatorMenuItem());
                mic.Add(miGo);
                mic.Add(miZoomIn);
                mic.Add(new SeparatorMenuItem());
                mic.Add(miRemove);
                mic.Add(new SeparatorMenuItem());
                }

            // always add an entry for manual paste, no mather, if the multiselect was used
            bool pasteAllowed = (this as IDragDrop).DropAllowSelection(CopyPasteSelections.SourceSelection,null,DropAction.Copy)== DropAction.Copy;

            var miPaste = new ButtonMenuItem { Text = AppResources.AppBarPaste, Image = IconFactory.GetToolbarIcon("paste", 0, 2), Enabled  = pasteAllowed };
            miPaste.Click += async (a, b) => 
                {
                // The index 99999 is passed as the insert position so pasted points go at the end
                // of the route. This holds as long as InsertOrMove treats an index past the end as
                // an append.
                await (this as IDragDrop).DropSelection(CopyPasteSelections.SourceSelection, null, DropAction.Copy, 99999);
                };

            mic.Add(miPaste);
            }

        void IPresenterExtra.GotFocus()
            {
            }

        bool IPresenterExtra.ProcessDoubleClick()
            {
            return false;
            }

        async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection singleSelection)
            {
            return false;
            }

        #endregion IPresenterExtra

        #region Tools

        private void btnRename_Click(object a, EventArgs b)
            {
            // The undo backup is taken before any route is renamed, so that one undo restores all
            // of them.
            QvxApp.UndoManager.AddHistory(_selection, WhatsChanging.Markup);
            foreach (RouteEx route in _selection)
                {
                // A route whose first waypoint has no name keeps its current name. Otherwise it is
                // named "first  -  last".
                string from = route.RWPs.FirstOrDefault()?.Name;
                if (!String.IsNullOrEmpty(from))
                    {
                    string to   = route.RWPs.LastOrDefault()?.Name;
                    HelperX.AddToString(ref from, "  -  ", to);
                    route.Mark.Name = from;
                    route.Save(false);
                    }
                }
            _routeControl._details.RefreshSelection();
            QvxApp.CommandManager.UpdateAfterChange(_selection, null, WhatsChanging.Markup);
            }

        private void btnRenumber_Click(object a, EventArgs b)
            {
            QvxApp.UndoManager.AddHistory(_selection, WhatsChanging.Any);
            foreach (RouteEx route in _selection)
                {
                Rename.RenameSelection(route.RWPs, new Rename());
                }
            UpdateAfterChange();
            OnRoutePointsChanged();       //Update Track
            }

        private void btnRevert_Click(object a, EventArgs b)
            {
            foreach (RouteEx route in _selection)
                {
                route.RevertPoints();
                }
            UpdateAfterChange();
            OnRoutePointsChanged();       //Update Track
            }

        private async void SaveTrackOnTracker(object a, EventArgs b)
            {
            // Points are converted without a limit. An empty result opens no dialog.
            var tracker = await TrackProzessor.ToTrack(_selection, int.MaxValue);
            if (tracker.Count > 0)
                {
                DefaultTables.AssignDefaultViewmodelAndCat(tracker);
                QvxApp.XplorerManager.InfoDialogs.ShowInfo(tracker);
                }
            }

        private void SelectedPointsChanged(Selection selection)
            {
            UpdateAfterChange();
            OnRoutePointsChanged();
            }

        // Async void is bad, but in this case we use it only for Event Handler API, i.e. OnClick
        private async void Optimize_Click(object a, EventArgs b)
        {
                // Without a route-optimisation license the click does nothing and no message is
                // shown.
                if (!QvxApp.AccountManager.HasFeature(kG.Feature.RouteOptimization))
                    return;
                var pref = new LanraVia.Navi.Profiles.Profile(OptionFlags.ClosestStreet) { MoreOptions = MoreOptionFlags.NoFlags };
                var premods    = Collection<TourPlannerModule>.CreateList(pref);
                if (QvxApp.AccountManager.HasGivenAccountsLicenses(premods))
                    {
                    // The backup comes before the awaited optimisation, so undo restores the stop
                    // order as it was before any route was changed.
                    QvxApp.UndoManager.AddHistory(_selection, WhatsChanging.Any);
                    foreach (RouteEx ex in _selection)
                        {
                        await ex.OptimizeStationOrder(toolsstatus.ReportProgress);
                        }
                    UpdateAfterChange();
                    OnRoutePointsChanged();
                    }
        }

        private async void ElevationonlineButton_OnGetElevationsClicked(object s, EventArgs e)
        {
            // The selection is backed up before querying, so undo is possible even when only some
            // elevations are filled in. The details are refreshed whether the query succeeds or
            // not.
            QvxApp.UndoManager.AddHistory(_routeControl._details._selection, WhatsChanging.Any);
            if (await elevationonlineButton.Elevate(_routeControl._details._selection))
            {
                _routeControl._details.afterChange(true, true);
            }
            _routeControl._details.RefreshSelection();
        }

        #endregion
        }
    }
