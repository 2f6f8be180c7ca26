// Plain stand-in for the licence server, which is not here. Every request is refused
// (403 Forbidden): no account is verified, no device is registered and no licence, demo or
// activation is ever granted. Installed as the HTTP handler, it also keeps requests off the network.
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LicenceServer
{
    public class LicenceServerHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                RequestMessage = request,
                Content = new StringContent("Licence server stand-in: request refused.")
            });
        }
    }
}
