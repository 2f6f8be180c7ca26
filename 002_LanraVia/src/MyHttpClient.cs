namespace LanraVia
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;

    public class MyHttpClient
    {
        /// <summary>
        /// The flag is passed on to native factories; the default factory ignores it and always
        /// enables GZip and Deflate.
        /// </summary>
        public delegate HttpClient CreateHttpClientDelegate(bool autodecompress);

        private static HttpClient _clientShort;

        /// <summary>
        /// Must be called before the first GetInstance or GetInstanceShortTimeout; clients already
        /// created keep the old factory. GetInstance calls the factory each time, so its clients
        /// should share one handler.
        /// </summary>
        public static void InitNative(CreateHttpClientDelegate nativecreateclientfunc) { _clientCreateFunc = nativecreateclientfunc; }

        private static CreateHttpClientDelegate _clientCreateFunc = DefaultCreateHttpClientFunc;

        public static void WebException(Exception ex) { }

        public static HttpClient GetInstance(AuthenticationHeaderValue authorisation = null)
        {
            // Each call gets a client of its own over the shared handler, so its headers and
            // credentials, and any header its caller adds, go with that caller's requests alone.
            HttpClient client = CreateClient();

            // Headers are built on every call, so the User-Agent follows the current host and
            // platform settings.
            SetHeaders(client);

            client.DefaultRequestHeaders.Authorization = authorisation;

            return client;
        }

        public static HttpClient GetInstanceShortTimeout()
        {
            if (_clientShort == null)
            {
                _clientShort = CreateClient();

                SetHeaders(_clientShort);

                // Timeout can only be changed before the first request is sent, so it is set right
                // after creation.
                _clientShort.Timeout = TimeSpan.FromSeconds(20);
            }

            return _clientShort;
        }

        private static void SetHeaders(HttpClient client)
        {
            client.DefaultRequestHeaders.Clear();
            // IsQvX is tested before IsQv7, so the QvX host wins when both hold.
            if (PlatformDependant.IsQvX)
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("QVX", "1.0.9"));
            else if (PlatformDependant.IsQv7)
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("QV", "7.4.0.9"));
            else
                client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("QVXM", "1.0"));
        }

        private static HttpClient CreateClient()
        {
            try
            {
                // set protocols supported
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            catch (Exception) { }

            HttpClient c = _clientCreateFunc(false);
            c.DefaultRequestHeaders.UserAgent.Clear();

            return c;
        }

        private static readonly HttpClientHandler _handler = new HttpClientHandler() { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };

        private static HttpClient DefaultCreateHttpClientFunc(bool autodecompress)
        {
            HttpClient c = new HttpClient(_handler, false);

            return c;
        }
    }
}
