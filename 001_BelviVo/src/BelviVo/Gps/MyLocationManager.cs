/*
 * Keeps the device location up to date from a GPS provider and feeds it to the maps, the
 * dashboard, the track log and navigation. Starting GPS launches a background worker loop that is
 * woken by an AutoResetEvent and driven by bit flags set through RunLoop; the flags ask it to
 * connect a device, refresh the UI, stop or quit. Device list events, suspension and resume choose
 * the provider by filling _resumeGps and raising flags. Each location event updates Location,
 * appends to the track log, pushes the value to the dashboard, maps and navigation, and may
 * recenter the map. Toolbar and menu commands are built once in InitCommands and routed through
 * small handlers to these paths.
 */
using Eto.Drawing;
using Eto.Forms;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Statistic;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Navi;
using BelviVo.Native;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Icons;
using BelviVo.UI.Maps;
using ZensaLix.Usb;
using SylaNor.Maps.Dashboard;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static kG.lyn;

namespace BelviVo.Gps
{
  public class MyLocationManager
  {
    /// <summary>
    /// Active provider; it is set only by SetGpsProvider and cleared by DisconnectGps, so a null
    /// value means no device is connected.
    /// </summary>
    private IGpsDataProvider _gps;
    /// <summary>
    /// Provider remembered across a disconnect; ConnectDevice tries it first and clears it, and the
    /// device list handlers use its name to spot a reconnect.
    /// </summary>
    private IGpsDataProvider _resumeGps;
    /// <summary>
    /// Passed to AppendPoint for the next track point; it is set after connecting and while track
    /// saving is off, and cleared once a point has been logged.
    /// </summary>
    private bool _nextIsFP;

    private MapWindowDashboard _dashboard;

    /// <summary>
    /// Pending work for the worker loop; RunLoop ORs bits in and HasFlag64 takes them out one at a
    /// time.
    /// </summary>
    private MyLocationManager.RunLoopFlags _runLoopFlags;
    private AutoResetEvent _signalLoop;
    private bool _isRunning;
    /// <summary>
    /// Tri-state last known fix state: null until the first location event, so that first event
    /// always counts as a change.
    /// </summary>
    private bool? _hasLocation;

    /// <summary>
    /// Time of the last manual map drag; DateTime.MinValue means no drag blocks autocentering.
    /// </summary>
    private DateTime _lastManualDragged = new DateTime();
    /// <summary>
    /// Last icon name given to SetCenterIcon, kept so the center button image is rebuilt only when
    /// the name changes.
    /// </summary>
    private string _lastname;

    public StatusButtonEx GpsOnlineCommand;
    public StatusButtonEx MOBCommand;
    public StatusButtonEx CenterLocatonCommand;
    public StatusButtonEx GpsInfosCommand;
    public StatusButtonEx StartNaviCommand;
    public StatusButtonEx StopGpsCommand;
    public StatusButtonEx GotoCursorCommand;
    public StatusButtonEx GotoSelectionCommand;
    public StatusButtonEx ActivelogInfoCommand;
    public StatusButtonEx ToggleAutocenterCommand;

    private NaviManager _naviManager;

    public Coordinate Location { get; private set; }
    public TrackEx TrackLog { get; private set; }

    public bool IsActive => this._isRunning;

    /// <summary>
    /// True only while the loop runs, the coordinate passes IsCoordinateOk and the fix value is
    /// above 0.
    /// </summary>
    public bool HasLocation => this.IsActive && Coordinate.IsCoordinateOk(this.Location) && this.Location.More.Fix > 0;

    public string ActiveGpsName
    {
      get => !this.IsActive ? AppResources.GpsInactiveTitle : this._gps.Name;
    }

    /// <summary>
    /// InitCommands must run first, because later steps such as SetCenterIcon and the button status
    /// updates use the command objects.
    /// </summary>
    public MyLocationManager()
    {
      this.InitCommands();
      // Restores the last position that DisconnectGps wrote to settings, so a position is known
      // before any device reports.
      this.Location = new Coordinate(QvxApp.Settings.Gps.LastLocLat, QvxApp.Settings.Gps.LastLocLon)
      {
        Datetime = QvxApp.Settings.Gps.LastLocDate,
      };
      QvxApp.DeviceManager.OnDeviceListChanged += new DeviceListChangedDelegate(this.DeviceManager_OnDeviceListChanged);
      QvxApp.DeviceManager.OnDeviceListChanging += new DeviceListChangingDelegate(this.DeviceManager_OnDeviceListChanging);
      // Looks up a stored active route and recalculates it; this runs as async void, so the
      // constructor does not wait for it.
      this.ResumeNavi();
    }

    /// <summary>
    /// The navigation manager is cleaned up and the device released before QuitApp is raised, which
    /// makes the worker leave its loop on its next pass.
    /// </summary>
    public void AppIsQuiting()
    {
      if (this._naviManager != null)
        this._naviManager.cleanup();
      this.DisconnectGps();
      this.RunLoop(MyLocationManager.RunLoopFlags.QuitApp);
    }

