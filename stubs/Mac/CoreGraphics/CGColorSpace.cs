// Stand-in for macOS's CoreGraphics: CGColorSpace, RGB or indexed over an RGB palette.
using System;

namespace CoreGraphics
{
    public class CGColorSpace : IDisposable
    {
        CGColorSpace(CGColorSpace baseSpace, byte[] colorTable)
        {
            BaseSpace = baseSpace;
            ColorTable = colorTable;
        }

        internal CGColorSpace BaseSpace { get; }

        /// <summary>
        /// For an indexed space, three bytes (red, green, blue) per entry; null for RGB.
        /// </summary>
        internal byte[] ColorTable { get; }

        public static CGColorSpace CreateGenericRgb()
        {
            return new CGColorSpace(null, null);
        }

        public static CGColorSpace CreateIndexed(CGColorSpace baseSpace, int lastIndex, byte[] colorTable)
        {
            int length = Math.Min(colorTable.Length, (lastIndex + 1) * 3);
            byte[] table = new byte[length];
            Array.Copy(colorTable, table, length);
            return new CGColorSpace(baseSpace, table);
        }

        public void Dispose()
        {
        }
    }
}
