/*
 * Maps the requested export format to a matching exporter behind IDbExportDestination. The short
 * overload builds a parameter that holds only the format, takes its progress callback from a new
 * ReportProgressControl, and then defers to the full overload.
 */
using LanraVia;
using LanraVia.Export;

namespace BelviVo.Export
{
	public class DbExportWorker
	{
		public static IDbExportDestination Create(MarksExportFormat format)
		{
			var para = new MarksExportParameter();
			para.Format = format;

			var progress = new UI.ReportProgressControl(false, false, false);

			return Create(para, progress.ReportProgress);
		}

		/// <summary>
		/// A format that no branch matches falls through to null, so callers must check the result.
		/// The optional selection is handed on only to the CSV exporter.
		/// </summary>
		public static IDbExportDestination Create(MarksExportParameter para, ReportProgressDelegate progress, LanraVia.Db.Selection selection = null)
        {
        	if ( para.Format == MarksExportFormat.GPX)
        	{
        		return new GpxExporter(para, progress);
          }
        	if ( para.Format == MarksExportFormat.GPX_Garmin)
        	{
        		return new GarminGpxExporter(para, progress);
          }
            if ( para.Format == MarksExportFormat.GPX_TomTom)
            {
                return new TomTomGpxEporter(para, progress);
            }
            if (para.Format == MarksExportFormat.ITN_TomTom)
            {
                return new TomTomItnExporter(para, progress);
            }
            else if (para.Format == MarksExportFormat.KMZ || para.Format == MarksExportFormat.KML)
        	{
            		return new KMLExporter(para, progress);
        	}
        	else if (para.Format == MarksExportFormat.CSV)
        	{
        		return new CSVExporter(para, progress, selection);
        	}
          else if (para.Format == MarksExportFormat.QMP)
          {
            return new QmpExporter(para, progress);
          }
          else if (para.Format == MarksExportFormat.CYTERIX)
          {
            return new CyterixExporter(para, progress);
          }

                return null;
        }
	}

}
