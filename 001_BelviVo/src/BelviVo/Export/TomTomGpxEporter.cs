/*
 * Exports routes as GPX for TomTom devices. Export accepts only route selections that need no
 * recalculation, converts them to a track, and hands that track to GpxExporter, which writes the
 * same export file. The option checkbox controls whether the point count is capped.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Export;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System;
using System.Threading.Tasks;
namespace BelviVo.Export
{
    public class TomTomGpxEporter : IDbExportDestination
    {
        MarksExportParameter _parameter;
        ReportProgressDelegate _progress;
        int _max = 2000;
        CheckBox _chkReducePoints;
        public TomTomGpxEporter(MarksExportParameter p, ReportProgressDelegate d)
        {
            _parameter = p;
            _progress = d;
        }
        public async Task Export(Selection selection, object moreparameter)
        {
            // Non-route selections and routes still marked for recalculation stop the export with
            // a localized exception; the latter names the offending mark.
            if (!selection.IsRoutes)
                throw new Exception(LanraVia.Localization.AppResources.TextTomtomRoutesOnly);
            foreach (IMarkEx m in selection)
                if (m.NeedRecalc)
                    throw new Exception(LanraVia.Localization.AppResources.TextExportRecalcError + m.Mark.Name);

            // With reduction enabled the track is capped at 2000 points; otherwise int.MaxValue
            // leaves it effectively uncapped.
            int max = _parameter.TomTomReducePoints ? _max : int.MaxValue;

            var track = await TrackProzessor.ToTrack(selection, max);

            GpxExporter ge = new GpxExporter(_parameter, _progress);
            // The converted track is written through the plain GPX exporter, with a null extra
            // parameter.
            await ge.Export(track, null);
        }

        public Control GetOptionControl()
        {
            _chkReducePoints = new CheckBox() { Text = AppResources.TextMaxRoutepoints + _max.ToString(), Checked = _parameter.TomTomReducePoints};
            // The checkbox writes straight into the shared parameter that Export reads.
            _chkReducePoints.CheckedChanged +=(s,e)=> { _parameter.TomTomReducePoints = _chkReducePoints.Checked.Value; };
            var sl = StandardLayouts.StdLayoutVLRStd(6, _chkReducePoints, null);
            return new GroupBox() { Text = AppResources.Options2,Content=StandardLayouts.StdLayoutVLRStd( sl) };
        }

        public FileDialogPurpose FileDialogPurpose => FileDialogPurpose.ExportGpx;
    }
}
