/*
 * Builds and runs the application's main window: it restores the saved window geometry and
 * splitter layout, creates the commands, menu bar, toolbars and status bar, and stacks them in a
 * three-row table around a four-splitter panel layout. Once the window is shown, PostLoadActions
 * re-applies the saved center layout and side panels, then refreshes accounts, map sources and
 * devices. Panel content is switched through ShowPanel, which the layout commands call and which
 * keeps _centerMapOrDb current. That value, the window bounds and the splitter positions are
 * written back to settings when a close is not vetoed. A fullscreen mode hides the chrome and
 * keeps the previous panel visibility and window state so it can restore them.
 */
using Eto.Drawing;
using Eto.Forms;
using Imaging;
using LanraVia;
using LanraVia.Diagnose;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelviVo.Planning;
using BelviVo.Search;
using BelviVo.Settings;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using BelviVo.Update;
using SylaNor.Maps.World;
using FeatureFlags = kG.Feature;
namespace BelviVo.UI;

/// <summary>
/// Layout state lives in two places: _layout, loaded from and saved to
/// QvxApp.Settings.MainWindowLayout, and _centerMapOrDb for the center arrangement.
/// </summary>
public class MainWindow : Form
{
    /// <summary>
    /// Holds the panels addressed by MainWindowLayoutPosition. It is asked for a panel by position,
    /// for splitter positions, and for the visibility flags used by fullscreen.
    /// </summary>
    private FourSplitterLayout _mainLayout;
    /// <summary>
    /// Progress area of the status bar. ReportStatus forwards every status except Cancelling and
    /// Offline to it.
    /// </summary>
    private ReportProgressControl _status1;
    private Label _statusSelection;
    /// <summary>
    /// Right-hand status label. It starts with the application name and version and is replaced by
    /// the text of Offline status reports.
    /// </summary>
    private Label _statusOffline;
    /// <summary>
    /// Settings object read in CreateGui. SerializeLayout fills it with the current window and
    /// splitter state and assigns it back to settings.
    /// </summary>
    private MainWindowLayout _layout;
    private Control _mainToolbar;
    private Control _mainStatusbar;
    private MenuBar _mainMenu;

    /// <summary>
    /// Stays false until PostLoadActions has restored the saved panels and refreshed accounts.
    /// While it is false, ShowPanel skips the render-suspend notification.
    /// </summary>
    private bool _isReady;

    public void SetWindowTitle()
    {
        Title = QvxApp.NameVersion;
    }

    public MainWindow()
    {
        // Floor of 400 by 400, so restored or user-resized bounds cannot shrink the window below
        // that.
        MinimumSize = new Size(400, 400);

        SetWindowTitle();
        Style = "MainWindow";

        CreateGui();

        // Panel restoration is deferred until the window is shown; the constructor only builds the
        // controls.
        Shown += delegate { PostLoadActions(); };
        // This handler can veto the close through the backup warning.
        Closing += MainForm_Closing;
    }


    private void MainForm_Closing(object sender, CancelEventArgs e)
    {
        // Any exception during shutdown is recorded as a Failure diagnose event instead of leaving
        // the Closing event. The close then proceeds, because e.Cancel is left untouched.
        try
        {
            // When the backup check reports cancel, the close is vetoed before any shutdown state
            // is set, so the window stays fully usable.
            BackupTools.CheckAutomaticBackupWarning(out var cancel);
            if (cancel)
            {
                e.Cancel = true;
                return;
            }

            // Set before serialisation and UnInitQv, so it is already true while they run.
            QvxApp.ShutDownInProgress = true;
            SerializeLayout();
            QvxApp.UnInitQv();
        }
        catch (Exception ex)
        {
            QvxApp.Diagnose.AddEvent("MainWindow.FormClosing",
                EventType.Failure,
                HelperX.CreateExeptionMessage(ex, true, null), false);
        }
    }

    /// <summary>
    /// Routes a status report to one of two status-bar areas. Example: ReportStatus("No
    /// connection", eReportStatus.Offline) writes the text into the offline label and returns
    /// false. ReportStatus("Loading", eReportStatus.Other, 40) returns whatever the progress
    /// control returns for 40 percent.
    /// </summary>
    public bool ReportStatus(string message,
                             eReportStatus eStatus = eReportStatus.Other,
                             int percent = 0)
    {
        // A cancelling report is answered with true at once and touches neither the label nor the
        // progress control.
        if (eStatus == eReportStatus.Cancelling)
            return true;

        if (eStatus == eReportStatus.Offline)
        {
            // Runs through Application.Instance.Invoke, which executes the assignment on the UI
            // thread, so this branch can be reached from background threads.
            Application.Instance.Invoke<string>(() => _statusOffline.Text = message);
            return false;
        }

        return _status1.ReportProgress(message, eStatus, percent);
    }

    public void SetSelectionText(string summary)
    {
        // Prefixes the summary with the localised selection caption and a colon; an empty summary
        // leaves only the caption and colon.
        _statusSelection.Text = AppResources.TextSelection + ": " + summary;
    }

