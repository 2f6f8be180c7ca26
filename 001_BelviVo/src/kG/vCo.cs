using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace kG
{
    public static class vCo
    {
        /// <summary>
        /// A new grid of TDst from source: mirrored for Vertical and Horizontal; for Format32bppArgb
        /// each pixel of byte channels (grey, three or four) becomes 32 bits with its bytes in the
        /// same order (blue, green, red as in a 24-bit bitmap), opaque where the source has no alpha.
        /// </summary>
        public static TDst[,] AHb<TDst>(Array source, sC4 mode) where TDst : struct
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            TDst[,] result = new TDst[height, width];
            if (mode != sC4.Format32bppArgb)
            {
                TDst[,] bits = (TDst[,])source;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (mode == sC4.Vertical)
                            result[height - 1 - y, x] = bits[y, x];
                        else
                            result[y, width - 1 - x] = bits[y, x];
                    }
                }
                return result;
            }

            int channels = (int)typeof(Unsafe).GetMethod("SizeOf").MakeGenericMethod(source.GetType().GetElementType()).Invoke(null, null);
            byte[] raw = new byte[height * width * channels];
            GCHandle handle = GCHandle.Alloc(source, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), raw, 0, raw.Length);
            }
            finally
            {
                handle.Free();
            }
            Pixel<byte>[,] pixels = new Pixel<byte>[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * channels;
                    if (channels == 1)
                        pixels[y, x] = new Pixel<byte>(raw[i], raw[i], raw[i], 255);
                    else if (channels == 3)
                        pixels[y, x] = new Pixel<byte>(raw[i], raw[i + 1], raw[i + 2], 255);
                    else
                        pixels[y, x] = new Pixel<byte>(raw[i], raw[i + 1], raw[i + 2], raw[i + 3]);
                }
            }
            return (TDst[,])(object)pixels;
        }
    }
}
