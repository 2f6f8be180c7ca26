/*
 * Builds a lazily created tab page that shows statistics for the tracks selected in the
 * DetailsControl passed to it, and offers tools that edit those tracks. Its controls exist only
 * after CreateContentFunc has run, which is why Refresh and SaveChanges return early while
 * NeedLazyLoad is true. Each tool shows a title in the status control, awaits a track operation on
 * the shared selection, and on a geometry change calls OnGeometryChanged. That method marks the
 * trackpoint and XY tabs for refresh, sets _geometryChanged and calls afterChange. SaveChanges
 * later turns that flag into a Features change for the caller.
 */
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;
using SylaNor.Maps.Dems;
using System.Threading.Tasks;
using static LanraVia.Db.DbExtensions;
using BelviVo.UI.Controls;

namespace BelviVo.UI.Xplorer
{
    public class TrackDetailsControl : LazyTabPage, IDetails
    {
        /// <summary>
        /// Created inside CreateContentFunc, so it is null until the page content has been built.
        /// </summary>
        ReportProgressControl _status;

        // elevation online
        ReportProgressControl elevationonlineStatus;

        /// <summary>
        /// Owner of the shared selection, the lazy tab control and afterChange; every handler below
        /// reads _details._selection at click time, not when the button was created.
        /// </summary>
        DetailsControl _details;

        Button _recalcButton;
        Button _joinButton;
        Button _toRouteButton;

        /// <summary>
        /// Only ever set to true in this class; SaveChanges reads it to report a Features change.
        /// </summary>
        bool _geometryChanged;

        public TrackDetailsControl(DetailsControl a)
        {
            _details = a;

            Text = LanraVia.Localization.AppResources.TextDbTrack;
            _isScrollable = true;

            // All controls and the fields _status, _recalcButton, _joinButton and _toRouteButton
            // are assigned only inside this delegate, so code outside it must check NeedLazyLoad
            // before touching them.
            CreateContentFunc = () =>
            {

                _status = new ReportProgressControl(false, false, false) { Width = 350 };
                _recalcButton = new Button()
                {
                    ToolTip = LanraVia.Localization.AppResources.TextRefresh,
                    Image = IconFactory.GetToolbarIcon("refresh", 16),
                    Size = EtoHelper.ButtomImageSize,
                    Style = "DontUndo"
                };
                // The statistics loop runs on a thread-pool thread through Task.Run so the window
                // stays responsive. The afterChange call, the tab refresh and Refresh run after
                // the await.
                _recalcButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress(_details._selection.ToString(), LanraVia.eReportStatus.Title, 0);
                    await Task.Run(async () =>
                    {
                        foreach (var item in _details._selection)
                        {
                            // UpdateTrackStatistic returns true for a changed track; one changed
                            // track is enough to set the flag. The tabs are marked for refresh
                            // below even when nothing changed.
                            if (LanraVia.Db.Statistic.StatsManager.UpdateTrackStatistic(item.Mark, (item as LanraVia.Db.TrackEx).Track))
                            {
                                _geometryChanged = true;
                            }
                        }
                    });

                    _details.afterChange(true, true);
                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);

                    // update lazyloadgecontrols
                    _details._lazyTabControl.SetNeedRefresh(typeof(TrackpointsControl));
                    _details._lazyTabControl.SetNeedRefresh(typeof(XYControl));
                    
                    Refresh();
                };

                // Tools
                Button closeFpsButton = new Button() { Text = LanraVia.Localization.AppResources.CloseFPs };
                closeFpsButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress((sender as Button).Text + " " + _details._selection.ToString(), LanraVia.eReportStatus.Title);

