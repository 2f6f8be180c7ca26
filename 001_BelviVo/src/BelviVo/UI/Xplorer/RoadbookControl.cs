/*
 * A lazily built tab page that lists the waypoints of a single selected route in a tree grid.
 * CreateGui builds the ListPresenter on first load, and LazyLoad and TabSelected then call
 * Refresh. Refresh uses the navigation result's directions when routing succeeded and the route's
 * own waypoints otherwise. Relevant waypoints start top-level groups, and the non-relevant ones
 * after them are nested beneath. A text export builds tab-separated rows and carries the previous
 * row's total distance in _lasttd to get leg distances for off-road profiles.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BelviVo.UI.Controls;

namespace BelviVo.UI.Xplorer
{
    public class RoadbookControl : LazyTabPage, IDetails
    {
        ListPresenter _stations;
        DetailsControl _details;
        ReportProgressControl _status;

        /// <summary>
        /// Total meters of the previous off-road export row; reset to 0 before each export.
        /// </summary>
        double _lasttd;

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        public RoadbookControl(DetailsControl detail)
        {
            _details = detail;
            _isScrollable = false;
            // CreateGui runs only on the first lazy load. Until then _stations is null, which is
            // why Refresh returns early while NeedLazyLoad is set.
            CreateContentFunc = CreateGui;
            this.Text = AppResources.TextRoadBook;
        }

        /// <summary>
        /// A new empty list on each access: this page adds no toolbar commands.
        /// </summary>
        List<Command> IDetails.ToolbarCommands => new List<Command>();

        internal override void LazyLoad()
        {
            base.LazyLoad();
            Refresh();
        }

        internal override void TabSelected()
        {
            base.TabSelected();
            if (NeedRefresh)
                Refresh();
        }

        public void Refresh()
        {
            if (NeedLazyLoad)
                return;

            var root = new TreeGridItemCollection();

            // With several marks selected the list is disabled, and the empty collection still
            // replaces the old rows.
            if (_details._selection.IsSingle)
            {
                _stations.Enabled = true;
                // The cast expects the single selected mark to be a RouteEx.
                var route  = (RouteEx)_details._selection.MarkExFirstItem;

                var wpts = route.Navi.Status.ResultOk ? route.Navi.ResultDirectons : route.RWPs;

                RwpTreeGridItem groupItem = null;
                foreach (var w in wpts)
                {
                    var item = new RwpTreeGridItem(new RouteWaypointEx(w, route));

                    // The first waypoint always opens a group even when it is not relevant.
                    // Example: R, a, b, R2, c gives two top-level rows, R with children a and b,
                    // and R2 with child c.
                    if (w.IsRelevant || groupItem == null)
                    {
                        groupItem = item;
                        root.Add(groupItem);
                    }
                    else
                    {
                        groupItem.Children.Add(item);
                        groupItem.Expanded = true;
                    }
                }
            }
            else
                _stations.Enabled = false;

            _stations.DataStore = root;
        }

        /// <summary>
        /// Nothing on this page is editable, so there is nothing to report.
        /// </summary>
        public void SaveChanges(ref WhatsChanging deeper)
        {
        }

        /// <summary>
        /// Builds the export text from the name, the profile and the summary lines, then one row
        /// per waypoint, and shows it in a message dialog.
        /// </summary>
        private void cmdExportPoi_Execute(object sender, EventArgs e)
        {
            var route = (RouteEx)_details._selection.MarkExFirstItem;
            var wpts = route.Navi.Status.ResultOk ? route.Navi.ResultDirectons : route.RWPs;

            var s = route.Mark.Name;
            HelperX.AddLine(ref s, route.Profile.ToString());
            HelperX.AddLine(ref s, route.Mark.Summary);

            // Reset so that the first leg distance equals its total distance.
            _lasttd = 0;
            foreach (var w in wpts)
                HelperX.AddLine(ref s, GetRowString(w, route.Profile.IsOffroad));

            MessageInfoDialog.Show(s, AppResources.TextExport + @" " + route.Mark.Name);
        }

        private string GetRowString(RouteWaypoint wpt, bool offroad)
        {
            var tab = @"	";
            string s;
            if (offroad)
            {
                // Off-road rows give the total and the leg distance. Totals of 1200 then 3000
                // meters give legs of 1200 and 1800.
                s = wpt.Pos + tab + wpt.Name + tab + Units.ToStringDist(wpt.TotalMeters) + tab + Units.ToStringDist(wpt.TotalMeters - _lasttd) + tab + Units.ToStringCourse(wpt.Course) + tab + wpt.Info;
                _lasttd = wpt.TotalMeters;
            }
            else
                s = wpt.Pos + tab + Units.ToStringDist(wpt.TotalMeters) + tab + Units.ToStringDuration(wpt.TotalSeconds) + tab + wpt.Info;
            return s;
        }


        private Control CreateGui()
        {
            _status = new ReportProgressControl(false);

            _stations = new ListPresenter(LanraVia.Db.SelectionCreator.RWP_Current) { ShowHeader = true, SetCursorOnDoubleClick = true, AllowMultipleSelection = true };

            _stations.Columns.Add(PresenterExtensions.ImageTextIconNameColumn);
            _stations.Columns.Add(PresenterExtensions.TotalDistColumn);
            _stations.Columns.Add(PresenterExtensions.TotalTimeColumn);
            _stations.Columns.Add(PresenterExtensions.CommentColumn);

            var tl = new TableLayout()
            {
                Padding = 6,
                Spacing = new Eto.Drawing.Size(3, 3),
            };
            tl.Rows.Add(_stations);
            return tl;
        }

    }


    /// <summary>
    /// Tree row for a route waypoint; its icon falls back to a default image when the mark has
    /// none.
    /// </summary>
    public class RwpTreeGridItem : ListPresenterItem
    {
        public RwpTreeGridItem(IMarkEx i) : base(i)
        {
        }

        protected override Eto.Drawing.Image Icon => GridImages.GetDefaultImageIfNoIconOrExt(MarkEx.Mark);

    }
}