    /// <summary>
    /// Only a resume to the foreground while GPS is running has an effect: the provider is
    /// remembered and released, and the device list handlers reconnect it when it shows up again.
    /// </summary>
    private void AppResumedFromSuspension(bool toForeground)
    {
      if (!toForeground || !this._isRunning)
        return;
      this._resumeGps = this._gps;
      this.DisconnectGps();
    }

    /// <summary>
    /// Adds flags to the pending set and wakes the worker; before the first start _signalLoop is
    /// null, so the flags wait until StartRunLoop runs.
    /// </summary>
    private void RunLoop(MyLocationManager.RunLoopFlags flags)
    {
      this._runLoopFlags |= flags;
      this._signalLoop?.Set();
    }

    /// <summary>
    /// Tests a flag and clears it in one step; XOR only removes bits here because it runs after the
    /// HasFlag check. Example: pending NeedDevice|UpdateUI (4|2048 = 2052) tested for UpdateUI
    /// returns true and leaves 4.
    /// </summary>
    private bool HasFlag64(MyLocationManager.RunLoopFlags flags)
    {
      if (!this._runLoopFlags.HasFlag((Enum) flags))
        return false;
      this._runLoopFlags ^= flags;
      return true;
    }

    /// <summary>
    /// If the loop already runs, only flags are added; otherwise the state is reset, a fresh event
    /// is made and the worker is started on the thread pool.
    /// </summary>
    private void StartRunLoop(MyLocationManager.RunLoopFlags flags)
    {
      if (this._isRunning)
      {
        this.RunLoop(flags);
      }
      else
      {
        Touchscreenmode.GpsStateChanged(true);
        this._isRunning = true;
        this._signalLoop = new AutoResetEvent(false);
        this._runLoopFlags = MyLocationManager.RunLoopFlags.None;
        this.RunLoop(flags);
        // When the worker task ends, by Stop or QuitApp, the touchscreen mode is told that GPS is
        // off again.
        Task.Run(new Func<Task>(this.RunLoopWorker)).ContinueWith((Action<Task>) (t => Touchscreenmode.GpsStateChanged(false)));
      }
    }

    /// <summary>
    /// Asks for a device and a UI refresh; while the loop runs this just raises those flags, which
    /// is how the device list handlers trigger a reconnect.
    /// </summary>
    internal void StartGpsCommand() => this.StartRunLoop(MyLocationManager.RunLoopFlags.NeedDevice | MyLocationManager.RunLoopFlags.UpdateUI);

    /// <summary>
    /// Shows a reconnect message only for an added device while a resume provider is remembered;
    /// the device name is not compared here.
    /// </summary>
    private void DeviceManager_OnDeviceListChanging(bool added, string name)
    {
      bool flag = added;
      if (flag)
        flag &= this._resumeGps != null;
      if (!flag)
        return;
      this.ShowGpsStatus(AppResources.GpsDeviceReconnected + this._resumeGps.Name);
    }

    /// <summary>
    /// Two cases: the active device closed, or the remembered resume device reappeared among the
    /// newly opened providers.
    /// </summary>
    private void DeviceManager_OnDeviceListChanged(
      List<IGpsDataProvider> openNow,
      List<IGpsDataProvider> closeNow)
    {
      // The active device is gone, so a warning is shown, it is released and NeedDevice is raised
      // to search for another provider.
      if (this._isRunning && this._gps != null && closeNow.Contains(this._gps))
      {
        MessageBox.Show(AppResources.GpsDeviceDisconnected + this._gps.Name, MessageBoxType.Warning);
        this.DisconnectGps();
        this.StartGpsCommand();
      }
      else
      {
        // Restarts only when a newly opened provider has the same name as the remembered one.
        if (this._resumeGps == null || !openNow.Any<IGpsDataProvider>(new Func<IGpsDataProvider, bool>(this.IsResumeGps)))
          return;
        this.StartGpsCommand();
      }
    }

    /// <summary>
    /// Picks a provider in priority order: the remembered resume device, then a GPS device selected
    /// in the command selection, then the device name saved in settings, then the first
    /// online-capable provider.
    /// </summary>
    private async Task ConnectDevice()
    {
      IGpsDataProvider gpsDataProvider = (IGpsDataProvider) null;
      if (this._resumeGps != null)
      {
        gpsDataProvider = this._resumeGps;
        // The resume device is used once; clearing it stops later calls from choosing it again.
        this._resumeGps = (IGpsDataProvider) null;
      }
      if (gpsDataProvider == null)
      {
        List<IGpsDataProvider> all = QvxApp.DeviceManager.GetProviders(Capabilities.GpsOnline);
        if (QvxApp.CommandManager.Selection != null && QvxApp.CommandManager.Selection.IsGpsDevice)
          gpsDataProvider = all.FirstOrDefault<IGpsDataProvider>((Func<IGpsDataProvider, bool>) (g => g.Name == QvxApp.CommandManager.Selection.MarkExFirstItem.Mark.Name));
        if (gpsDataProvider == null && QvxApp.Settings.Gps.CurrentGpsOnlineDeviceName != "")
          gpsDataProvider = all.FirstOrDefault<IGpsDataProvider>((Func<IGpsDataProvider, bool>) (g => g.Name == QvxApp.Settings.Gps.CurrentGpsOnlineDeviceName));
        if (gpsDataProvider == null)
          gpsDataProvider = all.FirstOrDefault<IGpsDataProvider>();
      }
      if (gpsDataProvider != null)
      {
        this.SetGpsProvider(gpsDataProvider);
      }
      else
      {
        this.ShowGpsStatus(AppResources.TextConnectingDevice);
        // With no provider found, the device list is refreshed; new devices then come in through
        // OnDeviceListChanged, and the worker also retries every 5 seconds.
        await QvxApp.DeviceManager.Refresh();
      }
    }

