using System;
using System.Security.Cryptography;
using System.Text;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// The simple encryption of the tiles in a QMZ package that a key protects: each tile's bytes
    /// are mixed with a key stream made from the key and the tile's place (SHA-256 in counter
    /// mode), so the same call encrypts and decrypts.
    /// </summary>
    public static class TileSimpleCrypter
    {
        /// <summary>
        /// The tile's bytes encrypted, or decrypted, with the key.
        /// </summary>
        public static byte[] Crypt(byte[] data, string key, int x, int y, int z)
        {
            var result = new byte[data.Length];
            var seed = Encoding.UTF8.GetBytes(key + "/" + z + "/" + x + "/" + y + "/");
            using (var sha = SHA256.Create())
            {
                var block = new byte[seed.Length + 4];
                Buffer.BlockCopy(seed, 0, block, 0, seed.Length);
                for (int offset = 0, counter = 0; offset < data.Length; counter++)
                {
                    BitConverter.GetBytes(counter).CopyTo(block, seed.Length);
                    var stream = sha.ComputeHash(block);
                    for (int i = 0; i < stream.Length && offset < data.Length; i++, offset++)
                        result[offset] = (byte)(data[offset] ^ stream[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// A check value of the key, stored with the package so that a reader can tell whether it
        /// has the right key; the key cannot be read back from it.
        /// </summary>
        public static string CheckSum(string key)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("qmz:" + key));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }
    }
}