                    QvxApp.UndoManager.AddHistory(_details._selection, LanraVia.Db.WhatsChanging.Features);
                    // Undo history is recorded before the call. The geometry counts as changed
                    // only when the returned count is positive; a result of 0 leaves the flag and
                    // the other tabs untouched.
                    if (await LanraVia.Geo.TrackProzessor.CloseFpsAsync(_details._selection) > 0)
                    {
                        OnGeometryChanged();
                    }

                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                    Refresh();
                };
                // elevation online
                var elevationonlineButton = new GetElevationButton();
                // Undo history is recorded first. Statistics are recomputed for each selected item
                // only when Elevate reports success, and only then are the tabs and status
                // updated.
                elevationonlineButton.OnGetElevationsClicked += async (s, e) =>
                {
                    QvxApp.UndoManager.AddHistory(_details._selection, LanraVia.Db.WhatsChanging.Features);

                    if (await elevationonlineButton.Elevate(_details._selection))
                    {
                        foreach (var item in _details._selection)
                            LanraVia.Db.Statistic.StatsManager.UpdateTrackStatistic(item);
                        OnGeometryChanged();
                        Refresh();
                    }
                };
                _joinButton = new Button() { Text = LanraVia.Localization.AppResources.TextJoin };
                _joinButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress((sender as Button).Text + " " + _details._selection.ToString(), LanraVia.eReportStatus.Title);
                    // The joined result goes to a new info dialog. The current selection is not
                    // flagged as changed and no undo entry is recorded.
                    var joined = await LanraVia.Geo.TrackProzessor.JoinTracksAsync(_details._selection);
                    QvxApp.XplorerManager.InfoDialogs.NewInfo(joined);
                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                };
                _toRouteButton = new Button() { Text = LanraVia.Localization.AppResources.CopyToNewRoute };
                _toRouteButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress(
                        (sender as Button).Text + " " + _details._selection.ToString(),
                        LanraVia.eReportStatus.Title);

                    // ToRoute yields a separate selection of routes, which gets the default view
                    // model and category before it is shown.
                    var routeSelection = await LanraVia.Geo.TrackProzessor.ToRoute(_details._selection);

                    LanraVia.Db.DefaultTables.AssignDefaultViewmodelAndCat(routeSelection);
                    QvxApp.XplorerManager.InfoDialogs.ShowInfo(routeSelection);

                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                };

                Button revertButton = new Button() { Text = LanraVia.Localization.AppResources.TrackRevert };
                revertButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress((sender as Button).Text + " " + _details._selection.ToString(), LanraVia.eReportStatus.Title);
                    // No undo entry is added here, unlike the closing and speed/course tools. The
                    // geometry is marked changed only when RevertTrack returns true.
                    if (await LanraVia.Geo.TrackProzessor.RevertTrack(_details._selection))
                    {
                        OnGeometryChanged();
                    }
                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                    Refresh();
                };
                Button calcspeedcourseButton = new Button() { Text = LanraVia.Localization.AppResources.CalcSpeedCourse };
                calcspeedcourseButton.Click += async (sender, e) =>
                {
                    _status.ReportProgress((sender as Button).Text + " " + _details._selection.ToString(), LanraVia.eReportStatus.Title);
                    QvxApp.UndoManager.AddHistory(_details._selection, LanraVia.Db.WhatsChanging.Features);

                    if(await LanraVia.Geo.TrackProzessor.CalcSpeedCourse(_details._selection))
                    {
                        OnGeometryChanged();
                    }

                    _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                    Refresh();
                };

                //Reduce
                Control tracksimplyControl()
                {
                    // Labels and values are paired by position. For example, index 0 "# points"
                    // maps to Points and index 4, the meter label, maps to User, so both lists
                    // must keep the same order and length.
                    var reducemodePicker = new OptionPicker<LanraVia.Geo.TrackProzessor.ReduceMode>(
                                    LanraVia.Localization.AppResources.TrprocResolution)
                    {
                        ValueLabels = new System.Collections.Generic.List<string>(
                            new[] {
                            "# " + LanraVia.Localization.AppResources.TextPoints,
                            LanraVia.Localization.AppResources.TracklogResolutionLow,
                            LanraVia.Localization.AppResources.TracklogResolutionMed,
                            LanraVia.Localization.AppResources.TracklogResolutionFine,
                            LanraVia.Localization.AppResources.XMeter }),
                        Values = new System.Collections.Generic.List<LanraVia.Geo.TrackProzessor.ReduceMode>(
                            new[] {
                            LanraVia.Geo.TrackProzessor.ReduceMode.Points,
                            LanraVia.Geo.TrackProzessor.ReduceMode.Low,
                            LanraVia.Geo.TrackProzessor.ReduceMode.Medium,
                            LanraVia.Geo.TrackProzessor.ReduceMode.Fine,
                            LanraVia.Geo.TrackProzessor.ReduceMode.User
                    })
                    };

                    // The initial value comes from the saved settings, and the allowed range is 0
                    // to 1,000,000 in steps of 1.
                    var pointsStepper = new LabelNumericStepper("",
                        QvxApp.Settings.Dialogs.TrackReducePoints,
                        0, 1000000, 1,
                        0, 70,
                        "", 0,
                        null);
                    // The meter distance used by the User mode, seeded from the saved settings
                    // with the same range as the point count.
                    var usermeterStepper = new LabelNumericStepper("",
                         QvxApp.Settings.Dialogs.TrackReduceUserMeters,
                         0, 1000000, 1,
                         0, 70,
                         "", 0,
                         null);
                    // At most one stepper is visible: Points shows the point count, User shows the
                    // meter distance, and Low, Medium and Fine hide both.
                    reducemodePicker.OnNewValue += (v) =>
                    {
                        pointsStepper.Visible = v == LanraVia.Geo.TrackProzessor.ReduceMode.Points;
                        usermeterStepper.Visible = v == LanraVia.Geo.TrackProzessor.ReduceMode.User;
                    };
                    // load values
                    reducemodePicker.SelectedItem = QvxApp.Settings.Dialogs.TrackreduceMode;

                    Button reduceButton = new Button() { Text = LanraVia.Localization.AppResources.TrprocReduce };
                    reduceButton.Click += async (sender, e) =>
                    {
                        var text = LanraVia.Localization.AppResources.TrprocReduce  + " " + LanraVia.Localization.AppResources.TrprocResolution;
                        _status.ReportProgress(text + _details._selection.ToString(), LanraVia.eReportStatus.Title);

                        QvxApp.UndoManager.AddHistory(_details._selection, LanraVia.Db.WhatsChanging.Features);
                        // Both stepper values are passed whatever the mode, so the operation
                        // itself must pick the relevant one. The casts to int drop any fractional
                        // part.
                        await LanraVia.Geo.TrackProzessor.ReduceAsync(_details._selection, reducemodePicker.SelectedItem, (int)pointsStepper.Value, (int)usermeterStepper.Value);

                        // save values
                        QvxApp.Settings.Dialogs.TrackreduceMode = reducemodePicker.SelectedItem;
                        QvxApp.Settings.Dialogs.TrackReducePoints = (int)pointsStepper.Value;
                        QvxApp.Settings.Dialogs.TrackReduceUserMeters = (int)usermeterStepper.Value;

                        // Unlike the other tools, this one marks the geometry changed
                        // unconditionally, whether or not any point was removed.
                        OnGeometryChanged();
                        _status.ReportProgress("", LanraVia.eReportStatus.Ready);
                        Refresh();
                    };
                    return StandardLayouts.StdLayoutVLRStd(HorizontalAlignment.Right, 6,
                        reduceButton,
                        reducemodePicker,
                        pointsStepper,
                        usermeterStepper,
                        null
                        );
                }

                ExpanderEx expBezier = new ExpanderEx("TrackExpBezier", false, true);
                expBezier.Header = LanraVia.Localization.AppResources.TextTools + " ...";
                // Every tool is grouped inside the expander, while the recalculate button stays
                // outside it.
                expBezier.Content = StandardLayouts.StdLayoutVLRStd(
                    tracksimplyControl(),
                    elevationonlineButton,
                    _joinButton,
                    closeFpsButton,
                    _toRouteButton,
                    revertButton,
                    calcspeedcourseButton);

                //Main
                var tlp = new TableLayout() { Padding = 0, Spacing = new Size(3, 6) };
                // Rows from top to bottom are the status line, the right-aligned recalculate
                // button, the tools expander, and then an empty row added at the end.
                tlp.Rows.Add(new TableRow(_status));
                tlp.Rows.Add(new TableRow(StandardLayouts.StdLayoutVLRStd(HorizontalAlignment.Right, _recalcButton, null)));
                tlp.Rows.Add(new TableRow(expBezier));
                //Spacer
                tlp.Rows.Add(null);

                return tlp;
            };
        }

        /// <summary>
        /// Shared follow-up for every tool that changes geometry. It marks the trackpoint and XY
        /// tabs to reload when they are next needed, records the change for SaveChanges, and
        /// notifies the owner through afterChange.
        /// </summary>
        private void OnGeometryChanged()
        {
            // update lazyloadgecontrols
            _details._lazyTabControl.SetNeedRefresh(typeof(TrackpointsControl));
            _details._lazyTabControl.SetNeedRefresh(typeof(XYControl));
            _geometryChanged = true;
            _details.afterChange(true, true);
        }

        #region Interface IDetails
        System.Collections.Generic.List<Command> IDetails.ToolbarCommands
        {
            // A new empty list is returned on each read, so this page adds no toolbar commands.
            get { return new System.Collections.Generic.List<Command>(); }
        }

        /// <summary>
        /// Refresh runs after base.LazyLoad so the freshly created controls get their enabled state
        /// and summary straight away.
        /// </summary>
        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }
        public void Refresh()
        {
            // Before lazy loading, _joinButton and _status are still null, so this early return is
            // required.
            if (NeedLazyLoad) return;
            // Joinbutton
            _joinButton.Enabled = _details._selection.Count > 1;

            // Status
            if (_details._selection.Count > 1)
            {
                // With more than one item selected the joined summary is shown; otherwise the
                // summary of the first marked item is used.
                _status.ReportProgress(_details._selection.JoinedSummary(), LanraVia.eReportStatus.Done);
            }
            else
            {
                _status.ReportProgress(_details._selection.MarkFirstItem.Summary, LanraVia.eReportStatus.Done);
            }
        }

        /// <summary>
        /// Only ever raises c to Features; when no geometry changed, the caller's value is left
        /// unchanged.
        /// </summary>
        public void SaveChanges(ref LanraVia.Db.WhatsChanging c)
        {
            if (NeedLazyLoad) return;
            if (_geometryChanged)
                c = LanraVia.Db.WhatsChanging.Features;
        }
        #endregion
    }
}
