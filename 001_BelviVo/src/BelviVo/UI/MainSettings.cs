/*
 * Builds the application settings dialog: a tree of pages on the left and a scrollable area on the
 * right that shows the page picked in the tree. Each page is a SettingsTreeGridItem that holds a
 * caption, a numeric id and a factory delegate. The factory runs the first time its page is shown,
 * and the control it returns is cached. Selecting a page writes its id into
 * Settings.SettingsControlTab, and ShowAsync reads that value back so the dialog reopens on the
 * last page visited. Most page controls bind directly to properties of the Settings object, and
 * closing the dialog calls QvxApp.SaveSettings.
 */
namespace BelviVo.UI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Eto.Drawing;
    using Eto.Forms;
    using LanraVia.Localization;
    using BelviVo.Settings;
    using BelviVo.Settings.Controls;
    using BelviVo.UI.Routing;
    using BelviVo.UI.Xplorer;
    using SylaNor.Maps;
    using SylaNor.Maps.Dashboard;
    using World = SylaNor.Maps.World;

    /// <summary>
    /// All layout and event wiring happens in the constructor. Afterwards the panel keeps only the
    /// tree and its item collection as state.
    /// </summary>
    public class MainSettings : Panel
    {
        /// <summary>
        /// Requested starting page for ShowAsync. Default means the page id saved in settings. The
        /// numeric value 3 of Search is not a page id; ShowAsync translates Search to 400.
        /// </summary>
        public enum InitTab
        {
            Default,
            Search = 3,
        }

        /// <summary>
        /// Left-hand navigation tree whose DataStore is allsettings.
        /// </summary>
        private readonly TreeGridView tree;
        /// <summary>
        /// Top-level pages in display order. Child pages hang off their parent's Children and are
        /// searched only one level deep by the id lookup in the constructor.
        /// </summary>
        private readonly TreeGridItemCollection allsettings;

        /// <summary>
        /// Opens the settings dialog modally and completes when it closes. The starting page comes
        /// from the persisted SettingsControlTab unless Search is requested.
        /// </summary>
        internal static async Task ShowAsync(InitTab inittab = InitTab.Default)
        {
            int activeTab = QvxApp.Settings.SettingsControlTab;

            if (inittab == InitTab.Search)
            {
                // 400 matches the id given to the search page in the constructor. If the two
                // values diverge, the lookup finds no match and falls back to the first page.
                activeTab = 400;
            }

            var mainSettings = new MainSettings(QvxApp.Settings, activeTab);
            var settingsDialog = new DialogEx(AppResources.MainSettingsPageTitle, AppResources.MainSettingsPageTitle, mainSettings, "DlgPersistent")
            {
                Size = new Size(600, 570),
                Resizable = true
            };
            settingsDialog.HideKeepOpen();

            // Saving is attached to the Closing event rather than to a button. The settings are
            // persisted whenever the dialog closes, including the page id recorded by the tree.
            settingsDialog.AbortButton.Text = AppResources.CloseButton;
            settingsDialog.Closing += OnDialogClosing;

            await settingsDialog.ShowModalAsync();
        }

        /// <summary>
        /// Persists the settings when the dialog closes; it leaves e untouched, so the close is
        /// never cancelled.
        /// </summary>
        private static void OnDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            QvxApp.SaveSettings(false);
        }

        /// <summary>
        /// settings is the object every page binds to. tabindex is a page id resolved by childById,
        /// and unknown ids fall back to the first page.
        /// </summary>
        public MainSettings(BelviVo.Settings.Settings settings, int tabindex)
        {
            // Right-hand area whose Content is replaced on every selection change.
            var scroll = new Scrollable { Border = BorderType.None };
            this.tree = new TreeGridView { Width = 160, ShowHeader = true };
            this.tree.Columns.Add(PresenterExtensions.rso("Name", "Name", null, TextAlignment.Left, false, 0, false));
            // Selection puts the page into the scroll area, building it on first visit through
            // SettingsControl. It also records the page id, so the next ShowAsync reopens on this
            // page.
            this.tree.SelectedItemChanged += new System.EventHandler<EventArgs>((object sender, System.EventArgs e) =>
            {
                var p = this.tree.SelectedItem as SettingsTreeGridItem;
                scroll.Content = p.SettingsControl;
                
                settings.SettingsControlTab = p.Id;
            });

            this.allsettings = new TreeGridItemCollection();

            // Ids used for restoring the last page: general 100, units 150, photos 160, marks 300,
            // rendering 350, expert 360, search 400, routing 500, GPS 600, toolbar 700, map 700,
            // dashboard 710.
            var general = new SettingsTreeGridItem(delegate
            {
                // One pair of widths is shared by the button-size row and the language row so
                // their labels and controls line up.
                var labelWidth = 140;
                var controlWidth = 80;
                var generalControl = settings.General.CreateLanguageControl(labelWidth, controlWidth);
                var generalOptions = settings.General.CreateUpdatesControl();

                var appGroup = new GroupBox { Text = LanraVia.Localization.AppResources.AppUI };
                appGroup.Content = StandardLayouts.StdLayoutVLRStd(
                    settings.MainWindowLayout.GetButtonSizeControl(labelWidth, controlWidth),
                    generalControl);

                var xplorerControl = settings.XPlorer.CreateControl();
                var userControl = QvxApp.SettingsUser.CreateCloudControl();

                var extraControl = kG.wA1.Cav();

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.TextGeneral),
                    appGroup,
                    QvxApp.NetDropManager.SettingsControl,
                    generalOptions,
                    xplorerControl,
                    userControl,
                    extraControl,
                    null
                    );
            }, AppResources.TextGeneral, 100);
            // Pages appear in the order they are added, not in id order. Only general and units
            // are added here; the rest are added after all pages are defined.
            this.allsettings.Add(general);

            var units = new SettingsTreeGridItem(delegate
            {
                var unitsControl = settings.Units.UnitControl();

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.SettingUnits),
                    unitsControl,
                    null
                    );
            }, AppResources.SettingUnits, 150);
            this.allsettings.Add(units);

            var marksdefalt = new SettingsTreeGridItem(delegate
            {
                var marksControl = settings.Maps.CreateUserStylesControl();

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.MarksDefault),
                    marksControl,
                    null
                    );
            }, AppResources.MarksDefault, 300);

            // This page builds a fresh RenderMapSettings object for its UI and takes nothing from
            // settings here.
            var rendering = new SettingsTreeGridItem(delegate
            {
                var rendersetings = new RenderMapSettings();

                return rendersetings.CreateUI();
            }, "Rendering", 350);

            var expert = new SettingsTreeGridItem(delegate
            {
                var e1 = new BoolSettingControl(AppResources.CyterixExpertMode, settings.Maps, nameof(settings.Maps.CyterixExpertEditMode), 0);
                // Toggling expert edit mode redraws every tile and reselects the item in the
                // active Xplorer details view.
                e1.Checkbox.CheckedChanged += new System.EventHandler<EventArgs>((object s, System.EventArgs e) =>
                {
                    QvxApp.MapsManager.NotifyUpdate(World.eRenderLoopFlags.RedrawAllTiles);
                    QvxApp.XplorerManager.Active.DetailsControl.ReSelect();
                });

                // Bound by a literal property name, unlike the nameof binding above, so renaming
                // that maps property would not be caught by the compiler.
                var e2 = new BoolSettingControl("Expert debugging tools", settings.Maps, "ExpertDebugTools", 0);
                e2.Checkbox.CheckedChanged += new System.EventHandler<EventArgs>((object s, System.EventArgs e) =>
                {
                    // This toggle only sends the CyterixRefresh flag, not a full tile redraw.
                    QvxApp.MapsManager.NotifyUpdate(World.eRenderLoopFlags.CyterixRefresh);
                });

                var desc = new Label { Text = AppResources.CyterixExpertModeTooltip };

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.TextRendertheme),
                    e1, e2, null);
            }, AppResources.TextRendertheme, 360);

            var routeing = new SettingsTreeGridItem(delegate
            {
                var parameterControl = new RoutingParameterControl(QvxApp.Settings.Navi, blank: false);

                _ = QvxApp.Settings.Navi.ProfileFlags;
                _ = QvxApp.Settings.Navi.ProfileMoreOptions;
                // Every parameter change from the editor is written straight into the navigation
                // settings.
                parameterControl.OnParameterChanged += new ParameterChangedDelegate((p) =>
                {
                    QvxApp.Settings.Navi.SetRoutingParameter(p);
                });

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.NaviPageTitle),
                    parameterControl.EtoGui(true),
                    settings.Navi.GetSpeechInstructionSection());
            }, AppResources.NaviPageTitle, 500);

            var searching = new SettingsTreeGridItem(delegate
            {
                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.FindOptions),
                    settings.Search.CreateSearchWhereControl());
            }, AppResources.TextSearch, 400);

            var camerasphoto = new SettingsTreeGridItem(delegate
            {
                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.TextDbPhotos),
                    settings.PhotoSettings.CreatePhotosControl(0),
                    null);
            }, AppResources.TextDbPhotos, 160);

            var gpss = new SettingsTreeGridItem(delegate
            {
                var m1 = settings.Gps.GetTracklogSection();
                var m2 = settings.Gps.GetMapSection();
                var m3 = settings.Gps.GetMyLocationNameSection();
                settings.Gps.GetSerialPortSection();

                // Captions and sections alternate: tracklog under the first caption, then the map
                // section, then the location-name section.
                return StandardLayouts.Table(
                    StandardLayouts.Control("Down load"),
                    m1,
                    StandardLayouts.Control(AppResources.MapPageTitle),
                    m2,
                    StandardLayouts.Control(AppResources.TextNewWp),
                    m3);
            }, "GPS-Live", 600);

            var buttonbar = new SettingsTreeGridItem(delegate{
                // One handler shared by all toolbar toggles below. After any change it updates map
                // toolbar visibility, refreshes all Xplorer views and reapplies the main window
                // toolbars, in that order.
                var resetmaps = new System.Action<object, object>(delegate(object s, object v)
                {
                    QvxApp.MapsManager.UpdateToolbarVisibility();
                    QvxApp.XplorerManager.RefreshAll();
                    QvxApp.MainWindow.ApplyToolbarSettings();
                });

                return StandardLayouts.Table(
                    StandardLayouts.GArea(AppResources.TextToolbar, 200),
                    new Label { Text = "(Might need some restart)" },
                    new BoolSettingControl(AppResources.TextPlanning, settings.Toolbars, nameof(settings.Toolbars.MainPlanning), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.MenuEdit, settings.Toolbars, nameof(settings.Toolbars.MainEdit), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.Navigate, settings.Toolbars, nameof(settings.Toolbars.MainNavigate), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.MainSettingsPageTitle, settings.Toolbars, nameof(settings.Toolbars.MainSettings), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.TextWindow, settings.Toolbars, nameof(settings.Toolbars.MainWindows), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.TextSearch + " & Geo-Tools", settings.Toolbars, nameof(settings.Toolbars.MainSearchPM), 10) { ValueChangedAction = resetmaps },
                    new Label { Text = "Special for Xplorer" },
                    new BoolSettingControl("Also in Flyout", settings.Toolbars, nameof(settings.Toolbars.XplorerDefault), 10) { ValueChangedAction = resetmaps },
                    new Label { Text = "Special for Maps" },
                    new BoolSettingControl(AppResources.TextDbMaps, settings.Toolbars, nameof(settings.Toolbars.MapDefault), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl("Map List Information", settings.Toolbars, nameof(settings.Toolbars.MapZoom), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl(AppResources.MenuEdit, settings.Toolbars, nameof(settings.Toolbars.MapEdit), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl("Tile fetch", settings.Toolbars, nameof(settings.Toolbars.MapGoogleEarthToolbar), 10) { ValueChangedAction = resetmaps },
                    new BoolSettingControl("Map cache database", settings.Toolbars, nameof(settings.Toolbars.MapMultimapToolbar), 10) { ValueChangedAction = resetmaps },
                    new Label());
            }, AppResources.TextToolbar, 700);

            // This page also uses id 700, like the toolbar page. Because the toolbar page is added
            // first, childById returns the toolbar page for a stored 700.
            var mapsettings = new SettingsTreeGridItem(delegate
            {
                var zoomcontrol = settings.Maps.ShowInMap.CreateInitialZoomGroupBoxWithFirstpoint();
                var wincontrol = settings.Maps.ShowInMap.CreateWhichWindowGroupBox(false);

                var setmenu =
                new Action<object, object>(delegate (object s, object v)
                {
                    // When AlwaysAskParameter is true, both group boxes are disabled; when it is
                    // false, both are enabled.
                    zoomcontrol.Enabled = !settings.Maps.ShowInMap.AlwaysAskParameter;
                    wincontrol.Enabled = !settings.Maps.ShowInMap.AlwaysAskParameter;
                });

                // Binding is by property name on ShowInMap, and every change reruns setmenu to
                // keep the group boxes in step.
                var bool1 = new BoolSettingControl(AppResources.MapSettingAlwaysAskParameter, settings.Maps.ShowInMap, "AlwaysAskParameter", 0) { ValueChangedAction = setmenu };

                var bool2 = new BoolSettingControl(AppResources.MapSettingRememberActivetMapView, settings.Maps, "RememberSession", 0);
                var bool3 = new BoolSettingControl(AppResources.MapSettingZoomCentersCursor, settings.Maps, "ZoomCentersCursor", 0);
                var bool4 = new BoolSettingControl(AppResources.MapSettingZoomMarkAfterDrop, settings.Maps, "ZoomMarkAfterDrop", 0);
                var bool5 = new BoolSettingControl(AppResources.MapSettingReverseMouseWheel, settings.Maps, "ReverseMouseWheelZoom", 0);

                // A crosshair change notifies the map render loop with the DashSettingsChanged
                // flag.
                var bool6 = new BoolSettingControl(AppResources.CrosshairInMap, settings.Maps, nameof(settings.Maps.MouseCrosshair), 0)
                {
                    ValueChangedAction = new System.Action<object, object>(
                           delegate (object s, object v) {
                           QvxApp.MapsManager.NotifyUpdate(World.eRenderLoopFlags.DashSettingsChanged);
                       })
                };

                // Numeric control typed on string and bound to ImageExportWithThisNameOnly, with
                // its numeric arguments all zero.
                var number = new NumericSettingControl<string>(AppResources.MapExportWemIcon + " (WuX)", settings.Maps, nameof(settings.Maps.ImageExportWithThisNameOnly), 0, 0, 0, false);

                // Runs once while the page is built, so the group boxes match the stored value
                // before the checkbox is ever toggled.
                setmenu.Invoke(null, null);

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.TextShowInMap + "..."),
                    bool1,
                    StandardLayouts.StdLayoutV(zoomcontrol, wincontrol, VerticalAlignment.Stretch),
                    StandardLayouts.Control(AppResources.TextGeneral),
                    bool2,
                    bool3,
                    bool4,
                    bool5,
                    bool6,
                    number);
            }, AppResources.MapPageTitle, 700);

            var dashboard = new SettingsTreeGridItem(delegate
            {
                var resetButton = new kG.Bdz { Text = AppResources.ResetDefaultValues };

                // After confirmation, reset only nulls the two stored dashboards. The editors
                // already on screen keep their content because this page's control is cached. The
                // null check below fills in defaults the next time this page is built, which
                // happens only in a new dialog.
                resetButton.Click += (object s, EventArgs e) =>
                {
                    var confirmed = Helper.AskCancel(resetButton.Text + "\n" + string.Format(AppResources.PleaseRestartAppSetting, ""), null, MessageBoxDefaultButton.OK);

                    if (confirmed == true) 
                    {
                        settings.Maps.MapDashbord = null;
                        settings.Maps.NaviDashbord = null;
                    }
                };

                // Missing dashboards are replaced with the defaults before the editors are built, so
                // CreateMapSettingsControl and CreateNaviSettingsControl never receive null.
                if (settings.Maps.MapDashbord == null) settings.Maps.MapDashbord = MapWindowDashboard._defaultMapDashboard;
                if (settings.Maps.NaviDashbord == null) settings.Maps.NaviDashbord = MapWindowDashboard._defaultNaviDashboard;

                var c1 = new Panel { Content = MapWindowDashboard.CreateMapSettingsControl(settings.Maps.MapDashbord) };
                var c2 = new Panel { Content = MapWindowDashboard.CreateNaviSettingsControl(settings.Maps.NaviDashbord) };

                return StandardLayouts.Table(
                    StandardLayouts.Control(AppResources.Dashboard),
                    c1, c2,
                    StandardLayouts.DVBox(resetButton)
                    );
            }, AppResources.Dashboard, 710);

            // Final tree: general, units, toolbar, map (with dashboard, marks, rendering and
            // expert beneath it), search, GPS, routing, photos.
            this.allsettings.Add(buttonbar);
            this.allsettings.Add(mapsettings);
            mapsettings.Children.Add(dashboard);
            mapsettings.Children.Add(marksdefalt);
            mapsettings.Children.Add(rendering);
            mapsettings.Children.Add(expert);
            this.allsettings.Add(searching);
            this.allsettings.Add(gpss);
            this.allsettings.Add(routeing);
            this.allsettings.Add(camerasphoto);

            // Only top-level rows are expanded; no child row has children of its own.
            foreach (SettingsTreeGridItem row in this.allsettings)
            {
                row.Expanded = true;
            }

            // Looks for the id among top-level rows first, then among each row's direct children,
            // expanding the parent when a child matches. For example, 360 matches no top-level
            // row, so the search reaches the map page and returns its expert child. An id found
            // nowhere, such as 0, returns the first page, general.
            Func<int, SettingsTreeGridItem> childById = delegate (int id)
            {
                foreach (SettingsTreeGridItem row in this.allsettings)
                {
                    if (row.Id == id)
                    {
                        return row;
                    }
                    else
                    {
                        foreach (SettingsTreeGridItem row2 in row.Children)
                        {
                            if (row2.Id == id)
                            {
                                row.Expanded = true;
                                return row2;
                            }
                        }
                    }
                }

                return this.allsettings.First() as SettingsTreeGridItem;
            };

            // The tree gets its data store before the initial page is selected, so the item
            // returned by childById is already part of the tree when it becomes the selection.
            this.tree.DataStore = this.allsettings;
            this.tree.SelectedItem = childById(tabindex);

            var main = new TableLayout() { Padding = 6 };
            // The tree and the page area share a single row, with the tree at its fixed 160 width.
            main.Rows.Add(new TableRow(this.tree, scroll));

            this.Content = main;
        }

        /// <summary>
        /// Tree row that carries a page caption, an id and a lazily built page control.
        /// </summary>
        private class SettingsTreeGridItem : TreeGridItem
        {
            private string _name;
            private int _id;
            private Control _control;
            private Func<Control> _createControl;

            /// <summary>
            /// Caption-only row: its id stays 0 and it has no factory, so SettingsControl returns
            /// null.
            /// </summary>
            public SettingsTreeGridItem(string name)
            {
                this._name = name;
            }

            /// <summary>
            /// The factory is stored, not invoked; nothing is built until SettingsControl is read.
            /// </summary>
            public SettingsTreeGridItem(Func<Control> createControl, string name, int id)
            {
                this._id = id;
                this._name = name;
                this._createControl = createControl;
            }

            public string Name => this._name;

            public int Id => this._id;

            /// <summary>
            /// Builds the control on first access and returns the same instance afterwards. If the
            /// factory returns null, it is invoked again on the next access.
            /// </summary>
            public Control SettingsControl
            {
                get
                {
                    if (this._control == null)
                    {
                        this._control = this._createControl?.Invoke();
                    }
                    return this._control;
                }
            }
        }
    }
}
