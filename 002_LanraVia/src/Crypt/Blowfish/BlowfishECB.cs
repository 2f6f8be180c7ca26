/*
 * Builds one Blowfish key schedule per instance: pi words fill P and the S-boxes, the key is xored
 * into P, then every entry is replaced by successive encryptions. Transform feeds each 8-byte
 * block to EncryptBlock or DecryptBlock, and the Quick methods make a fresh instance per call.
 */
using System;
using System.Numerics;
using System.Text;

namespace LanraVia.Crypt.Blowfish
{
    /// <summary>
    /// Blowfish (B. Schneier, 1993) in ECB mode, for short texts such as the module id of a map.
    /// The Quick methods take the password as UTF-8 key (at most 56 bytes are used) and the text
    /// as UTF-8, zero-padded to whole 8-byte blocks.
    /// </summary>
    public class BlowfishECB
    {
        /// <summary>
        /// Each of the sixteen rounds uses one P word, and the P-array holds two more for the final
        /// whitening of both halves.
        /// </summary>
        private const int Rounds = 16;

        /// <summary>
        /// The start values of the P-array and the four S-boxes: the fractional hex digits of pi,
        /// 1042 words, computed once.
        /// </summary>
        private static readonly Lazy<uint[]> PiWords = new Lazy<uint[]>(ComputePiWords);

        private readonly uint[] _p = new uint[Rounds + 2];
        private readonly uint[,] _s = new uint[4, 256];

        public BlowfishECB(byte[] key)
        {
            var pi = PiWords.Value;
            Array.Copy(pi, _p, _p.Length);
            for (int box = 0; box < 4; box++)
                for (int i = 0; i < 256; i++)
                    _s[box, i] = pi[_p.Length + box * 256 + i];

            // A null or empty key becomes one zero byte, so len below is at least 1 and the modulo
            // never divides by zero.
            if (key == null || key.Length == 0)
                key = new byte[1];
            int len = Math.Min(key.Length, 56);
            // The key bytes repeat cyclically: a 3-byte key abc fills the first two words with
            // a,b,c,a and b,c,a,b.
            int k = 0;
            for (int i = 0; i < _p.Length; i++)
            {
                uint word = 0;
                for (int j = 0; j < 4; j++)
                {
                    word = (word << 8) | key[k];
                    k = (k + 1) % len;
                }
                _p[i] ^= word;
            }

            // Starting from a zero block, each encryption's output is stored and also fed to the
            // next one: 9 encryptions fill P and 512 fill the S-boxes.
            uint l = 0, r = 0;
            for (int i = 0; i < _p.Length; i += 2)
            {
                EncryptBlock(ref l, ref r);
                _p[i] = l;
                _p[i + 1] = r;
            }
            for (int box = 0; box < 4; box++)
            {
                for (int i = 0; i < 256; i += 2)
                {
                    EncryptBlock(ref l, ref r);
                    _s[box, i] = l;
                    _s[box, i + 1] = r;
                }
            }
        }

        private uint F(uint x)
        {
            // The bytes of x, from high to low, index S-boxes 0 to 3, and uint addition wraps
            // modulo 2^32.
            return ((_s[0, x >> 24] + _s[1, (x >> 16) & 0xff]) ^ _s[2, (x >> 8) & 0xff]) + _s[3, x & 0xff];
        }

        private void EncryptBlock(ref uint l, ref uint r)
        {
            // Each pass does two rounds on alternating halves, so no swap is needed between
            // rounds; the final swap gives the output order.
            for (int i = 0; i < Rounds; i += 2)
            {
                l ^= _p[i];
                r ^= F(l);
                r ^= _p[i + 1];
                l ^= F(r);
            }
            l ^= _p[Rounds];
            r ^= _p[Rounds + 1];
            (l, r) = (r, l);
        }

        private void DecryptBlock(ref uint l, ref uint r)
        {
            for (int i = Rounds + 1; i > 1; i -= 2)
            {
                l ^= _p[i];
                r ^= F(l);
                r ^= _p[i - 1];
                l ^= F(r);
            }
            l ^= _p[1];
            r ^= _p[0];
            (l, r) = (r, l);
        }

