/*
 * Sends one byte block to a peer over a new TCP connection on each Send call and reports the
 * outcome to the optional diagnose sink; the receiver knows the block has ended only when the
 * connection closes.
 */
#region Using directives

using System;
using System.Net;
using System.Net.Sockets;
using LanraVia.Diagnose;

#endregion

namespace LanraVia.NetDrop.Tcp
{
    /// <summary>
    /// Connects to a peer's Server and sends it one block of data; the peer reads until the
    /// connection closes, so one client sends once.
    /// </summary>
    public class Client : IDisposable
    {
        #region Fields

        private readonly IPAddress _address;
        private readonly int _port;
        private readonly IDiagnose _diagnose;
        private TcpClient _client;

        #endregion

        #region Construction

        public Client(IPAddress address, int port, IDiagnose diagnose)
        {
            _address = address;
            _port = port;
            _diagnose = diagnose;
        }

        #endregion

        #region Methods

        public void Send(byte[] data)
        {
            try
            {
                // The field keeps the new client so Dispose can release it, and the finally block
                // closes it after every attempt, whether it succeeded or not.
                _client = new TcpClient();
                _client.Connect(_address, _port);
                using (var stream = _client.GetStream())
                {
                    // The block goes out in a single write with no length in front of it.
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }
                _diagnose?.AddEvent("NetDrop", EventType.Info, $"{data.Length} bytes sent to {_address}:{_port}", false);
            }
            catch (Exception ex)
            {
                _diagnose?.AddEvent("NetDrop", EventType.Error, $"Sending to {_address}:{_port} failed: {ex.Message}", false);
                // Each failure is logged first and then rethrown, so the caller still sees it.
                throw;
            }
            finally
            {
                _client?.Close();
            }
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }

        #endregion
    }
}