    /// <summary>
    /// Declared async void, so it runs from the Shown event without being awaited. Any exception,
    /// including one from the awaited refreshes, is swallowed by the empty catch and ends the
    /// sequence at that point.
    /// </summary>
    private async void PostLoadActions()
    {
        try
        {
            SplashScreen.Status("End/init");

            // The saved center layout is stored first and then applied through the layout
            // commands, whose handlers overwrite _centerMapOrDb with the matching value.
            _centerMapOrDb = _layout.CenterMapOrDb;
            FrmMainSetDbMap(_centerMapOrDb);

            // Each saved side panel is shown at its recorded position. These calls run before
            // _isReady is set.
            foreach (var pan in _layout.ContainerContent)
                ShowPanel(pan.Position, pan.Type, true);

            // Accounts and map sources are refreshed only when an account manager exists. The
            // map-source refresh is awaited before the window is marked ready.
            if (QvxApp.AccountManager != null)
            {
                QvxApp.AccountManager.Update();
                await QvxApp.MapsManager.MapSourcesRefreshAsync();
            }

            // Reached only when every step above finished without throwing. From here on,
            // ShowPanel suspends rendering until the next resize.
            _isReady = true;

            // The device refresh starts after the ready flag is set, so panel changes made while
            // it runs already take the ready path.
            await QvxApp.DeviceManager.Refresh();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Captures the window's current bounds and splitter state into _layout and stores it in
    /// settings. Called from the Closing handler after the backup check.
    /// </summary>
    private void SerializeLayout()
    {
        // Replaces the whole WindowLayout, so any other field it carried from the loaded settings
        // gets the value a new WindowLayout holds. Visible is always written as true.
        _layout.MainWindow = new WindowLayout
        {
            Visible = true,
            Left = Location.X,
            Top = Location.Y,
            Width = Width,
            Height = Height,
        };

        // SaveSplitterPositionsToSettings takes the layout by ref and may replace it. The center choice
        // is written after this call so the collect cannot overwrite it.
        _mainLayout.SaveSplitterPositionsToSettings(ref _layout);

        _layout.CenterMapOrDb = _centerMapOrDb;
        // This assignment is what persists the changes. The reference can differ from the one
        // loaded in CreateGui, because the splitter save may replace it.
        QvxApp.Settings.MainWindowLayout = _layout;
    }

    /// <summary>
    /// Builds every part of the window before it is shown. Geometry is restored from the same
    /// loaded settings object that the splitter layout is then created from.
    /// </summary>
    private void CreateGui()
    {
        SplashScreen.Status("init/new");

        // _layout keeps this settings object for the rest of the window's life, and
        // SerializeLayout writes into it.
        _layout = QvxApp.Settings.MainWindowLayout;
        Location = new Point(_layout.MainWindow.Left, _layout.MainWindow.Top);
        Width = _layout.MainWindow.Width;
        Height = _layout.MainWindow.Height;

        // sicherstellen, dass das window auf das physikalische Display passt
        EtoHelper.CorrectDisplay(this, _layout.MainWindow.Left, _layout.MainWindow.Top, _layout.MainWindow.Width,
            _layout.MainWindow.Height);

        _mainLayout = new FourSplitterLayout(_layout);

        // Order matters. FrmMainCreateCommands fills the command fields that CreateMenus and the
        // toolbar builder place into menus and toolbars. The status bar must exist before Content
        // is assembled below.
        FrmMainCreateCommands();
        CreateMenus();
        MainWindowFrmMainCreateToolbar();
        MainWindowFrmMainCreateStatusBar();
        QvxApp.FrmmainCreateCmds();

        // Only the middle row has ScaleHeight. Toolbar and status bar keep their natural height,
        // and the splitter layout takes all remaining vertical space.
        Content = new TableLayout // upper stuff, content, statusbar
        {
            Rows =
            {
                new TableRow(_mainToolbar),
                new TableRow(_mainLayout) {ScaleHeight = true},
                new TableRow(_mainStatusbar),
            }
        };
    }

    /// <summary>
    /// Builds the menu bar. Local commands fill the application menu, then seven top-level menus
    /// are filled from shared command managers. Each top-level menu is added only if the running
    /// version allows all of its Allowed flags.
    /// </summary>
    public void CreateMenus()
    {
        // Quit combines the platform's common modifier with Q and calls QvxApp.Quit(false).
        var cmdQuit = new StatusButtonEx((s, e) =>
        {
            QvxApp.Quit(false);
        })
        {
            Text = AppResources.MenuQuit,
            Shortcut = Application.Instance.CommonModifier | Keys.Q,
        };

        var cmdAbout = new StatusButtonEx((s, e) =>
        {
            var frm = new AboutDialog();
            frm.ShowModalAsync();
        }) { Text = AppResources.MenuAbout + AppResources.More };

        var cmdUpdate = new StatusButtonEx((s, e) => UpdateQv.CheckForNewVersion()) { Text = QvLoc.Resources.Resources7.r0079 + AppResources.More };
        // Commands with Allowed set are tied to a feature flag. Backup and the GPS and account
        // imports need WriteableDbs.
        var cmdBackup = new StatusButtonEx((s, e) => BackupTools.BackupIt(false)) { Text = AppResources.TextBackup + AppResources.More, Allowed = FeatureFlags.WriteableDbs };

        // The import handlers are async lambdas attached as event handlers, so the click returns
        // while the awaited dialogs are still running.
        var cmdImport = new StatusButtonEx(async (s, e) => await BelviVo.Import.ImportDialogs.ImportDbs()) { Text = AppResources.PackageImport + AppResources.More };
        var cmdMigrate = new StatusButtonEx(async (s, e) => await BelviVo.Import.ImportDialogs.Migrate()) { Text = AppResources.MigrateFrom + AppResources.More };
        var cmdImportA = new StatusButtonEx(async (s, e) => await BelviVo.Import.ImportDialogs.ImportGps()) { Text = AppResources.TextImport + AppResources.More, Allowed = FeatureFlags.WriteableDbs };
        var cmdImportB = new StatusButtonEx(async (s, e) =>
        {
            await BelviVo.Import.ImportDialogs.ImportAccountsView();
        }) { Text = AppResources.Accounts + AppResources.More, Allowed = FeatureFlags.WriteableDbs };

        // Both compiler entries require the QmvrCompiler feature flag.
        var cmdCreateProject = new StatusButtonEx(async (s, e) => await BelviVo.QmvrCompiler.CompilerUi.CompileRoutingAsync()) { Text = AppResources.QmrNew + AppResources.More, Allowed = FeatureFlags.QmvrCompiler };

        var cmdCreateSet = new StatusButtonEx(async (s, e) => await BelviVo.QmvrCompiler.CompilerUi.CompileMapAsync()) { Text = AppResources.CyterixNew + AppResources.More, Allowed = FeatureFlags.QmvrCompiler };

        // Must run before the edit menu is filled, because it assigns the Mac system commands
        // added there.
        MainWindowFrmMainCreateMenu();

        // System items are switched off, so the bar holds only the items added explicitly here
        // plus the Quit and About commands.
        _mainMenu = new MenuBar
        {
            IncludeSystemItems = MenuBarSystemItems.None,
            QuitItem = cmdQuit,
            AboutItem = cmdAbout
        };
        // The application menu holds account, update check and backup, each followed by a
        // separator. The help menu holds only the wiki command.
        _mainMenu.ApplicationItems.Add(AccountSettingsCommand);
        _mainMenu.ApplicationItems.Add(new SeparatorMenuItem());
        _mainMenu.ApplicationItems.Add(cmdUpdate);
        _mainMenu.ApplicationItems.Add(new SeparatorMenuItem());
        _mainMenu.ApplicationItems.Add(cmdBackup);
        _mainMenu.ApplicationItems.Add(new SeparatorMenuItem());
        _mainMenu.HelpItems.Add(Support.WikiCommand);

        // Main Menus
        var maincmds = new List<MainMenuItemEx>();

        var editMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + AppResources.MenuEdit,
        };
        editMenu.Items.Add(QvxApp.CommandManager.InfoCommand);
        editMenu.Items.Add(QvxApp.CommandManager.ShowInXplorerCommand);
        editMenu.Items.Add(new SeparatorMenuItem());
        editMenu.Items.Add(QvxApp.CommandManager.ShowInMapCommand);
        editMenu.Items.Add(QvxApp.CommandManager.RemoveFromMapCommand);

        editMenu.Items.Add(new SeparatorMenuItem());
        // On Mac these are the native system commands taken from a throwaway MenuBar. On other
        // platforms the four fields are still unassigned at this point.
        editMenu.Items.Add(_macCutCommand);
        editMenu.Items.Add(_macCopyCommand);
        editMenu.Items.Add(_macPasteCommand);
        editMenu.Items.Add(_macSelectAllCommand);
        editMenu.Items.Add(QvxApp.CommandManager.DuplicateCommand);

        editMenu.Items.Add(new SeparatorMenuItem());
        editMenu.Items.Add(QvxApp.CommandManager.ExportCommand);
        editMenu.Items.Add(QvxApp.CommandManager.SendCommand);

        editMenu.Items.Add(new SeparatorMenuItem());
        editMenu.Items.Add(QvxApp.CommandManager.DeleteCommand);
        editMenu.Items.Add(QvxApp.CommandManager.RenameCommand);

        editMenu.Items.Add(new SeparatorMenuItem());
        editMenu.Items.Add(QvxApp.UndoManager.UndoCommand);
        editMenu.Items.Add(QvxApp.CommandManager.TrashbinCommand);

        var viewMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + AppResources.MenuView,
        };
        viewMenu.Items.Add(LayoutDbCommand);
        viewMenu.Items.Add(LayoutMapCommand);
        viewMenu.Items.Add(LayoutDbMapCommand);
        viewMenu.Items.Add(LayoutNextCommand);

        viewMenu.Items.Add(new SeparatorMenuItem());

        viewMenu.Items.Add(new SeparatorMenuItem());
        viewMenu.Items.Add(ProjectManagerCheckButton);
        viewMenu.Items.Add(SearchCheckButton);

        var mapsMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + AppResources.TextDbMaps,
        };
        mapsMenu.Items.Add(QvxApp.MapsManager.OpenOtherMapCommand);
        mapsMenu.Items.Add(QvxApp.MapsManager.ShowRecentCommand);

