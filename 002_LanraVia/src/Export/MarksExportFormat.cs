/*
 * Target formats for exporting marks, numbered by position with GPX at 0.
 */
namespace LanraVia.Export
{
	public enum MarksExportFormat
	{
		GPX,
		GPX_Garmin,
		GPX_TomTom,
		ITN_TomTom,
		KMZ,
		KML,
		CSV,
		Photo,
		QMP,
		CYTERIX,
		Printer
	}
}
