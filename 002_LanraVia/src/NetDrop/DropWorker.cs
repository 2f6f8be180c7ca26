/*
 * Runs the discovery and receive service on the settings' port. One UDP client both broadcasts
 * scans and answers the scans of other devices, and a TCP server takes selection packages and
 * hands them to the platform for import. Start needs a valid own address before it opens any
 * socket. UdpLoop reads until its client is disposed or replaced, and it adds answering devices to
 * Devices under _lock, which SendBroadcast clears and then counts. Every status change goes
 * through SetStatus to subscribers.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Localization;
using LanraVia.NetDrop.Tcp;

#endregion

namespace LanraVia.NetDrop
{
    /// <summary>
    /// The background service: answers scans by UDP on the settings' port, finds other devices
    /// by a broadcast scan, and receives selections sent to it by TCP on the same port.
    /// </summary>
    public class DropWorker : IDisposable
    {
        /// <summary>
        /// How long a scan waits for answers.
        /// </summary>
        const int ScanWaitMilliseconds = 2000;

        #region Fields

        internal readonly IWorkerPlatform _platform;
        internal readonly IDiagnose _diagnose;
        private readonly DropSettings _settings;
        /// <summary>
        /// Guards Devices, which UdpLoop fills on a background task while SendBroadcast and Dispose
        /// clear it.
        /// </summary>
        private readonly object _lock = new object();
        private UdpClient _udp;
        private Server _server;
        private IPAddress _ownIp;

        public event StatusChangedDelegate OnStatusChanged;

        #endregion

        #region Construction

        public DropWorker(DropSettings settings, IWorkerPlatform platform, IDiagnose diagnose)
        {
            _settings = settings;
            _platform = platform;
            _diagnose = diagnose;
            // Starting here means a failure shows up as a Status message with null sockets, not as
            // an exception from the constructor.
            Start();
        }

        #endregion

        #region Properties

        public string Status { get; private set; }

        /// <summary>
        /// Devices that answered the last scan.
        /// </summary>
        public List<IExternalDataProvider> Devices { get; } = new List<IExternalDataProvider>();

        /// <summary>
        /// Where sending reports its progress.
        /// </summary>
        public ReportProgressDelegate Progress { get; set; }

        #endregion

        #region Methods

        internal void Start()
        {
            _ownIp = Tools.GetOwnIp(out var _);
            if (!Tools.IpValid(_ownIp))
            {
                SetStatus(AppResources.NetdropNotActiveMessage + ": no network");
                return;
            }
            try
            {
                // UDP and TCP bind the same port. Broadcast must be enabled for SendBroadcast to
                // reach the broadcast address.
                _udp = new UdpClient(_settings.Port) { EnableBroadcast = true };
                _server = new Server(_settings.Port, _diagnose);
                _server.OnDataReceived += OnTcpDataReceived;
                // Not awaited, so the loop runs in the background with the client that is current
                // now.
                Task.Run(UdpLoop);
                SetStatus($"{Tools.GeOwnName()} {_ownIp}:{_settings.Port}");
            }
            catch (Exception ex)
            {
                // Disposes whatever opened before the failure, for example the UDP client when the
                // Server constructor throws.
                Stop();
                SetStatus(AppResources.NetdropNotActiveMessage + ": " + ex.Message);
            }
        }

        internal void Stop()
        {
            if (_server != null)
            {
                _server.OnDataReceived -= OnTcpDataReceived;
                _server.Dispose();
                _server = null;
            }
            _udp?.Dispose();
            _udp = null;
        }

        /// <summary>
        /// Scans the local network; true when a device answered.
        /// </summary>
        public async Task<bool> SendBroadcast(EnumsConsts.eDatatypes datatype)
        {
            // Start failed or has not run, so no scan can be sent.
            if (_udp == null) return false;
            lock (_lock) Devices.Clear();

            var scan = DropPackage.Create(DropPackage.ePackageType.Scan);
            scan.Datatype = datatype;
            var data = scan.Serialze();
            await _udp.SendAsync(data, data.Length, new IPEndPoint(Tools.OwnBroadcastIp, _settings.Port));
            // Answers come in through UdpLoop during this wait, so the result counts only devices
            // that answered within 2000 ms.
            await Task.Delay(ScanWaitMilliseconds);

            lock (_lock) return Devices.Count > 0;
        }

        /// <summary>
        /// Starts again on the new address when the device's address has changed.
        /// </summary>
        public void UpdateIfIpHasChanged()
        {
            var ip = Tools.GetOwnIp(out var _);
            // Stop must come before Start because the port is still bound by the old sockets.
            if (!ip.Equals(_ownIp))
            {
                Stop();
                Start();
            }
        }

        private async Task UdpLoop()
        {
            // Keeps its own reference. After Stop and Start, _udp holds the new client, so this
            // old loop ends instead of reading alongside the new one.
            var udp = _udp;
            while (udp != null && udp == _udp)
            {
                try
                {
                    var received = await udp.ReceiveAsync();
                    var package = DropPackage.Deserialize(received.Buffer);
                    // The broadcast scan also reaches this device's own socket, so packets from
                    // the own address are skipped.
                    if (package == null || received.RemoteEndPoint.Address.Equals(_ownIp)) continue;

                    if (package.PackageType == DropPackage.ePackageType.Scan)
                    {
                        var answer = DropPackage.Create(DropPackage.ePackageType.Answer);
                        answer.Info = _platform.GetDestinationInfo(package.Datatype);
                        var data = answer.Serialze();
                        // The answer goes to the scanning device on the configured port, where its
                        // UdpLoop listens.
                        await udp.SendAsync(data, data.Length, new IPEndPoint(received.RemoteEndPoint.Address, _settings.Port));
                    }
                    else if (package.PackageType == DropPackage.ePackageType.Answer)
                    {
                        package.IpAddress = received.RemoteEndPoint.Address;
                        lock (_lock)
                        {
                            // Repeated answers from one address add only one device.
                            if (!Devices.OfType<DropDevice>().Any(d => d.IPAddress.Equals(package.IpAddress)))
                                Devices.Add(new DropDevice(package, this));
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Stop disposes the client, which ends a pending ReceiveAsync with this
                    // exception and so ends the loop.
                    return;
                }
                catch (Exception ex)
                {
                    // After a restart, other errors end the old loop too. Otherwise they are
                    // logged and reading goes on.
                    if (udp != _udp) return;
                    _diagnose.AddEvent("NetDrop", EventType.Error, ex.Message, false);
                }
            }
        }

        /// <summary>
        /// An async void handler passes no exception back to the server, so every error is caught
        /// and reported here.
        /// </summary>
        private async void OnTcpDataReceived(byte[] data, string sender, IPAddress returnaddress)
        {
            try
            {
                var package = DropPackage.Deserialize(data);
                // A null package gives a null type, which differs from Selection, so unreadable
                // data is ignored like other package types.
                if (package?.PackageType != DropPackage.ePackageType.Selection) return;
                SetStatus(AppResources.NetDropReceivedShow + " " + (package.Name ?? sender));
                var result = await _platform.DoImport(package);
                SetStatus(result);
            }
            catch (Exception ex)
            {
                _diagnose.AddEvent("NetDrop", EventType.Error, ex.Message, false);
                SetStatus(ex.Message);
            }
        }

        private void SetStatus(string status)
        {
            Status = status;
            // Invoked on the calling thread, which may be the background task or the TCP server's
            // thread.
            OnStatusChanged?.Invoke(status);
        }

        public void Dispose()
        {
            Stop();
            lock (_lock) Devices.Clear();
        }

        #endregion
    }
}
