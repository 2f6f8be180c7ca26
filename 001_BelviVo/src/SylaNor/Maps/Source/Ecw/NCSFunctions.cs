/*
 * Declares P/Invoke entry points into the native ECW library libNCSEcw.dylib, most of which return
 * NCSError codes. It also adds helpers that format the library version and turn a nonzero NCSError
 * into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace SylaNor.Maps.Source.Ecw
{
	internal static class NCSFunctions
	{
		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSInit")]
		public static extern void NCSInit();

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSShutdown")]
		public static extern void NCSShutdown();

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSGetLibVersion")]
		public static extern void NCSGetLibVersion(out int major, out int minor);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSOpenFileView", CharSet = CharSet.Auto)]
		public static extern NCSError NCSOpenFileView(string fileName, out IntPtr view, IntPtr refreshCallback);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSCloseFileViewEx")]
		public static extern NCSError NCSCloseFileViewEx(IntPtr view, bool freeCachedFile);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSGetViewFileInfo")]
		public static extern NCSError NCSGetViewFileInfo(IntPtr view, out IntPtr fileInfo);

		/// <summary>
		/// bandList is marshalled both in and out. The region is given by its top-left and
		/// bottom-right corner coordinates, plus an output size of sizeX by sizeY.
		/// </summary>
		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSSetFileView")]
		public static extern NCSError NCSSetFileView(IntPtr view, uint bandCount, [In] [Out] uint[] bandList, uint topLeftX, uint topLeftY, uint bottomRightX, uint bottomRightY, uint sizeX, uint sizeY);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSReadViewLineBGR")]
		public static extern NCSError NCSReadViewLineBGR(IntPtr view, IntPtr line);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSReadViewLineBGRA")]
		public static extern NCSError NCSReadViewLineBGRA(IntPtr view, IntPtr line);

		[DllImport("libNCSEcw.dylib", EntryPoint = "NCSGetEPSGCode", CharSet = CharSet.Auto)]
		public static extern NCSError NCSGetEPSGCode(string projection, string datum, out int epsgCode);

		/// <summary>
		/// Joins the two integers the library reports with a dot, so major 3 and minor 0 give
		/// "3.0".
		/// </summary>
		public static string GetLibVersion()
		{
			NCSGetLibVersion(out var major, out var minor);
			return string.Format("{0}.{1}", major, minor);
		}

		/// <summary>
		/// Extension to call on a native result. Zero means success. Any other value throws an
		/// ExternalException whose text names the enum member and the caller's context, and whose
		/// ErrorCode is the numeric code.
		/// </summary>
		public static void ThrowOnError(this NCSError error, string context)
		{
			if (error != 0)
			{
				throw new ExternalException(string.Format("NCSError.{0} in ({1})", error, context), (int)error);
			}
		}
	}
}
