/*
 * Collects map-window preferences: rendering quality and scale, tile jobs, default styles, the
 * last session, how new content is shown in a map, terrain-model parameters and a set of debug
 * switches. Nested types group related options, and several of them build their own Eto setting
 * controls, bound to their properties by name. Members marked JsonIgnore, such as TestDebug,
 * RenderScaleFactor and the style choice, are not written to JSON, so they start from their
 * defaults each time settings are loaded. Session.DefaultSession builds a fresh starting session
 * from the asset database and the account manager.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Eto.Drawing;
using Eto.Forms;

using Newtonsoft.Json;

using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Dems;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Portal;


using BelviVo.Settings.Controls;
using BelviVo.UI;
using BelviVo.UI.Xplorer;

using SylaNor;
using SylaNor.Maps.Dashboard;
using static BelviVo.Settings.MapSettings;

namespace BelviVo.Settings {
    public class MapSettings {
        [JsonIgnore]
        public TestDebugParameters TestDebug { get; set; } = new TestDebugParameters();
        public bool TextureQualityLinear { get; set; } = false;
        public bool TextureLightShader { get; set; } = false;
        [Obsolete("dont use anymore")]
        [JsonIgnore]
        public int TextureSizeOld { get; set; } = 256;
        public int MaxConcurrentTileJobs { get; set; } = 12;
        public int MultipassSamples { get; set; } = 8;
        public bool UseShader150 { get; set; } = false;

        public bool CyterixExpertEditMode { get; set; } = true;
        public bool CyterixRenderUmknown { get; set; } = false;
        public bool ExpertDebugTools { get; set; } = false;
        public int RegionToCache { get; set; } = 20;
        public string DefaultRenderThemeName { get; set; } = @"TangoMaps";
        public DrawingEntityType NewDrawingType { get; set; } = DrawingEntityType.Way;
        public int TileSegmentCount { get; set; } = 10;

        public float UserScaleFactor { get; set; } = 1.0f;

        public int LevelOffset { get; set; } = 0;

        public bool MouseCrosshair { get; set; } = false;

        /// <summary>
        /// Combines the user's zoom with the screen DPI factor: a user factor of 1.5 on a display
        /// with factor 2 renders at 3. Because it is computed on each read, it is never stored.
        /// </summary>
        [JsonIgnore]
        public float RenderScaleFactor {
            get {
                return UserScaleFactor * EtoHelper.ScreenDpiFactor;
            }
        }

        public MapWindowDashboard MapDashbord { get; set; }
        public MapWindowDashboard NaviDashbord { get; set; }
        public bool RememberSession { get; set; } = false;
        public Session LastSession { get; set; }
        public ShowInMapParameters ShowInMap { get; set; } = new ShowInMapParameters();
        public DemParamters Dem { get; set; } = new DemParamters();

        /// <summary>
        /// Remembers the style type last picked in CreateUserStylesControl, so reopening that
        /// control starts on the same type; it lives only as long as this object.
        /// </summary>
        [JsonIgnore]
        DefaultStyles.StyleTypes _choice = DefaultStyles.StyleTypes.Ways;

        /// <summary>
        /// Has no initializer, so it stays null unless it is loaded or set.
        /// </summary>
        public Dictionary<DefaultStyles.StyleTypes, IMarkStyle> UserStyles { get; set; }

        public List<Tuple<string, string, int>> RecentShown { get; set; } = new List<Tuple<string, string, int>>();

        public bool ZoomCentersCursor { get; set; } = false;
        public bool ZoomMarkAfterDrop { get; set; } = false;

        public bool PMTreemodeDatatype { get; set; } = true;
        public bool PMHighlightSelectedInMap { get; set; } = true;
        public bool ReverseMouseWheelZoom { get; set; } = false;

        public string QmzKey { get; set; } = null;

        public List<string> DontShowLegendOnLoad { get; set; } = new List<string>();

        /// <summary>
        /// Starts as null rather than as an empty list, so readers must check for null.
        /// </summary>
        public List<LocalDem> LocalDems { get; set; } = null;

        /// <summary>
        /// When set, an image export writes only files of this name.
        /// </summary>
        public string ImageExportWithThisNameOnly { get; set; }

        /// <summary>
        /// Builds the default-style editor: a type picker above a panel that shows the StyleControl
        /// for the chosen type. Both the picker's change handler and the Reset link replace the
        /// panel's content, so the panel shows the editor for the current picker value.
        /// </summary>
        public Control CreateUserStylesControl() {
            Control control;

            Panel panel = new Panel();
            Label l = new Label() { Text = AppResources.MarksDefaultHint };
            EnumDropDown<DefaultStyles.StyleTypes> picker = new EnumDropDown<DefaultStyles.StyleTypes>();
            LinkButton reset = new LinkButton() { Text = "Reset" };
            reset.Click += (a, b) => {
                // Reset asks for confirmation first; declining leaves the user styles and the
                // panel unchanged. After ResetUserStyles, the editor is rebuilt so that it shows
                // the restored defaults instead of the old values.
                if (Helper.AskCancel("Reset user defined styles to default?")) {
                    DefaultStyles.ResetUserStyles();
                    control = StyleControl.CreateDefault(picker.SelectedValue);
                    panel.Content = control;
                }
            };
            picker.SelectedValueChanged += (s, e) => {
                _choice = picker.SelectedValue;
                control = StyleControl.CreateDefault(picker.SelectedValue);
                panel.Content = control;
            };
            // The value is assigned after the handler is attached, so the change handler can fill
            // the panel with the editor for the remembered type.
            picker.SelectedValue = _choice;

            return StandardLayouts.StdLayoutVLRStd(l, picker, new Label(), panel, reset);
        }

        public Control CreateUserStylesPickerControl() {
            Panel panel = new Panel();
            Label l = new Label() { Text = AppResources.MarksDefaultHint };
            OptionPicker<DefaultStyles.StyleTypes> treeview = new OptionPicker<DefaultStyles.StyleTypes>("", 0, 0, 0);
            return null;
        }

        /// <summary>
        /// A stored map session: an identifier, the project and its list of project items.
        /// </summary>
        public class Session {
            public string Uid { get; set; }
            public Project Project { get; set; }
            public List<ProjectItem> ProjectItems { get; set; }

            /// <summary>
            /// Builds a new session on every read rather than caching one.
            /// </summary>
            public static Session DefaultSession {
                get {
                    ViewModel db = QvxApp.DatabaseFactory.StandardDb(LanraVia.Db.DefaultDbs.DbType.Asset);
                    // Picks the webmercator map when the main screen's bounds are taller than 1200
                    // and the umts map otherwise, so a screen 1080 high gets umts. The map is
                    // wrapped in a MapEx with the asset database, and its UID becomes the source
                    // of the main-canvas item below.
                    UID webmerUid = UID.Create(new MapEx(EtoHelper.MainScreen.Bounds.Height > 1200 ? db.FindFirstMark("webmercator", EnumsConsts.eDatatypes.File) as MapItem : db.FindFirstMark("umts", EnumsConsts.eDatatypes.File) as MapItem, db));

                    // The project is named after the account manager's default; the first item is
                    // the main canvas centred at latitude 51, longitude 10.5, and the second adds
                    // an overlay database file.
                    Session session = new Session() {
                        Project = new Project() { Name = QvxApp.AccountManager.Default },
                        ProjectItems = new List<ProjectItem>() {
                            new ProjectItem() { Source = webmerUid.ToString(), Flags = (int)(ProjectItemFlags.maincanvas | ProjectItemFlags.mapalternative), Lat = 51, Lon = 10.5, Alt = 4.233091e+06 },
                            new ProjectItem() { Source = @"dummydb.qmdx", Flags = (int)(ProjectItemFlags.overlaydb), Lat = 0, Lon = 0 },
                        }

                    };
                    return session;
                }
            }
        }

        /// <summary>
        /// Terrain-model options edited through CreateGroupBox, where both steppers get the passed
        /// callback as their ValueChangedAction.
        /// </summary>
        public class DemParamters {
            public int MeshSegments { get; set; } = 16;
            public int ElevationFactorPercent { get; set; } = 100;
            public GroupBox CreateGroupBox(Action<object, object> a) {
                NumericStepperSettingControl segmentstep = new NumericStepperSettingControl(@"mesh segments/km", this, "MeshSegments", 4, 64, 0, 4, 0, 110, 60) { ValueChangedAction = a };
                NumericStepperSettingControl altfactorstep = new NumericStepperSettingControl(AppResources.SettingDemElevationFactor, this, "ElevationFactorPercent", 10, 1000, 0, 10, 0, 110, 60) { ValueChangedAction = a };
                // The group is hidden unless AccountManager.EmH() returns true.
                GroupBox gb = new GroupBox() { Text = AppResources.HeighModelMenu, Visible = QvxApp.AccountManager.EmH() };
                gb.Content = StandardLayouts.Table(segmentstep, altfactorstep);
                return gb;
            }
        }
        /// <summary>
        /// Describes how content is placed in a map: which window, the initial zoom, whether to ask
        /// first and whether it replaces the main map. The static presets are shared instances, so
        /// editing one changes it wherever it is used; Clone gives a separate copy.
        /// </summary>
        public class ShowInMapParameters {
            public static ShowInMapParameters JustAddToMapFirstpoint = new ShowInMapParameters() { InitialZoom = ShowInMapParameters.InitialZoomEnum.Firstpoint, WhichWin = ShowInMapParameters.WhichWinEnum.CurrentOverlay, AlwaysAskParameter = false, ReplaceMainmap=false };
            public static ShowInMapParameters JustAddToMapExtent = new ShowInMapParameters() { InitialZoom = ShowInMapParameters.InitialZoomEnum.Extent, WhichWin = ShowInMapParameters.WhichWinEnum.CurrentOverlay, AlwaysAskParameter = false, ReplaceMainmap = false };
            public static ShowInMapParameters JustAddToMapCurrent = new ShowInMapParameters() { InitialZoom = ShowInMapParameters.InitialZoomEnum.Current, WhichWin = ShowInMapParameters.WhichWinEnum.CurrentOverlay, AlwaysAskParameter = false, ReplaceMainmap = false };
            public static ShowInMapParameters OpenNewMainmap = new ShowInMapParameters() { InitialZoom = ShowInMapParameters.InitialZoomEnum.Extent, WhichWin = ShowInMapParameters.WhichWinEnum.New, AlwaysAskParameter = false, ReplaceMainmap = true };
            public static ShowInMapParameters ReplaceMainmapCurrent = new ShowInMapParameters() { InitialZoom = ShowInMapParameters.InitialZoomEnum.Current, WhichWin = ShowInMapParameters.WhichWinEnum.CurrentOverlay, AlwaysAskParameter = false, ReplaceMainmap = true };

            public WhichWinEnum WhichWin { get; set; }
            public InitialZoomEnum InitialZoom { get; set; }
            public bool AlwaysAskParameter { get; set; } = true;
            public bool ReplaceMainmap { get; set; }

            /// <summary>
            /// Returns Flat regardless of Globe or any other property.
            /// </summary>
            public Worldmodes OpenNewMapWorldmode { get { return Worldmodes.Flat; } }
            public bool Globe { get; set; } = false;

            /// <summary>
            /// Builds the target-window choice group with an indented replace-main-map option added
            /// beneath it. wwcaction enables the replace option only for the current-window choice
            /// outside globe mode, and enables the globe switch only for a new window.
            /// </summary>
            public GroupBox CreateWhichWindowGroupBox(bool isglobe = false) {
                Panel ReplaceMainmapControl = new Panel() { Padding = new Padding(16, 0, 0, 0), Content = new BoolSettingControl(AppResources.SettingReplaceMainmap, this, "ReplaceMainmap") };
                Panel OpenNewMapWorldmodeControl = new Panel() { Padding = new Padding(16, 0, 0, 0), Content = new BoolSettingControl(AppResources.SettingGlobe, this, "Globe") };

                Action<object, object> wwcaction = (s, v) => {
                    ReplaceMainmapControl.Enabled = (!isglobe && (WhichWinEnum)v == WhichWinEnum.CurrentOverlay);
                    OpenNewMapWorldmodeControl.Enabled = ((WhichWinEnum)v == WhichWinEnum.New);
                };

                // When the current version lacks the multi-map-window feature, the list {false,
                // true} is passed alongside the values {New, CurrentOverlay}, which lines up false
                // with New; when the feature is present, null is passed.
                List<bool> supported = QvxApp.ActualVersion.tBxI(kG.Feature.MultiMapwindows) ? null : new List<bool> { false, true };
                var gr = new EnumSettingGroupboxControl<WhichWinEnum>(QvLoc.Resources.Resources7.r3403, this, nameof(WhichWin), new List<WhichWinEnum> { WhichWinEnum.New, WhichWinEnum.CurrentOverlay }, new List<string> { QvLoc.Resources.Resources7.r3405, AppResources.SettingCurrentMapwindow }, supported, Orientation.Vertical, wwcaction);
                (gr.Content as StackLayout).Items.Add(ReplaceMainmapControl);
                return gr;

            }


            /// <summary>
            /// Offers only Current and Extent, whereas CreateInitialZoomGroupBoxWithFirstpoint adds
            /// Firstpoint as a third choice.
            /// </summary>
            public GroupBox CreateInitialZoomGroupBox() {
                return new EnumSettingGroupboxControl<InitialZoomEnum>(AppResources.InitialZoom, this, nameof(InitialZoom), new List<InitialZoomEnum> { InitialZoomEnum.Current, InitialZoomEnum.Extent }, new List<string> { AppResources.SettingInitialZoomCurrent, AppResources.SettingInitialZoomExtent, AppResources.SettingInitialZoomStartpoint });
            }
            public GroupBox CreateInitialZoomGroupBoxWithFirstpoint() {
                return new EnumSettingGroupboxControl<InitialZoomEnum>(AppResources.InitialZoom, this, nameof(InitialZoom), new List<InitialZoomEnum> { InitialZoomEnum.Current, InitialZoomEnum.Extent, InitialZoomEnum.Firstpoint }, new List<string> { AppResources.SettingInitialZoomCurrent, AppResources.SettingInitialZoomExtent, AppResources.SettingInitialZoomStartpoint });
            }



            [JsonIgnore]
            public LocationArea MapDetalForNewMap { get; set; }

            /// <summary>
            /// As the first member, Firstpoint is the value a new ShowInMapParameters starts with.
            /// </summary>
            public enum InitialZoomEnum { Firstpoint, Extent, Current };

            /// <summary>
            /// As the first member, CurrentOverlay is the default WhichWin of a new instance.
            /// </summary>
            public enum WhichWinEnum { CurrentOverlay, New };

            /// <summary>
            /// MemberwiseClone makes a shallow copy of all fields, so any reference-typed members
            /// are shared with the original.
            /// </summary>
            public ShowInMapParameters Clone() {
                return this.MemberwiseClone() as ShowInMapParameters;
            }
        }

        /// <summary>
        /// Developer switches held in TestDebug; because that property is not serialized, they
        /// return to these defaults whenever settings are loaded.
        /// </summary>
        public class TestDebugParameters {
            public bool AutoCreateTiles { get; set; } = true;
            public bool NoLevelChange { get; set; } = false;
            public bool UseInternalCaches { get; set; } = false;
            public bool NoRtreeChecks { get; set; } = false;
            public bool DebugRects { get; set; } = false;
        }
    }
}
