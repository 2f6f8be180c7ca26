/*
 * Writes the selection through KmlManager to the file named in the parameter and tags it with
 * QvxApp.NameVersion. It offers no options, and the one class serves both the KML and KMZ formats.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Xml;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BelviVo.Export
{
	public class KMLExporter : IDbExportDestination
	{

		MarksExportParameter _parameter;
		ReportProgressDelegate _progress;

		public KMLExporter(MarksExportParameter para, ReportProgressDelegate progress)
		{

			_parameter = para;
			_progress = progress;
		}

		public async Task Export(Selection selection, object moreparameter)
		{

			try
			{
				var mgr = new KmlManager();
				// The selection must be a List<IMarkEx> at runtime, otherwise this cast throws.
				mgr.Export(_parameter.File, ((System.Collections.Generic.List<IMarkEx>)selection), QvxApp.NameVersion);


			}
			catch (Exception)
			{
				throw;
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
				// Any format other than KML gets the KMZ dialog purpose.
				if (_parameter.Format == MarksExportFormat.KML)
				{
					return FileDialogPurpose.ExportKml;
				}

				return FileDialogPurpose.ExportKmz;
			}
		}
	}


}
