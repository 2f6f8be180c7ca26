/*
 * Shows a dialog for querying a chosen location server with a key and listing every shared
 * position it returns. Each returned waypoint is searched across all waypoint databases by its
 * Source. Found records are overwritten with the new position and saved; otherwise the waypoint
 * gets the default style and is checked into the standard shared LiveData table. Double-clicking a
 * row opens an info dialog whose callback reloads every row of the grid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Live;
using LanraVia.Localization;
using LanraVia.Portal;
using LanraVia.Search;
using BelviVo.Search;
using BelviVo.Settings;
using BelviVo.Settings.Controls;
using BelviVo.UI;
using BelviVo.UI.Xplorer;
using System.Linq;
using Eto.Forms;
using kG;

namespace BelviVo.Live
{
    public class SharedControl : TableLayout
    {
        ReportProgressControl progress;
        LabelTextbox txtId;
        OptionPicker<eLiveLocationServer> opickServer;
        Button btnQuery;

        public static void ShowDialogShare()
        {
            var txt = new SharedControl();
            var hint = AppResources.SharedHint2;

            var dlg = new DialogEx(AppResources.TextShared, hint, txt, komzZiliziloz.eaasdXEyJ4Usfza)
            {
                Size = new Eto.Drawing.Size(400, 450)
            };
            dlg.HideKeepOpen();
            dlg.SetCloseCaption();
            dlg.ShowModal();
        }

        GridView _list;

        public SharedControl()
        {
            int wLabels=80;
            progress = new ReportProgressControl();
            txtId = new LabelTextbox(komzAofpoCmat.eXwF4wIcFICZ5, "", wLabels, 0);
            opickServer = new OptionPicker<eLiveLocationServer>(komzZiliziloz.ewiKJekFLPeic, wLabels, 0, 0);
            opickServer.Values = new List<eLiveLocationServer>
            {
                eLiveLocationServer.Azure,
                eLiveLocationServer.InReach,
                eLiveLocationServer.Spot,
                eLiveLocationServer.Traccar
            };
            // Switching server clears the ID, since keys are server-specific, and shows that
            // server's key format as the placeholder.
            opickServer.OnNewValue += (newvalue) =>
            {
                txtId.Text = "";
                txtId.Placeholder = LiveLocation.GetKeyHelp(newvalue);
            };
            // Starts on Azure, or on the first listed server if Azure is not among the values.
            opickServer.SelectItemOrFirstIfnotExists(eLiveLocationServer.Azure);
            btnQuery = new Button() { Text = komzAofpoCmat.em0CIAOWLC, Enabled = false };
            // Reads the text and server at click time, not when the handler is attached.
            btnQuery.Click += async (a, b) => await Test2(txtId.Text, opickServer.SelectedItem, progress.ReportProgress);

            txtId.OnNewValue += (s) =>
            {
                // A leading "?" or "$" asks for a test ID: the rest of the text goes to GetTestId
                // for the selected server, and a non-empty answer replaces the text through
                // SetSelectedValueNoEvent.
                if (txtId.Text.StartsWith("?") || txtId.Text.StartsWith("$"))
                {
                    var newtext = LiveLocation.GetTestId(opickServer.SelectedItem, txtId.Text.Substring(1));
                    if (!string.IsNullOrEmpty(newtext))
                    {
                        txtId.SetSelectedValueNoEvent(newtext);
                    }
                }
                // Checked after any replacement, so the resulting text counts; "abcd" enables the
                // query and "abc" does not.
                btnQuery.Enabled = txtId.Text.Length > 3;
            };

            _list = new GridView();
            _list.CellDoubleClick += (a, b) =>
            {
                // The cast relies on each row being a SearchTreeGridItem, which is the only item
                // type Test2 adds.
                var mark = (b.Item as SearchTreeGridItem).MarkEx;
                if (mark != null)
                {
                    Action<Selection> inval = (s) =>
                    {
                        // Reloads the range 0 to Count-1, i.e. every row, after the info dialog
                        // reports a change.
                        _list.ReloadData(new Eto.Forms.Range<int>(0, _list.DataStore.Count() - 1));
                    };

                    QvxApp.XplorerManager.InfoDialogs.NewInfo(mark, inval);
                }
            };
            _list.Columns.Add(PresenterExtensions.ImageTextIconNameStatusColumn);
            _list.Columns.Add(PresenterExtensions.ShortDatetimeColumn);
            _list.Columns.Add(PresenterExtensions.CommentColumn);
            _list.Columns.Add(PresenterExtensions.SourceColumn);

            Spacing = new Eto.Drawing.Size(3, 3);
            Padding = 6;

            Rows.Add(opickServer);
            Rows.Add(txtId);
            Rows.Add(StandardLayouts.StdLayoutV(btnQuery, 0));
            Rows.Add(progress);
            Rows.Add(_list);
        }

        /// <summary>
        /// Queries the server for all shared waypoints, merges each into the databases and fills
        /// the grid. Any exception ends the run with an error status.
        /// </summary>
        async Task Test2(string key, eLiveLocationServer servertype, ReportProgressDelegate reportprogress)
        {
            try
            {
                reportprogress(string.Format(AppResources.ShareConnecting, servertype.ToString()), eReportStatus.Processing, 0);
                var server = LiveLocation.GetServer(servertype, key);

                List<SearchTreeGridItem> list = new List<SearchTreeGridItem>();
                // Clears the grid before the awaited query, so results from an earlier query are
                // not shown while this one runs.
                _list.DataStore = new TreeGridItemCollection(list);

                var queryres = await server.GetAllShared(key, reportprogress);
                // A null result leaves the grid empty and posts no final status.
                if (queryres != null)
                {
                    foreach (Waypoint wp in queryres)
                    {
                        MultiSearch s = new MultiSearch();
                        // The where clause is built from the waypoint's Source and searches
                        // waypoints in every database.
                        s.AddDatabaseSearch(QvxApp.DatabaseFactory.AllDbs, string.Format(komzZiliziloz.ewirClxicfLOuU, wp.Source), null, null, eSearchInWhichDbs.Wps, eSearchDbFieldsFlags.SqlWhere);

                        var rs = await s.AsyncSearchAllJobs(null, null);
                        if (rs.HasResult)
                        {
                            foreach (var m in rs.Marks)
                            {

                                // Each match, however many, takes the server's coordinate, name,
                                // info and time and is saved, so repeated queries update records
                                // instead of adding duplicates.
                                Waypoint wpdb = m.Mark as Waypoint;
                                wpdb.Coordinate = wp.Coordinate;
                                wpdb.Name = wp.Name;
                                wpdb.Info = wp.Info;
                                wpdb.Datetime = wp.Datetime;
                                m.Save(true);

                                list.Add(new SearchTreeGridItem(m));
                            }
                        }
                        else
                        {
                            // An unknown waypoint gets the default waypoint style and a new mark.
                            // The standard shared database with the LiveData table is then checked
                            // for that mark.
                            LanraVia.Db.Style.DefaultStyles.ApplyDefaultStyle(LanraVia.Db.Style.DefaultStyles.StyleTypes.Waypoint, wp);
                            var markex = DbHelper.NewMarkEx(wp);

                            await QvxApp.DatabaseFactory.CheckStandardDbAndTable(markex, DefaultDbs.DbType.Shared, DefaultDbs.GetTable(DefaultDbs.TableType.LiveData));
                            list.Add(new SearchTreeGridItem(markex));
                        }

                    }

                    // Assigns a fresh collection so the grid picks up all items gathered in the
                    // loop.
                    _list.DataStore = new TreeGridItemCollection(list);
                    // Reports the total row count as the final status, e.g. 3 when three waypoints
                    // came back.
                    reportprogress(string.Format(komzAofpoCmat.eI6ON9nZGU, list.Count), eReportStatus.Final, 0);
                }

            }
            catch (Exception ex)
            {
                // Server, search and save failures all end here; rows already gathered are not
                // assigned to the grid again.
                var msg = HelperX.CreateExeptionMessage(ex);
                reportprogress(msg, eReportStatus.Error, 0);
            }
        }



    }
}
