/*
 * Provides three toolbar buttons that move map data to and from Google Earth. Two export buttons
 * gather marks into a Selection and pass it to Export: either the cursor location as a single new
 * mark, or every loaded waypoint, map object and track point. Export writes a KML file to the temp
 * folder and asks the macOS workspace to open it with the Google Earth Pro app. The import button
 * parses a coordinate from the clipboard text and moves the map to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using QvLoc;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Xml;
using BelviVo.UI.Icons;
using Resources = QvLoc.Resources;

namespace BelviVo.UI.Map
{
    public class GoogleEarth
    {
        /// <summary>
        /// This is the map control passed to the constructor; all three handlers read from it or
        /// write to it.
        /// </summary>
        private IMapControlQvm3 _mapControl;

        public StatusButtonEx ExportCursor { get; private set; }
        public StatusButtonEx ExportMarks { get; private set; }
        public StatusButtonEx ImportView { get; private set; }

        public GoogleEarth(IMapControlQvm3 mapControl3)
        {
            this._mapControl = mapControl3;

            // All three buttons share the "Export" toolbar group and are told apart by the
            // Ctrl+Shift+G, J and H shortcuts.
            ExportCursor = new StatusButtonEx(this.ExportCursorOnClick)
            {
                ToolTip = Resources.Resources7.r0400 + "Google Earth...",
                Image = IconFactory.GetWindowIcon("Googleearth.png"),
                ToolbarGroup = "Export",
                Shortcut = Keys.Control | Keys.Shift | Keys.G
            };
            ExportMarks = new StatusButtonEx(this.ExportMarksOnClick)
            {
                ToolTip = Resources.Resources7.r1549,
                Image = IconFactory.GetWindowIcon(@"Googleearth marks.png"),
                ToolbarGroup = "Export",
                Shortcut = Keys.Control | Keys.Shift | Keys.J
            };
            ImportView = new StatusButtonEx(this.ImportViewOnClick)
            {
                ToolTip = Resources.Resources7.r0542,
                Image = IconFactory.GetWindowIcon("import view marks.png"),
                ToolbarGroup = "Export",
                Shortcut = Keys.Control | Keys.Shift | Keys.H
            };
        }

        /// <summary>
        /// Export cursor to Google Earth
        /// </summary>
        private async void ExportCursorOnClick(object sender, EventArgs e)
        {
            // The cursor coordinate becomes a waypoint named with the cursor-location resource
            // text, which is then wrapped as a one-mark selection.
            var wp = this._mapControl.CursorLocation.ToWp(AppResources.Cursorlocation);
            Export(new Selection(DbHelper.NewMarkEx(wp)));
        }

        /// <summary>
        /// Export all marks to Google Earth as kml
        /// </summary>
        private async void ExportMarksOnClick(object sender, EventArgs e)
        {
            // Loaded marks of the three data types are combined into one list, in the order
            // waypoints, map objects, track points.
            var marks = this._mapControl.GetLoadedMarks(EnumsConsts.eDatatypes.eWayPoint);
            marks.AddRange(this._mapControl.GetLoadedMarks(EnumsConsts.eDatatypes.eMapObject));
            marks.AddRange(this._mapControl.GetLoadedMarks(EnumsConsts.eDatatypes.eTrackPoint));
            Export(new Selection(marks));
        }

        /// <summary>
        /// Import view from Google Earth
        /// </summary>
        private async void ImportViewOnClick(object sender, EventArgs e)
        {
            Coordinate coordinateSpherical =
                null;
            // If the clipboard text does not parse as a coordinate, the map is left unchanged and
            // the user is told to copy a view first.
            if (Coordinatesystems.TryParse(Clipboard.Instance.Text, out coordinateSpherical))
            {
                this._mapControl.CursorLocation = coordinateSpherical;
                this._mapControl.Center = coordinateSpherical;
            }
            else
                Helper.ShowMessageBox(AppResources.GECopyFirst);
        }

        private void Export(Selection selection)
        {
            // The ".kml" suffix is added to the temp file name so the exported file has a KML
            // extension.
            var filename = Path.GetTempFileName() + ".kml";
            try
            {

                new KmlManager().Export(filename, selection, QvxApp.NameVersion);
                // A false return from OpenFile is turned into an exception, so it reaches the same
                // catch as a failed write.
                if (!AppKit.NSWorkspace.SharedWorkspace.OpenFile(filename, "/Applications/Google Earth Pro.app", true))
                    throw new Exception(@"If you don't have it yet, install Google Earth
");
            }
            catch (Exception ex)
            {
                // On any failure the error text is shown with an offer to open help; answering yes
                // opens the "googleearth" wiki page.
                if (Helper.AskYesNo("export error: " + Environment.NewLine + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + AppResources.HelpPageTitle + "?", defaultanswer: MessageBoxDefaultButton.Yes))
                    Helper.WikiPageBrowse("googleearth");
            }
        }
    }
}