        /// <summary>
        /// Encrypts whole 8-byte blocks in place.
        /// </summary>
        public void Encrypt(byte[] data)
        {
            Transform(data, true);
        }

        public void Decrypt(byte[] data)
        {
            Transform(data, false);
        }

        private void Transform(byte[] data, bool encrypt)
        {
            if (data.Length % 8 != 0)
                throw new ArgumentException("The data must be whole 8-byte blocks.", nameof(data));
            for (int i = 0; i < data.Length; i += 8)
            {
                // Bytes are read big-endian: the first byte of a block is the highest byte of l.
                uint l = (uint)(data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]);
                uint r = (uint)(data[i + 4] << 24 | data[i + 5] << 16 | data[i + 6] << 8 | data[i + 7]);
                if (encrypt)
                    EncryptBlock(ref l, ref r);
                else
                    DecryptBlock(ref l, ref r);
                for (int j = 0; j < 4; j++)
                {
                    data[i + j] = (byte)(l >> (24 - 8 * j));
                    data[i + 4 + j] = (byte)(r >> (24 - 8 * j));
                }
            }
        }

        public static byte[] EncryptQuick(string password, string plaintext)
        {
            if (plaintext == null)
                return null;
            var text = Encoding.UTF8.GetBytes(plaintext);
            // Rounds up to whole blocks: 13 bytes give 16, 16 stay 16, and an empty text gives an
            // empty array.
            var data = new byte[(text.Length + 7) / 8 * 8];
            Array.Copy(text, data, text.Length);
            // A null password acts like an empty one, which the constructor turns into a single
            // zero byte.
            new BlowfishECB(Encoding.UTF8.GetBytes(password ?? "")).Encrypt(data);
            return data;
        }

        /// <summary>
        /// Empty for no cipher text or one that is not whole blocks: a map without a module id.
        /// </summary>
        public static string DecryptQuickToString(string password, byte[] ciphertext)
        {
            if (ciphertext == null || ciphertext.Length == 0 || ciphertext.Length % 8 != 0)
                return string.Empty;
            var data = (byte[])ciphertext.Clone();
            new BlowfishECB(Encoding.UTF8.GetBytes(password ?? "")).Decrypt(data);
            int end = data.Length;
            // Dropping trailing zero bytes removes the padding that EncryptQuick added.
            while (end > 0 && data[end - 1] == 0)
                end--;
            return Encoding.UTF8.GetString(data, 0, end);
        }

        /// <summary>
        /// pi = 16 atan(1/5) - 4 atan(1/239) in fixed point, the fraction read as 32-bit words.
        /// </summary>
        private static uint[] ComputePiWords()
        {
            const int words = Rounds + 2 + 4 * 256;
            // The 64 bits below the last needed word absorb the rounding of the integer divisions
            // in the series.
            int bits = words * 32 + 64;
            var one = BigInteger.One << bits;
            var pi = 16 * ArcTanInverse(5, one) - 4 * ArcTanInverse(239, one);
            // Subtracting 3 leaves the fraction; word i takes its i-th 32 bits below the binary
            // point.
            var fraction = pi - 3 * one;
            var result = new uint[words];
            for (int i = 0; i < words; i++)
                result[i] = (uint)((fraction >> (bits - 32 * (i + 1))) & uint.MaxValue);
            return result;
        }

        private static BigInteger ArcTanInverse(int x, BigInteger one)
        {
            // Sums 1/x - 1/(3x^3) + 1/(5x^5) - ... in fixed point: power holds one/x^n, and the
            // loop ends once it truncates to zero.
            var power = one / x;
            var sum = power;
            var x2 = x * x;
            for (int n = 3, sign = -1; !power.IsZero; n += 2, sign = -sign)
            {
                power /= x2;
                sum += sign * (power / n);
            }
            return sum;
        }
    }
}
