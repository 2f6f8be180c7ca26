/*
 * A lazily built tab page that shows a status line and the drawing toolbox for the current
 * selection. CreateContent runs on first load and creates the status and toolbox. LazyLoad then
 * calls Refresh, which passes the selection to the toolbox and reports its summary.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;

namespace BelviVo.UI.Xplorer
{
    public class DrawingDetailsControl : LazyTabPage, IDetails
    {
        ReportProgressControl _status;
        DetailsControl _details;
        DrawingsToolbox _toolbox;

        bool _geometryChanged;

        public DrawingDetailsControl(DetailsControl details)
        {
            Text = AppResources.TextDbDrawing;
            _isScrollable = true;
            _details = details;
            CreateContentFunc = CreateContent;
        }

        /// <summary>
        /// Returns a fresh empty list on every access, so this page adds no toolbar commands.
        /// </summary>
        List<Command> IDetails.ToolbarCommands => new List<Command>();

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        public void Refresh()
        {
            // Before lazy loading, the status and toolbox fields have not been created yet.
            if (NeedLazyLoad)
                return;

            _toolbox.SetDetails(_details._selection);

            // With more than one mark selected the joined summary is shown; with one, the first
            // mark's own summary.
            if (_details._selection.Count > 1)
                _status.ReportProgress(_details._selection.JoinedSummary(), eReportStatus.InProgress);
            else
                _status.ReportProgress(_details._selection.MarkFirstItem.Summary, eReportStatus.InProgress);

        }

        /// <summary>
        /// Nothing is saved here; the toolbox writes to the drawing as its controls change.
        /// </summary>
        public void SaveChanges(ref WhatsChanging details)
        {
        }

        Control CreateContent()
        {
            _status = new ReportProgressControl(false, false, false) { Width = 350 };
            _toolbox = new DrawingsToolbox();

            var layout = new TableLayout
            {
                Padding = 0,
                Spacing = new Size(3, 6),
            };

            layout.Rows.Add(new TableRow(_status));
            // The toolbox is bound to the first selected mark when the content is built; Refresh
            // later rebinds it through SetDetails.
            layout.Rows.Add(new TableRow(_toolbox.CreateControl(_details._selection.MarkExFirstItem)));

            return layout;
        }

    }


}
