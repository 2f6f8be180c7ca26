/*
 * Binds LibRaw's C functions for use from managed code; every call takes the IntPtr handle from
 * libraw_init, and the enums and structs name and lay out the integers and memory that calls
 * return. A decode follows the library's fixed order: init, open_file, unpack, dcraw_process, then
 * make_mem_image or ppm_tiff_writer, and close last. The setters take effect when dcraw_process
 * runs, so they come before it. Pointers returned for structs or strings are read with Marshal
 * methods, and libc's strerror turns system error numbers into text.
 */
using System;
using System.Runtime.InteropServices;

namespace QvxPhotos.LibRAW
{
    /// <summary>
    /// The C API of LibRaw (libraw.h, 0.20), as RawTools calls it. The structures follow libraw_types.h.
    /// </summary>
    public static class RAWLib
    {
        /// <summary>
        /// Name handed to the runtime's library loader, which tries the platform's usual prefixes
        /// and extensions, so one name serves libraw.dll, libraw.so and libraw.dylib.
        /// </summary>
        private const string LibRaw = "libraw";

        /// <summary>
        /// Single-bit values that can be OR-ed together; libraw_init reads them once when it
        /// creates the handle.
        /// </summary>
        public enum LibRaw_init_flags : uint
        {
            LIBRAW_OPTIONS_NONE = 0,
            LIBRAW_OPIONS_NO_MEMERR_CALLBACK = 1,
            LIBRAW_OPIONS_NO_DATAERR_CALLBACK = 1 << 1
        }

        /// <summary>
        /// Return type of most calls: 0 is success and the library's own failures are negative.
        /// libraw_open_file can also return a positive system error number, which libraw_strerror
        /// does not describe and strerror does.
        /// </summary>
        public enum LibRaw_errors
        {
            LIBRAW_SUCCESS = 0,
            LIBRAW_UNSPECIFIED_ERROR = -1,
            LIBRAW_FILE_UNSUPPORTED = -2,
            LIBRAW_REQUEST_FOR_NONEXISTENT_IMAGE = -3,
            LIBRAW_OUT_OF_ORDER_CALL = -4,
            LIBRAW_NO_THUMBNAIL = -5,
            LIBRAW_UNSUPPORTED_THUMBNAIL = -6,
            LIBRAW_INPUT_CLOSED = -7,
            LIBRAW_NOT_IMPLEMENTED = -8,
            /// <summary>
            /// Codes below -100000 are the ones LibRaw's fatal-error test matches; after one, the
            /// current file cannot be processed further with this handle.
            /// </summary>
            LIBRAW_UNSUFFICIENT_MEMORY = -100007,
            LIBRAW_DATA_ERROR = -100008,
            LIBRAW_IO_ERROR = -100009,
            LIBRAW_CANCELLED_BY_CALLBACK = -100010,
            LIBRAW_BAD_CROP = -100011,
            LIBRAW_TOO_BIG = -100012,
            LIBRAW_MEMPOOL_OVERFLOW = -100013
        }