    /// <summary>
    /// Saves the name so ConnectDevice prefers this device next time, subscribes to its events
    /// before it is switched on and flags the next track point.
    /// </summary>
    private void SetGpsProvider(IGpsDataProvider prov)
    {
      QvxApp.Settings.Gps.CurrentGpsOnlineDeviceName = prov.Name;
      this._gps = prov;
      this._gps.OnGpsLocationChanged += new GpsLocationChangedDelegate(this.OnGpsLocChanged);
      this._gps.OnGpsStatusChanged += new GpsStatusChangedDelegate(this.OnGpsStatusChange);
      this._gps.GpsOnlineActive = true;
      this._nextIsFP = true;
      this.ShowGpsStatus(AppResources.TextGpsSwitchedOn + prov.Name);
    }

    /// <summary>
    /// Does nothing without a provider. It unsubscribes before Dispose so no event reaches a
    /// disposed device, then saves the last position for the constructor to restore.
    /// </summary>
    private void DisconnectGps()
    {
      if (this._gps == null)
        return;
      this._gps.GpsOnlineActive = false;
      this._gps.OnGpsLocationChanged -= new GpsLocationChangedDelegate(this.OnGpsLocChanged);
      this._gps.OnGpsStatusChanged -= new GpsStatusChangedDelegate(this.OnGpsStatusChange);
      this._gps.Dispose();
      this._gps = (IGpsDataProvider) null;
      QvxApp.Settings.Gps.LastLocLat = this.Location.Latitude;
      QvxApp.Settings.Gps.LastLocLon = this.Location.Longitude;
      QvxApp.Settings.Gps.LastLocDate = this.Location.Datetime;
      // Clears the dashboard's current position by passing Coordinate.Empty.
      this.Dashboard.SetParameter(DashElement.NaviCurrent, (object) Coordinate.Empty);
      if (this.TrackLog == null)
        return;
      // Statistics are updated before the track log is saved and announced, so listeners see final
      // values.
      StatsManager.UpdateTrackStatistic((IMarkEx) this.TrackLog);
      this.TrackLog.Save(false);
      QvxApp.CommandManager.UpdateAfterChange(new Selection((IMarkEx) this.TrackLog), (Window) null, WhatsChanging.Properties);
    }

    private void OnGpsStatusChange(string status) => this.ShowGpsStatus(status);

    /// <summary>
    /// Dropping the track log makes the next location event fetch or create the online track again.
    /// </summary>
    public void OnGpsResetRequested() => this.TrackLog = (TrackEx) null;

