/*
 * Declares the enums and structs used to exchange ECW raster file data with native code: cell
 * units and types, result codes, band and file descriptions, colour spaces and metadata. Each enum
 * member carries an explicit number, so reordering members keeps their values. The structs use the
 * default sequential layout, so their field order and field types decide the memory layout when
 * they are marshalled. String fields marked LPStr travel as pointers to null-terminated ANSI
 * strings.
 */
using System;
using System.Runtime.InteropServices;

namespace SylaNor.Maps.Source.Ecw
{
	/// <summary>
	/// Unit of the cell size held in NCSFileInfo.eCellSizeUnits; 0 marks an invalid unit and 4 an
	/// unknown one, so only 1 to 3 name a real unit.
	/// </summary>
	public enum NCSCellSizeUnitType
	{
		ECW_CELL_UNITS_INVALID = 0,
		ECW_CELL_UNITS_METERS = 1,
		ECW_CELL_UNITS_DEGREES = 2,
		ECW_CELL_UNITS_FEET = 3,
		ECW_CELL_UNITS_UNKNOWN = 4,
	}

	/// <summary>
	/// Sample type of one cell, from 8-bit unsigned to double. NCSCT_NUMVALUES is 10, which equals
	/// the number of members before it (0 to 9).
	/// </summary>
	public enum NCSCellType
	{
		NCSCT_UINT8 = 0,
		NCSCT_UINT16 = 1,
		NCSCT_UINT32 = 2,
		NCSCT_UINT64 = 3,
		NCSCT_INT8 = 4,
		NCSCT_INT16 = 5,
		NCSCT_INT32 = 6,
		NCSCT_INT64 = 7,
		NCSCT_float = 8,
		NCSCT_double = 9,
		NCSCT_NUMVALUES = 10,
	}

