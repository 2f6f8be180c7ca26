/*
 * Lets the user switch from the full map under the current view centre to another map that also
 * covers that point. OpenOtherMap is the entry point. It takes the first loaded full-map mark and
 * the map centre, then either opens a search dialog listing candidate maps (WhatMap.All) or runs a
 * scale-sorted search and jumps to a neighbouring or extreme-scale map. For the dialog, an Automap
 * instance serves as the IPresenterExtra of the result list. Its dialog and button fields are
 * shared by the selection, context-menu and double-click handlers. After the dialog closes, its
 * Where and Filter choices are written back to the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using static LanraVia.Db.DefaultDbs;
using static LanraVia.Db.EnumsConsts;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Portal;
using LanraVia.Search;
using BelviVo.Search;
using BelviVo.Settings;
using BelviVo.UI.Icons;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using SylaNor.Maps;
using SylaNor.Maps.Source;

namespace BelviVo.UI.Map
{
    public class Automap : IPresenterExtra
    {
        public enum WhatMap { All, SmallerScale, SmallestScale, LargerScale, LargestScale};

        /// <summary>
        /// Any exception is swallowed, so a failure leaves the current map unchanged without a
        /// message. The progress message is cleared after the neighbour search returns; that search
        /// catches its own exceptions, so the Finished report still runs.
        /// </summary>
        public static async Task OpenOtherMap(WhatMap whatmap)
        {
            try
            {
                MapControlWithToolbar mapsmanager = QvxApp.MapsManager.Active;
                // Without the ChooseMaps feature the call falls back to MoreLayer.GetPopup and no
                // search runs.
                if (QvxApp.ActualVersion.tBxI(kG.Feature.ChooseMaps))
                {
                    // FirstOrDefault gives null when no full map is loaded. The neighbour search
                    // then does nothing, and the dialog falls back to the standard map database.
                    IMarkEx mapex = mapsmanager._mapControlQvm3.GetLoadedMarks(eDatatypes.FULLMAP).FirstOrDefault();
                    Coordinate containspoint = mapsmanager._mapControlQvm3.Center;

                    if (whatmap == WhatMap.All)
                    {
                        await new Automap().ShowAutomapDialog(mapex, containspoint);
                    }
                    else
                    {
                        // For example, LargerScale with a Category setting gives
                        // "SearchWhatsDisplayed: LargerScale: Category".
                        string s = "SearchWhatsDisplayed: " + whatmap.ToString() + ": " + QvxApp.Settings.Search.AutoMapWhere.ToString();
                        mapsmanager._mapControlQvm3.ReportProgress.Invoke(s, eReportStatus.Message, 0);
                        await Automap.ShowNeighbourScaleMap(mapex, containspoint, whatmap);
                        mapsmanager._mapControlQvm3.ReportProgress.Invoke("", eReportStatus.Finished, 0);
                    }
                }
                else
                    MoreLayer.GetPopup(null, mapsmanager._mapControlQvm3);
            }
            catch (Exception) { }
        }

      
        /// <summary>
        /// Both fields are assigned only in ShowAutomapDialog, so the IPresenterExtra members and
        /// OnShowInMapAndClose depend on that method having run first.
        /// </summary>
        private DialogEx dialog;
        private Button btnItemclick;

        /// <summary>
        /// Searches the maps that contain the point, sorts them by scale and steps from the current
        /// map's position. It does nothing when the current map is missing from the results or the
        /// step would leave the list.
        /// </summary>
        private async static Task ShowNeighbourScaleMap(IMarkEx mapex, Coordinate containspoint, WhatMap whatmap)
        {
            try
            {
                if (mapex?.Viewmodel != null)
                {
                    List<ViewModel> viewmodals = await QvxApp.ConnectionManager.GetDatabasesByWhereAsync(QvxApp.Settings.Search.AutoMapWhere, mapex.Viewmodel);
                    // With the Category setting the search is limited to the current map's
                    // category, for example "Idcat=12"; otherwise the query is empty.
                    string q = QvxApp.Settings.Search.AutoMapWhere != SearchParameter.eWhere.Category ? "" : "Idcat=" + mapex.Mark.IdCat.ToString();

                    // The search covers the Maps databases at the centre coordinate with radius 0,
                    // so it finds maps whose area holds that point.
                    var mps = new MultiSearch(null);
                    mps.AddDatabaseSearch(viewmodals,
                        "",   // keyword
                        q,    // query
                        containspoint,
                        eSearchInWhichDbs.Maps,
                        eSearchDbFieldsFlags.SqlWhere,
                        new LocationArea(containspoint), 0 /*radius*/);

                    SearchResults result = await mps.AsyncSearchAllJobs(QvxApp.MainWindow.ReportStatus);
                    if (result.HasResult)
                    {
                        // After sorting, LargestScale maps to index 0 and SmallestScale to the
                        // last index, so adjacent indexes are adjacent scales.
                        SearchTools.SortResult(result, eSortResult.Scale);
                        IMarkEx indexitem = result.Marks.Find(m => m.IsSame(mapex));
                        if (indexitem != null)
                        {
                            int count = result.Marks.Count;
                            int oldindex = result.Marks.IndexOf(indexitem);
                            // With 5 results and the current map at index 2: LargerScale gives 1,
                            // SmallerScale 3, LargestScale 0, SmallestScale 4. At index 0,
                            // LargerScale keeps 0, so no map is shown.
                            int newindex =
                                whatmap == WhatMap.SmallestScale ? count - 1 :
                                whatmap == WhatMap.LargestScale ? 0 :
                                whatmap == WhatMap.LargerScale && oldindex > 0 ? oldindex - 1 :
                                whatmap == WhatMap.SmallerScale && oldindex < count - 1 ? oldindex + 1 : oldindex;
                            if (newindex != oldindex)
                                QvxApp.MapsManager.Active.ShowInMap(new Selection(result.Marks[newindex]), MapSettings.ShowInMapParameters.ReplaceMainmapCurrent);
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        public Automap()
        {
        }
    
        private async Task ShowAutomapDialog(IMarkEx mapex, Coordinate containspoint)
        {
            SearchParameter parameter = SearchParameter.AutoMap;
            parameter.Where = QvxApp.Settings.Search.AutoMapWhere;
            parameter.Filter = QvxApp.Settings.Search.AutoMapFilter;
            parameter.SelectInResults = mapex;

            // The button starts disabled and is enabled only once ProcessSelectionChanged reports
            // a non-empty selection.
            this.btnItemclick = new Button() { Image = IconFactory.GetToolbarIcon(LanraVia.hxK.gRK, 0, 2), Size = EtoHelper.ButtomImageSize, Style = LanraVia.hxK.QvP91b, Enabled = false };
            btnItemclick.Click += OnItemButtonClick;

            // The search runs against the loaded map's database, or against the standard map
            // database when no full map is loaded.
            ViewModel mapdatabase = mapex?.Viewmodel != null ? mapex?.Viewmodel : QvxApp.DatabaseFactory.StandardDb(DbType.Map);
            EventHandler<GridCellFormatEventArgs> formatCell = delegate (object s, GridCellFormatEventArgs e)
            {
                // Passing this as the presenter routes the list's selection, context-menu and
                // double-click events to the IPresenterExtra members below.
                try
                {
                    // Cells in the RouteInfo column turn red when IsAvailable rejects the map item; a
                    // failed cast or null item lands in the empty catch and leaves the cell
                    // unformatted.
                    if (e.Column.ID == "RouteInfo" && !MapSourceExtensions.IsAvailable((e.Item as SearchTreeGridItem).Mark as MapItem, out string m))
                        e.BackgroundColor = Eto.Drawing.Colors.Red;
                }
                catch (Exception)
                {}
            };

            MultiSearchControl msc = new MultiSearchControl(parameter, false, mapdatabase, this, this.btnItemclick, formatCell);
            Panel _mapPanel = new Panel() { Padding = 6, Content = msc };
            dialog = new DialogEx(AppResources.SearchResults, parameter.Hint, _mapPanel, LanraVia.hxK.QvP7DC, null, true, true,true);
            dialog.Size = new Eto.Drawing.Size(500, 550);
            // These settings are read after the modal dialog returns, so the next neighbour search
            // uses the Where and Filter chosen in the dialog.
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
            QvxApp.Settings.Search.AutoMapWhere = msc._options.Parameter.Where;
            QvxApp.Settings.Search.AutoMapFilter = msc._options.Parameter.Filter;
        }

        #region IPresenterExtra
        async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
        {
            this.btnItemclick.Enabled = !selection.IsEmpty;
            // The tooltip adds the selection's text only while the button is enabled.
            this.btnItemclick.ToolTip = this.btnItemclick.Enabled ? LanraVia.Localization.AppResources.AppBarOptionsText + LanraVia.hxK.QvPyQe + selection.ToString() : LanraVia.Localization.AppResources.AppBarOptionsText;
            return false;
        }
        void IPresenterExtra.ContextmenuOpening(MenuItemCollection menuItemCollection, ListPresenterItem item)
        {
            // Any items the caller supplies are discarded and replaced with the three items from
            // CreateMenuItems.
            menuItemCollection.Clear();
            menuItemCollection.AddRange(CreateMenuItems());
        }
        private void OnItemButtonClick(object sender, EventArgs e)
        {
            ContextMenuEx cm = new ContextMenuEx();
            (this as IPresenterExtra).ContextmenuOpening(cm.Items, null);
            cm.Show();
        }

        void IPresenterExtra.GotFocus()
        { }
        bool IPresenterExtra.ProcessDoubleClick()
        {
            // A double-click runs the first menu item, which shows the selection in the map and
            // closes the dialog.
            CreateMenuItems()[0].Command.Execute(null);
            return true;
        }
        private List<MenuItem> CreateMenuItems()
        {
            List<MenuItem> menus = new List<MenuItem>();

            // This item must stay first because ProcessDoubleClick executes index 0.
            PopupMenuCommandEx mi = new PopupMenuCommandEx(OnShowInMapAndClose) { Text = AppResources.TextShowInMap + LanraVia.hxK.QvPyQZ + AppResources.CloseButton };
            menus.Add(mi);
            menus.Add(QvxApp.CommandManager.ShowInMapCommand.CreateMenuItem());
            menus.Add(QvxApp.CommandManager.ShowInXplorerCommand.CreateMenuItem());

            return menus;
        }
        private void OnShowInMapAndClose(object sender, EventArgs e)
        {
            // The dialog closes after the show command runs.
            QvxApp.CommandManager.ShowInMapCommand.Execute();
            dialog.Close();
        }

        #endregion
    }
}