        mapsMenu.Items.Add(new SeparatorMenuItem());
        mapsMenu.Items.Add(QvxApp.MapsManager.OpenOtherMapLargerScaleCommand);
        mapsMenu.Items.Add(QvxApp.MapsManager.OpenOtherMapSmallerScaleCommand);

        mapsMenu.Items.Add(new SeparatorMenuItem());
        mapsMenu.Items.Add(QvxApp.MapsManager.OpenOtherMapLargestScaleCommand);
        mapsMenu.Items.Add(QvxApp.MapsManager.OpenOtherMapSmallestScaleCommand);

        var myLocationMenu = new MainMenuItemEx
        {
            Text = AppResources.MyLocation,
            AllowedInitially = FeatureFlags.OnlyQvNotEr
        };
        myLocationMenu.Items.Add(QvxApp.MyLocationManager.GpsOnlineCommand);
        myLocationMenu.Items.Add(QvxApp.MyLocationManager.CenterLocatonCommand);

        myLocationMenu.Items.Add(new SeparatorMenuItem());
        myLocationMenu.Items.Add(QvxApp.MyLocationManager.MOBCommand);

        myLocationMenu.Items.Add(new SeparatorMenuItem());
        myLocationMenu.Items.Add(QvxApp.MyLocationManager.StartNaviCommand);