        /// <summary>
        /// One bit per processing stage; a progress callback receives a single stage, and
        /// libraw_strprogress names it. Bits 20 to 27 have no member, and THUMB_LOAD sits at bit
        /// 28.
        /// </summary>
        public enum LibRaw_progress
        {
            LIBRAW_PROGRESS_START = 0,
            LIBRAW_PROGRESS_OPEN = 1,
            LIBRAW_PROGRESS_IDENTIFY = 1 << 1,
            LIBRAW_PROGRESS_SIZE_ADJUST = 1 << 2,
            LIBRAW_PROGRESS_LOAD_RAW = 1 << 3,
            LIBRAW_PROGRESS_RAW2_IMAGE = 1 << 4,
            LIBRAW_PROGRESS_REMOVE_ZEROES = 1 << 5,
            LIBRAW_PROGRESS_BAD_PIXELS = 1 << 6,
            LIBRAW_PROGRESS_DARK_FRAME = 1 << 7,
            LIBRAW_PROGRESS_FOVEON_INTERPOLATE = 1 << 8,
            LIBRAW_PROGRESS_SCALE_COLORS = 1 << 9,
            LIBRAW_PROGRESS_PRE_INTERPOLATE = 1 << 10,
            LIBRAW_PROGRESS_INTERPOLATE = 1 << 11,
            LIBRAW_PROGRESS_MIX_GREEN = 1 << 12,
            LIBRAW_PROGRESS_MEDIAN_FILTER = 1 << 13,
            LIBRAW_PROGRESS_HIGHLIGHTS = 1 << 14,
            LIBRAW_PROGRESS_FUJI_ROTATE = 1 << 15,
            LIBRAW_PROGRESS_FLIP = 1 << 16,
            LIBRAW_PROGRESS_APPLY_PROFILE = 1 << 17,
            LIBRAW_PROGRESS_CONVERT_RGB = 1 << 18,
            LIBRAW_PROGRESS_STRETCH = 1 << 19,
            LIBRAW_PROGRESS_THUMB_LOAD = 1 << 28
        }

        /// <summary>
        /// Bit mask read from decoder_flags, where several bits can be set at once; bits 0 to 3 and
        /// 14 have no member, so such a value prints partly as a number.
        /// </summary>
        [Flags]
        public enum LibRaw_decoder_flags : uint
        {
            LIBRAW_DECODER_HASCURVE = 1 << 4,
            LIBRAW_DECODER_SONYARW2 = 1 << 5,
            LIBRAW_DECODER_TRYRAWSPEED = 1 << 6,
            LIBRAW_DECODER_OWNALLOC = 1 << 7,
            LIBRAW_DECODER_FIXEDMAXC = 1 << 8,
            LIBRAW_DECODER_ADOBECOPYPIXEL = 1 << 9,
            LIBRAW_DECODER_LEGACY_WITH_MARGINS = 1 << 10,
            LIBRAW_DECODER_3CHANNEL = 1 << 11,
            LIBRAW_DECODER_FLATDATA = 1 << 12,
            LIBRAW_DECODER_FLAT_BG2_SWAPPED = 1 << 13,
            LIBRAW_DECODER_NOTSET = 1 << 15
        }

        /// <summary>
        /// Tells what the data of libraw_processed_image_t holds: JPEG means encoded file bytes,
        /// BITMAP means rows of pixels with colors samples of bits bits each.
        /// </summary>
        public enum LibRaw_image_formats
        {
            LIBRAW_IMAGE_JPEG = 1,
            LIBRAW_IMAGE_BITMAP = 2
        }

        /// <summary>
        /// user_qual (dcraw -q).
        /// </summary>
        public enum LibRaw_interpolation_quality
        {
            /// <summary>
            /// Passed to libraw_set_demosaic; values 5 to 10 have no member here.
            /// </summary>
            LINEAR = 0,
            VNG = 1,
            PPG = 2,
            AHD = 3,
            DCB = 4,
            DHT = 11,
            AAHD = 12
        }

        /// <summary>
        /// fbdd_noiserd.
        /// </summary>
        public enum LibRaw_FBDD_noise_reduction
        {
            /// <summary>
            /// Passed to libraw_set_fbdd_noiserd and applied during dcraw_process.
            /// </summary>
            NO_FBDD = 0,
            LIGHT_FBDD = 1,
            FULL_FBDD = 2
        }

        /// <summary>
        /// highlight (dcraw -H); 3 to 9 rebuild the highlights.
        /// </summary>
        public enum LibRaw_highlight_mode
        {
            CLIP = 0,
            UNCLIP = 1,
            BLEND = 2,
            REBUILD = 3
        }

        /// <summary>
        /// output_bps (dcraw -4).
        /// </summary>
        public enum LibRaw_output_bps
        {
            /// <summary>
            /// With BPS16 each sample of a memory image takes two bytes, so a 100 x 100 RGB bitmap
            /// needs 60000 bytes instead of 30000.
            /// </summary>
            BPS8 = 8,
            BPS16 = 16
        }

