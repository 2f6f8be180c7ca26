using System.Text;
using LanraVia.Crypt.Zip;
using Xunit;

namespace Tests.LanraVia
{
    public class ZipToolsTests
    {
        [Fact]
        public void CompressedDataDecompressesToTheOriginal()
        {
            var data = Encoding.UTF8.GetBytes(new string('a', 1000) + "end");
            var packed = ZipTools.Compress(data);
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, ZipTools.Decompress(packed));
        }
    }
}
