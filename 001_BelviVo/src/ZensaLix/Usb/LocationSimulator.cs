/*
 * Simulates a live GPS receiver driven by a small window instead of hardware. Setting
 * GpsOnlineActive to true builds that window on the UI thread, and setting it to false closes it.
 * Changes to speed or course, and the run-once button, each report the current position through
 * OnGpsLocationChanged. While "RUN Regularly" is checked, a one-second timer moves that position
 * by the entered speed along the entered course and reports it again. All of these paths share
 * _pos, the last reported coordinate, which is null until the start text has been parsed.
 */
namespace ZensaLix.Usb
{
    using LanraVia;
    using LanraVia.Db;
    using LanraVia.Files;
    using LanraVia.Geo;
    using LanraVia.Gps;
    using BelviVo.UI;
    using BelviVo.UI.Controls;
    using BelviVo;
    using Imaging;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Eto.Forms;

    /// <summary>
    /// Simulates an online gps receiver whose position, speed and course are set by hand.
    /// </summary>
    public class LocationSimulator : IGpsDataProvider, IExternalDataProvider, IDisposable
    {
        /// <summary>
        /// Assigned once in the static constructor, so every caller shares this one simulator and
        /// its window.
        /// </summary>
        public static LocationSimulator Instance { get; }

        private GpsStatusChangedDelegate _onGpsStatusChanged;
        private GpsLocationChangedDelegate _onGpsLocationChanged;
        private GpsRawDataDelegate _onRawData;
        /// <summary>
        /// The window's Closing handler clears this field directly instead of going through
        /// GpsOnlineActive, so closing the window does not run UnloadControl.
        /// </summary>
        private bool _gpsOnlineActive;
        private string _status;
        private FormEx _form;
        private Timer _timer;
        private Label _label;
        private LabelTextbox startposbox;
        private LabelTextbox newposbox;
        private LabelSlider speedbox;
        private CircleStepper coursebox;
        /// <summary>
        /// Null means the next OneLocation parses the start box again; editing the start text
        /// resets it to null.
        /// </summary>
        private Coordinate _pos;
        private CheckBox _fix;

        /// <summary>
        /// Singleton.
        /// </summary>
        static LocationSimulator()
        {
            Instance = new LocationSimulator();
        }


        #region Gps members

        public event GpsStatusChangedDelegate OnGpsStatusChanged
        {
            add { _onGpsStatusChanged += value; }
            remove { _onGpsStatusChanged -= value; }
        }

        public event GpsLocationChangedDelegate OnGpsLocationChanged
        {
            add { _onGpsLocationChanged += value; }
            remove { _onGpsLocationChanged -= value; }
        }

        public event GpsRawDataDelegate OnRawData
        {
            add { _onRawData += value; }
            remove { _onRawData -= value; }
        }

        // A receiver of online positions, which MyLocationManager asks the device list for.
        public Capabilities Capabilities { get; private set; } = Capabilities.Online;
        public GpsDeviceLimits Limits { get; set; }

        public string Source { get; set; }
        // Named as its window is, like the other receivers in the device list.
        public string Name { get; set; } = "Location Simulator";

        /// <summary>
        /// Info and StatusText both return the current status text; their setters ignore the value.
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

        public object SendParameterControl(LanraVia.Db.Selection selection, ReportProgressDelegate progress)
        {
            return null;
        }


        public ViewModel DataAsTempViewmodel { set; get; }

        /// <summary>
        /// Completes at once with the fixed Online capability; no device is queried.
        /// </summary>
        public async  Task<Capabilities> CheckCapabilities()
        {
            return Capabilities;
        }

        /// <summary>
        /// Completes with an empty list, since the simulator has no stored marks to receive.
        /// </summary>
        public async Task<List<IMarkEx>> Receive()
        {
            return new List<IMarkEx>();
        }

        /// <summary>
        /// The simulator only produces positions, so sending, removing and downloading throw
        /// NotSupportedException.
        /// </summary>
        public Task Send(List<IMarkEx> marks)
        {
            throw new NotSupportedException();
        }

        public Task Remove(IMarkEx markex)
        {
            throw new NotSupportedException();
        }

        public Task<bool> Download(FileProperties file, string localpath)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// A write of the current value returns early. Otherwise the window is created or closed
        /// through Application.Instance.Invoke before Status changes, so the status event fires
        /// after the UI work.
        /// </summary>
        public bool GpsOnlineActive
        {
            get { return _gpsOnlineActive; }
            set
            {
                if (_gpsOnlineActive == value)
                    return;

                _gpsOnlineActive = value;
                if (_gpsOnlineActive)
                {
                    Application.Instance.Invoke(new Action(() =>
                    {
                        this.CreateControl();
                    }));
                    Status = "Simulation aktiv";
                }
                else
                {
                    Application.Instance.Invoke(new Action(() =>
                        {
                            this.UnloadControl();
                        }));
                    Status = "Simulation beendet";
                }
            }
        }