        /// <summary>
        /// output_color (dcraw -o).
        /// </summary>
        public enum LibRaw_output_color
        {
            /// <summary>
            /// Passed to libraw_set_output_color; RAW (0) skips conversion to an output space.
            /// </summary>
            RAW = 0,
            SRGB = 1,
            ADOBE = 2,
            WIDE = 3,
            PROPHOTO = 4,
            XYZ = 5,
            ACES = 6
        }

        /// <summary>
        /// output_tiff (dcraw -T).
        /// </summary>
        public enum LibRaw_output_formats
        {
            /// <summary>
            /// Chooses what libraw_dcraw_ppm_tiff_writer writes; it must be set through
            /// libraw_set_output_tif before the writer runs.
            /// </summary>
            PPM = 0,
            TIFF = 1
        }

        /// <summary>
        /// Cdecl matches the C function pointer type. LibRaw keeps only the native pointer, so the
        /// delegate object must stay referenced from managed code while it is registered, or the
        /// garbage collector can free it while the library still calls it. Returning nonzero
        /// cancels the work with LIBRAW_CANCELLED_BY_CALLBACK.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int ProgressCallback(IntPtr data, LibRaw_progress stage, int iteration, int expected);

        /// <summary>
        /// Filled by libraw_get_decoder_info into a buffer the caller provides, sized with
        /// Marshal.SizeOf of this struct, and then read with Marshal.PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct libraw_decoder_info_t
        {
            /// <summary>
            /// A pointer to a C string owned by the library, copied into a managed string when the
            /// struct is read.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string decoder_name;
            public LibRaw_decoder_flags decoder_flags;
        }

        /// <summary>
        /// Header of the block that libraw_dcraw_make_mem_image returns; the pixels or JPEG bytes
        /// continue past the end of this struct in the same allocation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct libraw_processed_image_t
        {
            public LibRaw_image_formats type;
            public ushort height;
            public ushort width;
            public ushort colors;
            public ushort bits;
            /// <summary>
            /// Payload byte count; for a bitmap it is height x width x colors x bits / 8, so 4000 x
            /// 3000 x 3 x 8 / 8 = 36000000.
            /// </summary>
            public uint data_size;
            /// <summary>
            /// Declared with one element, so PtrToStructure copies only the first byte; the full
            /// payload is read by copying data_size bytes from the block address plus
            /// Marshal.OffsetOf for data, which is 16: 4 for type, 8 for the four ushorts and 4 for
            /// data_size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] data;
        }

