/*
 * Builds a search panel that stacks an optional search menu button, the search parameter editor, a
 * result list and a status line, and runs a search when the editor's search button is clicked. A
 * click reads the current parameters, and SearchAsync hands them, together with the current
 * database restriction, to a Worker. It then stores the results, raises OnSearchFinished and fills
 * the list through PresentListSelection. The restriction is computed by SetDatabase from an
 * explicit view model, or else from the static selection set by SelectFromShowInMap: the
 * constructor picks up a selection that was set earlier, and a later one is applied to the shared
 * instance. The result list calls back into this control for context menus, selection changes and
 * column sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Portal;
using LanraVia.DragDrop;
using LanraVia.Search;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer;

using static LanraVia.HelperWeb;
using LanraVia.Localization;

namespace BelviVo.Search
{
    public partial class MultiSearchControl : TableLayout, kG.ISelectionUpdater, IControl, IPresenterExtra, IDragDrop
    {
        /// <summary>
        /// Static, so a selection stored before any control exists is still seen by the SetDatabase
        /// call in a later constructor.
        /// </summary>
        private static Selection _currentSelection; // Selection aus ShowInMap
        internal ReportProgressControl _status;
        private ListPresenter _resultList;

        internal SearchParameterControl _options;
        private IMarkEx _selectMarkex = null;
        private EventHandler<GridCellFormatEventArgs> _cellFormatHandler = null;
        public event SearchFinishedDelegate OnSearchFinished;

        /// <summary>
        /// Lazily created shared panel instance; SelectFromShowInMap recomputes the restriction
        /// only on this instance, not on instances built directly with the constructor.
        /// </summary>
        private static MultiSearchControl _instance { get; set; }

        /// <summary>
        /// The shared instance is built with the search menu row enabled, no database restriction,
        /// no extra presenter and a help button, and is reused on every later read.
        /// </summary>
        public static MultiSearchControl InstanceCreate
        {
            get
            {
                if (_instance == null)
                    _instance = new MultiSearchControl(null, true, null, null, new WikiHelpButton("cmd-search"), null);
                return _instance;
            }
        }

        public static void SetActive(bool active)
        {
            // The panel is identified by the class name, so showing and hiding address the same
            // right-hand panel, and the toolbar button is then set to the same state.
            QvxApp.MainWindow.ShowPanel(MainWindowLayoutPosition.Right, typeof(MultiSearchControl).Name, active);
            QvxApp.MainWindow.SearchCheckButton.SetCheckedSilently(active);
        }

        public static void SelectFromShowInMap(Selection selection)
        {
            // Stores the selection first, so both a later constructor and the recompute below read
            // it. SetDatabase(null) makes the selection, not an explicit view model, the source of
            // the restriction.
            _currentSelection = selection;
            if (_instance != null)
                _instance.SetDatabase(null);
        }

        /// <summary>
        /// parameter gives the first search (the app's search settings without it); panel adds the
        /// search menu of the search panel; db restricts the search to that database; extra
        /// takes the result list's selection and menu instead of this control.
        /// </summary>
        public MultiSearchControl(SearchParameter parameter, bool panel = false, ViewModel db = null, IPresenterExtra extra = null, Control extraButton = null, EventHandler<GridCellFormatEventArgs> formatCell = null)
        {
            var p = parameter ?? QvxApp.Settings.Search.Parameter;
            Title = AppResources.TextSearch;
            // Must be set before CreateResultList runs, because that method attaches the formatter
            // while building the list.
            _cellFormatHandler = formatCell;

            // _options is created before SetDatabase, which ends by calling
            // _options.OssEnableUse(). The search button click is the only entry point to a
            // search.
            _options = new SearchParameterControl(p, extraButton);
            _options._searchButton.Click += ShowButton_Click;
            CreateResultList(p, extra);
            SetDatabase(db);

            Spacing = new Size(0, 3);
            // The search menu row sits at the top only for panel use. The result list row scales,
            // so it takes the height left over by the other rows.
            if (panel)
                Rows.Add(new TableRow(CreateSearchButton()));
            Rows.Add(new TableRow(_options.UiControl));
            Rows.Add(new TableRow(_resultList) { ScaleHeight = true });
            Rows.Add(new TableRow(CreateStatus()));
        }

        /// <summary>
        /// Filled after each search from the worker and read by PresentListSelection when the list
        /// is redrawn or re-sorted.
        /// </summary>
        internal SearchResults _results { get; private set; }
        private ViewModel _currDb = null; // für Suche einschränken
        private int _currCatid = 0; // für Suche einschränken
        /// <summary>
        /// These two are static, so every instance shares them: a SetDatabase call on any instance
        /// overwrites the database and table names seen by all of them.
        /// </summary>
        internal static string _currDbName = null; // für Suche einschränken
        internal static string _currTableName = null; // für Suche einschränken

        public override bool Enabled
        {
            // Reads only the result list's state, while the setter switches both the list and the
            // parameter editor.
            get { return _resultList.Enabled; }
            set
            {
                _resultList.Enabled = value;
                _options.UiControl.Enabled = value;
            }
        }
         
        private void SetDatabase(ViewModel db)
        {
            // A CYTERIX view model never becomes the search restriction. Returning here also leaves
            // the previous restriction fields untouched instead of clearing them.
            if (ViewModel.IsCyterix(db)) return;

            // All four restriction fields are reset before a new source is chosen, so a null view
            // model with no stored selection leaves the search unrestricted.
            _currDb = null;
            _currCatid = 0;
            _currDbName = null;
            _currTableName = null;

            // An explicit view model sets only the database and its name, so the table name stays
            // null and the category id stays 0.
            if (db != null)
            {
                _currDb = db;
                _currDbName = _currDb.Name;
            }
            else if (_currentSelection != null)
            {
                // A CYTERIX target in the selection is skipped as well. Because the fields were
                // already cleared above, the search then runs unrestricted.
                if (ViewModel.IsCyterix(_currentSelection.DestViewmodel))
                    return;

                _currDb = _currentSelection.DestViewmodel;
                if (_currDb != null)
                {
                    _currDbName = _currDb.Name;
                    // The table name defaults to the database name plus "_G". With a category it
                    // becomes database and category name joined by an underscore: database "Roads"
                    // and category "Bridges" with id 7 give table "Roads_Bridges" and _currCatid
                    // 7, while no category gives "Roads_G" and id 0.
                    _currTableName = _currDbName + @"_G";
                    
                    Categorie c = _currentSelection.DestCategorie;
                    if (c != null)
                    {
                        _currCatid = c.Id;
                        _currTableName = $"{_currDbName}_{c.Name}";
                    }
                }
            }
            // Reached only when neither early return was taken, so a CYTERIX view model leaves the
            // option state as it was.
            _options.OssEnableUse();
        }
        public void StartSearchAutomated()
        {
            // Goes through the button, so an automated search follows the same ShowButton_Click
            // path as a user click.
            _options._searchButton.PerformClick();
        }

        // Create ListPresenter
        private void CreateResultList(SearchParameter p, IPresenterExtra extraInterface)
        {
            // The list reports selections through ShowInMap, sends presenter callbacks to
            // extraInterface or to this control, and re-sorts through PresenterColumnSelected when
            // a column is chosen.
            _resultList = new ListPresenter(SelectionCreator.ShowInMap, extraInterface ?? this, null, true, true, false, PresenterColumnSelected, null) { ShowHeader = true };
            if (_cellFormatHandler != null)
                _resultList.CellFormatting += _cellFormatHandler;

            // Columns are created once, in this fixed order and only for the kinds listed in
            // ResultColumns. Later searches only toggle visibility by header text, so headers must
            // keep the resource texts used here.
            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.IconNameStatus))
                _resultList.Columns.Add(PresenterExtensions.ImageTextIconNameStatusColumn);

            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.Info))
                _resultList.Columns.Add(PresenterExtensions.CreateTextColumn("a", AppResources.Info, "a", TextAlignment.Left, false, 0, true));

            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.Location))
                _resultList.Columns.Add(PresenterExtensions.CreateTextColumn("Location", AppResources.TextLocation, "Location", TextAlignment.Left, false, 0, false));

            // The distance column binds two properties, Distance and DirectionAngle, under one
            // header, and sorts by the metres.
            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.Distance))
                _resultList.Columns.Add(PresenterExtensions.CreateTextColumn("Distance", AppResources.NaviDistance, "Distance,DirectionAngle", TextAlignment.Left, false, 0, false, nameof(SearchTreeGridItem.DistanceMeter)));

            // Binds two scale properties under one right-aligned header.
            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.MapScale))
                _resultList.Columns.Add(PresenterExtensions.CreateTextColumn("MapScale1", AppResources.MapScale1, "MapScale1,MapScale2", TextAlignment.Right, false, 0, false));

            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.DateDeleted))
                _resultList.Columns.Add(PresenterExtensions.DateDeletedColumn);

            if (p.ResultColumns.Contains(SearchParameter.eResultColumns.DbSource))
                _resultList.Columns.Add(PresenterExtensions.CreateTextColumn("Source", AppResources.TextSource, "Source", TextAlignment.Left, false, 0, false));

            _resultList.SetCursorOnDoubleClick = true;
            _resultList.FillColumn = p.FillColumn;
        }

        private Control CreateStatus()
        {
            // Kept in a field because the search, the menu reset and the tour downloads all report
            // progress through it.
            _status = new ReportProgressControl(false, true, false);
            return new Panel() { Padding = new Eto.Drawing.Padding(6, 0, 6, 3), Content = _status };
        }

        private Control CreateSearchButton()
        {
            Button button = ToolbarExExtensions.CreateButton(AppResources.TextSearch, "Search", "search", "tab_search.png");
            // A new context menu is built on each click, offering a reset and a close item.
            button.Click += (sender, e) =>
            {
                ContextMenuEx menu = new ContextMenuEx();
                ButtonMenuItem newItem = new ButtonMenuItem() { Text = AppResources.AppBarNewText };
                newItem.Click += (s, args) =>
                {
                    // Reset clears the result list, the parameter editor and the status text, with
                    // the status set to None.
                    _resultList.Clear();
                    _options.Clear();
                    _status.ReportProgress("", eReportStatus.None, 0);
                };
                menu.Items.Add(newItem);
                menu.Items.Add(new SeparatorMenuItem());
                ButtonMenuItem closeItem = new ButtonMenuItem() { Text = AppResources.CloseButton };
                // Closing hides the panel and unchecks the toolbar search button through
                // SetActive.
                closeItem.Click += (s, args) => SetActive(false);
                menu.Items.Add(closeItem);
                menu.Show(button);
            };
            return new GroupedButtonToolbar(.85F, button);
        }

        // Suche starten + anzeigen
        private async Task<SearchParameter.eSearchResult> SearchAsync(SearchParameter parameter)
        {
            // When the app settings are in use, the parameters of this search become the stored
            // default for the next control.
            if (QvxApp.Settings.Search.UseAppSettings)
                QvxApp.Settings.Search.Parameter = parameter;

            // The handler is removed before every search and added again only on success. The -=
            // before the += keeps at most one subscription across repeated searches.
            _options._searchterm.KeyUp -= _edTosearch_KeyUp;
            _resultList.Clear();

            // The database list for the chosen location, narrowed by _currDb, is loaded only when
            // searching local marks; otherwise null is passed to the worker.
            List<ViewModel> onlineConnections = parameter.IsLocalMarks ? await QvxApp.ConnectionManager.GetDatabasesByWhereAsync(parameter.Where, _currDb) : null;

            // The account check for premium access runs only if the search includes Google Maps,
            // my tours or feeds; any other search gets false without querying the account manager.
            bool usePremium = parameter.What.HasFlag(SearchParameter.eWhat.GoogleMaps) || parameter.What.HasFlag(SearchParameter.eWhat.MyTours) || parameter.What.HasFlag(SearchParameter.eWhat.Feed) ? QvxApp.AccountManager.HasPremiumAccess(parameter.Where.ToAccountKey()) : false;
            // The worker receives the active map control, the status control, all four restriction
            // fields and the current location, so the restriction must be computed before the
            // search starts.
            var worker = new Worker(
                    QvxApp.MapsManager.Active._mapControlQvm3,
                    _status,
                    onlineConnections,
                    _currDb,
                    _currCatid,
                    _currDbName,
                    _currTableName,
                    QvxApp.MyLocationManager.Location,
                    usePremium);

            // Always assigned, so a search without my tours clears any portal user left from an
            // earlier search with the same parameter object.
            parameter.PortalUser = parameter.What.HasFlag(SearchParameter.eWhat.MyTours) ? QvxApp.OemConfig.GetTourenPortalUser : string.Empty;

            SearchParameter.eSearchResult r = await worker.Run(parameter, false);
            _results = worker.Results;

            // Raised before columns and rows are updated, so subscribers get the results before
            // the list shows them.
            OnSearchFinished?.Invoke(this, _results);

            // Column rules: Location is shown when not ordered by distance. Distance is shown when
            // ordered by distance and not CYTERIX. Info is shown only for CYTERIX.
            bool infoColumn = parameter.Where == SearchParameter.eWhere.CyterixCurrent;
            _resultList.SetColumnVisibility(AppResources.TextLocation, !_results.OrderByDist);
            _resultList.SetColumnVisibility(AppResources.NaviDistance, _results.OrderByDist && !infoColumn);
            _resultList.SetColumnVisibility(AppResources.Info, infoColumn);
            // With no result the list stays empty, because it was cleared at the start of the
            // search.
            if (_results.HasResult)
            {
                PresentListSelection();
                if (string.IsNullOrEmpty(parameter.TextToSearch))
                    _options._searchterm.KeyUp += _edTosearch_KeyUp;
            }
            return r;
        }

        private void _edTosearch_KeyUp(object sender, KeyEventArgs e)
        {
        }

        // Liste mit evtl. Filter anzeigen
        private void PresentListSelection(PresenterExtensions.PresenterGridColumn clickedColumn = null, string filter = "")
        {
            try
            {
                // Each POI mark is replaced by its waypoint form inside the shared result set, so
                // the replacement also affects what OnSearchFinished subscribers hold.
                foreach (IMarkEx markex in _results.Marks)
                {
                    if (markex.Mark is PoiMark)
                        markex.Mark = (markex.Mark as PoiMark).ToWp;

                }
                // An empty filter shows all marks; otherwise only marks whose name contains the
                // filter ignoring case. For example, "lake" matches "Blue Lake".
                IEnumerable<SearchTreeGridItem> items = string.IsNullOrEmpty(filter) ? _results.Marks.Select(m => new SearchTreeGridItem(m)) : _results.Marks.Where(m => m.Mark.Name.ContainsCaseInvariant(filter)).Select(m => new SearchTreeGridItem(m));

                // Without a clicked column the worker's order is kept; otherwise the column's own
                // sort decides the order.
                IEnumerable<SearchTreeGridItem> sortedItems = clickedColumn == null ? items : clickedColumn.Sort<SearchTreeGridItem>(items);
                
                TreeGridItemCollection gridItems = new TreeGridItemCollection();
                gridItems.AddRange(sortedItems);
                // A fresh collection replaces the data store, so the old rows are dropped rather
                // than merged.
                _resultList.DataStore = gridItems;
                
                if (_selectMarkex != null)
                    _resultList.SelectedItem = gridItems.FirstOrDefault(m => (m as SearchTreeGridItem).MarkEx.IsSame(_selectMarkex));
            } catch (Exception) { }
        }

        bool IPresenterExtra.ProcessDoubleClick()
        {
            return false;
        }

        async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
        {
            // Tours lacking full data are downloaded one after another on a background task. The
            // method waits for all of them before returning.
            if (selection.IsToursNeedFullDownload) // Infos von Touren fehlen, komplette Tour nachladen
                await Task.Run(async () =>
                {
                    foreach (IMarkEx markex in selection)
                        if (markex.IsTourNeedFullDownload())
                        {
                            _status.ReportProgress($"{AppResources.MessageDownloadFull}: {markex.Mark.Name}", eReportStatus.Running, 0);
                            // Each download fetches the mark's source as text; its outcome goes
                            // either to the portal's full-data handler, with status reporting, or
                            // to the status line as an error.
                            DownloadResult dlr = await HelperWeb.DownloadAsyncResult(markex.Mark.Source, eWhat.text);
                            if (dlr.IsOk)
                                await OnlinePortal.FullDataDownloaded(markex, dlr.ResultAsString, _status.ReportProgress);
                            else
                                _status.ReportProgress(dlr.ErrorMessage, eReportStatus.Error, 0);
                        }
                });

            return false;
        }

        void IPresenterExtra.GotFocus()
        { }

        void IPresenterExtra.ContextmenuOpening(MenuItemCollection cmi, ListPresenterItem li)
        {
            // Appends the commands to the collection it is given, in groups split by separators,
            // after any items already there.
            MenuItemCollection items = cmi;
            List<MenuItem> items2 = new List<MenuItem>();
                items2.Add(QvxApp.CommandManager.InfoCommand.CreateMenuItem());                // Info
                items2.Add(QvxApp.CommandManager.SaveNewCommand.CreateMenuItem());             // save new
                items2.Add(QvxApp.CommandManager.ShowInXplorerCommand.CreateMenuItem());       // show in Xplorer
                items2.Add(new SeparatorMenuItem());
                items2.Add(QvxApp.CommandManager.ShowInMapCommand.CreateMenuItem());           // show in map
                items2.Add(new SeparatorMenuItem());
                items2.Add(QvxApp.MyLocationManager.GotoSelectionCommand.CreateMenuItem());    // go to       
                items2.Add(new SeparatorMenuItem());
                items2.Add(QvxApp.CommandManager.CopyCommand.CreateMenuItem());                // copy
                items2.Add(new SeparatorMenuItem());
                items2.Add(QvxApp.CommandManager.DeleteCommand.CreateMenuItem());              // delete
                items2.Add(QvxApp.CommandManager.RenameCommand.CreateMenuItem());              // rename
                items.AddRange(items2);
        }

        public string Title { get; set; }
        public int Order { get; set; }
        public int UniqueId { get; private set; }
        public UID Content { get; }

        public void Close()
        {
        }

        public void ActiveChanged(bool active)
        {
        }

        public Task Init(UID uid)
        {
            return Task.CompletedTask;
        }

        public void SetFocus()
        {
        }


        /// <summary>
        /// Every drop of selections or files is refused, and inserting is not allowed.
        /// </summary>
        DropAction IDragDrop.DropAllowSelection(Selection files, IMarkEx drop, DropAction dropAction)
        {
            return DropAction.None;
        }

        async Task IDragDrop.DropSelection(Selection files, IMarkEx drop, DropAction dropAction, int insertIndex)
        {
        }

        DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx drop)
        {
            return DropAction.None;
        }

        async Task IDragDrop.DropFiles(string[] files, IMarkEx drop)
        {
        }

        bool IDragDrop.AllowInsert
        {
            get { return false; }
        }

        public async Task UpdateAfterDelete(Selection selection)
        {
        }

        public async Task UpdateAfterChange(Selection selection, Control source, WhatsChanging change)
        {
            // After a change, the list's top-level rows are refreshed from the changed selection.
            // The other update hooks do nothing.
            await _resultList.Refresh_First_Level_Nodes_From_Markex_List(selection);
        }

        public async Task UpdateAfterNew(Selection selection, bool fullDownload)
        {
           
        }

        public Task UpdateAfterUnitsChange()
        {
            return Task.CompletedTask;
        }

        private async void ShowButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The parameters come from the editor at click time, so edits made since the last
                // search take effect.
                SearchParameter p = _options.Parameter;
                if (await SearchAsync(p) == SearchParameter.eSearchResult.TooMuch && p.SecondTry != null) { }
            }
            catch (Exception) { }
            // Reached whether the search returned or threw, since every Exception is caught inside
            // the try.
            _options._searchButton.Enabled = true;
    }
        private void PresenterColumnSelected(PresenterExtensions.PresenterGridColumn column)
        {
            // A column click redraws all current results, without a filter, sorted by that column.
            PresentListSelection(column);
        }
    }
}
