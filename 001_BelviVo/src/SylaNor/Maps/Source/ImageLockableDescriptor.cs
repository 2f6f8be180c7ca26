using System;
using System.Runtime.InteropServices;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Pixel memory held in place for native code (OpenGL reads into it) until disposed.
    /// </summary>
    public class ImageLockableDescriptor : IDisposable
    {
        private GCHandle _handle;

        private ImageLockableDescriptor(Array pixels)
        {
            _handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        }

        /// <summary>
        /// The first pixel of the memory.
        /// </summary>
        public IntPtr ImageData => _handle.AddrOfPinnedObject();

        /// <summary>
        /// Pins pixel memory of any layout (bytes, or a pixel grid) for reading and writing.
        /// </summary>
        public static ImageLockableDescriptor RandomColorLockable(Array pixels)
        {
            return new ImageLockableDescriptor(pixels);
        }

        public void Dispose()
        {
            if (_handle.IsAllocated)
                _handle.Free();
        }
    }
}