        /// <summary>
        /// The status event fires only when the text actually changes, so setting "Simulation
        /// beendet" twice notifies listeners once.
        /// </summary>
        private string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    if (_onGpsStatusChanged != null)
                        _onGpsStatusChanged(_status);
                }
            }
        }

        private void CreateControl()
        {
            int bi;
            int bw;

            bi = 70;
            bw = 200;

            newposbox = new LabelTextbox("Actual" + ":", "", bi, bw, false, false, "");
            startposbox = new LabelTextbox("Start:", QvxApp.Settings.Gps.LocationSimulatorStart, bi, bw, false, true, "");
            // Clearing _pos and the actual-position box makes the next run start from the new
            // text, which is also saved to the settings.
            startposbox.OnNewValue += delegate (TextControl v)
                {
                    _pos = null;
                    newposbox.Text = "";
                    QvxApp.Settings.Gps.LocationSimulatorStart = startposbox.Text;
                };

            speedbox = new LabelSlider("Speed" + ":", 0, 0, 200, 20, false, false, bi, bw, LabelSlider.ValueMode.None);
            // Speed and course changes report the current position with the new values but do not
            // move it; only the timer path moves it.
            speedbox.OnNewValue += delegate(Control v)
                {
                    OneLocation();
                };

            coursebox = new CircleStepper("Course" + ":", 0, bi, 70);
            coursebox.OnNewValue += delegate (Control v)
            {
                OneLocation();
            };

            _fix = new CheckBox { Text = "Fix" + ":", Checked = true };
            
            var buttonOne = new ActionButton() { Text = "RUN ONCE" };
            buttonOne.Click += delegate(object s, EventArgs e)
                {
                    OneLocation();
                };

            CheckBox cont;
            cont = new CheckBox { Text = "RUN Regularly" + ":" };
            // The timer first fires after 1000 ms and then every 1000 ms on a pool thread;
            // unchecking disposes it.
            cont.CheckedChanged += delegate(object s, EventArgs e)
            {
                if (cont.Checked.Value)
                    _timer = new Timer(ContinuiousLocation, null, 1000, 1000);
                 else
                    _timer?.Dispose();
            };

            StackLayout sl;
            sl = StandardLayouts.StdLayoutVLRStd(startposbox, newposbox, speedbox, coursebox, buttonOne, cont, _fix);
            _form = new FormEx("Location Simulator", sl, true, true);

            // Closing the window by hand stops the timer and marks the simulation inactive, so a
            // later GpsOnlineActive = true builds a fresh window.
            _form.Closing += delegate (object s, CancelEventArgs e)
                {
                    _timer?.Dispose();
                    _timer = null;
                    _gpsOnlineActive = false;
                    Status = "Simulation beendet";
                };

            _form.Show();
        }

        /// <summary>
        /// Runs on a timer thread and marshals to the UI thread because it reads the controls and
        /// writes the position box.
        /// </summary>
        private void ContinuiousLocation(Object state)
        {
            Application.Instance.Invoke(new Action(() =>
            {
                // Before any position exists, a tick only reports the start position without
                // moving.
                if (_pos == null)
                {
                    OneLocation();
                    return;
                }

                int speed;
                double course;
                double second;
                double newdist;
                Coordinate coonew;

                speed = speedbox.Value;
                course = coursebox.Value;

                // Elapsed time is measured from the last stamp, and OneLocation restamps _pos, so
                // a manual run restarts the interval.
                second = (DateTime.UtcNow - _pos.Datetime).TotalSeconds;
                // Distance is speed / 3.6 times the elapsed seconds; for example, speed 36 after 2
                // seconds gives 10 × 2 = 20.
                newdist = (double)speed / 3.6 * second;
                coonew = Calculations.CalcPointDistCourse(_pos, newdist, course);

                newposbox.Text = Units.ToStringCoo(coonew);

                coonew.Datetime = DateTime.UtcNow;
                coonew.Course = course;
                coonew.Speed = speed;
                coonew.More.Fix = _fix.Checked.Value ? Fix.Fix3D : Fix.NoFix;
                if (_onGpsLocationChanged != null)
                    _onGpsLocationChanged(coonew);

                // Replacing _pos makes the next tick measure from this new point and time.
                _pos = coonew;
            }));
        }

        /// <summary>
        /// The parse runs only when _pos is null, so later calls keep the last position and update
        /// only its time, course, speed and fix.
        /// </summary>
        private void OneLocation()
        {
            if (_pos == null)
            {
                _pos = new Coordinate();
                Coordinatesystems.TryParse(startposbox.Text, out _pos);
                newposbox.Text = Units.ToStringCoo(_pos);
            }

            _pos.Datetime = DateTime.UtcNow;
            _pos.Course = coursebox.Value;
            _pos.Speed = speedbox.Value;
            _pos.More.Fix = _fix.Checked.Value ? Fix.Fix3D : Fix.NoFix;
            // Listeners receive the same _pos object on each call, changed in place.
            if (_onGpsLocationChanged != null)
                _onGpsLocationChanged(_pos);
        }

        /// <summary>
        /// Called through Application.Instance.Invoke from the GpsOnlineActive setter, so the form
        /// is closed on the UI thread.
        /// </summary>
        private void UnloadControl()
        {
            _form.Close();
            _timer?.Dispose();
        }
        #endregion
    }
}
