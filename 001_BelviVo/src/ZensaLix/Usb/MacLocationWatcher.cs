/*
 * Exposes the macOS CoreLocation service as a GPS data provider. CheckCapabilities reports Online
 * only for a device of type WindowsLocation while location services are enabled. Setting
 * GpsOnlineActive creates or tears down a CLLocationManager on the UI thread. The manager's
 * callbacks pass positions to OnGpsLocationChanged and text into the private Status property,
 * which raises OnGpsStatusChanged and can log to gps.txt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreLocation;
using Eto.Forms;
using Foundation;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Files;
using LanraVia.Gps;
using LanraVia.Live;
using LanraVia.Live.Cloud;
using BelviVo;
using BelviVo.Native;
using Environment = System.Environment;

namespace ZensaLix.Usb
{
    public class MacLocationWatcher : IGpsDataProvider, IExternalDataProvider
    {
        private IDevice _device;

        /// <summary>
        /// Created on first activation and disposed and cleared on deactivation, so each activation
        /// after a stop builds a fresh manager.
        /// </summary>
        CLLocationManager _manager;

        public MacLocationWatcher(IDevice device)
        {
            _device = device;
        }

        public void Dispose()
        {
        }

        public async Task<Capabilities> CheckCapabilities()
        {
            // Only the location-only entry added by DeviceDetecting gets the sensor check; for any
            // other device Capabilities stays unset, and the probe order in DeviceManager moves
            // on.
            if (_device.Devicetype == DeviceType.WindowsLocation)
            {
                CheckSensor();
            }
            return Capabilities;
        }

        public event GpsStatusChangedDelegate OnGpsStatusChanged;
        public event GpsLocationChangedDelegate OnGpsLocationChanged;
        public event GpsRawDataDelegate OnRawData;
        public Capabilities Capabilities { get; private set; }
        public GpsDeviceLimits Limits { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Info and StatusText both return the latest status text, and their setters ignore the
        /// value.
        /// </summary>
        public string Info
        {
            get { return _status; }
            set { }
        }

        public string StatusText
        {
            get { return _status; }
            set { }
        }

        /// <summary>
        /// DeviceManager compares this with device names to decide whether a cached provider can be
        /// reused.
        /// </summary>
        public string Source
        {
            get { return _device.Name; }
            set { }
        }

        public ViewModel DataAsTempViewmodel { get; set; }


        public async Task<List<IMarkEx>> Receive()
        {
            return new List<IMarkEx>();
        }


        public Task Send(List<IMarkEx> marks)
        {
            return null;
        }

        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            return null;
        }

        public Task Remove(IMarkEx markex)
        {
            throw new NotImplementedException();

        }

        public Task<bool> Download(FileProperties file, string localpath)
        {

            throw new NotImplementedException();
        }

        /// <summary>
        /// An exception from the check is swallowed, leaving Capabilities and Status as they were.
        /// </summary>
        private void CheckSensor()
        {
            try
            {

                // Enabled services give Online and "OK to add"; disabled services change only the
                // status text and leave Capabilities as it was.
                if (CLLocationManager.LocationServicesEnabled)
                {
                    Capabilities = Capabilities.Online;

                    Status = "OK to add";
                }
                else
                {
                    Status = "Not allowed by security";
                }
            }
            catch (Exception e)
            {

            }
        }

        private bool _gpsOnlineActive;

        public bool GpsOnlineActive
        {
            get
            {
                return _gpsOnlineActive;
            }
            set
            {
                // An unchanged value returns early; the field itself is written inside the
                // UI-thread callback.
                if (_gpsOnlineActive == value) return;

                Application.Instance.Invoke(() =>
                {

                    _gpsOnlineActive = value;
                    if (_gpsOnlineActive)
                    {


                        if (_manager == null)
                        {
                            _manager = new CLLocationManager();
                            // Both values are in metres: a 5 m accuracy target, and no new update
                            // until the position moves 3 m.
                            _manager.DesiredAccuracy = 5;
                            _manager.DistanceFilter = 3;
                        }

                        // Handlers are attached on each activation, and deactivation disposes and
                        // drops the manager, so each manager instance gets one set.
                        _manager.AuthorizationChanged += _locMgr_AuthorizationChanged;
                        _manager.LocationsUpdated += _locMgr_LocationsUpdated;

                        _manager.LocationUpdatesResumed += _locMgr_LocationUpdatesResumed;
                        _manager.LocationUpdatesPaused += _locMgr_LocationUpdatesPaused;

                        _manager.Failed += _locMgr_Failed;

                        _manager.StartUpdatingLocation();
                        Status = "Started";
                    }
                    else
                    {
                        if (_manager != null)
                        {
                            // Status becomes "Stopped" only when a manager existed to stop.
                            _manager.StopUpdatingLocation();
                            _manager.Dispose();
                            _manager = null;
                            Status = "Stopped";
                        }
                    }
                });
            }
        }

        private void _locMgr_LocationUpdatesPaused(object sender, EventArgs e)
        {
            Console.WriteLine("Loc paused");
            Status = "Loc paused";
        }

        private void _locMgr_LocationUpdatesResumed(object sender, EventArgs e)
        {
            Console.WriteLine("Loc resumed");
            Status = "Loc resumed";
        }

        private void _locMgr_Failed(object sender, NSErrorEventArgs e)
        {
            Console.WriteLine(e.Error);
            // A failure whose text contains "Location services are unavailable" is printed but
            // leaves Status unchanged.
            if (!e.Error.ToString().Contains("Location services are unavailable"))
            {
                Status = e.Error.ToString();
            }


        }

        private void _locMgr_AuthorizationChanged(object sender, CLAuthorizationChangedEventArgs e)
        {
            Console.WriteLine("Auth changed" + e.Status.ToString());
            // Only Denied changes Status; other authorization states are just printed.
            if (e.Status == CLAuthorizationStatus.Denied)
            {
                Status = "Denied";
            }
        }

        private string _status;

        private string Status
        {
            get { return _status; }
            set
            {
                // Only a real change raises OnGpsStatusChanged and writes a flushed log line;
                // setting the same text again does nothing.
                if (_status != value )
                {
                    _status = value;
                    OnGpsStatusChanged?.Invoke(_status);


                    Log(null, "Status -> " + _status, true);
                }
            }
        }

        private void _locMgr_LocationsUpdated(object sender, CLLocationsUpdatedEventArgs e)
        {

            if (e.Locations != null && e.Locations.Length > 0)
            {
                // Only the last location of a batch is reported, which CoreLocation delivers as
                // the most recent.
                var loc = e.Locations.LastOrDefault();
                ReportLocation(loc);
            }
            else
            {

                Status = "Position unavailable";
            }
        }


        private void ReportLocation(CLLocation loc)
        {
            if (loc != null)
            {
                Log(loc);

                // Cord2Cord converts the CLLocation into the app's coordinate type, whose More
                // part carries the horizontal accuracy tested below.
                var coordinate = AppConverters.Cord2Cord(loc);
                // A horizontal accuracy under 50 m counts as a good fix (FixOk); 50 m or more is
                // marked PoorFix.
                coordinate.More.Fix = coordinate.More.HorizontalAccuracy < 50 ? Fix.FixOk : Fix.PoorFix;
                // Status becomes the fix name, so a switch between good and poor fixes raises a
                // status change while repeated fixes of the same quality do not.
                Status = coordinate.More.Fix.ToString();


                OnGpsLocationChanged?.Invoke(coordinate);


            }
        }

        /// <summary>
        /// Writes only when NMEA logging is on. For a location, the given line is replaced by eight
        /// space-separated fields: latitude, longitude, altitude, timestamp, horizontal and
        /// vertical accuracy, speed and course. Any failure is swallowed.
        /// </summary>
        void Log(CLLocation loc, string line = "", bool flushcache = false)
        {

            try
            {
                if (QvxApp.Settings.Gps.LogNmea)
                {

                    if (loc != null)
                    {

                        line = string.Format("{0} {1} {2} {3} {4} {5} {6} {7}",
                            loc.Coordinate.Latitude.ToString(), loc.Coordinate.Longitude.ToString(),
                            loc.Altitude.ToString(), loc.Timestamp.ToString(),
                            loc.HorizontalAccuracy.ToString(), loc.VerticalAccuracy.ToString(), loc.Speed.ToString(),
                            loc.Course.ToString());

                    }

                    if (_logging == null)
                    {
                        // The gps.txt logger is created on first use and kept for later calls.
                        _logging = new Logging("gps.txt", 50);
                    }

                    // Each line is prefixed with the local time; flushcache is true for status
                    // lines and false for positions.
                    _logging.Log(DateTime.Now.ToLongTimeString() + ": " + line, flushcache);
                }
            }
            catch (Exception e)
            {

            }
        }

        private BelviVo.Logging _logging;

        public int Id { get; set; }
        public int IdCat { get; set; }
        public int Flags { get; set; }

        public string Summary
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool Visible
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool Selected
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int Rating
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int Layer
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DateTime DatetimeLocal
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public DateTime LastUsed
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public IMark Clone
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }
}
