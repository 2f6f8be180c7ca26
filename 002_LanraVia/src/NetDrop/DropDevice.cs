/*
 * Represents one peer found on the network as an external data provider. It is built from the
 * package that peer sent and keeps the worker that received it. Sending opens a short-lived TCP
 * client to the peer's address on the port from the worker's platform settings. The send-parameter
 * control also reaches through that worker.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Files;
using LanraVia.NetDrop.Tcp;

#endregion

namespace LanraVia.NetDrop
{
    public class DropDevice : IExternalDataProvider
    {
        private DropWorker _worker;

        #region Properties

        public IPAddress IPAddress { get; private set; }
        public Capabilities Capabilities { get; private set; }
        public string Name { get; set; }
        public string Info { get; }
        public string StatusText { get; }

        #endregion

        #region Construction

        public DropDevice(DropPackage receivedpackage, DropWorker worker)
        {
            _worker = worker;
            Name = receivedpackage.Name;
            Info = receivedpackage.Info;
            // Every device made here reports AllUpload, whatever the received package carried.
            Capabilities = Capabilities.AllUpload;

            IPAddress = receivedpackage.IpAddress;
        }

        #endregion

        #region Methods

        public Task<bool> Download(FileProperties file, string localpath)
        {
            throw new NotImplementedException();
        }


        public Task<List<IMarkEx>> Receive()
        {
            throw new NotImplementedException();
        }


        public Task Remove(IMarkEx markex)
        {
            throw new NotImplementedException();
        }

        public async Task Send(List<IMarkEx> marks)
        {
            try
            {
                // A new client is opened for each Send and disposed when the using block ends, so
                // no connection outlives one call.
                using (var dp = new Client(IPAddress, _worker._platform.SettingsInstance.Port, _worker._diagnose))
                {
                    var package = DropPackage.CreateSendSelection(marks);
                    var cm = package.Serialze();
                    dp.Send(cm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion


        #region External Control

        public object SendParameterControl(Selection selection, ReportProgressDelegate progress)
        {
            // The progress callback is stored on the worker rather than on this device, so it
            // replaces any callback set there before.
            _worker.Progress = progress;
            // This local shadows the Name property, so the control is created with the device's
            // Info text.
            var Name = Info;
            return _worker._platform.CreateSendParameterControl(Name);
        } 

        #endregion
    }
}
