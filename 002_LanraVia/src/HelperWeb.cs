/*
 * Wraps HTTP access for the app: a network-check delegate injected at startup, downloads that
 * stream to a caller's stream with progress, downloads that read text, XML or image bytes into a
 * DownloadResult, a byte-array download, a header-only size query, form and JSON POSTs, and a GET
 * with an Authorization header. Most calls first consult _networkOk, which stays null until
 * InitNetStuff runs, and a null delegate counts as network available. Requests go through
 * MyHttpClient.GetInstance, with an optional Basic header for the userpass variants.
 * DownloadFileError is static and written by both the byte-array DownloadFile and GetJsonAsync, so
 * it holds the message of whichever call wrote it last.
 */
using Newtonsoft.Json;
using LanraVia.Helper;
using LanraVia.Localization;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace LanraVia
{
    public class HelperWeb
    {
        /// <summary>
        /// Callback that answers whether the device currently has network access; the platform
        /// layer supplies it.
        /// </summary>
        public delegate bool NetworkOk();
        /// <summary>
        /// Null until InitNetStuff is called; every check in this class treats null as "network
        /// available".
        /// </summary>
        static NetworkOk _networkOk;

        // called at startup to avoid having two builds (maui/uwpuno) for internet access check
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitNetStuff(NetworkOk networkOk)
        {
            // A later call replaces the earlier delegate; passing null turns the checks off again.
            _networkOk = networkOk;
        }

        public static bool HasNetwork
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                // Without an injected check there is nothing to ask, so network is assumed.
                if (_networkOk == null) return true;
                return _networkOk();
            }
        }

        static string _downloadfileerror;
        /// <summary>
        /// Only this class sets it; callers read it after the byte-array DownloadFile or
        /// GetJsonAsync has returned null.
        /// </summary>
        public static string DownloadFileError { [MethodImpl(MethodImplOptions.NoInlining)] get => _downloadfileerror; [MethodImpl(MethodImplOptions.NoInlining)] private set => _downloadfileerror = value; }

        public delegate bool ReportProgress(string mess);

        /// <summary>
        /// get a url to a stream with download progress. 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="destfilestream"></param>
        /// <param name="reportprogress">progressbar visible if != null</param>
        /// <param name="showremainingtime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<bool> DownloadFile(string url, Stream destfilestream, ReportProgressDelegate reportprogress = null, bool showremainingtime = true)
        {
            try
            {
                // Offline exits before any request and without calling the progress callback.
                // Unlike the other downloads, this one does not consult _networkOk.
                if (PlatformDependant.Offline) return false;
                bool success = true;

                // ResponseHeadersRead returns as soon as the headers arrive, so the body is read
                // piece by piece in the loop below rather than buffered first.
                var httpresponsemessage = await MyHttpClient.GetInstance().GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                // Only 200 counts as success here; any other status, including other 2xx codes, is
                // reported to the callback as an error.
                if (httpresponsemessage.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    reportprogress?.Invoke("HttpResponse.StatusCode not ok: " + httpresponsemessage.StatusCode.ToString() + "\n" + url, eReportStatus.Error, 0);
                    return false;
                }

                long? contentLength = httpresponsemessage.Content.Headers.ContentLength;
                // Without a Content-Length header there is no total for the percent, so a download
                // with progress returns false without touching the stream and without reporting to
                // the callback; a plain copy needs no total.
                if (contentLength == null && reportprogress != null) return false;
                long total1 = contentLength ?? 0;

                using (var stream1 = await httpresponsemessage.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    if (reportprogress == null)
                    {
                        await stream1.CopyToAsync(destfilestream).ConfigureAwait(false);
                    }
                    else
                    {
                        // Created just before the copy loop; its ElapsedMilliseconds feeds the
                        // transfer rate printed after the loop.
                        var measure = new MeasureElapsedTime();
                        long bytescumulated = 0;
                        var filename = Path.GetFileName(url);
                        // 32768 bytes per read; each chunk is written to the destination before
                        // the next read.
                        var buffer = new byte[1024 * 32]; // in bytes
                        int byteswritten;
                        while ((byteswritten = await stream1.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            await destfilestream.WriteAsync(buffer, 0, byteswritten).ConfigureAwait(false);
                            bytescumulated += byteswritten;
                            // Percent is offset by one, e.g. 320 of 1000 bytes gives 32 + 1 = 33,
                            // and a complete download ends at 101.
                            var percent = (float)(bytescumulated * 100) / total1 + 1;                           

                            // The callback is invoked only when ReportProgressHelper.NewProgress
                            // returns true for this integer percent.
                            if (ReportProgressHelper.NewProgress((int)percent))
                            {                               
                                var timeremainingtext = showremainingtime ? ReportProgressHelper.TimeRemaining(bytescumulated, total1) : "";
                                // A callback that returns false cancels: the loop stops and the
                                // destination keeps the bytes written so far. The caller owns the
                                // stream, which is neither rewound nor disposed here.
                                if (reportprogress.Invoke("Downloading " + filename + timeremainingtext, eReportStatus.Busy, (int)percent) == false)
                                {
                                    success = false; // canceled
                                    break;
                                }
                            }
                        }

                        // Compares the bytes read with the Content-Length. A cancel that stops
                        // early also lands in the else branch, so the callback then receives both
                        // the error text and, below, "Cancel".
                        if (bytescumulated == total1)
                        {
                            // A very small or cached file can take less than a millisecond,
                            // which counts as one.
                            measure.PrintElapsed("Download time " + (bytescumulated * 1000 / Math.Max(1, measure.ElapsedMilliseconds)).ToString() + " bytes/sec");
                        }
                        else
                        {
                            reportprogress($"Error reading {bytescumulated} / {total1}", eReportStatus.Error, 0);
                            success = false;
                        }
                    }
                }
                // Any callback gets one closing report with status Done, carrying "Done" or
                // "Cancel", whether the loop finished, was cancelled or came up short.
                if (reportprogress != null)
                {
                    reportprogress(success ? "Done" : "Cancel", eReportStatus.Done, 0);
                }
                return success;
            }
            catch (Exception)
            {
                // Exceptions reach the caller, and in that case no closing report is sent.
                throw;
            }

        }



        /// <summary>
        /// Selects how a response body is read and what IsOk checks. The GET methods have no read
        /// branch for json, so a GET with json leaves every result property empty; the POST methods
        /// use json.
        /// </summary>
        public enum eWhat
        {
            text,
            xml,
            image,
            json,
        }


        /// <summary>
        /// Carries one call's outcome: an error message, or the body in the form chosen by the
        /// expected kind.
        /// </summary>
        public class DownloadResult
        {
            public string ErrorMessage { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
            public string ResultAsString { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
            public byte[] ResultAsBytes { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
            public XElement ResultAsXml { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

            /// <summary>
            /// Set once by the constructor; IsOk uses it to decide which result property must be
            /// filled.
            /// </summary>
            eWhat expected;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public DownloadResult(eWhat expected)
            {
                this.expected = expected;
            }

            // mimetypes : we have to check what we have
            public bool IsOk
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Any error message makes the result not ok. With no error, text and json need
                    // a non-empty string, xml needs a parsed element, and image bytes must pass
                    // HelperX.IsImage. Where none of these checks matches, the result counts as
                    // ok.
                    if (string.IsNullOrEmpty(ErrorMessage))
                    {
                        if (expected == eWhat.text || expected == eWhat.json)
                        {
                            if (!string.IsNullOrEmpty(ResultAsString))
                                return true;
                        }
                        if (expected == eWhat.xml && ResultAsXml != null)
                            return true;
                        if (expected == eWhat.image && ResultAsBytes != null)
                        {
                            if (HelperX.IsImage(ResultAsBytes))
                                return true;
                            // Reading IsOk has a side effect: bytes that are not an image are
                            // decoded as UTF-8 into ErrorMessage, so every later read of IsOk also
                            // returns false.
                            ErrorMessage = Encoding.UTF8.GetString(ResultAsBytes, 0, ResultAsBytes.Length);
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
            }
        }

        
        /// <summary>
        /// asynchronously download a string (text, xml or image) an returning it to a Action when done
        /// </summary>
        /// <param name="url"></param>
        /// <param name="what"></param>
        /// <param name="resultAction"></param>
        /// <returns>true if the method succeeds without detecting an error (return value is not related to what the resultAction set later)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<bool> DownloadAsync(string url, eWhat what, Action<DownloadResult> resultAction)
        {
            // Without a callback there is nowhere to deliver the result, so no request is made.
            if (resultAction == null) return false;
            DownloadResult downloadResult = await DownloadAsyncResult(url, what).ConfigureAwait(false);
            resultAction(downloadResult);
            // Only ErrorMessage is checked, not IsOk, so for example non-image bytes requested as
            // an image still return true here.
            return string.IsNullOrEmpty(downloadResult.ErrorMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<DownloadResult> DownloadAsyncResult(string url, eWhat what)
        {
            // An empty userpass means no Authorization header is built.
            DownloadResult result = await DownloadAsyncResult(url, what, string.Empty).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Downloads the address as text.
        /// </summary>
        public static Task<DownloadResult> DownloadAsyncResult(string url)
        {
            return DownloadAsyncResult(url, eWhat.text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetMaxConcurrency(string url, int maxConcurrentRequests)
        {
            // Sets the per-host connection limit that ServicePointManager keeps for the url's
            // scheme, host and port. A relative or malformed url throws UriFormatException from
            // the Uri constructor.
            ServicePointManager.FindServicePoint(new Uri(url)).ConnectionLimit = maxConcurrentRequests;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<DownloadResult> DownloadAsyncResult(string url, eWhat what, string userpass)
        {
            var downloadResult = new DownloadResult(what);
            try
            {
                // The injected check runs before the Offline flag, and the two give different
                // messages: the localized no-internet text or "OFFLINE".
                if (_networkOk != null && _networkOk() == false)
                {
                    downloadResult.ErrorMessage = AppResources.TextNoInternet;
                    return downloadResult;
                }
                if (PlatformDependant.Offline)
                {
                    downloadResult.ErrorMessage = "OFFLINE";
                    return downloadResult;
                }

                AuthenticationHeaderValue authentication = null;
                if (!string.IsNullOrEmpty(userpass))
                {
                    // The Basic scheme expects "user:password"; the string is base64-encoded from
                    // UTF-8 exactly as given.
                    var userpassbytes = Encoding.UTF8.GetBytes(userpass);
                    authentication = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(userpassbytes));
                }

                var httpresponsemessage = await MyHttpClient.GetInstance(authentication).GetAsync(url).ConfigureAwait(false);
                if (httpresponsemessage.IsSuccessStatusCode == false)
                {
                    // E.g. "404 Not Found". The body is kept as well, so callers can show the
                    // server's own error page.
                    downloadResult.ErrorMessage = ((int)httpresponsemessage.StatusCode) + " " + httpresponsemessage.ReasonPhrase;
                    downloadResult.ResultAsString = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false); // eg bingimages error msg (html)
                }
                else
                {

                    if (what == eWhat.text)
                    {
                        downloadResult.ResultAsString = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else if (what == eWhat.image)
                        downloadResult.ResultAsBytes = await httpresponsemessage.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    else if (what == eWhat.xml)
                    {
                        var str = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // An empty body leaves ResultAsXml null. Malformed XML throws from
                        // XElement.Parse, and the catch below turns that into the error message.
                        if(!string.IsNullOrEmpty(str))
                            downloadResult.ResultAsXml = XElement.Parse(str);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception inside the try, including timeouts, ends up as text in
                // ErrorMessage, so callers check the result rather than catching.
                downloadResult.ErrorMessage = "Download error: " + ex.Message;
            }

            return downloadResult;
        }

        /// <summary>
        /// get a url to a byte array without any error, exception or result ehen returning null
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cancellationtoken"></param>
        /// <param name="gzipdecompress"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<byte[]> DownloadFile(string url, CancellationToken cancellationtoken, bool gzipdecompress = false)
        {
            // Cleared on entry, so an empty value after a null return means the request was
            // cancelled or timed out.
            DownloadFileError = string.Empty;
            try
            {
                if (_networkOk != null && _networkOk() == false)
                {
                    DownloadFileError = AppResources.TextNoInternet;
                    return null;
                }
                // The token is not passed to the request. It is checked once after the response
                // arrives, and a cancel then returns null with no error text.
                using (var httpResponse = await MyHttpClient.GetInstance().GetAsync(url).ConfigureAwait(false))
                {
                    if (cancellationtoken.IsCancellationRequested) return null;
                    // Only 200 is accepted; the error text is the status enum's name, e.g.
                    // "NotFound".
                    if (httpResponse.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        DownloadFileError = httpResponse.StatusCode.ToString();
                        return null;
                    }
                    using (var destfilestream = new MemoryStream())
                    {
                        // The whole body is buffered in memory, and ToArray returns it as a new
                        // array of exactly the bytes received.
                        await httpResponse.Content.CopyToAsync(destfilestream).ConfigureAwait(false); // http://stackoverflow.com/questions/12543469/can-i-rely-on-httpresponse-content-copytoasync-to-not-throw-an-exception-when-th
                        return destfilestream.ToArray();
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                // The url is prefixed so that the message identifies which download failed.
                DownloadFileError = url + " " + ex.Message;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<long> DownloadFileSize(string url)
        {
            try
            {
                // The size is the one the answer's headers give, -1 where they give none; an error
                // status throws.
                using (var response = await MyHttpClient.GetInstance().GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    // With ResponseHeadersRead only the headers are awaited; the body is never
                    // read, and disposing the response releases the connection.
                    response.EnsureSuccessStatusCode();
                    return response.Content.Headers.ContentLength ?? -1;
                }
            }
            catch (Exception)
            {
                // Errors, including the status exception above, go to the caller instead of
                // becoming a return value.
                throw;
            }
        }

        /// <summary>
        /// not complete, just for testing multiple tasks
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task CreateMultipleTasksAsync()
        {
            // A body larger than 1,000,000 bytes makes GetByteArrayAsync fail for that request.
            HttpClient client = new HttpClient()
            {
                MaxResponseContentBufferSize = 1000000
            };

            // Call five async methods that each returns the length of a byte array.
            Task<int> downloadFileTask1 = ProcessURLAsync(client, "https://msdn.microsoft.com");
            // All five requests start here on one client before any is awaited, so they run
            // concurrently.
            Task<int> downloadFileTask2 = ProcessURLAsync(client, "https://msdn.microsoft.com/library/hh156528(VS.110).aspx");
            Task<int> downloadFileTask3 = ProcessURLAsync(client, "https://msdn.microsoft.com/library/67w7t67f.aspx");

            //http://overpass-turbo.eu/
            Task<int> fuelTask1 = ProcessURLAsync(client, "https://lz4.overpass-api.de/api/interpreter?data=(way[amenity=fuel](49.00000,8.00000,50.00000,10.00000);node[amenity=fuel](49.00000,8.00000,50.00000,10.00000);relation[amenity=fuel](49.00000,8.00000,50.00000,10.00000););out%20center;");
            Task<int> fuelTask2 = ProcessURLAsync(client, "https://lz4.overpass-api.de/api/interpreter?data=(way[amenity=fuel](49.00000,9.00000,50.00000,10.00000);node[amenity=fuel](49.00000,9.00000,50.00000,10.00000);relation[amenity=fuel](49.00000,9.00000,50.00000,10.00000););out%20center;");

            // Wait for all five of the downloads to complete
            int lengthOfFile = await downloadFileTask1;
            // Awaiting in order does not serialize the downloads; each await only collects a task
            // that is already running, and the first failure throws from here.
            int lengthOfDownload = await downloadFileTask2;
            int otherFileLength = await downloadFileTask3;
            // The two fuel query results are awaited only for completion; their lengths are
            // dropped.
            await fuelTask1;
            await fuelTask2;

            // Sums only the first three lengths.
            int total = lengthOfFile + lengthOfDownload + otherFileLength;

            string sth = string.Format("\r\n\r\nTotal bytes returned:  {0}\r\n", total);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static async Task<int> ProcessURLAsync(HttpClient client, string url)
        {

            // The whole body is loaded into memory; only its length is returned.
            var byteArray = await client.GetByteArrayAsync(url);
            return byteArray.Length;
        }

        /// <summary>
        /// default contenttyep json, returns async calls true when downloaded, result in result parameter
        /// </summary>
        /// <param name="url"></param>
        /// <param name="resultAction"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<bool> DownloadAsyncJsonPost(string url, Action<DownloadResult> resultAction, string post_content, string post_mediatype = "text/json")
        {
            DownloadResult downloadResult;
            try
            {
                // The method returns false without invoking the callback for a null callback, for
                // Offline, and for a non-success status. The callback receives the result on
                // success, on the network check and on exceptions.
                if (resultAction == null)
                    return false;
                if (PlatformDependant.Offline)
                    return false;
                downloadResult = new DownloadResult(eWhat.json);
                if (_networkOk != null && _networkOk() == false)
                {
                    downloadResult.ErrorMessage = AppResources.TextNoInternet;
                    resultAction(downloadResult);
                    return false;
                }

                try
                {
                    var client = MyHttpClient.GetInstance();
                    // Sent as UTF-8 with the given media type, "text/json" by default.
                    HttpContent content = new StringContent(post_content, Encoding.UTF8, post_mediatype);
                    var httpresponsemessage = await client.PostAsync(url, content).ConfigureAwait(false);
                    if (httpresponsemessage != null && httpresponsemessage.IsSuccessStatusCode)
                    {
                        downloadResult.ResultAsString = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false);

                        resultAction?.Invoke(downloadResult);
                        return true;
                    }
                    // On an error status the callback is not invoked and no error text is
                    // produced, so a caller waiting on the callback gets nothing.
                    return false; // remote error                        
                }
                catch (Exception ex)
                {
                    // Exceptions from the request or from reading the body go through
                    // HelperX.CreateExeptionMessage and are delivered to the callback.
                    downloadResult.ErrorMessage = HelperX.CreateExeptionMessage(ex);
                    resultAction(downloadResult);
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<DownloadResult> DownloadAsyncPost(string url, string post_content, string post_mediatype = "application/x-www-form-urlencoded")
        {
            // The result expects json, so IsOk needs a non-empty string. The body goes out as
            // given with the form media type by default, so the caller must encode it already.
            DownloadResult downloadResult = new DownloadResult(eWhat.json);

            try
            {
                if (_networkOk != null && _networkOk() == false)
                {
                    downloadResult.ErrorMessage = AppResources.TextNoInternet;
                    return downloadResult;
                }
                if (PlatformDependant.Offline)
                {
                    downloadResult.ErrorMessage = "OFFLINE";
                    return downloadResult;
                }

                try
                {

                    var client = MyHttpClient.GetInstance();
                    HttpContent content = new StringContent(post_content, Encoding.UTF8, post_mediatype);
                    var httpresponsemessage = await client.PostAsync(url, content);
                    if (httpresponsemessage.IsSuccessStatusCode)
                    {
                        downloadResult.ResultAsString = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return downloadResult;
                    }
                    else
                    {
                        var err = await httpresponsemessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // The status name is joined directly to the body, e.g. "BadRequest{...}".
                        // The throw is caught just below, which turns it into ErrorMessage.
                        throw new Exception(httpresponsemessage.StatusCode.ToString() + err);
                    }
                }
                catch (Exception ex)
                {
                    downloadResult.ErrorMessage = HelperX.CreateExeptionMessage(ex);
                    return downloadResult;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<DownloadResult> DownloadAsyncResultSimple(string url, eWhat what, string userpass)
        {
            // No network or offline checks here. GetStringAsync and GetByteArrayAsync throw on a
            // non-success status, so such errors arrive only as exception text, without the body.
            DownloadResult downloadResult = new DownloadResult(what);

            try
            {
                try
                {
                    AuthenticationHeaderValue authentication = null;
                    if (!string.IsNullOrEmpty(userpass))
                    {
                        var userpassbytes = Encoding.UTF8.GetBytes(userpass);
                        authentication = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(userpassbytes));
                    }

                    // The same Basic header rule as in DownloadAsyncResult applies to userpass.
                    var client = MyHttpClient.GetInstance(authentication);

                    if (what == eWhat.text)
                    {
                        downloadResult.ResultAsString = await client.GetStringAsync(url).ConfigureAwait(false);
                    }
                    else if (what == eWhat.image)
                        downloadResult.ResultAsBytes = await client.GetByteArrayAsync(url).ConfigureAwait(false);
                    else if (what == eWhat.xml)
                    {
                        var str = await client.GetStringAsync(url).ConfigureAwait(false);
                        if (!string.IsNullOrEmpty(str))
                            downloadResult.ResultAsXml = XElement.Parse(str);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure becomes ErrorMessage, so this method returns a result rather
                    // than throwing.
                    downloadResult.ErrorMessage = HelperX.CreateExeptionMessage(ex);
                }
                return downloadResult;

            }
            catch (Exception)
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<string> GetJsonAsync(string url, string token)
        {
            try
            {
                // DownloadFileError is not cleared on entry here, so after a success it may still
                // hold an earlier call's message.
                if (_networkOk != null && _networkOk() == false)
                {
                    DownloadFileError = AppResources.TextNoInternet;
                    return null;
                }

                var client = MyHttpClient.GetInstance();
                var req = new HttpRequestMessage(HttpMethod.Get, url);

                req.Headers.Add("Accept", "application/json"); // important! may work without
                // The token goes into the header verbatim, so it must carry its scheme, e.g.
                // "Bearer abc". A value the header parser rejects throws and is caught below.
                req.Headers.Add("Authorization", token);

                var response = await client.SendAsync(req);

                // A non-success status throws HttpRequestException, which the last catch records
                // with the url and returns null.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync();
            }
            catch (TaskCanceledException)
            {
                // A timeout or cancel returns null without writing DownloadFileError.
                return null;
            }
            catch (Exception ex)
            {
                DownloadFileError = url + " " + ex.Message;
                return null;
            }
        }
    }
}
