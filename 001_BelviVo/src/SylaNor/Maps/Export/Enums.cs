using Eto.Forms;
using SylaNor.Maps.World.Draw;

namespace SylaNor.Maps.Export
{
	/// <summary>
	/// What to export
	/// </summary>
	public enum ExportWhat
	{
		/// <summary>
		/// Source area of a map export.
		/// </summary>
		Screenshot,
		CurrentMapDetail,
		CurrentSelection,
		SelectWithRectangle,
		MainmapExtents
	}

	/// <summary>
	/// Status during map export
	/// </summary>
	public enum ExportStatus
	{
		/// <summary>
		/// Error, Success and Cancelled end an export.
		/// </summary>
		Preparing,
		BeginExporting,
		Error,
		Success,
		Cancelled,
	}

	/// <summary>
	/// Output format of a map export
	/// </summary>
	public enum MapExportFormat
	{
		/// <summary>
		/// Values are explicit; Printer stands apart at 10, leaving 4 to 9 unused.
		/// </summary>
		Raster_Png_32 = 0,
		Raster_Jpg = 1,
		Raster_Cyterix = 2,
		Raster_Qmz = 3,
		Printer = 10,
	}

	/// <summary>
	/// Image format inside a QMZ file
	/// </summary>
	public enum QmzImageFormat
	{
		/// <summary>
		/// Jpg is the default value 0.
		/// </summary>
		Jpg,
		Png,
	}
}
