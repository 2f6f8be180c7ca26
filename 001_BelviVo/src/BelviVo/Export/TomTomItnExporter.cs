/*
 * Writes one route as ITN. Export throws for any selection whose IsSingleRoute is false, then
 * passes only MarkExFirstItem to TomTomManager.ExportItn.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Xml;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System;
using System.IO;
using System.Threading.Tasks;


namespace BelviVo.Export
{
	public class TomTomItnExporter : IDbExportDestination
	{
		MarksExportParameter _parameter;
		ReportProgressDelegate _progress;

		public TomTomItnExporter(MarksExportParameter para, ReportProgressDelegate progress)
		{
			_parameter = para;
			_progress = progress;
		}

		public async Task Export(Selection selection, object moreparameter)
		{
			if (!selection.IsSingleRoute)
				throw new Exception("only single route permited");

			// File.Create creates or overwrites the target, and the using block closes the stream
			// even if ExportItn throws.
			using (Stream subStream = File.Create(_parameter.File))
			{
				var manager = new TomTomManager();
				manager.ExportItn(subStream, selection.MarkExFirstItem);
			}

		}

		public Control GetOptionControl()
		{
			return new Label();
		}


		public FileDialogPurpose FileDialogPurpose
		{
			get
			{
				return FileDialogPurpose.ExportItn;
			}
		}
	}
}
