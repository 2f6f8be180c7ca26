namespace LanraVia
{
    using System;
    using System.Runtime.InteropServices;

    public static class PixelToSKImageConverter
    {
        /// <summary>
        /// Pins the pixel rows in memory so SkiaSharp can draw into them (four bytes a pixel, rows
        /// one after the other) until the lock is disposed.
        /// </summary>
        public static PixelLock LockPixelArray(PixelColor[,] bits)
        {
            return new PixelLock(bits);
        }

        public sealed class PixelLock : IDisposable
        {
            private GCHandle _handle;

            internal PixelLock(PixelColor[,] bits)
            {
                _handle = GCHandle.Alloc(bits, GCHandleType.Pinned);
                ImageData = _handle.AddrOfPinnedObject();
            }

            public IntPtr ImageData { get; private set; }

            public void Dispose()
            {
                if (_handle.IsAllocated)
                    _handle.Free();
                ImageData = IntPtr.Zero;
            }
        }
    }
}
