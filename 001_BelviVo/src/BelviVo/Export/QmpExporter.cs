/*
 * Hands the selection and the parameter's target file to PackageManager.Export. The format has no
 * options, so the option panel is an empty label.
 */
using Eto.Drawing;
using Eto.Forms;
using StandardLayouts = BelviVo.UI.StandardLayouts;
using LanraVia;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Gps;
using LanraVia.Localization;
using LanraVia.Xml;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System.Threading.Tasks;
using LanraVia.Packages;

namespace BelviVo.Export
{
	public class QmpExporter : IDbExportDestination
	{
		MarksExportParameter _parameter;
		ReportProgressDelegate _progress;

		public QmpExporter(MarksExportParameter para, ReportProgressDelegate progress)
		{
			_parameter = para;
			_progress = progress;
		}

		public async Task Export(Selection selection, object moreparameter)
		{

			// The export runs synchronously, so the returned task has already finished when the
			// call comes back.
			PackageManager.Export(selection, _parameter.File);
		}

		public Control GetOptionControl()
		{
			return new Label();
		}
		public FileDialogPurpose FileDialogPurpose => FileDialogPurpose.ExportQmp;

	}
}
