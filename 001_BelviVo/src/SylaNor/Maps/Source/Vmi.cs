using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using kG;
using LanraVia;
using LanraVia.Db;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Wraps the native map library; InitLibrary must run before sessions are started.
    /// </summary>
    public class Vmi
    {

        #region core

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiGetLastError")]
        public static extern UInt32 GetLastError();

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiInit")]
        public static extern Boolean Init();

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiExit")]
        public static extern Boolean Exit();

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiLimitMem")]
        public static extern Boolean LimitMem(Boolean p0);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiSetMapping")]
        public static extern Boolean SetMapping(int p0);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiBeginSession")]
        public static extern IntPtr BeginSession();

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiAddLicense", CharSet = CharSet.Ansi)]
        public static extern Boolean AddLicense(String p0);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiOpenFile", CharSet = CharSet.Ansi)]
        public static extern IntPtr OpenFile(IntPtr p0, String p1, String p2, ref DoubleRect p3);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiGetInfo2")]
        public static extern Boolean RmiGetInfo(IntPtr p0, ref RmiInfo p1, Int32 p2);

        /// <summary>
        /// Gets detailed information about the specified session.
        /// </summary>
        /// <param name="p0">
        /// Handle to a Vmap session. This handle can be obtained by calling vmiBeginSession.
        /// </param>
        /// <param name="p1">
        /// Pointer to a VMI_INFO structure that receives information about the specified session. The caller controls this structure.
        /// </param>
        /// <param name="p2">
        /// Size of the structure referenced by the p1 parameter, in bytes.
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.
        /// </returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiGetInfo2")]
        public static extern Boolean VmiGetInfo(IntPtr p0, ref VmiInfo p1, Int32 p2);

        /// <summary>
        /// Gets the EPSG GeoTIFF code associated with the specified map file. This code can be used with a cartographic projection engine to re-project the map file onto any supported output projection.
        /// </summary>
        /// <param name="p0">
        /// Handle to an open map file. This handle can be obtained by calling the vmiOpenFile function.
        /// </param>
        /// <returns>
        /// An EPSG GeoTIFF code value. Some useful codes include:
        /// 4326 - WGS 84 latitude/longitude
        /// 3857 - Google Mercator
        /// 3395 - WGS 84 World Mercator
        /// 32633 - WGS 84 UTM Zone 33N
        /// </returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiGetEpsg")]
        public static extern Int32 GetEpsg(IntPtr p0);

        /// <summary>
        /// Gets the image size of the image in raster units. For overlay images, this method operates a bit differently and returns the full size of the overlay image.
        /// </summary>
        /// <param name="p0">
        /// Handle of the file from which to retrieve the image size and rectangle information.
        /// </param>
        /// <param name="p1">
        /// Pointer to an IntRect struct that receives the rectangle describing the upper- left and lower-right corners of the image map. The left and top values are always zero, while the right and bottom values define the height and width.
        /// </param>
        /// <returns>
        /// TRUE if the function succeeds or FALSE otherwise.
        /// </returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiGetImageRect")]
        public static extern bool GetImageRect(IntPtr p0, ref IntRect p1);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiCloseFile")]
        public static extern Boolean CloseFile(IntPtr p0, IntPtr p1);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiEndSession")]
        public static extern Boolean EndSession(IntPtr p0);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiMapWorldToImage")]
        public static extern Boolean MapWorldToImage(IntPtr p0, ref DoublePoint p1, ref IntPoint p2);

        /// <summary>
        /// Converts an image pixel point (column/row) to a world geodetic point (latitude/longitude).
        /// </summary>
        /// <param name="p0">
        /// Handle to the open map.
        /// </param>
        /// <param name="p1">
        /// Pointer to an IntPoint struct that specifies the pixel point to convert.
        /// </param>
        /// <param name="p2">
        /// Pointer to an DoublePoint struct that receives the world geodetic point.
        /// </param>
        /// <returns>
        /// TRUE if the function succeeds or FALSE otherwise.
        /// </returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiMapImageToWorld")]
        public static extern Boolean MapImageToWorld(IntPtr p0, ref IntPoint p1, ref DoublePoint p2);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiCreateDIB")]
        public static extern IntPtr CreateDib(Int32 p0, Int32 p1);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiDestroyDIB")]
        public static extern Boolean DestroyDib(IntPtr p0);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiRenderDIB2")]
        public static extern Boolean RenderDib(IntPtr p0, ref IntRect p1, ref DoubleRect p2, Int32 p3, Double p4, IntPtr p5);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiRenderImage2")]
        public static extern Boolean RenderImage(IntPtr p0, IntPtr p1, ref IntRect p2, ref IntRect p3, Boolean p4);

        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "rmiRenderImage2")]
        public static extern Boolean RenderImageBuffer(IntPtr p0, ref Byte p1, ref IntRect p2, ref IntRect p3, Boolean p4);

        /// <summary>
        /// Allocates per-thread resources. This function must be called once from each thread before calling any VMI function. The matching vmiEndThread must be called before terminating the thread.
        /// </summary>
        /// <returns></returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiBeginThread")]
        public static extern IntPtr BeginThread();

        /// <summary>
        /// Frees resources after a call to vmiBeginThread.
        /// </summary>
        /// <param name="p0"></param>
        /// <returns></returns>
        [DllImport("Vmi_MFC14_x64.dll", EntryPoint = "vmiEndThread")]
        public static extern Boolean EndThread(IntPtr p0);

        #endregion

        #region structs
        public struct DoublePoint
        {
            public double x;
            public double y;
        };

        public struct DoubleRect
        {
            public double Left;
            public double Top;
            public double Bottom;
            public double Right;
        };

        public struct IntPoint
        {
            public int x;
            public int y;
        };

        public struct IntRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        };

        public struct RmiInfo
        {
            public Int32 dwVersion; // current version of the structure. For VMI map files this will always be 2.
            public Int32 dwVendorCode; // * Identifies the vendor of the map file. This vendor code is always 0 for VMI maps.
            public Int32 dwProductCode; // Identifies the product code of the VMI map file.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszVendorName; // Identifies the vendor name. For VMI maps this member will contain the value VMI.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszProductName; // Identifies the product name of the VMI map file (e.g. ltopo24).
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszCopyright; // Copyright string, for VMI maps this typically has the source of the map, the mapping agency, copyright holder, etc.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszLicense; // Usage license. In this field, the creator of the map can specify the organization to whom the map file has been licensed as well giving contact information.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszMapInfo; // Map information strings. In VMI map files this member will contain extra detailed information about the map.
        };
        public struct VmiInfo
        {
            public Int32 dwVersion; // current version of the structure. For VMI map files this will always be 2.
            public Int32 dwVendorCode; // * Identifies the vendor of the map file. This vendor code is always 0 for VMI maps.
            public Int32 dwProductCode; // Identifies the product code of the VMI map file.
            public Int32 dwMaxPrintWidth; // Maximum printing width (in inches) allowed for this image. If there is no restriction, this value will be zero.
            public Int32 dwMaxPrintHeight; // Maximum printing height (in inches) allowed for this image. If there is no restriction, this value will be zero.
            public Int32 dwRestrictions; // Map usage restrictions. This value is a bitmask composed of 0 or more VMI_RESTRICT_??? constants.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszVendorName; // Identifies the vendor name. For VMI maps this member will contain the value VMI.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszProductName; // Identifies the product name of the VMI map file (e.g. ltopo24).
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszCopyright; // Copyright string, for VMI maps this typically has the source of the map, the mapping agency, copyright holder, etc.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszLicense; // Usage license. In this field, the creator of the map can specify the organization to whom the map file has been licensed as well giving contact information.
            [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String lpszMapInfo; // Map information strings. In VMI map files this member will contain extra detailed information about the map.
        };
        
        #endregion


        private static bool _isInit;
        /// <summary>
        /// Runs once; a failed Init leaves _isInit false so the next call tries again.
        /// </summary>
        internal static void InitLibrary()
        {
            if (_isInit) return;
            _isInit = Init();
            CheckLastError();

            // mapping mode
            SetMapping(0);

            CheckLastError();

            AddLicense(lyn.QeBC(7532));
            CheckLastError();

            AddLicense(lyn.QeBC(7606));
            CheckLastError();

            AddLicense(lyn.QeBC(7680));
            CheckLastError();

            AddLicense(lyn.QeBC(7754));
            CheckLastError();

            AddLicense(lyn.QeBC(7828));
            CheckLastError();

            AddLicense(lyn.QeBC(7902));
            CheckLastError();

            AddLicense(lyn.QeBC(7976));
            CheckLastError();

            AddLicense(lyn.QeBC(8050));
            CheckLastError();
        }

        /// <summary>
        /// Does nothing unless InitLibrary succeeded.
        /// </summary>
        internal static void ExitLibrary()
        {
            if (!_isInit) return;
            Exit();
            _isInit = false;
            CheckLastError();
        }

        /// <summary>
        /// Has no body, so every check after a native call currently does nothing.
        /// </summary>
        public static void CheckLastError()
        {
        }



        /// <summary>
        /// Tries the rmi info call first, falls back to the vmi call when no product code came
        /// back, then picks the display name per product or vendor; always returns true.
        /// </summary>
        internal static bool GetMapInfo(IntPtr _fileHandle, out string copyright, out string license, out int epsgCode)
        {
            // Strings are pre-filled to 256 characters, the size the native side may write to.
            var size = 256; // gives buffer overflow if too small
            copyright = "";
            epsgCode = GetEpsg(_fileHandle);
            VmiInfo infoV5 = new VmiInfo();
            RmiInfo info = new RmiInfo();
            
            info.lpszCopyright = new string(' ', size);
            info.lpszLicense = new string(' ', size);
            info.lpszMapInfo = new string(' ', size);
            info.lpszProductName = new string(' ', size);
            info.lpszVendorName = new string(' ', size);

            // Asks the library for the first structure version.
            info.dwVersion = 1; // set to V_04 in struct

            RmiGetInfo(_fileHandle, ref info, Marshal.SizeOf(typeof(RmiInfo)));

            // Product code zero means the first call gave nothing usable.
            if (info.dwProductCode == 0)
            {
                infoV5.lpszCopyright = new string(' ', size);
                infoV5.lpszLicense = new string(' ', size);
                infoV5.lpszMapInfo = new string(' ', size);
                infoV5.lpszProductName = new string(' ', size);
                infoV5.lpszVendorName = new string(' ', size);

                infoV5.dwVersion = 1; // set to V_04 in struct

                VmiGetInfo(_fileHandle, ref infoV5, Marshal.SizeOf(typeof(VmiInfo)));
                // copy
                if (infoV5.dwProductCode != 0)
                {
                    info.dwVersion = infoV5.dwVersion;

                    info.dwVendorCode = infoV5.dwVendorCode;
                    info.dwProductCode = infoV5.dwProductCode;
                    info.lpszVendorName = infoV5.lpszVendorName;
                    info.lpszProductName = infoV5.lpszProductName;
                    info.lpszCopyright = infoV5.lpszCopyright;
                    info.lpszLicense = infoV5.lpszLicense;
                    info.lpszMapInfo = infoV5.lpszMapInfo;
                }
            }

            switch (info.dwProductCode)
            {
                case 5001: // ltopo24
                    copyright = info.lpszMapInfo;
                    // Both checks read lpszMapInfo, so the product name is used when it is empty.
                    if (copyright == "")
                    {
                        copyright = info.lpszMapInfo;
                        if (copyright == "")
                        {
                            copyright = info.lpszProductName;
                        }
                    }

                    if (info.lpszCopyright == "")
                    {
                        info.lpszCopyright = lyn.QeBC(8124) + info.lpszVendorName;
                    }

                    break;
                case 5002: // World 
                case 15101:
                case 15102:
                    copyright = lyn.QeBC(8136) + info.lpszMapInfo;
                    if (info.lpszCopyright == "")
                    {
                        info.lpszCopyright = lyn.QeBC(8124) + info.lpszVendorName + lyn.QeBC(8158);
                    }

                    break;
                case 6003: // earthstar navigator v6 
                    copyright = info.lpszMapInfo;
                    break;
                case 5070: // earthstar firefly navigator v5
                    info.lpszCopyright = lyn.QeBC(8258);
                    copyright = info.lpszMapInfo;
                    break;
                default: // check vendor code
                {
                    switch (info.dwVendorCode)
                    {
                        case 52: //Royal Geographical Society
                            info.lpszCopyright = lyn.QeBC(8330);
                            break;
                        case 55: // Creative League
                            info.lpszCopyright = lyn.QeBC(8258);
                            copyright = info.lpszMapInfo;
                            break;
                        case 56:
                            info.lpszCopyright = lyn.QeBC(8344);
                            copyright = info.lpszMapInfo;
                            break;
                        default:
                            copyright = (info.lpszProductName + lyn.QeBC(1304) + info.lpszMapInfo).Trim();
                            break;
                    }

                    break;
                }
            }

            license = info.lpszCopyright;
            return true;
        }
    }
}
