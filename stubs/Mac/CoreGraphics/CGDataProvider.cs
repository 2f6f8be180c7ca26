// Stand-in for macOS's CoreGraphics: CGDataProvider, the bytes of an image.
using System;

namespace CoreGraphics
{
    public class CGDataProvider : IDisposable
    {
        public CGDataProvider(byte[] buffer)
        {
            Buffer = buffer;
        }

        internal byte[] Buffer { get; }

        public void Dispose()
        {
        }
    }
}
