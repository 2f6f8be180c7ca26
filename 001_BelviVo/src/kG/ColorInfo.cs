using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace kG
{
    /// <summary>
    /// What a pixel type is made of: its channel type, the number of channels and their sizes in bytes.
    /// </summary>
    public class ColorInfo
    {
        /// <summary>
        /// Which parts IsEqual compares.
        /// </summary>
        public enum ComparableParts
        {
            TheSame
        }

        private readonly Type colorType;
        private readonly Type channelType;
        private readonly int pixelSize;
        private readonly int channelSize;

        private ColorInfo(Type colorType, Type channelType, int pixelSize, int channelSize)
        {
            pya.KLDsXz();
            this.colorType = colorType;
            this.channelType = channelType;
            this.pixelSize = pixelSize;
            this.channelSize = channelSize;
        }

        /// <summary>
        /// For a colour of T channels (oGH&lt;byte&gt;) the channel type is T; a plain value type is its own single channel.
        /// </summary>
        public static ColorInfo GetInfo<T>() where T : struct
        {
            Type type = typeof(T);
            int size = Unsafe.SizeOf<T>();
            if (type.IsGenericType)
            {
                Type channel = type.GetGenericArguments()[0];
                return new ColorInfo(type, channel, size, Marshal.SizeOf(channel));
            }
            return new ColorInfo(type, type, size, size);
        }

        /// <summary>
        /// Bytes of one pixel.
        /// </summary>
        public int GetPixelSize()
        {
            return pixelSize;
        }

        /// <summary>
        /// Bytes of one channel.
        /// </summary>
        public int GetChannelSize()
        {
            return channelSize;
        }

        public int GetChannelCount()
        {
            return pixelSize / channelSize;
        }

        public Type GetChannelType()
        {
            return channelType;
        }

        public bool IsEqual(ColorInfo other, ComparableParts parts)
        {
            return other != null && colorType == other.colorType;
        }
    }
}
