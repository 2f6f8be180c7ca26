/*
 * Builds the list of candidate devices for a DeviceManager and hands it back through the manager's
 * Find method. UpdateDeviceList signals busy to the manager and then collects three kinds of
 * entry: mounted volumes under /Volumes, USB serial ports, and one location-only entry. It awaits
 * Find and then clears busy. An FSEvents stream on /Volumes runs on a run loop that t_getState
 * pumps in one-second slices until thread t is cancelled, and a mount or unmount event triggers a
 * new scan.
 */
using Foundation;
using LanraVia.Diagnose;
using LanraVia.Gps;
using BelviVo;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace ZensaLix.Usb
{
    public class DeviceDetecting: IDisposable
    {
        /// <summary>
        /// The manager that created this detector, and the one it reports busy state and device
        /// lists to.
        /// </summary>
        DeviceManager _manager;

        NSThread t;
        NSRunLoop runloop;
        private CoreServices.FSEventStream eventstream;

        public DeviceDetecting(DeviceManager manager)
        {
           
            _manager = manager;
            
        }


        public void Listen()
        {
        }

        public void Dispose()
        {
            // Cancel only marks the thread; the loop in t_getState sees the mark on its next
            // one-second pass.
            if (t != null)
            {
                t.Cancel();
            }
        }

        private void InitFSEventStream(NSRunLoop runloop)
        {

            string[] devicesmm = new string[] { "/Volumes" };                                  //List to folders in FileSystem we want to monitor
            // A zero TimeSpan is passed as the stream's interval.
            var interval = new TimeSpan();
            
            CoreServices.FSEventStreamCreateFlags flags2 = CoreServices.FSEventStreamCreateFlags.FileEvents;     // This is about files on filesystem level

            eventstream = new CoreServices.FSEventStream(devicesmm, interval,  flags2);
            
            eventstream.Events += OnFSEventStreamEvents;
            eventstream.ScheduleWithRunLoop(runloop);
            eventstream.Start();                                                                //Start to track all external events that match above folder url.
        }

        private void OnFSEventStreamEvents(object sender, CoreServices.FSEventStreamEventsArgs args)
        {
            bool change = false;
            foreach (var e in args.Events)
            {
                // Flags is compared with ==, so only an event whose flags are exactly Mount or
                // exactly Unmount counts; an event with other bits set alongside is ignored.
                if (e.Flags == CoreServices.FSEventStreamEventFlags.Mount 
                    || e.Flags == CoreServices.FSEventStreamEventFlags.Unmount)
                {
                    change = true;
                }
            }

            // Causes at most one rescan per batch, however many mount events the batch holds; the
            // returned task is not awaited.
            if (change) UpdateDeviceList();
        }

        public async Task UpdateDeviceList()
        {


            // Busy is raised before the scan and cleared after Find completes; if GetDevices or
            // Find throws, NotifyBusy(false) is not reached.
            _manager.NotifyBusy(true);
            var device = GetDevices();

            await _manager.Find(device);
            _manager.NotifyBusy(false);


        }

        private List<IDevice> GetDevices()
        {

            try
            {

                var devices = new List<IDevice>();

                //find mounted devices under Volumes

                foreach (var drive in DriveInfo.GetDrives().Where((d) => d.IsReady && d.DriveType == DriveType.Fixed && d.Name.StartsWith("/Volumes")))
                {

                    // Only ready, fixed drives whose name starts with /Volumes are taken, and the
                    // prefix is removed from the display name, so /Volumes/GARMIN becomes /GARMIN.
                    var Portable = new PortableDevice
                    {
                        Devicetype = DeviceType.DriveLetter,
                        Source = drive.RootDirectory.FullName,
                        Name = drive.Name.Replace("/Volumes",""),

                    };

                    devices.Add(Portable);
                }

              
                // Serial enumeration has its own try, so a failure there loses only the serial
                // ports and still keeps the volumes and the location entry.
                try
                {
                    //find usb-serial devices

                    foreach (var s in SerialPort.GetPortNames().Where( s => s.Contains("tty.usbmodem") || s.Contains("tty.wchusbserial")))
                    {

                    // The port name serves as both Source and Name.
                    var Portable = new PortableDevice
                    {
                            Devicetype = DeviceType.Serial,
                            Source = s,
                                            Name = s,

                    };

                    devices.Add(Portable);

                    }

                }
                catch (Exception e)
                {
               

                }

                //allows fallback using CoreLocation only.
                var Simulator = new PortableDevice() { Devicetype = DeviceType.WindowsLocation };
                // Added on every scan, even when no volume or port was found.
                devices.Add(Simulator);



                return devices;

            }
            catch (Exception exception)
            {

                // Any other failure is rethrown unchanged to UpdateDeviceList.
                throw;
            }

        }


        private void t_getState()
        {
            // The stream is scheduled on the run loop of the thread running this method, so events
            // arrive only while the loop below pumps it.
            runloop = NSRunLoop.Current;
            InitFSEventStream(runloop);

            while (!t.IsCancelled)
            {
                try
                {
                    // Running at most one second at a time lets cancellation of t be seen
                    // promptly; an exception from one pass is swallowed and the loop carries on.
                    runloop.RunUntil(NSRunLoopMode.Default, NSDate.Now.AddSeconds(1));
                }
                catch (Exception e)
                {
                }
            }
        }


    }
}
