/*
 * Writes a selection to the export file as GPX through GpxManager and offers no options.
 * File.Create overwrites any existing file, and the stream is closed when the export returns.
 */
using System;
using System.Threading.Tasks;
using LanraVia.Export;
using LanraVia;
using System.IO;
using BelviVo.UI.Xplorer.Dialogs;
using LanraVia.Xml;
using LanraVia.Localization;
using LanraVia.Db;
using Eto.Forms;

namespace BelviVo.Export
{
    public class GpxExporter : IDbExportDestination
    {
        MarksExportParameter _parameter;
        ReportProgressDelegate _progress;
        public GpxExporter(MarksExportParameter p, ReportProgressDelegate d)
        {
            _parameter = p;
            _progress = d;
        }
        public async Task Export(Selection selection, object moreparameter)
        {
            using (FileStream fs = File.Create(_parameter.File))
            {
                var man = new GpxManager();
                // The extra parameter is passed on as a string-mapping function; any other type
                // becomes null through the as cast.
                man.Export(fs, selection, QvxApp.NameVersion, true, moreparameter as Func<string,string>);
            }
        }

        public Control GetOptionControl()
        {
            return new Label();
        }

   
        public FileDialogPurpose FileDialogPurpose => FileDialogPurpose.ExportGpx;
    }
}
