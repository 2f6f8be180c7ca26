using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace kG
{
    /// <summary>
    /// An image of T pixels in memory that does not move: rows of Width pixels, Stride bytes apart.
    /// Disposing it releases what holds the memory.
    /// </summary>
    public class mCw<T> : IImageShared where T : struct
    {
        private object owner;
        private Action<object> release;

        public mCw(IntPtr data, int width, int height, int stride, object owner, Action<object> release)
        {
            pya.KLDsXz();
            ImageData = data;
            Width = width;
            Height = height;
            Stride = stride;
            this.owner = owner;
            this.release = release;
            ColorInfo = ColorInfo.GetInfo<T>();
        }

        public IntPtr ImageData { get; }
        public int Width { get; }
        public int Height { get; }
        public int Stride { get; }
        public ColorInfo ColorInfo { get; }
        public SdK Size => new SdK(Width, Height);

        public IntPtr GetData(int x, int y)
        {
            return ImageData + y * Stride + x * ColorInfo.GetPixelSize();
        }

        public IntPtr GetData(int y)
        {
            return ImageData + y * Stride;
        }

        public IImageShared GetSubRect(IntRectangle rect)
        {
            return y50(rect);
        }

        public bool Equals(IImageShared other)
        {
            return other != null && other.ImageData == ImageData && other.Width == Width && other.Height == Height && other.Stride == Stride;
        }

        /// <summary>
        /// Pins the array (rows first) for as long as the image lives.
        /// </summary>
        public static mCw<T> N5h(T[,] array)
        {
            GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            return new mCw<T>(handle.AddrOfPinnedObject(), array.GetLength(1), array.GetLength(0), array.GetLength(1) * Unsafe.SizeOf<T>(),
                handle, h => ((GCHandle)h).Free());
        }

        /// <summary>
        /// The part of this image within area, on the same memory. Disposing the part disposes this image.
        /// </summary>
        public mCw<T> y50(IntRectangle area)
        {
            IntPtr start = ImageData + area.Y * Stride + area.X * ColorInfo.GetPixelSize();
            return new mCw<T>(start, area.Width, area.GetHeight(), Stride, this, image => ((mCw<T>)image).Dispose());
        }

        public void Dispose()
        {
            Action<object> r = release;
            release = null;
            r?.Invoke(owner);
            owner = null;
        }
    }
}
