using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LanraVia;
using LicenceServer;

namespace Tests.Start
{
    // The servers of the tests: the program's addresses are hidden strings (their numbers here), so
    // they resolve against this server's own address; there a test's file answers, else the licence
    // server's stand-in refuses. No other host is reached: there is no network here.
    // The program makes its first HTTP client at its start (its usage tracker posts), so the server
    // is in place before any test class starts the program.
    public sealed class TestServer : DelegatingHandler
    {
        public static readonly TestServer Instance = new TestServer();

        static readonly Uri Address = new Uri("https://server.test/");

        public readonly ConcurrentDictionary<string, Func<HttpResponseMessage>> Files = new ConcurrentDictionary<string, Func<HttpResponseMessage>>();

        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        // Another host that a test stands in for (one the program's code names, such as a
        // placeholder host), by host name: it answers the whole request; that host is not reached.
        public readonly ConcurrentDictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> Hosts = new ConcurrentDictionary<string, Func<HttpRequestMessage, HttpResponseMessage>>();

        TestServer() : base(new LicenceServerHandler())
        {
        }

        [ModuleInitializer]
        internal static void Install() => MyHttpClient.InitNative(_ => new HttpClient(Instance, false) { BaseAddress = Address });

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.RequestUri.Host != Address.Host)
            {
                if (Hosts.TryGetValue(request.RequestUri.Host, out var host))
                    return Task.FromResult(host(request));
                throw new HttpRequestException("No network here: " + request.RequestUri.Host);
            }
            var path = request.RequestUri.AbsolutePath.TrimStart('/');
            Requests.Enqueue(request.Method + " " + path);
            if (Files.TryGetValue(path, out var answer))
                return Task.FromResult(answer());
            return base.SendAsync(request, cancellationToken);
        }
    }
}
