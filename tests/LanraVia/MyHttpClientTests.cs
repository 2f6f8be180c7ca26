using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LanraVia;
using Tests.Start;
using Xunit;

namespace Tests.LanraVia
{
    public class MyHttpClientTests
    {
        // A cloud connection's client, with its token and the argument header it adds, sends both
        // even when another caller has asked for a client without credentials in the meantime.
        [Fact]
        public async Task EachCallerSendsItsOwnCredentialsAndHeaders()
        {
            var seen = new ConcurrentQueue<string>();
            TestServer.Instance.Hosts["content.dropboxapi.com"] = r =>
            {
                // When neither header is present, the null Authorization and the empty argument
                // join to a single space, which is the second expected entry.
                seen.Enqueue(r.Headers.Authorization + " " + (r.Headers.TryGetValues("Dropbox-API-Arg", out var arg) ? string.Join(",", arg) : ""));
                return new HttpResponseMessage(HttpStatusCode.OK);
            };
            try
            {
                var cloud = MyHttpClient.GetInstance(new AuthenticationHeaderValue("Bearer", "token"));
                cloud.DefaultRequestHeaders.Add("Dropbox-API-Arg", "{\"path\":\"/easyroutes/a.gpx\"}");
                // This client is requested after the cloud client has received its argument
                // header, so any sharing of headers between clients would show up on this request.
                var other = MyHttpClient.GetInstance();
                await cloud.PostAsync("https://content.dropboxapi.com/2/files/download", null);
                await other.PostAsync("https://content.dropboxapi.com/2/files/download", null);
            }
            finally
            {
                TestServer.Instance.Hosts.TryRemove("content.dropboxapi.com", out _);
            }

            Assert.Equal(new[] { "Bearer token {\"path\":\"/easyroutes/a.gpx\"}", " " }, seen);
        }
    }
}
