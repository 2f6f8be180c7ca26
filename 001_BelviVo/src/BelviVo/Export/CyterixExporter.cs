/*
 * Writes the selected marks into a newly created SQLite-backed vector map at the export file path.
 * Any existing file at that path is deleted first, the map is created with metadata taken from the
 * file name and the info box, and each mark is added at the chosen minimum zoom level. The map is
 * then finalized with progress reporting and disposed.
 */
using System;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using System.IO;
using SQLite;
using LanraVia.Cyterix;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using Eto.Forms;
using LanraVia.Localization;
using Eto.Drawing;
using LanraVia.Export;
namespace BelviVo.Export
{
    public class CyterixExporter:IDbExportDestination
    {
        MarksExportParameter _parameter;
        ReportProgressDelegate _progress;
        /// <summary>
        /// Static, so every instance shares the chosen level and keeps it for the life of the
        /// process; it starts at 5.
        /// </summary>
        static int _minLevel = 5;
        string _info;
        public CyterixExporter(MarksExportParameter p,ReportProgressDelegate d)
        {
            _parameter = p;
            _progress = d;
        }
        public async Task Export(Selection selection, object moreparameter)
        {
            string name = Path.GetFileNameWithoutExtension(_parameter.File);
            // The map name is the file name without its extension; the info is null unless the
            // user typed into the info box.
            MapItem mapitem=new MapItem() { Name=name,Info=_info, Source = "QV", Flags=1, Crypted_1=false, Datetime=DateTime.UtcNow, Layer =99};
            mapitem.Url = mapitem.Name + ".cyterix";
            // Deleting the old file ensures the SQLite connection opens a fresh, empty database.
            if (File.Exists(_parameter.File))
                File.Delete(_parameter.File);
            var sqlconn = new SQLiteConnectionEx(_parameter.File);
            VectorMap cyterix = new VectorMap(sqlconn);
            cyterix.CreateNewWithMarkex(mapitem,true);

            foreach(IMarkEx m in selection)
            {
                if (m is WaypointEx)
                {
                    var mm = m.Mark as IMarkStyle;
                    // Waypoints are stored together with their style symbol rendered as PNG bytes;
                    // all other marks go through AddMarkex.
                    var image=QvxApp.StyleFactory.GetBitmap(mm, 0,"png").ToByteArray(ImageFormat.Png);
                    cyterix.AddWaypoint(m.Mark as Waypoint, image, _minLevel);
                }
                else
                    cyterix.AddMarkex(m, _minLevel);
            }
            // Finalizing must come before Dispose, which closes the map and its connection.
            cyterix.FinalizeNewMapWithMarkex(_progress,true);
            cyterix.Dispose();
        }

        public Control GetOptionControl()
        {
            int h = 80;
            // The stepper allows zoom levels 0 to 18 in steps of 1 and writes straight into the
            // shared static level.
            var minlevelpicker = new LabelNumericStepper(AppResources.TextMinZoomlevel, _minLevel, 0, 18, 1, h, 0);
            minlevelpicker.OnNewValue += (v) => { _minLevel = (int)minlevelpicker.Value; };
            var info = new LabelTextbox(AppResources.TextMapInfo, "", h);
            info.OnNewValue += tb => { _info = info.Text; };
            StackLayout sl = StandardLayouts.StdLayoutVLRStd(minlevelpicker, StandardLayouts.StdLayoutV(info));
            sl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            var groupBox = new GroupBox() { Text = AppResources.TextVectorMap + " " + AppResources.AppBarOptionsText, Content=sl};
            return groupBox;
        }

        public FileDialogPurpose FileDialogPurpose => FileDialogPurpose.ExportMapCyterix;
    }
}