	/// <summary>
	/// NCS_SUCCESS is 0 and the other codes run without gaps from 1 to 110, so a comparison against
	/// 0 separates success from every other code. Unlike the public types beside it, this enum is
	/// internal and stays within the assembly.
	/// </summary>
	internal enum NCSError
	{
		NCS_SUCCESS = 0,
		NCS_QUEUE_NODE_CREATE_FAILED = 1,
		NCS_FILE_OPEN_FAILED = 2,
		NCS_FILE_LIMIT_REACHED = 3,
		NCS_FILE_SIZE_LIMIT_REACHED = 4,
		NCS_FILE_NO_MEMORY = 5,
		NCS_CLIENT_LIMIT_REACHED = 6,
		NCS_DUPLICATE_OPEN = 7,
		NCS_PACKET_REQUEST_NYI = 8,
		NCS_PACKET_TYPE_ILLEGAL = 9,
		NCS_DESTROY_CLIENT_DANGLING_REQUESTS = 10,
		NCS_UNKNOWN_CLIENT_UID = 11,
		NCS_COULDNT_CREATE_CLIENT = 12,
		NCS_NET_COULDNT_RESOLVE_HOST = 13,
		NCS_NET_COULDNT_CONNECT = 14,
		NCS_NET_RECV_TIMEOUT = 15,
		NCS_NET_HEADER_SEND_FAILURE = 16,
		NCS_NET_HEADER_RECV_FAILURE = 17,
		NCS_NET_PACKET_SEND_FAILURE = 18,
		NCS_NET_PACKET_RECV_FAILURE = 19,
		NCS_NET_401_UNAUTHORISED = 20,
		NCS_NET_403_FORBIDDEN = 21,
		NCS_NET_404_NOT_FOUND = 22,
		NCS_NET_407_PROXYAUTH = 23,
		NCS_NET_UNEXPECTED_RESPONSE = 24,
		NCS_NET_BAD_RESPONSE = 25,
		NCS_NET_ALREADY_CONNECTED = 26,
		NCS_INVALID_CONNECTION = 27,
		NCS_WINSOCK_FAILURE = 28,
		NCS_SYMBOL_ERROR = 29,
		NCS_OPEN_DB_ERROR = 30,
		NCS_DB_QUERY_FAILED = 31,
		NCS_DB_SQL_ERROR = 32,
		NCS_GET_LAYER_FAILED = 33,
		NCS_DB_NOT_OPEN = 34,
		NCS_QT_TYPE_UNSUPPORTED = 35,
		NCS_PREF_INVALID_USER_KEY = 36,
		NCS_PREF_INVALID_MACHINE_KEY = 37,
		NCS_REGKEY_OPENEX_FAILED = 38,
		NCS_REGQUERY_VALUE_FAILED = 39,
		NCS_INVALID_REG_TYPE = 40,
		NCS_INVALID_ARGUMENTS = 41,
		NCS_ECW_ERROR = 42,
		NCS_SERVER_ERROR = 43,
		NCS_UNKNOWN_ERROR = 44,
		NCS_EXTENT_ERROR = 45,
		NCS_COULDNT_ALLOC_MEMORY = 46,
		NCS_INVALID_PARAMETER = 47,
		NCS_FILEIO_ERROR = 48,
		NCS_COULDNT_OPEN_COMPRESSION = 49,
		NCS_COULDNT_PERFORM_COMPRESSION = 50,
		NCS_GENERATED_TOO_MANY_OUTPUT_LINES = 51,
		NCS_USER_CANCELLED_COMPRESSION = 52,
		NCS_COULDNT_READ_INPUT_LINE = 53,
		NCS_INPUT_SIZE_EXCEEDED = 54,
		NCS_REGION_OUTSIDE_FILE = 55,
		NCS_NO_SUPERSAMPLE = 56,
		NCS_ZERO_SIZE = 57,
		NCS_TOO_MANY_BANDS = 58,
		NCS_INVALID_BAND_NR = 59,
		NCS_INPUT_SIZE_TOO_SMALL = 60,
		NCS_INCOMPATIBLE_PROTOCOL_VERSION = 61,
		NCS_WININET_FAILURE = 62,
		NCS_COULDNT_LOAD_WININET = 63,
		NCS_FILE_INVALID_SETVIEW = 64,
		NCS_FILE_NOT_OPEN = 65,
		NCS_JNI_REFRESH_NOT_IMPLEMENTED = 66,
		NCS_INCOMPATIBLE_COORDINATE_SYSTEMS = 67,
		NCS_INCOMPATIBLE_COORDINATE_DATUM = 68,
		NCS_INCOMPATIBLE_COORDINATE_PROJECTION = 69,
		NCS_INCOMPATIBLE_COORDINATE_UNITS = 70,
		NCS_COORDINATE_CANNOT_BE_TRANSFORMED = 71,
		NCS_GDT_ERROR = 72,
		NCS_NET_PACKET_RECV_ZERO_LENGTH = 73,
		NCS_UNSUPPORTEDLANGUAGE = 74,
		NCS_CONNECTION_LOST = 75,
		NCS_COORD_CONVERT_ERROR = 76,
		NCS_METABASE_OPEN_FAILED = 77,
		NCS_METABASE_GET_FAILED = 78,
		NCS_NET_HEADER_SEND_TIMEOUT = 79,
		NCS_JNI_ERROR = 80,
		NCS_DB_INVALID_NAME = 81,
		NCS_SYMBOL_COULDNT_RESOLVE_HOST = 82,
		NCS_INVALID_ERROR_ENUM = 83,
		NCS_FILE_EOF = 84,
		NCS_FILE_NOT_FOUND = 85,
		NCS_FILE_INVALID = 86,
		NCS_FILE_SEEK_ERROR = 87,
		NCS_FILE_NO_PERMISSIONS = 88,
		NCS_FILE_OPEN_ERROR = 89,
		NCS_FILE_CLOSE_ERROR = 90,
		NCS_FILE_IO_ERROR = 91,
		NCS_SET_EXTENTS_ERROR = 92,
		NCS_FILE_PROJECTION_MISMATCH = 93,
		NCS_GDT_UNKNOWN_PROJECTION = 94,
		NCS_GDT_UNKNOWN_DATUM = 95,
		NCS_GDT_USER_SERVER_FAILED = 96,
		NCS_GDT_REMOTE_PATH_DISABLED = 97,
		NCS_GDT_BAD_TRANSFORM_MODE = 98,
		NCS_GDT_TRANSFORM_OUT_OF_BOUNDS = 99,
		NCS_LAYER_DUPLICATE_LAYER_NAME = 100,
		NCS_LAYER_INVALID_PARAMETER = 101,
		NCS_PIPE_CREATE_FAILED = 102,
		NCS_FILE_MKDIR_EXISTS = 103,
		NCS_FILE_MKDIR_PATH_NOT_FOUND = 104,
		NCS_ECW_READ_CANCELLED = 105,
		NCS_JP2_GEODATA_READ_ERROR = 106,
		NCS_JP2_GEODATA_WRITE_ERROR = 107,
		NCS_JP2_GEODATA_NOT_GEOREFERENCED = 108,
		NCS_PROGRESSIVE_VIEW_TOO_LARGE = 109,
		/// <summary>
		/// Highest number in the list; any value above 110 matches no member.
		/// </summary>
		NCS_MAX_ERROR_NUMBER = 110,
	}

