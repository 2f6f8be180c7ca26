using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanraVia;
using Tests.Start;
using Xunit;

namespace Tests.LanraVia
{
    public class HelperWebTests
    {
        // The size of a file on the server, whose body comes as a stream that cannot seek, as one
        // read off the network does, with its length in the answer's headers.
        [Fact]
        public async Task DownloadFileSizeAnswersTheLengthTheServerGives()
        {
            TestServer.Instance.Files["sizes/alps.sqlitedb"] = () =>
            {
                var packed = new MemoryStream();
                using (var gzip = new GZipStream(packed, CompressionLevel.Fastest, true))
                    gzip.Write(new byte[5000]);
                packed.Position = 0;
                var content = new StreamContent(new GZipStream(packed, CompressionMode.Decompress));
                content.Headers.ContentLength = 5000;
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
            };

            Assert.Equal(5000, await HelperWeb.DownloadFileSize("sizes/alps.sqlitedb"));
        }

        // A file whose answer comes chunked, with no length in its headers, downloaded with no
        // progress shown: the whole body is written.
        [Fact]
        public async Task DownloadFileWithoutALengthWritesTheWholeBody()
        {
            TestServer.Instance.Files["chunked/alps.gpx"] = () =>
            {
                var body = new ByteArrayContent(new byte[5000]);
                body.Headers.ContentLength = null;
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = body };
            };
            var dest = new MemoryStream();

            Assert.True(await HelperWeb.DownloadFile("chunked/alps.gpx", dest, null, false));
            Assert.Equal(5000, dest.Length);
        }
    }
}
