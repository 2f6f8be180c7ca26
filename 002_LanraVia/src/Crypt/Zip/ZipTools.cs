/*
 * Provides byte-array decompressors for two formats: BZip2 through SharpZipLib and raw Deflate
 * through System.IO.Compression, plus a matching Deflate compressor. Compress and Decompress are
 * inverses of each other. UnzipBytesSysIO differs from Decompress only in skipping the first four
 * input bytes. The BZip2 path signals failure by returning null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.BZip2;
using System.Runtime.CompilerServices;

namespace LanraVia.Crypt.Zip
{
    public class ZipTools
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PrintBytes(byte[] bytes)
        {
            // Builds a line made of the length padded to six digits with a colon, then hex for at
            // most the first 64 bytes. For example, three bytes 1f 8b 08 give "000003:  1f 8b 08
            // ".
            string text = bytes.Length.ToString("000000:  ");
            for (int i = 0; i < 64 && i < bytes.Length; i++)
            {
                text += bytes[i].ToString("x2") + " ";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] UnzipBytesICS(byte[] bytes, int offset = 0)
        {
            // with bzip library
            try
            {
                // offset skips leading bytes, and the stream length shrinks by the same amount. An
                // offset past the end makes the MemoryStream constructor throw inside the try, so
                // the call returns null like any decode failure.
                using (MemoryStream ms = new MemoryStream(bytes, offset, bytes.Length - offset))
                using (var unzip = new BZip2InputStream(ms))
                using (var msOut = new MemoryStream())
                {
                    unzip.CopyTo(msOut);
                    return msOut.ToArray();
                }
            }
            catch (Exception)
            {
                PrintBytes(bytes);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] UnzipBytesSysIO(byte[] bytes)
        {
            // The first four bytes are skipped before raw Deflate decoding. An input shorter than
            // four bytes throws here, because this method has no catch.
            using (MemoryStream ms = new MemoryStream(bytes, 4, bytes.Length - 4))
            using (var unzip = new DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
            using (var msOut = new MemoryStream())
            {
                unzip.CopyTo(msOut);
                return msOut.ToArray();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            {
                // The Deflate stream has to be disposed before ToArray so that its final block is
                // flushed into compressedStream.
                using (var zipStream = new DeflateStream(compressedStream, System.IO.Compression.CompressionLevel.Optimal))
                {
                    zipStream.Write(data, 0, data.Length);
                }
                return compressedStream.ToArray();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Decompress(byte[] data)
        {
            using (var decompressedStream = new MemoryStream())
            using (var compressStream = new MemoryStream(data))
            using (var zipStream = new DeflateStream(compressStream, System.IO.Compression.CompressionMode.Decompress))
            {
                zipStream.CopyTo(decompressedStream);
                return decompressedStream.ToArray();
            }
        }
    }
}