	/// <summary>
	/// Describes one band: its bit depth, a signedness byte and a text description.
	/// </summary>
	public struct NCSFileBandInfo
	{
		public byte nBits;
		/// <summary>
		/// Kept as a byte, not bool; a bool field would marshal as a 4-byte value by default and
		/// change the layout.
		/// </summary>
		public byte bSigned;
		[MarshalAs(UnmanagedType.LPStr)]
		public string szDesc;
	}

	/// <summary>
	/// Colour model of the image; 0 means none.
	/// </summary>
	public enum NCSFileColorSpace
	{
		NCSCS_NONE = 0,
		NCSCS_GREYSCALE = 1,
		NCSCS_YUV = 2,
		NCSCS_MULTIBAND = 3,
		NCSCS_sRGB = 4,
		NCSCS_YCbCr = 5,
	}

	/// <summary>
	/// Describes a whole file: size, bands, compression rate, cell geometry, datum, projection,
	/// rotation, colour space and cell type. The field order has to stay as declared, since it is
	/// the marshalled layout.
	/// </summary>
	public struct NCSFileInfo
	{
		public uint nSizeX;
		public uint nSizeY;
		/// <summary>
		/// ushort, like nCompressionRate, so both take 16 bits in the marshalled layout.
		/// </summary>
		public ushort nBands;
		public ushort nCompressionRate;
		public NCSCellSizeUnitType eCellSizeUnits;
		public double fCellIncrementX;
		public double fCellIncrementY;
		public double fOriginX;
		public double fOriginY;
		[MarshalAs(UnmanagedType.LPStr)]
		public string szDatum;
		[MarshalAs(UnmanagedType.LPStr)]
		public string szProjection;
		public double fCWRotationDegrees;
		public NCSFileColorSpace eColorSpace;
		public NCSCellType eCellType;
		/// <summary>
		/// A raw IntPtr, so the band descriptions are not copied with the struct; they have to be
		/// read from this address separately, for example with Marshal.PtrToStructure.
		/// </summary>
		public IntPtr pBands;
		public byte nFormatVersion;
	}

	/// <summary>
	/// Text-only metadata; each field is an ANSI string pointer, and a null native pointer comes
	/// through as a null string.
	/// </summary>
	public struct NCSFileMetaData
	{
		[MarshalAs(UnmanagedType.LPStr)]
		public string sClassification;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sAcquisitionDate;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sAcquisitionSensorName;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sCompressionSoftware;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sAuthor;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sCopyright;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sCompany;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sEmail;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sAddress;
		[MarshalAs(UnmanagedType.LPStr)]
		public string sTelephone;
	}
}
