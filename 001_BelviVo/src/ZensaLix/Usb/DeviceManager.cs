/*
 * Keeps the current list of GPS data providers for detected devices and tells listeners when it
 * changes. Refresh empties the cache and asks the DeviceDetecting instance to rescan. The detector
 * calls back into Find with the device list. Find reuses cached providers by source, probes new
 * devices with each provider kind in turn, disposes cached providers that are gone, and replaces
 * the cache. Listeners get busy and idle notices through OnDeviceListChanging, and the new and
 * closed providers through OnDeviceListChanged, raised on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Gps;
using BelviVo;

namespace ZensaLix.Usb
{
    public class DeviceManager
    {
        private DeviceDetecting _deviceWatcher;
        /// <summary>
        /// Marks that Find must raise OnDeviceListChanged. It is only ever set to true in this
        /// class, so once set, every later Find raises the event.
        /// </summary>
        private bool needevent;

        public DeviceManager()
        {
            _cache=new List<IGpsDataProvider>();

            _deviceWatcher = new DeviceDetecting(this);
            // Listen runs only when the GPS settings ask for a device watcher.
            if (QvxApp.Settings.Gps.InstallDeviceWatcher)
            {
                _deviceWatcher.Listen();
            }

        }


        public void Close()
        {
            try
            {
                _deviceWatcher.Dispose();
            }
            catch (Exception e)
            {
                
            }
        }

        public async Task Refresh()
        {
            await Task.Run(async () =>
            {
                // Clearing first makes every device be probed again instead of reused, and the
                // next Find disposes none of the old providers, since the cache it scans is empty.
                _cache.Clear();
                needevent = true;
                await _deviceWatcher.UpdateDeviceList();

            });
        }

        private DeviceListChangedDelegate OnDeviceListChangedEvent;
        private DeviceListChangingDelegate OnDeviceListChangingEvent;
        private List<IGpsDataProvider> _cache;

        public event DeviceListChangedDelegate OnDeviceListChanged
        {
            add { OnDeviceListChangedEvent += value; }
            remove { OnDeviceListChangedEvent -= value; }
        }

        public event DeviceListChangingDelegate OnDeviceListChanging
        {
            add { OnDeviceListChangingEvent += value; }
            remove { OnDeviceListChangingEvent -= value; }
        }


        /// <summary>
        /// Null until the first Find, then replaced with a new list at the start of each Find.
        /// </summary>
        public List<IGpsDataProvider> Providers { get; private set; }



        public List<IExternalDataProvider> GetProvidersForUpload(Selection selection)
        {
            // The cast uses as, so a cached provider that is not an IExternalDataProvider appears
            // as a null entry.
            return _cache.Where(d => DataProviderHelper.CanUpload(d, selection)).Select(d => d as IExternalDataProvider).ToList();
        }


        public List<IGpsDataProvider> GetProviders(Capabilities capabilities)
        {
            // HasFlag requires every bit asked for, so passing two flags returns only providers
            // that have both.
            return _cache.Where(c => c.Capabilities.HasFlag(capabilities)).ToList();
            
        }

        internal async Task Find(List<IDevice> devices)
        {
            Providers = new List<IGpsDataProvider>();


            foreach (var device in devices)
            {

                // A cached provider is reused when its Source equals the device name; a reuse
                // alone does not set needevent.
                var p = _cache.Find((c) => c.Source == device.Name);
                if (p != null)
                {
                    QvxApp.Diagnose.AddEvent(Department.Cloud, EventType.Info,device.Name + ":" + p.Name+ " from cache", showmessagebox: false);
                    Providers.Add(p);
                }
                else {

                    var newdp = await Find(device);

                    var message = device.Devicetype.ToString() + ":" + device.Name + ":" + (newdp == null ? "No connection" : newdp.Name);
                    QvxApp.Diagnose.AddEvent(Department.Cloud, EventType.Info, message, showmessagebox: false);

                    // CheckNoDoubleCom decides against the providers already collected whether the
                    // new one may join; a refused provider is not added.
                    if (newdp!=null && NMEAReceiver.CheckNoDoubleCom(Providers, newdp))
                    {
                        Providers.Add(newdp);
                        needevent = true;
                    

                       
                    }
                }
            }

            if (QvxApp.AccountManager.IsSimulationActive())
            {
                // The simulator singleton is added without probing and without setting needevent.
                Providers.Add(LocationSimulator.Instance);
            }

            List<IGpsDataProvider> closed = new List<IGpsDataProvider>();

            // Any cached provider missing from the new list is disposed and reported as closed.
            foreach (var dp in _cache)
            {
                if (!Providers.Contains(dp))
                {
                    //this device is currently closed.
                    dp.Dispose();
                    closed.Add(dp);
                    needevent = true;
                }
            }

            _cache = new List<IGpsDataProvider>(Providers);

            // During shutdown the cache is still replaced, but no event is raised.
            if (QvxApp.ShutDownInProgress) return;

            if (needevent)
            {

                // Invoke hands the handlers to the UI thread, because Find can run on the worker
                // task started by Refresh.
                Eto.Forms.Application.Instance.Invoke(() =>
                {
                    OnDeviceListChangedEvent?.Invoke(Providers, closed);
                });
            }


        }

      


        /// <summary>
        /// Tries provider kinds in a fixed order, each gated by a version feature. An NMEA receiver
        /// must report Online, a Garmin GPX provider any capability other than None, and the Mac
        /// location watcher Online. The first success is returned, and null means none answered.
        /// </summary>
        private async Task<IGpsDataProvider> Find(IDevice device)
        {
            IGpsDataProvider provider;
            if (QvxApp.ActualVersion.tBxI(kG.Feature.GpsOnline))
            {

                provider = new NMEAReceiver(device);
                var x = await provider.CheckCapabilities();
                if (x == Capabilities.Online)
                {
                    return provider;
                }
            }

            if (QvxApp.ActualVersion.tBxI(kG.Feature.GpsSendReceive))
            {

                provider = new GarminGpx(device, QvxApp.FileOperations);
                var x = await provider.CheckCapabilities();
                if (x != Capabilities.None)
                {
                    return provider;
                }
            }

            if (QvxApp.ActualVersion.tBxI(kG.Feature.GpsOnline))
            {
                provider = new MacLocationWatcher(device);
                var x = await provider.CheckCapabilities();
                if (x == Capabilities.Online)
                {
                    return provider;
                }
            }

            return null;

        }

        public void NotifyBusy(bool busy, string name = null)
        {

            // Called with true when a scan starts and false when it ends; name is passed through
            // as given.
            OnDeviceListChangingEvent?.Invoke(busy, name);
        }

    }

    /// <summary>
    /// Plain device description built by DeviceDetecting; ToString gives the type and name, for
    /// example Serial:/dev/tty.usbmodem1.
    /// </summary>
    class PortableDevice: IDevice
    {
        public object Source { get; set; }
        public string Name { get; set; }
        public DeviceType Devicetype { get; set; }


        public override string ToString()
        {
            return Devicetype.ToString() + ":" + Name;
        }
    }
}
