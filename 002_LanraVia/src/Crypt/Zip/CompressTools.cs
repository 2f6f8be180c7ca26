/*
 * Converts text to and from GZip-compressed bytes, optionally wrapped as Base64 text. Text is
 * encoded as UTF-8 before compression and decoded as UTF-8 after decompression, and both
 * directions push the data through the shared CopyTo buffer loop.
 */
using LanraVia.Geo;
using System.Linq;
using System.Text;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;

namespace LanraVia.Crypt.Zip
{
    public class CompressTools
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ZipAsBase64(string str)
        {
            return Zip(str).ArrayToBase64String();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Zip(string str)
        {
            using (var msi = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(str)))
            using (var mso = new System.IO.MemoryStream())
            {
                // The GZip stream is disposed before mso.ToArray() runs because disposal flushes
                // the last compressed block and the trailer. Reading the array inside the inner
                // using would return incomplete output.
                using (var gs = new System.IO.Compression.GZipStream(mso, System.IO.Compression.CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UnzipFromBase64(string str)
        {
            return Unzip(str.ArrayFromBase64String());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Unzip(byte[] bytes)
        {
            using (var msi = new System.IO.MemoryStream(bytes))
            using (var mso = new System.IO.MemoryStream())
            {
                // Decompression reads from the GZip stream until Read returns 0. The result is
                // then decoded as UTF-8, which assumes the data came from Zip or from an
                // equivalent UTF-8 source.
                using (var gs = new System.IO.Compression.GZipStream(msi, System.IO.Compression.CompressionMode.Decompress))
                {
                    CopyTo(gs, mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CopyTo(System.IO.Stream src, System.IO.Stream dest)
        {
            // Copies in 4096-byte chunks and writes only cnt bytes from each read, since the last
            // read is usually partial. For example, 10000 bytes arrive as 4096, 4096 and 1808.
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Test(string value)
        {
            {
                // Runs both round trips: first by chaining the byte-level calls by hand, then
                // through the Base64 wrapper methods.
                string uncompressed = Unzip(Zip(value).ArrayToBase64String().ArrayFromBase64String());
            }
            {
                string uncompressed = UnzipFromBase64(ZipAsBase64(value));
            }

        }
    }
}