        /// <summary>
        /// Read from the pointer libraw_get_iparams returns; field order and fixed sizes must match
        /// the C struct exactly, or every later field is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct libraw_iparams_t
        {
            /// <summary>
            /// ByValTStr reads a fixed char array of SizeConst bytes in place and stops at the
            /// first NUL, so a 64-byte field gives at most 63 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string guard;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string make;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string model;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string software;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string normalized_make;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string normalized_model;
            public uint maker_index;
            public uint raw_count;
            public uint dng_version;
            public uint is_foveon;
            public int colors;
            public uint filters;
            /// <summary>
            /// The 6 x 6 X-Trans pattern, flattened row by row into 36 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public byte[] xtrans;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public byte[] xtrans_abs;
            /// <summary>
            /// Five chars: up to four color letters plus the terminating NUL.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string cdesc;
            public uint xmplen;
            /// <summary>
            /// Points into library memory holding xmplen bytes; copy them with Marshal.Copy before
            /// libraw_close, and never free the pointer.
            /// </summary>
            public IntPtr xmpdata;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct libraw_gps_info_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] latitude;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] longitude;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] gpstimestamp;
            public float altitude;
            public byte altref;
            public byte latref;
            public byte longref;
            public byte gpsstatus;
            public byte gpsparsed;
        }

        /// <summary>
        /// Read from the pointer libraw_get_imgother returns; ISO, shutter, aperture and focal
        /// length come back as floats.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct libraw_imgother_t
        {
            public float iso_speed;
            public float shutter;
            public float aperture;
            public float focal_len;
            /// <summary>
            /// Read as 64 bits and holding the shot time as a C time_t, which
            /// DateTimeOffset.FromUnixTimeSeconds turns into a date.
            /// </summary>
            public long timestamp;
            public uint shot_order;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public uint[] gpsdata;
            /// <summary>
            /// Embedded by value, so the size of libraw_gps_info_t shifts every field after it.
            /// </summary>
            public libraw_gps_info_t parsed_gps;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string desc;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string artist;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] analogbalance;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct libraw_makernotes_lens_t
        {
            /// <summary>
            /// ulong matches the 64-bit unsigned IDs of the C struct; the same holds for CamID and
            /// the other IDs below.
            /// </summary>
            public ulong LensID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Lens;
            public ushort LensFormat;
            public ushort LensMount;
            public ulong CamID;
            public ushort CameraFormat;
            public ushort CameraMount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string body;
            public short FocalType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string LensFeatures_pre;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string LensFeatures_suf;
            public float MinFocal;
            public float MaxFocal;
            public float MaxAp4MinFocal;
            public float MaxAp4MaxFocal;
            public float MinAp4MinFocal;
            public float MinAp4MaxFocal;
            public float MaxAp;
            public float MinAp;
            public float CurFocal;
            public float CurAp;
            public float MaxAp4CurFocal;
            public float MinAp4CurFocal;
            public float MinFocusDistance;
            public float FocusRangeIndex;
            public float LensFStops;
            public ulong TeleconverterID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Teleconverter;
            public ulong AdapterID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Adapter;
            public ulong AttachmentID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Attachment;
            public ushort FocalUnits;
            public float FocalLengthIn35mmFormat;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct libraw_nikonlens_t
        {
            public float EffectiveMaxAp;
            public byte LensIDNumber;
            public byte LensFStops;
            public byte MCUVersion;
            public byte LensType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct libraw_dnglens_t
        {
            public float MinFocal;
            public float MaxFocal;
            public float MaxAp4MinFocal;
            public float MaxAp4MaxFocal;
        }

        /// <summary>
        /// Read from libraw_get_lensinfo; it holds three nested structs by value, ending with
        /// makernotes, so its managed size covers all of them plus padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct libraw_lensinfo_t
        {
            public float MinFocal;
            public float MaxFocal;
            public float MaxAp4MinFocal;
            public float MaxAp4MaxFocal;
            public float EXIF_MaxAp;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string LensMake;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Lens;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string LensSerial;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string InternalLensSerial;
            public ushort FocalLengthIn35mmFormat;
            public libraw_nikonlens_t nikon;
            public libraw_dnglens_t dng;
            public libraw_makernotes_lens_t makernotes;
        }

        /// <summary>
        /// Returns the handle every other call takes, or IntPtr.Zero when none can be created; it
        /// is released with libraw_close exactly once.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_init(LibRaw_init_flags flags);

        /// <summary>
        /// The file name goes out as an ANSI C string, so on Windows characters outside the current
        /// code page cannot be passed this way.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern LibRaw_errors libraw_open_file(IntPtr data, string fname);

        /// <summary>
        /// Decodes the raw samples; it must follow a successful libraw_open_file, or it fails with
        /// LIBRAW_OUT_OF_ORDER_CALL.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern LibRaw_errors libraw_unpack(IntPtr data);

        /// <summary>
        /// Applies the current settings (demosaic, color, gamma, highlights and the others) to the
        /// unpacked data; later setter calls don't change its result until it runs again.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern LibRaw_errors libraw_dcraw_process(IntPtr data);

        /// <summary>
        /// Returns a libraw_processed_image_t block allocated by the library, or IntPtr.Zero with
        /// the reason in errc; the block goes back through libraw_dcraw_clear_mem, not a Marshal
        /// free call.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_dcraw_make_mem_image(IntPtr data, ref int errc);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_dcraw_clear_mem(IntPtr image);

        /// <summary>
        /// Writes the processed image to a file, as PPM or TIFF according to libraw_set_output_tif.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern LibRaw_errors libraw_dcraw_ppm_tiff_writer(IntPtr data, string filename);

        /// <summary>
        /// Frees the handle and everything it owns, including the memory behind pointers from
        /// libraw_get_iparams, libraw_get_lensinfo and libraw_get_imgother, so those must be read
        /// first.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_close(IntPtr data);

        /// <summary>
        /// Returns a pointer to a static string: read it with Marshal.PtrToStringAnsi and never
        /// free it. The same holds for libraw_strprogress and libraw_version.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_strerror(LibRaw_errors errorcode);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_strprogress(LibRaw_progress progress);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_version();

        /// <summary>
        /// Version packed as (major &lt;&lt; 16) | (minor &lt;&lt; 8) | patch, so 0.20.0 reads
        /// 5120.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_versionNumber();

        /// <summary>
        /// A bit mask of the library's build options.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint libraw_capabilities();

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_cameraCount();

        /// <summary>
        /// Pointer to an array of libraw_cameraCount C string pointers; entry i is at
        /// Marshal.ReadIntPtr(list, i * IntPtr.Size).
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_cameraList();

        /// <summary>
        /// Registers cb, with callback_data passed back as its first argument; see ProgressCallback
        /// about keeping the delegate alive.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_progress_handler(IntPtr data, ProgressCallback cb, IntPtr callback_data);

        /// <summary>
        /// decoder_info must point to caller memory large enough for libraw_decoder_info_t.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern LibRaw_errors libraw_get_decoder_info(IntPtr data, IntPtr decoder_info);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_demosaic(IntPtr data, LibRaw_interpolation_quality value);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_output_color(IntPtr data, LibRaw_output_color value);

        /// <summary>
        /// index selects one of the four white-balance multipliers, 0 to 3.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_user_mul(IntPtr data, int index, float val);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_output_bps(IntPtr data, LibRaw_output_bps value);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_gamma(IntPtr data, int index, float value);

        /// <summary>
        /// The int acts as a switch: nonzero turns automatic brightening off.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_no_auto_bright(IntPtr data, int value);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_bright(IntPtr data, float value);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_highlight(IntPtr data, LibRaw_highlight_mode value);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_fbdd_noiserd(IntPtr data, LibRaw_FBDD_noise_reduction value);

        /// <summary>
        /// Only the writer reads this setting; memory images are unaffected.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libraw_set_output_tif(IntPtr data, LibRaw_output_formats value);

        /// <summary>
        /// Raw dimensions include any sensor margins; libraw_get_iheight and libraw_get_iwidth give
        /// the size the processing works on, which can be smaller.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_get_raw_height(IntPtr data);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_get_raw_width(IntPtr data);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_get_iheight(IntPtr data);

        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libraw_get_iwidth(IntPtr data);

        /// <summary>
        /// Returns a pointer into the handle's own data: read it with Marshal.PtrToStructure into
        /// libraw_iparams_t, never free it, and don't use it after libraw_close.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_get_iparams(IntPtr data);

        /// <summary>
        /// Same ownership as libraw_get_iparams; the target type is libraw_lensinfo_t.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_get_lensinfo(IntPtr data);

        /// <summary>
        /// Same ownership as libraw_get_iparams; the target type is libraw_imgother_t.
        /// </summary>
        [DllImport(LibRaw, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libraw_get_imgother(IntPtr data);

        /// <summary>
        /// The C library's message for an error number.
        /// </summary>
        [DllImport("libc", EntryPoint = "strerror", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr strerror(int errnum);
    }
}
