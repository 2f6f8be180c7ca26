using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia.Files;

namespace LanraVia.Db
{
    /// <summary>
    /// A place outside the databases that marks are sent to and received from: GPS device, cloud,
    /// FTP server, another device on the network.
    /// </summary>
    public interface IExternalDataProvider
    {
        string Name { get; set; }
        string Info { get; }
        string StatusText { get; }
        Capabilities Capabilities { get; }
        Task Send(List<IMarkEx> marks);
        Task<List<IMarkEx>> Receive();
        Task Remove(IMarkEx markex);
        Task<bool> Download(FileProperties file, string localpath);
        /// <summary>
        /// The control with the options for sending the selection, null when there are none.
        /// </summary>
        object SendParameterControl(Selection selection, ReportProgressDelegate progress);
    }
}
