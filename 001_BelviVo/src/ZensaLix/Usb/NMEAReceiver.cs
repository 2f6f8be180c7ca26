/*
 * Reads NMEA sentences from a serial port and turns them into GPS status, raw-line and location
 * events for the rest of the program. The device's Source string holds the port name, optionally
 * followed by a baud rate and a probe delay, which ParsePortBaud splits for both the capability
 * probe and the live read loop. CheckCapabilities probes the port and sets Capabilities to Receive
 * once a line passes NMEA.IsNmea. Setting GpsOnlineActive to true starts a background read loop
 * that runs until the flag is cleared, and that flag is the stop signal shared between the setter
 * and the loop.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

using BelviVo;
using LanraVia;
using LanraVia.Db;
using LanraVia.Gps;
using static LanraVia.Gps.NMEA;
using LanraVia.Geo;

namespace ZensaLix.Usb
{
    public class NMEAReceiver : IGpsDataProvider
    {
        #region IGpsDataprovider

        /// <summary>
        /// Only serial devices are probed; for any other device type, Capabilities is returned
        /// without a probe.
        /// </summary>
        public async Task<Capabilities> CheckCapabilities()
        {
            if (_device.Devicetype == DeviceType.Serial)
            {
                var comport = _device.Source as string;
                await CheckNmea(comport);
            }
            return Capabilities;
        }

        #region Member: OnGpsStatusChanged

        /// <summary>
        /// The custom accessors keep handlers in the private delegate fields so the class can
        /// invoke them directly; combining with a null field simply yields the new handler.
        /// </summary>
        public event GpsStatusChangedDelegate OnGpsStatusChanged
        {
            add => _statusChanged = (GpsStatusChangedDelegate)Delegate.Combine(_statusChanged, value);
            remove => _statusChanged = (GpsStatusChangedDelegate)Delegate.Remove(_statusChanged, value);
        }

        #endregion

        #region Member: OnGpsLocationChanged

        public event GpsLocationChangedDelegate OnGpsLocationChanged
        {
            add => _locationChanged = (GpsLocationChangedDelegate)Delegate.Combine(_locationChanged, value);
            remove => _locationChanged = (GpsLocationChangedDelegate)Delegate.Remove(_locationChanged, value);
        }

        #endregion

        #region Member: OnRawData

        public event GpsRawDataDelegate OnRawData
        {
            add => _rawData = (GpsRawDataDelegate)Delegate.Combine(_rawData, value);
            remove => _rawData = (GpsRawDataDelegate)Delegate.Remove(_rawData, value);
        }

        #endregion

        #region Member: Capabilities

        public Capabilities Capabilities { get; private set; }

        #endregion

        #region Member: Limits

        public GpsDeviceLimits Limits { get; set; }

        #endregion

        #region Member: Name

        public string Name { get; set; }

        #endregion

        #region Member: Info

        public string Info { get; set; }

        #endregion

        #region Member: Source

        public string Source
        {
            get => _device.Name;
            set { } //source is readonly and holded by the device object
        }

        #endregion

        #region Member: SendParameterControl

        public object SendParameterControl(Selection selection, ReportProgressDelegate progress) => null;

        #endregion

        #region Member: Receive

        public async Task<List<IMarkEx>> Receive()
        {
            return null;
        }

        #endregion

        public Task Send(List<IMarkEx> marks)
        {
            throw new NotImplementedException();
        }

        #region Member: GpsOnlineActive

        public bool GpsOnlineActive
        {
            get => _gpsOnlineActive;
            set
            {
                // The early return on an unchanged value keeps a second true assignment from
                // starting a second read loop on the same port.
                if (_gpsOnlineActive == value)
                {
                    return;
                }
                _gpsOnlineActive = value;
                if (_gpsOnlineActive)
                {
                    // RunNmeaLoop is async void, so the setter returns at once while the port is
                    // opened in the background; errors surface only through Status and the log.
                    RunNmeaLoop();
                }
                else
                {
                    Status = "";
                }
            }
        }

        #endregion

        #region Member: Status

        private string Status
        {
            get => _status;
            set
            {
                // Listeners are notified only on an actual change, so the loop setting the same
                // fix text for every line does not flood OnGpsStatusChanged.
                if (_status != value)
                {
                    _status = value;
                    _statusChanged?.Invoke(_status);
                }
            }
        }
        #endregion

        #region Member: DataAsTempViewmodel

        public ViewModel DataAsTempViewmodel { get; set; }

        #endregion

        #region Member: StatusText

        public string StatusText => _status;

        #endregion

        #region Member: Download

        public Task<bool> Download(LanraVia.Files.FileProperties file, string localpath)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns false when any provider's Source contains this receiver's port name, ignoring
        /// case; any provider that is not an NMEAReceiver passes. This is a substring match, so a
        /// port of COM1 also matches COM10.
        /// </summary>
        public static bool CheckNoDoubleCom(List<IGpsDataProvider> providers, IGpsDataProvider provider)
        {
            if (provider is NMEAReceiver)
            {
                ParsePortBaud(provider.Source, out string comport, out _, out _);
                return providers.Find(p => p.Source.ContainsCaseInvariant(comport)) == null;
            }
            return true;
        }

        /// <summary>
        /// Example: "COM3,9600,500" gives port COM3, baud 9600 and delay 500; "COM3,9600" keeps the
        /// delay at 250; "COM3" alone gives baud 4800. With four or more parts, only the first two
        /// are read and the delay stays 250.
        /// </summary>
        private static void ParsePortBaud(string portname, out string comport, out int combaud, out int delay)
        {
            delay = 250;
            var split = portname.Split(',');
            if (split.Length >= 2)
            {
                comport = split[0];
                int.TryParse(split[1], out combaud);
                if (split.Length == 3)
                {
                    int.TryParse(split[2], out delay);
                }
            }
            else
            {
                comport = portname;
                combaud = 4800;
            }
        }

        #region Constructor

        public NMEAReceiver(IDevice device)
        {
            _device = device;
        }

        #endregion

        #region Member: Methods

        private async Task CheckNmea(string portname)
        {
            // Runs on a thread-pool thread because the probe blocks in Thread.Sleep and ReadLine.
            await Task.Run(() =>
            {
                try
                {
                    ParsePortBaud(portname, out string comport, out int combaud, out int delay);
                    // The 1000 ms ReadTimeout bounds each ReadLine; a timeout exception lands in
                    // the catch below and leaves Capabilities unchanged.
                    using (var serialPort = new SerialPort(comport, combaud) { ReadTimeout = 1000 })
                    {
                        Log("testing Port: " + portname);
                        serialPort.Open();
                        // The loop makes nine passes (i from 1 to 9) and reads at most one line
                        // per pass, so with the default 250 ms delay the port is watched for about
                        // 2.25 seconds.
                        for (var i = 1; i < 10; i++)
                        {
                            Thread.Sleep(delay);
                            if (serialPort.BytesToRead > 0)
                            {
                                var line = serialPort.ReadLine();
                                Log(line);
                                if (NMEA.IsNmea(line))
                                {
                                    Name = $"NMEA device {_device.Name} active";
                                    Capabilities = Capabilities.Receive;
                                    break;
                                }
                            }
                        }
                        Log(string.IsNullOrEmpty(Name) ? "no NMEA device found" : Name);
                        Log("testing Port: " + portname + " FINISHED", true);
                        serialPort.Close();
                    }
                }
                catch (Exception e)
                {
                    // A failure such as a missing or busy port is only logged; CheckCapabilities
                    // still returns whatever Capabilities already held.
                    Log("testing Port: " + portname + " gave Exception " + e.Message, true);
                }
            });
        }

        private async void RunNmeaLoop()
        {
            await Task.Run(() =>
            {
                // Declared outside the using statement so the finally block can still reach the
                // port.
                SerialPort serialPort = null;
                var comdevice = _device.Source as string;
                try
                {
                    // The probe delay is discarded here; the loop polls every 20 ms instead.
                    ParsePortBaud(comdevice, out string comport, out int combaud, out _);
                    using (serialPort = new SerialPort(comport, combaud, Parity.None, 8, StopBits.One))
                    {
                        Log("gps start: " + comdevice);
                        serialPort.Open();
                        Log("serial port open: " + comdevice);
                        Status = "start gps...";

                        // One Coordinate is passed to ParseCoo for every line and is the object
                        // raised with each location event, so listeners receive the same instance
                        // on every call.
                        var c = new Coordinate();

                        // The flag is re-read on each pass; once GpsOnlineActive is cleared, the
                        // loop ends after the buffered lines are drained and the current sleep
                        // ends.
                        while (_gpsOnlineActive)
                        {
                            // All buffered lines are drained before sleeping; no ReadTimeout is
                            // set here, so ReadLine waits for a newline.
                            while (serialPort.BytesToRead > 0)
                            {
                                var line = serialPort.ReadLine().TrimNewline();
                                Log(line);
                                _rawData?.Invoke(line);
                                var res = ParseCoo(c, line, out _, true);
                                // When the parsed year differs from the current local year, the
                                // timestamp is replaced with the current UTC time.
                                if (c.Datetime.Year != DateTime.Now.Year)
                                {
                                    c.Datetime = DateTime.UtcNow;
                                }
                                // Depends on the enum order: results at or above GpsFix report the
                                // coordinate's fix kind, and lower results report the status name
                                // itself.
                                Status = res >= eStatus.GpsFix ? c.More.Fix.ToString() : res.ToString();
                                // Only a Valid result raises a location event; other results
                                // change only the status text.
                                if (res == eStatus.Valid)
                                {
                                    _locationChanged?.Invoke(c);
                                }
                            }
                            Thread.Sleep(20);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception from opening or reading ends the loop, and its message becomes
                    // the status until the finally block clears it.
                    Status = e.Message;
                    Log(e.Message, true);
                }
                finally
                {
                    serialPort?.Close();
                    serialPort?.Dispose();
                    Log("closed serial port: " + comdevice, true);
                    // Clearing Status tells listeners that the session has ended, whether it was
                    // stopped by the flag or by an error.
                    Status = "";
                }
            });
        }

        private void Log(string line, bool flushcache = false)
        {
            // Nothing is written, and no Logging instance is created, unless the NMEA logging
            // setting is on; the instance is created lazily on first use.
            if (QvxApp.Settings.Gps.LogNmea)
            {
                if (_logging == null) //then not initialized
                {
                    _logging = new Logging("serial.log", 50);
                }
                // Each entry is prefixed with the local long time; callers pass flushcache as true
                // at the end of a probe or session and on errors.
                _logging.Log(DateTime.Now.ToLongTimeString() + "> " + line, flushcache);
            }
        }

        #endregion

        public Task Remove(IMarkEx markex)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }

        #region Member Variables

        /// <summary>
        /// Supplies the port string, through its Source, for probing and reading, and the name
        /// shown in Name and Source.
        /// </summary>
        private IDevice _device;
        private GpsStatusChangedDelegate _statusChanged;
        private GpsLocationChangedDelegate _locationChanged;
        private GpsRawDataDelegate _rawData;
        /// <summary>
        /// Written by the GpsOnlineActive setter on the caller's thread and polled by the
        /// background loop to decide when to stop.
        /// </summary>
        private bool _gpsOnlineActive;
        private string _status;
        private Logging _logging;

        #endregion
    }
}