    /// <summary>
    /// Location event handler. It reacts to fix changes, logs the track, updates the dashboard and
    /// navigation, and on a valid fix pushes the position to all maps; any exception is caught and
    /// ignored.
    /// </summary>
    private async void OnGpsLocChanged(Coordinate newlocation)
    {
      try
      {
        this.Location = newlocation;
        this.Location.More.GpsName = this._gps.Name;
        bool? nullable = this._hasLocation;
        bool andLocation = this.HasLocation;
        // True when the stored state differs from HasLocation, including the first event while
        // _hasLocation is still null.
        if (!(nullable.GetValueOrDefault() == andLocation & nullable.HasValue))
        {
          Hardware.Vibrate();
          bool hasLocation = this.HasLocation;
          this._hasLocation = new bool?(hasLocation);
          // Pending navigation is recalculated only when a fix exists, because the route needs the
          // current position as its start.
          if (this.Location.More.Fix > 0 && this._naviManager != null)
            await this._naviManager.NewCalcPendingNavi();
          this.RunLoop(MyLocationManager.RunLoopFlags.UpdateUI);
        }
        if (QvxApp.Settings.Gps.TracklogSaveInDb)
        {
          // NeedNewOnlineTrack decides, with the new-track-each-day setting, whether a new track
          // must start; clearing TrackLog forces that below.
          if (this.TrackLog != null && this.TrackLog.Viewmodel.NeedNewOnlineTrack(QvxApp.Settings.Gps.NewTracklogEachDay))
            this.TrackLog = (TrackEx) null;
          if (this.TrackLog == null)
          {
            ViewModel dbAccess = QvxApp.DatabaseFactory.StandardDb(DefaultDbs.DbType.TrackLogDb);
            Track track = dbAccess.GetOnlineTrack(QvxApp.Settings.Gps.TracklogPrefix, true);
            this.TrackLog = new TrackEx(track, dbAccess);
            // A Color1 of 0 is taken as an unstyled new track: the default track style is applied,
            // it is saved and it is announced as a new mark.
            if (track.Color1 == 0U)
            {
              DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Track, (IMark) track);
              this.TrackLog.Save(false);
              await QvxApp.CommandManager.UpdateAfterNew(new Selection((IMarkEx) this.TrackLog), false);
            }
            if (QvxApp.Settings.Gps.TracklogShowInMap)
            {
              await QvxApp.MapsManager.UpdateActiveControl();
              await (QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.AddMark((IMarkEx) this.TrackLog));
            }
          }
          // AppendPoint returns null when no point is stored, given the resolution setting, and
          // listeners are told only when a point was added.
          if (this.TrackLog.AppendPoint(this.Location, this._nextIsFP, QvxApp.Settings.Gps.TracklogResolution, true, (Trackpoint) null) != null)
          {
            await QvxApp.CommandManager.UpdateAfterChange(new Selection((IMarkEx) this.TrackLog), (Window) null, WhatsChanging.Points);
          }
          this._nextIsFP = false;
        }
        else
          this._nextIsFP = true;
        this.Dashboard.SetParameter(DashElement.NaviCurrent, (object) this.Location);
        this.Dashboard.SetParameter(DashElement.GpsTrip, (object) this.TrackLog);
        // While navigating, the navigation manager updates the compass and instructions; otherwise
        // the compass is fed the location and the map view direction.
        if (this.IsNavigating)
          this._naviManager.NewLocation();
        else
          this.Dashboard.SetParameter(DashElement.Compass, (object) this.Location, (object) null, (object) this.Dashboard.Parent.ViewDirection);
        // _hasLocation was set on this event or an earlier one, so Value is not null here. Without
        // a fix only a redraw is requested; with a fix all maps get the position, the live service
        // is updated and autocentering is considered.
        if (!this._hasLocation.Value)
          QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
        if (this._hasLocation.Value)
        {
          foreach (MapControlWithToolbar controlWithToolbar in QvxApp.MapsManager)
            controlWithToolbar._mapControlQvm3.MyLocation = this.Location;
          QvxApp.LiveManager.SetLocation(this.Location);
          this.CenterLocationDone();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Acts only for the track log's show-in-map setting while a track log and a map are present;
    /// the track is then shown in or removed from the active map as the setting requires.
    /// </summary>
    internal async void SetLastState(string setting)
    {
      if (!(setting == GpsSettings.TRACKLOG_SHOW_IN_MAP_PARAM) || this.TrackLog == null || QvxApp.MapsManager.ActiveInstance == null)
        return;
      if (QvxApp.Settings.Gps.TracklogShowInMap)
        await QvxApp.MapsManager.ActiveInstance._mapControlQvm3.AddMark((IMarkEx) this.TrackLog);
      else
        QvxApp.MapsManager.ActiveInstance._mapControlQvm3.RemoveMark((IMarkEx) this.TrackLog);
    }

    /// <summary>
    /// Status text goes into the dashboard's current-position slot, so it replaces the coordinates
    /// until the next location event.
    /// </summary>
    private void ShowGpsStatus(string status)
    {
      this.Dashboard.SetParameter(DashElement.NaviCurrent, (object) status);
      QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
    }

    private void InvokeUpdateDashboard() => Application.Instance.Invoke(new Action(this.UpdateDashboard));

    /// <summary>
    /// Built lazily on first use, hidden at first and wired so clicks on its navigation and toolbar
    /// parts open the menus below; the maps manager is told that the set of map windows changed.
    /// </summary>
    public MapWindowDashboard Dashboard
    {
      get
      {
        if (this._dashboard == null)
        {
          this._dashboard = MapWindowDashboard.GetNaviDashboard(QvxApp.Settings.Maps);
          this._dashboard.Hidden = true;
          this._dashboard.SetParameter(DashElement.NaviCurrent, (object) new DashPopupDelegate(this.OnDashboardNaviBoardClicked));
          this._dashboard.SetParameter(DashElement.Toolbar, (object) new DashPopupDelegate(this.OnDashboardToolbarClick));
          QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.MapWindowCountChanged);
        }
        return this._dashboard;
      }
    }

        /// <summary>
        /// Compares with the cached name and sets the button image on the UI thread, since callers
        /// run on GPS or worker threads.
        /// </summary>
        private void SetCenterIcon(string a)
        {
            string naviStatusText1 = this._lastname;
            string naviStatusText2 = a;
            if (naviStatusText1 != naviStatusText2)
            {
                this._lastname = naviStatusText2;
                Application.Instance.Invoke<Image>((Func<Image>)(() => this.CenterLocatonCommand.Button.Image = (Image)IconFactory.GetToolbarIcon(naviStatusText2, 0, 2)));
            }
        }

        /// <summary>
        /// Recording the drag time holds off autocentering for 30 seconds and shows the plain
        /// center icon.
        /// </summary>
        public void OnMapManualDragged()
        {
            this._lastManualDragged = DateTime.Now;
            SetCenterIcon("centerButton");
        }

        /// <summary>
        /// With autocenter off, only the icon is reset. Otherwise centering waits 30 seconds after
        /// a manual drag: dragged at 12:00:00, a fix at 12:00:20 gives 20 seconds and no centering,
        /// and one at 12:00:31 centers.
        /// </summary>
        private void CenterLocationDone()
        {
            if(!QvxApp.Settings.Gps.AutoCenterLocation)
            {
                SetCenterIcon("centerButton");
                return;
            }

            if ((DateTime.Now - this._lastManualDragged).TotalSeconds > 30)
                CenterOnLocation();
        }

        /// <summary>
        /// Sets the view direction from the orientation setting, picks the target center and moves
        /// the map only when needed; any exception is caught and ignored.
        /// </summary>
        private void CenterOnLocation()
        {
            try
            {
                if (!(Coordinate.IsCoordinateOk(this.Location)) || QvxApp.MapsManager.ActiveInstance == null)
                    return;

                // Stays 0, north up, unless a setting below chooses another direction.
                float dir = 0.0f;

                // Heading-up uses the course over ground. RoutePointer is north up until a NaviManager
                // exists; Normal leaves the direction at 0, north up.
                if (QvxApp.Settings.Gps.MapOrientation == MapOrientation.HeadingUp)
                    dir = (float)this.Location.Course;
                else if (QvxApp.Settings.Gps.MapOrientation == MapOrientation.NextStationUp)
                    dir = this._naviManager?.GetVirtualTargetAngle() ?? 0.0f;

                // The float direction is cut to whole degrees, so 271.8 becomes 271.
                QvxApp.MapsManager.ActiveInstance._mapControlQvm3.ViewDirection = (int)dir;
                LocationArea visibleMapDetail = QvxApp.MapsManager.ActiveInstance._mapControlQvm3.CurrentVisibleMapDetail;

                // With the heading-forward setting, the center is moved ahead along the course
                // inside the visible area, so more map shows in front.
                Coordinate coordinate1 = this.Location;
                if (QvxApp.Settings.Gps.MapCenter == MapCenter.HeadingForward)
                    coordinate1 = Calculations.CenterForward(this.Location, this.Location.Course, visibleMapDetail);

                // In navigation auto zoom the map always follows; otherwise it moves only when the
                // offset is over 5% of the visible height. Example: height 0.2 degrees and
                // distance 0.015 gives 7.5% and recenters, while 0.008 gives 4% and leaves the map
                // still.
                if (this.IsNavigating && this._naviManager.IsInAutoZoom)
                {
                    QvxApp.MapsManager.ActiveInstance._mapControlQvm3.Center = coordinate1;
                }
                else if (Calculations.CalcDistanceDegree(QvxApp.MapsManager.ActiveInstance._mapControlQvm3.Center, coordinate1) / visibleMapDetail.Height * 100.0 > 5.0)
                {
                  QvxApp.MapsManager.ActiveInstance._mapControlQvm3.Center = coordinate1;
                }
                // Resetting the drag time to DateTime.MinValue lets later fixes center at once.
                this._lastManualDragged = new DateTime();
                SetCenterIcon("CenterOnMap");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Updates the allowed state of the four toolbar buttons for the current app version.
        /// </summary>
        public void UpdateMenuPanes()
        {
            List<StatusButtonEx> statusButtonExList = new List<StatusButtonEx>()
      {
        this.StartNaviCommand,
        this.GpsOnlineCommand,
        this.CenterLocatonCommand,
        this.MOBCommand
      };
            foreach (StatusButtonEx statusButtonEx in statusButtonExList)
                statusButtonEx.SetAllowed(QvxApp.ActualVersion);
        }

        /// <summary>
        /// Builds every command once; handlers only forward to the private methods below. The GPS,
        /// MOB, center and navigation buttons share one toolbar group.
        /// </summary>
        private void InitCommands()
        {
            this.StopGpsCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnStopGpsCommand))
            {
                Text = AppResources.ToobarStopGps,
                Allowed = kG.Feature.Navi
            };
            this.GpsOnlineCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnGPSOnlineCommand))
            {
                Text = Resources7.r0897,
                ToolTip = Resources7.r0897 + QeBC(143342),
                Shortcut = Keys.F4,
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(143356), 0, 2),
                ToolbarGroup = QeBC(143366),
                Allowed = kG.Feature.GpsOnline
            };
            this.MOBCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnMobCommand))
            {
                MenuText = QeBC(143386) + Resources7.r1591,
                ToolTip = QeBC(143386) + Resources7.r1591 + QeBC(143402),
                Shortcut = Keys.F6,
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(116464), 0, 2),
                ToolbarGroup = QeBC(143366),
                Allowed = kG.Feature.GpsOnline
            };
            this.CenterLocatonCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnZentraMapCommand))
            {
                Text = Resources7.r0113,
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(116426), 0, 2),
                ToolbarGroup = QeBC(143366),
                Allowed = kG.Feature.GpsOnline
            };
            this.GpsInfosCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnGpsInfosCommand))
            {
                Text = AppResources.Properties + QeBC(143416),
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(14110), 0, 2)
            };
            this.ActivelogInfoCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnActivelogInfoCommand))
            {
                Text = AppResources.Properties + QeBC(143428),
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(14110), 0, 2),
                Enabled = false
            };
            this.StartNaviCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnStartNaviCommand))
            {
                Text = AppResources.NaviStartDest,
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(143450), 0, 2),
                ToolbarGroup = QeBC(143366),
                Allowed = kG.Feature.Navi
            };
            this.GotoCursorCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnGotoCursorCommand))
            {
                Text = AppResources.NaviStartDest + QeBC(143462),
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(143450), 0, 2),
                Allowed = kG.Feature.Navi
            };
            this.GotoSelectionCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnGotoSelectionCommand))
            {
                Text = AppResources.NaviStartDest,
                Image = (Image)IconFactory.GetToolbarIcon(QeBC(143450), 0, 2),
                Allowed = kG.Feature.Navi
            };
            this.ToggleAutocenterCommand = new StatusButtonEx(new EventHandler<EventArgs>(this.OnToggleAutocenterCommand))
            {
                Text = QeBC(143484),
                Allowed = kG.Feature.GpsOnline
            };
        }

        /// <summary>
        /// The go-to-selection command is enabled only when the selection can be navigated to.
        /// </summary>
        public void MenuShow(Selection sel)
        {
            bool flag = sel.CanNavigate;
            this.GotoSelectionCommand.Enabled = flag;
            this.GotoSelectionCommand.Text = AppResources.NaviStartDest;
        }

        /// <summary>
        /// Switching autocenter on also runs the center command at once instead of waiting for the
        /// next fix.
        /// </summary>
        private void ToggleAutocenter()
        {
            if (QvxApp.Settings.Gps.AutoCenterLocation)
            {
                QvxApp.Settings.Gps.AutoCenterLocation = false;
            }
            else
            {
                QvxApp.Settings.Gps.AutoCenterLocation = true;
                this.CenterLocatonCommand.Execute();
            }
        }

        /// <summary>
        /// Checks in order for a provider, its active state and a valid position, shows the message
        /// for the first failure and returns true; it returns false only when all pass.
        /// </summary>
        private bool IsGpsNotReady()
        {
            if (this._gps == null)
            {
                MessageBox.Show(AppResources.GpsNotFound);
                return true;
            }
            if (!this._gps.GpsOnlineActive)
            {
                MessageBox.Show(AppResources.TextGpsIsOff);
                return true;
            }
            if (this.Location == null || !this.Location.IsOk)
            {
                MessageBox.Show(AppResources.TextNoGpsPosition);
                return true;
            }

            return false;
        }

        private void UpdateGpsButtonStatus()
        {
            Application.Instance.Invoke(new Action(this.SetGpsButtonStatus));
        }

        /// <summary>
        /// Starts GPS when stopped; when running, opens the navigation board menu, where Stop is
        /// offered.
        /// </summary>
        private void ToggleGpsOnline(object a, EventArgs b)
        {
            if (!this._isRunning)
                this.StartRunLoop(MyLocationManager.RunLoopFlags.NeedDevice | MyLocationManager.RunLoopFlags.UpdateUI);
            else
            {
                OnDashboardNaviBoardClicked((object)null);
            }
        }

        /// <summary>
        /// Dispatches on the tag string the dashboard passes: tags select a zoom change, centering,
        /// the MOB command or a menu of main window commands.
        /// </summary>
        private void OnDashboardToolbarClick(object a)
        {
            string dialtag = (string)a;
            if (dialtag == (QeBC(116496)))
                QvxApp.MapsManager.Active._mapControlQvm3.Zoom = 1003f;
            else if (dialtag == (QeBC(116528)))
                QvxApp.MapsManager.Active._mapControlQvm3.Zoom = 997f;
            else if (dialtag == (QeBC(116512)))
                QvxApp.MyLocationManager.CenterLocatonCommand.Execute();
            else if (dialtag == (QeBC(116464)))
                QvxApp.MyLocationManager.MOBCommand.Execute();
            else if (dialtag == (QeBC(116484)))
            {
                ContextMenuEx cm = new ContextMenuEx();
                cm.Items.Add((Command)QvxApp.MainWindow.ProjectManagerCheckButton, 0);
                cm.Items.Add((Command)QvxApp.MainWindow.SearchCheckButton, 0);
                cm.Items.Add((Eto.Forms.MenuItem) new SeparatorMenuItem());
                cm.Items.Add((Command)QvxApp.MainWindow.SettingsCommand, 0);
                cm.Items.Add((Command)Touchscreenmode.TouchscreenmodeCommand, 0);
                cm.Show((Control)null);
            }
        }

        /// <summary>
        /// Info commands are enabled only when their track log or device exists, before the menu is
        /// shown.
        /// </summary>
        private void OnDashboardNaviBoardClicked(object a)
        {
            this.ActivelogInfoCommand.Enabled = this.TrackLog != null;
            this.GpsInfosCommand.Enabled = this._gps != null;
            ContextMenuEx cm = new ContextMenuEx();
            cm.Items.Add((Command)GpsInfosCommand, 0);
            cm.Items.Add((Command)ActivelogInfoCommand, 0);
            cm.Items.Add((Eto.Forms.MenuItem)new SeparatorMenuItem());
            cm.Items.Add((Command)MOBCommand, 0);
            cm.Items.Add((Command)CenterLocatonCommand, 0);
            cm.Items.Add((Eto.Forms.MenuItem)new SeparatorMenuItem());
            cm.Items.Add((Command)StopGpsCommand, 0);
            cm.Items.Add((Eto.Forms.MenuItem)new SeparatorMenuItem());
            cm.Items.Add((Command)Touchscreenmode.TouchscreenmodeCommand, 0);
            cm.Show((Control)null);
        }

        /// <summary>
        /// Creates a waypoint at the current position with a UTC time, stores it as last location,
        /// styles it, makes sure its database table exists and opens an info dialog.
        /// </summary>
        private async void CreateMob(object a, EventArgs b)
        {
            // Runs after the dialog: the waypoint is added to the active map, and in name mode 1
            // the stored MOB number is increased for the next name.
            Action<Selection> action = (Action<Selection>) (s =>
            {
                QvxApp.MapsManager.Active?.ShowInMap(s, MapSettings.ShowInMapParameters.JustAddToMapCurrent);
                if (QvxApp.Settings.Gps.MobNameMode != 1)
                    return;
                ++QvxApp.Settings.Gps.MobNameNextNumber;
            });
            if (!this.IsGpsNotReady())
            {
                Waypoint waypoint1 = new Waypoint()
                {
                    Coordinate = this.Location,
                      Datetime = DateTime.UtcNow
                };
                Waypoint waypoint2 = waypoint1;
                await QvxApp.Settings.Gps.StoreLastLocation(waypoint2);
                DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Waypoint, (IMark) waypoint2);
                WaypointEx waypointEx = new WaypointEx((IMark) waypoint2, (ViewModel) null);
                await QvxApp.DatabaseFactory.CheckStandardDbAndTable((IMarkEx) waypointEx, DefaultDbs.DbType.TrackLogDb, DefaultDbs.GetTable(DefaultDbs.TableType.CurrentLocationDb));
                QvxApp.XplorerManager.InfoDialogs.NewInfo((IMarkEx) waypointEx, action, AppResources.NewMarkHintLocation);
            }
        }

        /// <summary>
        /// Centering runs first with the last known position; the readiness check afterwards only
        /// shows a message when no device or position is present.
        /// </summary>
        private void CenterMap(object a, EventArgs b)
        {
            this.CenterOnLocation();
            this.IsGpsNotReady();
        }

        private void ShowGpsInfos(object a, EventArgs b)
        {
            QvxApp.XplorerManager.InfoDialogs.NewInfo((IMarkEx) new GpsDeviceEx(this._gps));
        }

        private void ShowActiveLogInfos(object a, EventArgs b)
        {
            QvxApp.XplorerManager.InfoDialogs.NewInfo((IMarkEx) this.TrackLog);
        }

        /// <summary>
        /// False while no navigation manager exists.
        /// </summary>
        private bool IsNavigating => this._naviManager != null && this._naviManager.IsNavigating;

        /// <summary>
        /// Creates the navigation manager on first use and feeds it the current location at once,
        /// so a route can start from it.
        /// </summary>
        private NaviManager NaviManagerCreate
        {
            get
            {
                if (this._naviManager == null)
                {
                    this._naviManager = new NaviManager(this);
                    this._naviManager?.NewLocation();
                }
                return this._naviManager;
            }
        }

        private void StartNavi(object a, EventArgs b)
        {
            this.NaviManagerCreate.StartStop((IMarkEx)null);
        }

        /// <summary>
        /// Rebuilds the active route from the UID stored in navigation settings; if nothing is
        /// found, no manager is made here.
        /// </summary>
        private async void ResumeNavi()
        {
            IMarkEx imarkEx;
            string errmsg;
            if ((imarkEx = QvxApp.DatabaseFactory.CreateFromUid(UID.Create(QvxApp.Settings.Navi.ActiveRouteUid, QvxApp.DatabaseFactory), out errmsg)) != null)
            {
                await this.NaviManagerCreate.Calculate(imarkEx);
            }
        }

        /// <summary>
        /// Each pass handles QuitApp or Stop, then UI refresh, then device connection, and sleeps
        /// on the event only when no flags are pending.
        /// </summary>
        private async Task RunLoopWorker()
        {
            while (this._isRunning)
            {
                if (this._runLoopFlags.HasFlag(MyLocationManager.RunLoopFlags.QuitApp))
                {
                    // QuitApp only ends the loop; releasing the device was already done by
                    // AppIsQuiting.
                    this._isRunning = false;
                }
                else if (this._runLoopFlags.HasFlag(MyLocationManager.RunLoopFlags.Stop))
                {
                    this.DisconnectGps();
                    this._isRunning = false;
                    this._hasLocation = new bool?(false);
                    // Flags are replaced by UpdateUI alone, so this pass refreshes the buttons and
                    // hides the dashboard before the loop ends.
                    this._runLoopFlags = MyLocationManager.RunLoopFlags.UpdateUI;
                    foreach (MapControlWithToolbar controlWithToolbar in QvxApp.MapsManager)
                        controlWithToolbar._mapControlQvm3.MyLocation = (Coordinate)null;
                }
                if (this.HasFlag64(MyLocationManager.RunLoopFlags.UpdateUI))
                {
                    this.UpdateGpsButtonStatus();
                    this.InvokeUpdateDashboard();
                }
                if (this.HasFlag64(MyLocationManager.RunLoopFlags.NeedDevice))
                {
                    if (this._gps == null)
                    {
                        await this.ConnectDevice();
                    }
                    // Still no device: a background task waits 5000 ms and raises NeedDevice
                    // again, which retries every 5 seconds while the loop runs.
                    if (this._gps == null)
                        Task.Run((Action)(() =>
                        {
                            Thread.Sleep(5000);
                            this.RunLoop(MyLocationManager.RunLoopFlags.NeedDevice | MyLocationManager.RunLoopFlags.UpdateUI);
                        }));
                }
                // Waiting only with no pending flags avoids missing work raised while the pass
                // ran.
                if (this._isRunning && this._runLoopFlags == 0)
                    this._signalLoop.WaitOne();
            }
        }

        /// <summary>
        /// Compares by name, since a reconnected device is a new provider object; used only when
        /// _resumeGps is set.
        /// </summary>
        private bool IsResumeGps(IGpsDataProvider g) => g.Name == this._resumeGps.Name;

        /// <summary>
        /// Green with a valid fix, yellow while running without one, normal when stopped.
        /// </summary>
        private void SetGpsButtonStatus()
        {
            if (this._isRunning)
            {
                this.GpsOnlineCommand.Button.Status = this.HasLocation ? StatusButton.eStatus.Green : StatusButton.eStatus.Yellow;
            }
            else
            {
                this.GpsOnlineCommand.Button.Status = StatusButton.eStatus.Normal;
            }
        }

        /// <summary>
        /// The dashboard stays visible while GPS runs or navigation is active, and is hidden only
        /// when neither holds.
        /// </summary>
        private void UpdateDashboard()
        {
            this.Dashboard.ShowGpsCurrent = this._isRunning;
            this.Dashboard.ShowNaviInstructions = this.IsNavigating;
            this.Dashboard.Hidden = !this.Dashboard.ShowGpsCurrent && !this.Dashboard.ShowNaviInstructions;
            QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.Render);
        }

        /// <summary>
        /// While navigating, navigation must be stopped first; if StopNavigationAndMaps returns
        /// false, GPS stays on.
        /// </summary>
        private void OnStopGpsCommand(object a, EventArgs b)
        {
            if (this.IsNavigating && !this._naviManager.StopNavigationAndMaps("terminate <strong>Navigation</strong>"))
                return;
            this.RunLoop(MyLocationManager.RunLoopFlags.UpdateUI | MyLocationManager.RunLoopFlags.Stop);
        }

        private void OnGPSOnlineCommand(object a, EventArgs b)
        {
            this.ToggleGpsOnline(a, b);
        }

        private void OnMobCommand(object a, EventArgs b)
        {
            this.CreateMob(a, b);
        }

        private void OnZentraMapCommand(object a, EventArgs b)
        {
            this.CenterMap(a, b);
        }

        private void OnGpsInfosCommand(object a, EventArgs b)
        {
            this.ShowGpsInfos(a, b);
        }

        private void OnActivelogInfoCommand(object a, EventArgs b)
        {
            this.ShowActiveLogInfos(a, b);
        }

        private void OnStartNaviCommand(object a, EventArgs b)
        {
            this.StartNavi(a, b);
        }

        private async void OnGotoCursorCommand(object a, EventArgs b)
        {
            try
            {
                Waypoint waypoint1 = QvxApp.MapsManager.Active._mapControlQvm3.CursorLocation.ToWp(AppResources.Cursorlocation);
                DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.Cursor, (IMark) waypoint1);
                Waypoint waypoint2 = waypoint1;
                await this.NaviManagerCreate.Calculate((IMarkEx) new WaypointEx((IMark) waypoint2, (ViewModel) null));
            }
            catch (Exception)
            {
            }
        }

        private async void OnGotoSelectionCommand(object a, EventArgs b)
        {
            try
            {
                await this.NaviManagerCreate.Calculate(QvxApp.CommandManager.Selection.MarkExFirstItem);
            }
            catch (Exception)
            {
            }
        }

        private void OnToggleAutocenterCommand(object a, EventArgs b)
        {
            this.ToggleAutocenter();
        }

        /// <summary>
        /// Each value is a separate bit, so combinations fit in one field: NeedDevice|UpdateUI is
        /// 4|2048 = 2052, and Stop|UpdateUI is 4096|2048 = 6144.
        /// </summary>
        [Flags]
        private enum RunLoopFlags
        {
            None = 0,
            NeedRecalc = 1,
            NeedReconnect = 2,
            NeedDevice = 4,
            UpdateUI = 2048,
            Stop = 4096,
            QuitApp = 8192,
        }
    }

}
