/*
 * Starts listening on every local address as soon as it is constructed and accepts connections in
 * a background loop until Dispose. Each connection is read on its own task, so several senders can
 * be received at once and OnDataReceived may be raised from different threads.
 */
#region Using directives

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LanraVia.Diagnose;

#endregion

namespace LanraVia.NetDrop.Tcp
{
    /// <summary>
    /// Listens on a port and hands each connection's data, read until the sender closes, to
    /// OnDataReceived.
    /// </summary>
    public class Server : IDisposable
    {
        #region Fields

        private readonly TcpListener _listener;
        private readonly IDiagnose _diagnose;
        /// <summary>
        /// Dispose sets this before it stops the listener, so the exception the pending accept then
        /// throws is not logged and the loop ends.
        /// </summary>
        private bool _stopped;

        public event DataReceivedDelegate OnDataReceived;

        #endregion

        #region Construction

        public Server(int port, IDiagnose diagnose)
        {
            _diagnose = diagnose;
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        #endregion

        #region Methods

        private async Task AcceptLoop()
        {
            while (!_stopped)
            {
                try
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    // The receive is not awaited, so the loop goes straight back to accepting.
                    _ = Task.Run(() => Receive(client));
                }
                catch (Exception ex)
                {
                    if (!_stopped)
                        _diagnose?.AddEvent("NetDrop", EventType.Error, "Receiving failed: " + ex.Message, false);
                }
            }
        }

        private void Receive(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var ms = new MemoryStream())
            {
                // Blocks until the sender closes, and the whole block is held in memory before any
                // handler sees it.
                stream.CopyTo(ms);
                var remote = (IPEndPoint)client.Client.RemoteEndPoint;
                // Handlers get the bytes, the sender's address and port as text, and the sender's
                // address alone.
                OnDataReceived?.Invoke(ms.ToArray(), remote.ToString(), remote.Address);
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
        }

        #endregion
    }
}
