// Replacement for LibTiffNet's LibTIFF (libtiff's C calls on an IntPtr handle), as TiffMapReader
// calls them: the handle stands for a BitMiracle.LibTiff.NET Tiff, which does the work.
using System;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace LibTiffNet
{
    public static class LibTIFF
    {
        /// <summary>
        /// Opens a TIFF file; IntPtr.Zero when it cannot be opened.
        /// </summary>
        public static IntPtr Open(string filename, string mode)
        {
            Tiff tiff = Tiff.Open(filename, mode);
            if (tiff == null)
            {
                return IntPtr.Zero;
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc(tiff));
        }

        public static void Close(IntPtr tif)
        {
            if (tif == IntPtr.Zero)
            {
                return;
            }
            GCHandle handle = GCHandle.FromIntPtr(tif);
            if (!handle.IsAllocated)
            {
                return;
            }
            ((Tiff)handle.Target).Close();
            handle.Free();
        }

        public static bool IsTiled(IntPtr tif)
        {
            return Get(tif).IsTiled();
        }

        /// <summary>
        /// Makes the directory (page) with this index the current one; false when the file has no
        /// such directory.
        /// </summary>
        public static bool SetDirectory(IntPtr tif, ushort dirnum)
        {
            Tiff tiff = Get(tif);
            if (dirnum >= tiff.NumberOfDirectories())
            {
                return false;
            }
            return tiff.SetDirectory((short)dirnum);
        }

        /// <summary>
        /// Reads a field of the current directory; false, with 0, when the directory has none.
        /// </summary>
        public static bool GetField(IntPtr tif, int tag, out int value)
        {
            FieldValue[] field = Get(tif).GetField((BitMiracle.LibTiff.Classic.TiffTag)tag);
            value = field == null ? 0 : field[0].ToInt();
            return field != null;
        }

        public static bool GetField(IntPtr tif, int tag, out uint value)
        {
            FieldValue[] field = Get(tif).GetField((BitMiracle.LibTiff.Classic.TiffTag)tag);
            value = field == null ? 0 : field[0].ToUInt();
            return field != null;
        }

        public static bool GetField(IntPtr tif, int tag, out ushort value)
        {
            FieldValue[] field = Get(tif).GetField((BitMiracle.LibTiff.Classic.TiffTag)tag);
            value = field == null ? (ushort)0 : field[0].ToUShort();
            return field != null;
        }

        /// <summary>
        /// Reads the tile that holds pixel (x, y) of the current directory as RGBA into raster,
        /// which must hold tile width times tile length 32-bit pixels. As in libtiff, the rows
        /// come bottom-up and each pixel has red in its lowest byte.
        /// </summary>
        public static bool ReadTileRGBA(IntPtr tif, int x, int y, IntPtr raster)
        {
            Tiff tiff = Get(tif);
            int width = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.TILEWIDTH)[0].ToInt();
            int height = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.TILELENGTH)[0].ToInt();
            int[] pixels = new int[width * height];
            bool ok = tiff.ReadRGBATile(x, y, pixels);
            Marshal.Copy(pixels, 0, raster, pixels.Length);
            return ok;
        }

        private static Tiff Get(IntPtr tif)
        {
            return (Tiff)GCHandle.FromIntPtr(tif).Target;
        }
    }
}
