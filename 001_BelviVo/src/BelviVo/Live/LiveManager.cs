/*
 * Shares the user's location and polls other people's shared locations, each on its own
 * System.Threading.Timer. SetLocation stores a pending coordinate and starts the share timer. Each
 * tick, PostLocation sends that coordinate through ShareLocation and clears it on success, so
 * later ticks send nothing until SetLocation supplies a new one. RegisterSharedLocation adds
 * waypoints to _wps and starts the poll timer. Each poll tick updates every listed waypoint in
 * turn through UpdateWaypoint. UnregisterSharedLocations stops polling once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eto.Drawing;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Live;
using LanraVia.Live.Azure;
using LanraVia.Localization;
using BelviVo.Native;
using BelviVo.Settings;
using BelviVo.UI;
using BelviVo.UI.Icons;

namespace BelviVo.Live
{
    public class LiveManager
    {
        public StatusButtonEx ShareDialogCommand;

        public StatusButtonEx SharedDialogCommand;

        /// <summary>
        /// Null whenever sharing is stopped, so StartLocationSharing knows it must create a new
        /// timer.
        /// </summary>
        Timer _shareTimer;
        /// <summary>
        /// The interval in seconds that the current share timer was built with; it is compared
        /// against the setting to detect changes.
        /// </summary>
        int _shareTimerIntervall;
        /// <summary>
        /// The coordinate waiting to be sent; null means there is nothing to post on the next tick.
        /// </summary>
        Coordinate _location;
        AzureRestClient _azure;
        /// <summary>
        /// Created on the first StartPollSharedLocations call; UnregisterSharedLocations returns
        /// early while it is still null.
        /// </summary>
        List<WaypointEx> _wps;
        private Timer _pollTimer;
        int _intervallMilliseconds;
        /// <summary>
        /// Guards the adds and removes on _wps made by RegisterSharedLocation and
        /// UnregisterSharedLocations.
        /// </summary>
        object _lock;

        public LiveManager()
        {       
            _lock = new object();
            CreateCommands ();          
        }

        private void CreateCommands()
        {            
            // Share my location
            ShareDialogCommand = new StatusButtonEx(new EventHandler<EventArgs>(ShareDialogCommand_Clicked))
            {
                Text = AppResources.TextShare,
                ToolTip = AppResources.TextShare,
                Image = IconFactory.GetToolbarIcon("Share"),
                Allowed = kG.Feature.ShareLocation,
            };

            // Show shared locations dialog
            SharedDialogCommand = new StatusButtonEx(new EventHandler<EventArgs>(SharedDialogCommand_Clicked))
            {
                Text = AppResources.TextShared,
                ToolTip = AppResources.TextShared,
                Image = IconFactory.GetToolbarIcon("Shared"),
                Allowed = kG.Feature.Live,
            };
        }

        private void ShareDialogCommand_Clicked(object sender, EventArgs e)
        {
            ShareControl.ShowDialog();         
        }
       
        private void SharedDialogCommand_Clicked(object sender, EventArgs e)
        {
            SharedControl.ShowDialogShare();
        }

        /// <summary>
        /// Created on first access and then reused for every later share.
        /// </summary>
        public AzureRestClient ShareClient
        {
            get
            {                
                if (_azure == null)
                {
                    _azure = new AzureRestClient();
                    
                }
                return _azure;
            }
        }

        public void SetLocation(Coordinate location)
        {
            // With sharing switched off, the coordinate is dropped and any running share timer is
            // disposed.
            if (!QvxApp.Settings.Live.ShareMyLocation)
            {
                if (_shareTimer != null)
                {
                    StopLocationSharing();
                }
                return;
            }
            _location = location;
            StartLocationSharing();
        }

        public void StopLocationSharing()
        {
            // Disposing stops further callbacks, and nulling the field lets the next start build a
            // fresh timer.
            _shareTimer?.Dispose();
            _shareTimer = null;
        }

        public void StartLocationSharing()
        {           
            // If the interval setting changed since the timer was built, the old timer is
            // discarded. For example, going from 60 to 30 disposes the 60-second timer, stores 30,
            // and creates a timer with a 30000 ms period.
            if (_shareTimerIntervall != QvxApp.Settings.Live.ShareIntervallSeconds)
            {
                StopLocationSharing();
                _shareTimerIntervall = QvxApp.Settings.Live.ShareIntervallSeconds;
            }

            // A due time of 0 fires the first post immediately; after that it repeats every
            // interval times 1000 ms.
            if (_shareTimer == null)
                _shareTimer = new System.Threading.Timer (PostLocation, null, 0, _shareTimerIntervall * 1000);
        }

        /// <summary>
        /// Runs on a thread-pool thread. If the send fails, _location is kept, so the same
        /// coordinate is retried on the next tick.
        /// </summary>
        async void PostLocation(object state)
        {
            if (_location != null)
            {
                if(await ShareLocation(_location, QvxApp.Settings.Live, null))
                {
                    _location = null;
                }
            }                      
        }          

        public async Task<bool> ShareLocation(Coordinate location, LiveSettings livesettings, ReportProgressDelegate reportprogress)
        {
            // ret starts false and is overwritten with r.Ok on every callback, so the result is
            // the Ok value of the last report received before returning.
            bool ret = false;
            var result = await ShareClient.ShareMyLocation( livesettings.ShareMyUID, location, livesettings.ShareMyID, livesettings.SharedKeys, r =>
            {
                var newuid = !string.IsNullOrEmpty(r.NewRecordId);
                // A record id returned by the server is persisted, so later shares pass it as
                // ShareMyUID.
                if(newuid)
                {
                    QvxApp.Settings.Live.ShareMyUID = r.NewRecordId;
                    QvxApp.SaveSettings();
                }

                // Callers such as PostLocation pass null, which falls back to the main window's
                // status line.
                var report = reportprogress ?? QvxApp.MainWindow.ReportStatus;

                var statustext = r.Status;
                if ( ! r.Done)
                {                   
                    report(r.Status, eReportStatus.WorkStarted);              
                }
                else if (r.Ok)
                {
                    // On success the status text is built from the share label, the success text
                    // and the server status. When a new id was issued, the id is appended as well.
                    statustext = AppResources.TextShare + AppResources.TextShareSucceeded + r.Status + (newuid ? AppResources.TextShareNewUID + QvxApp.Settings.Live.ShareMyUID : "");
                    report(statustext, eReportStatus.WorkDone);
                }
                else
                {
                    statustext = AppResources.TextShare + AppResources.TextShareFailed + r.Status;
                    report(statustext, eReportStatus.Error);
                }
                ret = r.Ok;
                
            }, livesettings.ShareMessage);
            return ret;
        }

        void StartPollSharedLocations()
        {
            // Only one poll timer exists at a time; repeated registrations reuse it.
            if(_pollTimer != null)
            {
                return;
            }
            if(_wps == null)
            {
                _wps = new List<WaypointEx>();
            }

            // The period is the smaller of the setting and 10 seconds. For example, a setting of
            // 30 gives 10000 ms, while a setting of 5 gives 5000 ms.
            _intervallMilliseconds = Math.Min (QvxApp.Settings.Live.SharedPollingIntervallSeconds * 1000, 10*1000); 
            _pollTimer = new Timer(PollSharedLocations, null, 0, _intervallMilliseconds);
        }

        public void StopPollSharedLocations()
        {
            _pollTimer?.Dispose();
            _pollTimer = null;
        }

        public void RegisterSharedLocation(IMarkEx markex)
        {
            // Marks for which IsSharedLocation is false are ignored and do not start polling.
            if ( markex.IsSharedLocation() )
            {
                StartPollSharedLocations();

                lock (_lock)
                {
                    // A matching entry found by IsSame is replaced, so each shared location
                    // appears once in the list.
                    var existing = _wps.Find(w => w.IsSame(markex));
                    if (existing != null)
                    {
                        _wps.Remove(existing);
                    }                   
                    _wps.Add(markex as WaypointEx);
                }
            }
        }

        public void UnregisterSharedLocations(Selection wps)
        {
            if(_wps == null)
            {
                return;
            }

            foreach (var m in wps)
            {
                // Only WaypointEx items in the selection are removed; other marks are skipped.
                if( m is WaypointEx)
                {
                    lock (_lock)
                    {
                        _wps.Remove (m as WaypointEx);
                    }                       
                }
            }
            // Polling stops once no shared waypoints remain.
            if (_wps.Count == 0)
            {
                StopPollSharedLocations ();
            }
        }

        async void PollSharedLocations(object state)
        {

            // While offline the tick is skipped and the status is reset to Ready.
            if (PlatformDependant.Offline)
            {
                QvxApp.MainWindow.ReportStatus("", eReportStatus.Ready);
                return;
            }

            if (!Network.IsNetworkAvailable())
            {
                QvxApp.MainWindow.ReportStatus(AppResources.TextNoInternet, eReportStatus.Error);
                return;
            }

            // Waypoints are updated one after another, not in parallel.
            for (int i = 0; i < _wps.Count; i++)
            {
                try
                {                    
                    var wp = _wps[i];
                    await UpdateWaypoint(wp, QvxApp.MainWindow.ReportStatus);

                    // ensure we don't hang on closing if task is in Thread.Sleep
                    if (_pollTimer == null)
                    { 
                       return;
                    }
                    // Blocks this pool thread for 500 ms between waypoints. With 4 waypoints, a
                    // pass takes at least 2 seconds plus the update time.
                    Thread.Sleep(500);
                }


                catch(Exception)
                {
                    
                }
            }
            QvxApp.MainWindow.ReportStatus("", eReportStatus.WorkDone);
        }

        public async Task UpdateWaypoint (WaypointEx wpex,  ReportProgressDelegate reportprogress)
        {
            var wp = wpex.Mark as Waypoint;
            var clone = wp.Clone;     

            // The server implementation is chosen from the waypoint's Source.
            var server = LiveLocation.GetServer (wp.Source);
            var success = await server.UpdateWaypoint (wpex, reportprogress);
            if (success)
            {
                // On success the waypoint is saved, redrawn if ShowOnMap is set, and its name is
                // spoken if Speak is set.
                wpex.Save (true);

                if (HelperX.IsFlagSet (wp.Flags, Waypoint.eWaypointFlags.ShowOnMap))
                {
                    QvxApp.MapsManager.ElementMarkex (wpex);
                }

                if (HelperX.IsFlagSet (wp.Flags, Waypoint.eWaypointFlags.Speak))
                {
                    Native.Speech.Speak (wp.Name, true);
                }
                // UpdateAfterChange runs through Invoke because this method is reached from the
                // poll timer thread.
                await Eto.Forms.Application.Instance.Invoke(() => QvxApp.CommandManager.UpdateAfterChange(new Selection(wpex), null, WhatsChanging.Any));

                if (wpex.SharedLocationTrackEx != null)
                {
                    await Eto.Forms.Application.Instance.Invoke (() => QvxApp.CommandManager.UpdateAfterChange (new Selection (wpex.SharedLocationTrackEx), null, WhatsChanging.Any));
                }
            }
            else
            {
                var slabel = wpex.SharedLabel;
                // After a failed update, the UI is refreshed only when the label derived from the
                // server differs from the stored SharedLabel.
                if (wpex.GetSharedLabel (server) != slabel)
                {
                    await Eto.Forms.Application.Instance.Invoke(() => QvxApp.CommandManager.UpdateAfterChange(new Selection(wpex), null, WhatsChanging.Any));
                }
            }
        }

        public async Task DownloadTrack (WaypointEx wpex, TrackEx trackex, DateTime fromdate, ReportProgressDelegate reportprogress)
        {
            // Delegates to the server matching the waypoint's Source, just as UpdateWaypoint does.
            await LiveLocation.GetServer ((wpex.Mark as Waypoint).Source)
                    .DownloadTrack (wpex, trackex, fromdate, reportprogress);
        }
    }
}