        var planningMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + AppResources.TextPlanning,
        };
        planningMenu.Items.Add(TourPlanning.PlanNewRouteCommand);
        planningMenu.Items.Add(TourPlanning.PlanNewRoundTripCommand);
        planningMenu.Items.Add(TourPlanning.PlanNewTrackCommand);
        planningMenu.Items.Add(TourPlanning.PlanNewWpsCommand);

        planningMenu.Items.Add(new SeparatorMenuItem());
        planningMenu.Items.Add(TourPlanning.PrintMapCommand);
        planningMenu.Items.Add(QvxApp.CommandManager.PrintListCommand);

        planningMenu.Items.Add(new SeparatorMenuItem());
        planningMenu.Items.Add(TourPlanning.DownloadToursCommand);
        planningMenu.Items.Add(DownloadPackageCommand);

        var socialMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + "Social",
            AllowedInitially = FeatureFlags.OnlyQvNotEr
        };
        socialMenu.Items.Add(QvxApp.LiveManager.ShareDialogCommand);
        socialMenu.Items.Add(QvxApp.LiveManager.SharedDialogCommand);

        var toolsMenu = new MainMenuItemEx
        {
            Text = AppResources.TextApp + @" " + AppResources.TextTools,
            AllowedInitially = FeatureFlags.OnlyQvNotEr
        };

        toolsMenu.Items.Add(cmdImport);
        toolsMenu.Items.Add(cmdMigrate);

        toolsMenu.Items.Add(new SeparatorMenuItem());
        toolsMenu.Items.Add(cmdImportB);
        toolsMenu.Items.Add(cmdImportA);
        toolsMenu.Items.Add(QvxApp.CommandManager.ImportPhotoCommand);

        toolsMenu.Items.Add(new SeparatorMenuItem());
        toolsMenu.Items.Add(QvxApp.CommandManager.BackupGpsCommand);

        toolsMenu.Items.Add(new SeparatorMenuItem());
        toolsMenu.Items.Add(BelviVo.Planning.TourPlanning.ExportMapCommand);
        toolsMenu.Items.Add(cmdCreateProject);

        toolsMenu.Items.Add(cmdCreateSet);

        // Added to the list in menu-bar order; the loop below decides which of them reach the bar.
        maincmds.Add(editMenu);
        maincmds.Add(viewMenu);
        maincmds.Add(mapsMenu);
        maincmds.Add(myLocationMenu);
        maincmds.Add(planningMenu);
        maincmds.Add(socialMenu);
        maincmds.Add(toolsMenu);

        // A menu whose Allowed flags are not all enabled for the running version is left out
        // entirely, together with its items.
        foreach (var mainCmd in maincmds)
        {
            if (!QvxApp.ActualVersion.AllowedAll(mainCmd.Allowed))
                continue;

            kG.qJp.SEj(mainCmd.Items);
            _mainMenu.Items.Add(mainCmd);
        }

        QvxApp.OemConfig.CBxG(_mainMenu.Items);

        // Also kept in _mainMenu, because fullscreen mode sets Menu to null and reinstalls this
        // instance on exit.
        Menu = _mainMenu;
    }

    /// <summary>
    /// Native Cut, Copy, Paste and Select All commands on Mac. UpdateMacCommandStates mirrors their
    /// enabled state from the command manager.
    /// </summary>
    private Command _macCutCommand;
    private Command _macCopyCommand;
    private Command _macPasteCommand;
    private Command _macSelectAllCommand;

    /// <summary>
    /// Looks up the built-in edit commands by ID in a MenuBar that is never shown. FirstOrDefault
    /// yields null for an ID that is absent.
    /// </summary>
    private void MainWindowFrmMainCreateMenu()
    {
        if (Platform.IsMac)
        {
            var dummyMenu = new MenuBar();
            _macCutCommand = dummyMenu.SystemCommands.FirstOrDefault(c => c.ID == "Cut");
            _macCopyCommand = dummyMenu.SystemCommands.FirstOrDefault(c => c.ID == "Copy");
            _macPasteCommand = dummyMenu.SystemCommands.FirstOrDefault(c => c.ID == "Paste");
            _macSelectAllCommand = dummyMenu.SystemCommands.FirstOrDefault(c => c.ID == "SelectAll");
        }
    }

    /// <summary>
    /// Copies enabled state from the application's own commands onto the native Mac commands. It is
    /// valid only after MainWindowFrmMainCreateMenu has assigned them, and does nothing on other
    /// platforms.
    /// </summary>
    public void UpdateMacCommandStates()
    {
        if (Platform.IsMac)
        {
            _macCutCommand.Enabled = QvxApp.CommandManager.CutCommand.Enabled;
            _macCopyCommand.Enabled = QvxApp.CommandManager.CopyCommand.Enabled;
            _macPasteCommand.Enabled = QvxApp.CommandManager.PasteCommand.Enabled;
            _macSelectAllCommand.Enabled = QvxApp.CommandManager.CutCommand.Enabled;
        }
    }


    /// <summary>
    /// The left toolbar holds editing, planning and location commands; the right toolbar holds the
    /// layout and side-panel toggles.
    /// </summary>
    private WrappingGroupedButtonToolbar _commandToolbar;
    private WrappingGroupedButtonToolbar _windowToolbar;

    /// <summary>
    /// Both toolbars are built from the Button controls of commands that already exist, so
    /// FrmMainCreateCommands must have run first.
    /// </summary>
    void MainWindowFrmMainCreateToolbar()
    {
        _commandToolbar = new WrappingGroupedButtonToolbar(.75f, new Control[]
        {

            TourPlanning.PlanNewRouteCommand.Button,
            TourPlanning.PlanNewRoundTripCommand.Button,
            TourPlanning.PlanNewTrackCommand.Button,
            TourPlanning.PlanNewWpsCommand.Button,
            TourPlanning.PrintMapCommand.Button,
            QvxApp.CommandManager.PrintListCommand.Button,
            TourPlanning.DownloadToursCommand.Button,
            DownloadPackageCommand.Button,

            QvxApp.CommandManager.CutCommand.Button,
            QvxApp.CommandManager.CopyCommand.Button,
            QvxApp.CommandManager.PasteCommand.Button,
            QvxApp.CommandManager.DeleteCommand.Button,
            QvxApp.UndoManager.UndoCommand.Button,
            QvxApp.CommandManager.TrashbinCommand.Button,

            QvxApp.CommandManager.ShowInMapCommand.Button,
            QvxApp.CommandManager.RemoveFromMapCommand.Button,
            QvxApp.CommandManager.ShowInXplorerCommand.Button,
            QvxApp.CommandManager.InfoCommand.Button,

            QvxApp.CommandManager.SaveNewCommand.Button,
            QvxApp.CommandManager.ExportCommand.Button,
            QvxApp.CommandManager.SendCommand.Button,

            QvxApp.MyLocationManager.GpsOnlineCommand.Button,
            QvxApp.MyLocationManager.CenterLocatonCommand.Button,
            QvxApp.MyLocationManager.MOBCommand.Button,
            QvxApp.MyLocationManager.StartNaviCommand.Button,


            SettingsCommand.Button

        });

        _windowToolbar = new WrappingGroupedButtonToolbar(.75f, new Control[]
        {
            LayoutDbCommand.Button,
            LayoutMapCommand.Button,
            LayoutDbMapCommand.Button,

            ProjectManagerCheckButton.Button,
            SearchCheckButton.Button,
        });

        // Single-row table with no padding or spacing. The command toolbar cell scales with the
        // window width, while the window toolbar keeps its own width.
        _mainToolbar = new TableLayout
        {
            Padding = 0, Spacing = Size.Empty,
            Rows =
            {
                new TableRow(
                    new TableCell(_commandToolbar, true),
                    new TableCell(_windowToolbar, false)
                )
            },
        };
    }
    /// <summary>
    /// Shows or hides toolbar groups from the saved toolbar settings. One setting can drive several
    /// groups: MainPlanning switches groups 1 and 2, and MainEdit switches groups 3 to 7, including
    /// both GPS groups. Needs the toolbars built in CreateGui.
    /// </summary>
    public void ApplyToolbarSettings()
    {
        var tbs = QvxApp.Settings.Toolbars;

        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group1Planning, tbs.MainPlanning);
        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group2PlanningOut, tbs.MainPlanning);

        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group3Edit, tbs.MainEdit);
        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group4EditOut, tbs.MainEdit);
        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group5Gps, tbs.MainEdit);
        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group6GpsOut, tbs.MainEdit);
        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group7EditOut, tbs.MainEdit);

        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group8NavigateOut, tbs.MainNavigate);

        _commandToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.Group9Settings, tbs.MainSettings);

        _windowToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.GroupA1Windows, tbs.MainWindows);
        _windowToolbar.SetToolbarButtonVisibility(BelviVo.Settings.ToolbarSettings.GroupA2PmSearch, tbs.MainSearchPM);
    }

    /// <summary>
    /// The status bar holds the selection label, the progress control and the offline label, laid
    /// out by StandardLayouts.StdLayoutV with a padding of 2.
    /// </summary>
    private void MainWindowFrmMainCreateStatusBar()
    {
        _statusSelection = new Label { Text = "" };
        // Shows name and version until an Offline report replaces it.
        _statusOffline = new Label() { Text = QvxApp.NameVersion };

        _status1 = new ReportProgressControl(false, false, true);
        _mainStatusbar = StandardLayouts.StdLayoutV(new object[]
        {
            _statusSelection,
            _status1,
            _statusOffline,
            new Padding(2),
            20
        });
    }

    /// <summary>
    /// Current center arrangement. Each layout command handler updates it, and SerializeLayout
    /// writes it into settings.
    /// </summary>
    private MainWindowLayoutCenterMapOrDb _centerMapOrDb;
    /// <summary>
    /// Layout to return to after SetCenterLayoutTemporarily; only RestoreCenterLayout reads it.
    /// </summary>
    private MainWindowLayoutCenterMapOrDb _centerLayoutSaved;

    /// <summary>
    /// Re-applies the saved layout through the layout commands. Without an earlier
    /// SetCenterLayoutTemporarily call, the field holds the enum's default value, which
    /// FrmMainSetDbMap handles like any other value.
    /// </summary>
    internal void RestoreCenterLayout()
    {
        FrmMainSetDbMap(_centerLayoutSaved);
    }

    /// <summary>
    /// Remembers the current layout and switches to lay. Example: in Db layout, calling it with Map
    /// shows the map alone, and RestoreCenterLayout later returns to Db. Calling it twice before
    /// restoring records the first temporary layout as the one to return to.
    /// </summary>
    internal void SetCenterLayoutTemporarily(MainWindowLayoutCenterMapOrDb lay)
    {
        _centerLayoutSaved = _centerMapOrDb;
        FrmMainSetDbMap(lay);
    }

    /// <summary>
    /// Maps the enum to a layout command. Any value other than Map or Db selects the combined
    /// layout.
    /// </summary>
    private void FrmMainSetDbMap(MainWindowLayoutCenterMapOrDb lay)
    {
        if (lay == MainWindowLayoutCenterMapOrDb.Map) LayoutMapCommand.Execute();
        else if (lay == MainWindowLayoutCenterMapOrDb.Db) LayoutDbCommand.Execute();
        else
            LayoutDbMapCommand.Execute();
    }

    /// <summary>
    /// Shows or hides the panel at a position and, when showing, puts the named content into it.
    /// Search and project manager are cached in the panel and their toggles checked. Planning
    /// controls are set as shared instances. Map and Xplorer only activate their managers. Any
    /// exception is swallowed.
    /// </summary>
    public void ShowPanel(MainWindowLayoutPosition position,
                          string typeOfContent,
                          bool visible)
    {
        try
        {
            // Once the window is ready, rendering is suspended until the next resize before the
            // layout changes.
            if (_isReady)
                QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.RenderSuspendTillNextResize);

            var mcp = _mainLayout.GetPanelFromPosition(position);
            mcp.Visible = visible;

            if (visible)
            {
                if (typeOfContent == nameof(MultiSearchControl))
                {
                    // Cached with int.MaxValue as second argument. SetCheckedSilently brings the
                    // toolbar toggle's checked state in line with the restored panel.
                    mcp.CacheAdd(MultiSearchControl.InstanceCreate, int.MaxValue);
                    SearchCheckButton.SetCheckedSilently(true);
                }
                else if (typeOfContent == nameof(ProjectManagerControl))
                {
                    mcp.CacheAdd(ProjectManagerControl.InstanceCreate, int.MaxValue);
                    ProjectManagerCheckButton.SetCheckedSilently(true);
                }
                else if (typeOfContent == nameof(RoutePlanningControl))
                {
                    mcp.Set(RoutePlanningControl.Instance);
                }
                else if (typeOfContent == nameof(RouteRoundtripControl))
                {
                    mcp.Set(RouteRoundtripControl.Instance);
                }
                else if (typeOfContent == nameof(TrackPlanningControl))
                {
                    mcp.Set(TrackPlanningControl.Instance);
                }
                else if (typeOfContent == nameof(WpsPlanningControl))
                {
                    mcp.Set(WpsPlanningControl.Instance);
                }
                else if (typeOfContent == nameof(DownloadToursControl))
                {
                    mcp.Set(DownloadToursControl.Instance);
                }
                else if (typeOfContent == nameof(PrintMapControl))
                {
                    mcp.Set(PrintMapControl.Instance);
                }
                else if (typeOfContent == nameof(PrintMapControlExport))
                {
                    mcp.Set(PrintMapControlExport.Instance);
                }
                else if (typeOfContent == nameof(DrawingPlanningControl))
                {
                    mcp.Set(DrawingPlanningControl.Instance);
                }
                else if (typeOfContent == nameof(MapControlWithToolbar))
                {
                    // Map and Xplorer controls are not set into the panel here; showing them only
                    // activates their managers.
                    QvxApp.MapsManager.Activate();
                }
                else if (typeOfContent == nameof(XplorerControlWithToolbar))
                {
                    QvxApp.XplorerManager.Activate();
                }
            }
            else if (typeOfContent != nameof(MapControlWithToolbar) && typeOfContent != nameof(XplorerControlWithToolbar))
            {
                // Hiding removes the named control from the panel, except for map and Xplorer,
                // which stay in place and are hidden only through the panel's visibility. An
                // unknown type name with visible true still makes the panel visible, with nothing
                // new set.
                mcp.RemoveControl(typeOfContent);
            }

            // Splitter sizes are recalculated after every change, whether showing or hiding.
            _mainLayout.ResetSplitterSizes();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// If the map panel is hidden, activates the map and queues the combined layout, so Xplorer and
    /// map appear together.
    /// </summary>
    internal void EnsureMapVisible()
    {
        if (!_mainLayout.IsMapVisible)
        {
            QvxApp.MapsManager.Activate();
            QvxApp.CommandManager.ExecuteCommandNonBlocking(LayoutDbMapCommand);
        }
    }
    /// <summary>
    /// Shows the Xplorer by switching to the combined layout, which also shows the map.
    /// </summary>
    internal void ShowXplorerIfHidden()
    {
        if (!_mainLayout.IsXplorerVisible)
        {
            QvxApp.CommandManager.ExecuteCommandNonBlocking(LayoutDbMapCommand);
        }
    }

    /// <summary>
    /// Creates all commands used by the menus and toolbars. Because of the empty catch, a failure
    /// leaves the command being built and every later field unassigned.
    /// </summary>
    private void FrmMainCreateCommands()
    {
        try
        {
            // ToolbarGroup decides which toolbar setting in ApplyToolbarSettings controls this
            // button's visibility.
            DownloadPackageCommand = new StatusButtonEx(async (s, e) => await BelviVo.Packages.DownloadControl.Show())
            {
                Text = AppResources.PackageDownload + AppResources.More,
                Image = IconFactory.GetToolbarIcon("download", 0, 2),
                ToolbarGroup = ToolbarSettings.Group1Planning,
                Allowed = FeatureFlags.DownloadMaps
            };

            // Opens the settings dialog at its default tab. Its group 9 is switched by the
            // MainSettings toolbar setting.
            SettingsCommand = new StatusButtonEx((s, e) => MainSettings.ShowAsync(MainSettings.InitTab.Default))
            {
                Text = AppResources.MainSettingsPageTitle + AppResources.More,
                Image = IconFactory.GetToolbarIcon("settings", 0, 2),
                ToolbarGroup = ToolbarSettings.Group9Settings,
                AllowedInitially = FeatureFlags.OnlyQvNotEr,
                Shortcut = Keys.Application | Keys.Comma
            };

            // Has no toolbar group and is placed only in the application menu.
            AccountSettingsCommand = new StatusButtonEx((s, e) => kG.P7p.JmA())
            {
                Text = AppResources.TextAccount + AppResources.More,
                Image = IconFactory.GetToolbarIcon("account", 0, 2)
            };

            LayoutDbMapCommand = new StatusButtonEx(LayoutDbMapExecuted)
            {
                Text = $"{AppResources.TextDb}/{AppResources.MapPageTitle}",
                Shortcut = CommandManager.ControlKey | Keys.Shift | Keys.A,
                Image = IconFactory.GetToolbarIcon("image.layoutLMapR.jpg", 0, 2),
                ToolbarGroup = ToolbarSettings.GroupA1Windows
            };

            LayoutMapCommand = new StatusButtonEx(LayoutMapExecuted)
            {
                Text = $"{AppResources.MapPageTitle}",
                Shortcut = CommandManager.ControlKey | Keys.Shift | Keys.M,
                Image = IconFactory.GetToolbarIcon("image.layoutLr.jpg", 0, 2),
                ToolbarGroup = ToolbarSettings.GroupA1Windows
            };

            // Has no icon or toolbar group, so it appears only in the View menu, bound to plain
            // Space.
            LayoutNextCommand = new StatusButtonEx(LayoutChooseNextCommandExecuted)
            {
                Text = $"Layout Next",
                Shortcut = Keys.Space,
            };

            LayoutDbCommand = new StatusButtonEx(LayoutDbExecuted)
            {
                Text = $"{AppResources.TextDb}",
                Shortcut = CommandManager.ControlKey | Keys.Shift | Keys.X,
                Image = IconFactory.GetToolbarIcon("image.layoutLr.jpg", 0, 2),
                ToolbarGroup = ToolbarSettings.GroupA1Windows
            };

            // Toggle callbacks receive the new checked state. Project manager needs the PM flag,
            // and search needs the Search flag.
            ProjectManagerCheckButton = new CheckButtonEx(b => ProjectManagerControl.InstanceChange(b),
                AppResources.TextTheme,
                CommandManager.ControlKey | Keys.Shift | Keys.P,
                AppResources.TextToolEnableTemeDisableMap,
                ToolbarSettings.GroupA2PmSearch,
                FeatureFlags.PM);

            SearchCheckButton = new CheckButtonEx(b => MultiSearchControl.SetActive(b),
                AppResources.TextSearch,
                CommandManager.ControlKey | Keys.F,
                AppResources.FrmFavoriteSearch,
                ToolbarSettings.GroupA2PmSearch,
                FeatureFlags.Search);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Toggle buttons shown in the window toolbar and the View menu. ShowPanel checks them when
    /// their panels are restored.
    /// </summary>
    internal CheckButtonEx ProjectManagerCheckButton;
    internal CheckButtonEx SearchCheckButton;

    internal StatusButtonEx LayoutDbMapCommand;
    internal StatusButtonEx LayoutMapCommand;
    internal StatusButtonEx LayoutDbCommand;
    internal StatusButtonEx LayoutNextCommand;
    internal StatusButtonEx SettingsCommand;
    internal StatusButtonEx AccountSettingsCommand;
    internal StatusButtonEx DownloadPackageCommand;

    #region Fullscreen

    /// <summary>
    /// Visibility flags of the panels from before fullscreen, plus one appended entry for whether
    /// the window was in Normal state.
    /// </summary>
    private List<bool> beforefullscreenvisibles;
    private bool _fullscreen;

    /// <summary>
    /// Switching on saves panel visibility and window state, leaves one panel visible and hides
    /// toolbar, status bar and menu. Switching off restores all of them. Setting the current value
    /// again does nothing.
    /// </summary>
    public bool Fullscreen
    {
        get => _fullscreen;
        set
        {
            if (value != _fullscreen)
            {
                _fullscreen = value;

                if (_fullscreen)
                {
                    // Taken before the map is shown, so the saved flags reflect the layout the
                    // user had.
                    beforefullscreenvisibles = _mainLayout.GetVisibilityFlags();

                    ShowPanel(MainWindowLayoutPosition.CenterRight, nameof(MapControlWithToolbar), true);
                    // Only the last of the five flags is true, leaving a single visible panel.
                    _mainLayout.Init(new List<bool>
                    {
                        false,
                        false,
                        false,
                        false,
                        true
                    });

                    _mainToolbar.Visible = false;
                    _mainStatusbar.Visible = false;
                    Menu = null;
                    // Appended after the panel flags, so with five flags it lands at index 5.
                    // Example: a Normal window gives five flags followed by true, and leaving
                    // fullscreen then restores Normal.
                    beforefullscreenvisibles.Add(WindowState == WindowState.Normal);

                    // Maximized with WindowStyle.None, which removes the border and title bar.
                    WindowState = WindowState.Maximized;
                    WindowStyle = WindowStyle.None;
                }
                else
                {
                    _mainToolbar.Visible = true;
                    _mainStatusbar.Visible = true;

                    Menu = _mainMenu;

                    // Init receives the saved list, including the appended window-state entry.
                    _mainLayout.Init(beforefullscreenvisibles);
                    // Index 5 is the window-state entry when five panel flags were saved. A window
                    // that was maximized before fullscreen stays maximized.
                    if (beforefullscreenvisibles[5])
                    {
                        WindowState = WindowState.Normal;
                    }

                    WindowStyle = WindowStyle.Default;
                    // Cleared so the next entry into fullscreen captures fresh flags.
                    beforefullscreenvisibles = null;
                }

                // Focus goes to the active map after either transition.
                QvxApp.MapsManager.Active.SetFocus();
            }
        }
    }

    #endregion

    #region MainWindow events commands

    /// <summary>
    /// The map is shown before the Xplorer. _centerMapOrDb is set only after both panels are shown.
    /// </summary>
    private void LayoutDbMapExecuted(object sender,
                                     EventArgs e)
    {
        ShowPanel(MainWindowLayoutPosition.CenterRight, nameof(MapControlWithToolbar), true);
        ShowPanel(MainWindowLayoutPosition.CenterLeft, nameof(XplorerControlWithToolbar), true);
        _centerMapOrDb = MainWindowLayoutCenterMapOrDb.DbMap;
    }

    private void LayoutMapExecuted(object sender,
                                   EventArgs e)
    {
        // The Xplorer is hidden before the map is shown. Focus then moves to the active map
        // instance when one exists.
        ShowPanel(MainWindowLayoutPosition.CenterLeft, nameof(XplorerControlWithToolbar), false);
        ShowPanel(MainWindowLayoutPosition.CenterRight, nameof(MapControlWithToolbar), true);
        _centerMapOrDb = MainWindowLayoutCenterMapOrDb.Map;

        QvxApp.MapsManager.ActiveInstance?.SetFocus();
    }

    /// <summary>
    /// Cycles the center layout: Db leads to Map, Map leads to DbMap, and the enum's default value
    /// leads to Db. DbMap reaches Db only if DbMap is that default value; otherwise the command
    /// does nothing from DbMap.
    /// </summary>
    private void LayoutChooseNextCommandExecuted(object sender,
                                                 EventArgs e)
    {
        if (_centerMapOrDb == default(MainWindowLayoutCenterMapOrDb))
        {
            LayoutDbCommand.Execute();
        }
        else if (_centerMapOrDb == MainWindowLayoutCenterMapOrDb.Db)
        {
            LayoutMapCommand.Execute();
        }
        else if (_centerMapOrDb == MainWindowLayoutCenterMapOrDb.Map)
        {
            LayoutDbMapCommand.Execute();
        }
    }

    #endregion

    #region XplorerControlWithToolbar

    /// <summary>
    /// Shows the Xplorer on the left and hides the map panel on the right. The map control stays in
    /// its panel, which is only made invisible.
    /// </summary>
    private void LayoutDbExecuted(object sender,
                                  EventArgs e)
    {
        ShowPanel(MainWindowLayoutPosition.CenterLeft, nameof(XplorerControlWithToolbar), true);
        ShowPanel(MainWindowLayoutPosition.CenterRight, nameof(MapControlWithToolbar), false);
        _centerMapOrDb = MainWindowLayoutCenterMapOrDb.Db;
    }

    #endregion
}
