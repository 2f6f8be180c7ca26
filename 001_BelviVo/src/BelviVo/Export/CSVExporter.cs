/*
 * Builds a semicolon-separated text of the marks given at construction and either saves it to the
 * export file or prints it. GetOptionControl creates two flag pickers and a read-only preview.
 * Each picker change reruns CreateText, which rebuilds the text from the current flags, stores the
 * flags back into the shared export parameter and settings, and keeps the result in _output.
 * Export only consumes _output, so the option control must be created before Export runs. Routes,
 * waypoints and tracks each get their own header and row layout.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Db;
using LanraVia.Export;
using System.Collections.Generic;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using BelviVo.UI.Controls;
namespace BelviVo.Export
{
    public class CSVExporter:IDbExportDestination
    {
        MarksExportParameter _parameter;
        ReportProgressDelegate _progress;
        /// <summary>
        /// Marks fixed at construction; the preview and _output are always built from this set,
        /// while the selection passed to Export is only used to name the print job.
        /// </summary>
        Selection _selection;
        /// <summary>
        /// Text produced by CreateText and consumed by Export; it stays null until CreateText has
        /// completed once.
        /// </summary>
        string _output;
        TextArea _txtPreview;
        int _pages;
        FlagsPicker<MarkExportFlags> _headerPicker;
        FlagsPicker<MarkExportFlags> _pointsPicker;
        public CSVExporter(MarksExportParameter p,ReportProgressDelegate d,Selection s)
        {
            _parameter = p;
            _selection = s;
        }
        public FileDialogPurpose FileDialogPurpose =>FileDialogPurpose.ExportCsv;
        public async Task Export(Selection selection, object moreparameter)
        {
            // A null extra parameter saves to _parameter.File in the system default encoding,
            // PrintSettings prints, and any other object does nothing.
            if(moreparameter==null)
            {
                File.WriteAllText(_parameter.File, _output, Encoding.Default);
            }
            else if(moreparameter is PrintSettings)
            {
                var printsettings = moreparameter as PrintSettings;
                var font = new Font("Courier", 10);
                 // Each output line becomes one printed line; no wrapping is applied.
                 var lines = _output.Split('\n');
               
                // Vertical pitch of one printed line: the font's line height times 1.33333, then
                // times 1.1.
                var fontheight = font.LineHeight * 1.33333 * 1.1;
                double heigthpagemm = printsettings.MorePrintSettings.PrintableAreaHeight;
                // Converts the printable height from millimetres to units of 96 per inch (25.4 mm
                // per inch); for example, 270 mm gives about 1020.5.
                var heigthpage = heigthpagemm * 96 / 25.4;

                // Continuing the example, a line height of 12 gives a pitch of about 17.6, and
                // 1020.5 / 17.6 is about 57.98, which truncates to 57 lines per page.
                var linesperpage = (int)(heigthpage / fontheight);
                double left = fontheight *3;
                // The page count is integer division plus one, so 100 lines at 57 per page gives
                // 100 / 57 + 1 = 2 pages.
                var doc = new PrintDocument() { PrintSettings = printsettings, Name = ((object)selection).ToString(), PageCount = lines.Length / linesperpage+1 };
                doc.PrintPage +=(s,e)=>
                   {
                       for (int i = 0; i < linesperpage; i++)
                       {
                           int line = e.CurrentPage * linesperpage + i;
                           if (line >= lines.Length) break;
                           // Lines are placed down from the top at multiples of the pitch, with a
                           // left margin of three pitches.
                           e.Graphics.DrawText(font, Colors.Black, new PointF((float)left, (float)(i * fontheight)), lines[line]);
                       }
                   };
                doc.Print();
            }
        }
        public Control GetOptionControl()
        {
             // The header picker offers only the per-mark header lines; its starting value comes
             // from the stored parameter.
             _headerPicker = new FlagsPicker<MarkExportFlags>(AppResources.TextHeader, 0, 0) { Values = new List<MarkExportFlags>() { MarkExportFlags.Name, MarkExportFlags.Profile, MarkExportFlags.Summary } };
            _headerPicker.Value = _parameter.MarkFlags;
            // Any flag change rebuilds the preview and _output at once, so the saved or printed
            // text always matches what the preview shows.
            _headerPicker.OnNewValue += (d) => { CreateText(); };
            _pointsPicker = new FlagsPicker<MarkExportFlags>(AppResources.TextColumns, 0, 0) { Values = new List<MarkExportFlags>() { MarkExportFlags.Pos, MarkExportFlags.PointName, MarkExportFlags.Symbol, MarkExportFlags.TotalDist, MarkExportFlags.PartDist, MarkExportFlags.Time, MarkExportFlags.Info, MarkExportFlags.Coordinate, MarkExportFlags.Values } };
            _pointsPicker.Value = _parameter.MarkpointFlags;
            _pointsPicker.OnNewValue += (d) => { CreateText(); };
            _txtPreview = new TextArea() { ReadOnly = true, Height = 250 };
            // The initial build fills _output so that Export has text even if the user never
            // changes a flag.
            CreateText();
            ExpanderEx ee = new ExpanderEx("csvoptions", false, true) { Header = AppResources.TextColumns + " " + AppResources.AppBarOptionsText, Content = StandardLayouts.StdLayoutVLRStd(_headerPicker, _pointsPicker) };
            return StandardLayouts.StdLayoutVLRStd(ee, new StackLayoutItem(_txtPreview, HorizontalAlignment.Stretch, true), VerticalAlignment.Stretch);
        }
        void CreateText()
        {
            // Any exception while building is swallowed, so the preview and _output keep their
            // previous text.
            try
            {
                StringBuilder sb = new StringBuilder();
                string separator = ";";
             
                bool didWaypointHeader = false;
                // Header options are hidden when the selection holds only waypoints, because the
                // waypoint branch never reads the header flags.
                _headerPicker.Visible = !_selection.IsWaypoints;
                var flags = _headerPicker.Value;
                // Picker values are written back into the shared parameter here and saved to the
                // app settings at the end, so the choices carry over to the next export.
                _parameter.MarkFlags = flags;
                var ppv = _pointsPicker.Value;
                _parameter.MarkpointFlags = ppv;

                // The Values flag switches every numeric column between plain numbers with
                // unit-named headers and the display strings from Units.
                bool v = ppv.HasFlag(MarkExportFlags.Values);

                foreach (IMarkEx m in _selection)
                {
                    // Each route or track measures its segment distances from its own first point.
                    double lasttd = 0;
                    if (m is RouteEx)
                    {
                        RouteEx r = m as RouteEx;
                        // Each selected header item goes on its own line above the route's column
                        // header row.
                        if (flags.HasFlag(MarkExportFlags.Name))
                            sb.AppendLine(r.Mark.Name);
                        if (flags.HasFlag(MarkExportFlags.Profile))
                            sb.AppendLine(r.Profile.ToString());
                        if (flags.HasFlag(MarkExportFlags.Summary))
                            sb.AppendLine(r.Mark.Summary);
                        if (flags.HasFlag(MarkExportFlags.Info))
                            sb.AppendLine(r.Mark.Info);

                        string head = "";
                        if (ppv.HasFlag(MarkExportFlags.Pos))
                            HelperX.AddToString(ref head, separator, "Pos");
                        if (ppv.HasFlag(MarkExportFlags.PointName))
                            HelperX.AddToString(ref head, separator, "Name");
                        if (ppv.HasFlag(MarkExportFlags.Symbol))
                            HelperX.AddToString(ref head, separator, "Symbol");
                        if (ppv.HasFlag(MarkExportFlags.TotalDist))
                            HelperX.AddToString(ref head, separator, v ? "Distance_m" : "Distance");
                        if (ppv.HasFlag(MarkExportFlags.PartDist))
                            HelperX.AddToString(ref head, separator, v ? "Segmentdistance_m" : "Diff. Distance");
                        if (ppv.HasFlag(MarkExportFlags.Time))
                            HelperX.AddToString(ref head, separator, v ? "Time_s" : LanraVia.Localization.AppResources.ParameterTime);
                        if (ppv.HasFlag(MarkExportFlags.Coordinate))
                            HelperX.AddToString(ref head, separator, v ? "Latitude"+separator+"Longitude":AppResources.TextCoordinate);
                        if (ppv.HasFlag(MarkExportFlags.Info))
                            HelperX.AddToString(ref head, separator, AppResources.Comment);
                        sb.AppendLine(head);

                        Func<RouteWaypoint, string> f = rwp =>
                         {
                             string row = "";
                             // The segment distance is the difference from the previous point;
                             // TotalMeters of 0, 1200 and 3500 give 0, 1200 and 2300.
                             double deltad=rwp.TotalMeters - lasttd; lasttd = rwp.TotalMeters;

                             if (ppv.HasFlag(MarkExportFlags.Pos))
                                 HelperX.AddToString(ref row, separator, rwp.Pos.ToString());
                             if (ppv.HasFlag(MarkExportFlags.PointName))
                                 HelperX.AddToString(ref row, separator, rwp.Name);
                             if (ppv.HasFlag(MarkExportFlags.Symbol))
                                 HelperX.AddToString(ref row, separator, rwp.Symbol);
                             if (ppv.HasFlag(MarkExportFlags.TotalDist))
                                 HelperX.AddToString(ref row, separator, v ? rwp.TotalMeters.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDist(rwp.TotalMeters, false, false, false, false));
                             if (ppv.HasFlag(MarkExportFlags.PartDist))
                                 HelperX.AddToString(ref row, separator, v ? deltad.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDist(deltad, false, false, false, false));
                             if (ppv.HasFlag(MarkExportFlags.Time))
                                 HelperX.AddToString(ref row, separator, v ? rwp.TotalSeconds.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDuration(rwp.TotalSeconds));
                             if (ppv.HasFlag(MarkExportFlags.Coordinate))
                                 HelperX.AddToString(ref row, separator, v ? rwp.Lat.ToString(Helper.DisplayformatDouble) + separator + rwp.Lon.ToString(Helper.DisplayformatDouble) : Units.ToStringCoo(rwp.Coordinate));
                             if (ppv.HasFlag(MarkExportFlags.Info))
                                 HelperX.AddToString(ref row, separator, rwp.Info);
                             return row;
                         };

                        // One row per route point, then an empty line to separate this mark from
                        // the next.
                        foreach (var rwp in r.RWPs)
                            sb.AppendLine(f(rwp));
                        sb.AppendLine("");
                    }
                    else if (m is WaypointEx)
                    {
                        WaypointEx w = m as WaypointEx;
                        // Only one column header is written for all waypoints in the selection;
                        // each later waypoint adds just its row.
                        if (!didWaypointHeader)
                        {
                            string head = "";
                            if (ppv.HasFlag(MarkExportFlags.PointName))
                                HelperX.AddToString(ref head, separator, "Name");
                            if (ppv.HasFlag(MarkExportFlags.Symbol))
                                HelperX.AddToString(ref head, separator, "Symbol");
                            if (ppv.HasFlag(MarkExportFlags.Coordinate))
                                HelperX.AddToString(ref head, separator, v ? "Latitude" + separator + "Longitude" : AppResources.TextCoordinate);
                            if (ppv.HasFlag(MarkExportFlags.Info))
                                HelperX.AddToString(ref head, separator, AppResources.Comment);
                            sb.AppendLine(head);
                            didWaypointHeader = true;
                        }
                        Func<Waypoint, string> f = wp =>
                        {
                            string row = "";
                            if (ppv.HasFlag(MarkExportFlags.PointName))
                                HelperX.AddToString(ref row, separator, wp.Name);
                            if (ppv.HasFlag(MarkExportFlags.Symbol))
                                HelperX.AddToString(ref row, separator, wp.Symbol.IsBase64()?"Img":wp.Symbol);
                            if (ppv.HasFlag(MarkExportFlags.Coordinate))
                                HelperX.AddToString(ref row, separator,v? wp.Lat.ToString(Helper.DisplayformatDouble) + separator + wp.Lon.ToString(Helper.DisplayformatDouble):Units.ToStringCoo(wp.Coordinate));
                            if (ppv.HasFlag(MarkExportFlags.Info))
                                HelperX.AddToString(ref row, separator, wp.Info);
                            return row;
                        };
                        sb.AppendLine(f(w.Mark as Waypoint));
                    }
                    // This is a separate check rather than an else branch, so a mark that matched
                    // an earlier type is tested again here.
                    if (m is TrackEx)
                    {
                        TrackEx t = m as TrackEx;
                        if (flags.HasFlag(MarkExportFlags.Name))
                            sb.AppendLine(t.Mark.Name);
                        if (flags.HasFlag(MarkExportFlags.Summary))
                            sb.AppendLine(t.Mark.Summary);
                        if (flags.HasFlag(MarkExportFlags.Info))
                            sb.AppendLine(t.Mark.Info);

                        Func<Trackpoint, string> f = trp =>
                         {
                             string row = "";
                             // lasttd is not reset between track segments, so the first point of a
                             // later segment measures its distance from the last point of the
                             // previous segment.
                             double deltad = trp.TotalMeters - lasttd; lasttd = trp.TotalMeters;

                             if (ppv.HasFlag(MarkExportFlags.Pos))
                                 HelperX.AddToString(ref row, separator, trp.Pos.ToString());
                             if (ppv.HasFlag(MarkExportFlags.TotalDist))
                                 HelperX.AddToString(ref row, separator, v ? trp.TotalMeters.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDist(trp.TotalMeters, false, false, false, false));
                             if (ppv.HasFlag(MarkExportFlags.PartDist))
                                 HelperX.AddToString(ref row, separator, v ? deltad.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDist(deltad, false, false, false, false));
                             if (ppv.HasFlag(MarkExportFlags.Time))
                                 HelperX.AddToString(ref row, separator, v ? trp.TotalSeconds.ToString(Helper.DisplayformatSignifkant2to5) : Units.ToStringDuration(trp.TotalSeconds));
                             if (ppv.HasFlag(MarkExportFlags.Coordinate))
                                 HelperX.AddToString(ref row, separator, v ?trp.Lat.ToString(Helper.DisplayformatDouble) + separator + trp.Lon.ToString(Helper.DisplayformatDouble) :Units.ToStringCoo(trp.Coordinate));
                             if (ppv.HasFlag(MarkExportFlags.Info))
                                 HelperX.AddToString(ref row, separator, trp.Info);
                             return row;
                         };

                        foreach (var seg in t.Track)
                        {
                            // Each segment is preceded by a line holding a single space.
                            sb.AppendLine(" ");
                            foreach (var trp2 in seg)
                                sb.AppendLine(f(trp2 as Trackpoint));
                        }
                        sb.AppendLine("");
                    }
                }

                _txtPreview.Text = sb.ToString();
                // Saves the flags written back into _parameter so they persist beyond this dialog.
                QvxApp.Settings.MarksExportParameter = _parameter;
                _output = sb.ToString();
            }
            catch (Exception)
            {
            }
        }
    }
}
