/*
 * Shows and edits one database selection in a panel: a toolbar row with an options menu, save
 * button, name box, rating and previous/next buttons, above a lazily loaded tab control whose
 * pages depend on the selection's datatype. ShowDetails rebuilds the pages only when the datatype
 * changes, and it reopens the tab last used for that datatype, which is remembered in a dictionary
 * shared by all instances. Every edit goes through afterChange. For existing marks it schedules an
 * autosave on a half-second UI timer, for new tour-planning marks it redraws a map preview, and
 * otherwise it only marks the panel dirty. getChanges copies the name and rating into the marks
 * and lets each page widen a WhatsChanging value. save then writes to the database on a background
 * task, records undo history and notifies the command manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.Database;
using BelviVo.Settings;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using static LanraVia.Db.DefaultTables;
using static LanraVia.Db.EnumsConsts;
using BelviVo;
using BelviVo.Planning;
using IAllowed = kG.IFeatureFlags;
using Allowed = kG.Feature;

namespace BelviVo.UI.Xplorer
{
    public class DetailsControl : Panel
    {
        /// <summary>
        /// Explorer hosting this panel. When it is null, the focus and mouse handlers do nothing;
        /// when it is set, the show-in-explorer and change-table commands stay disabled.
        /// </summary>
        XplorerControlWithToolbar _xplorer;
        /// <summary>
        /// Selection being shown. ShowDetails, UpdateSelection and ClearDetails replace it, and
        /// nearly every other member reads it without a null check.
        /// </summary>
        internal LanraVia.Db.Selection _selection;
        protected LabelTextbox _txtName;
        protected RatingControl _ratingControl;
        StatusButtonEx _nextCommand, _previousCommand;
        internal LazyTabControl _lazyTabControl;
        TableLayout _table;
        /// <summary>
        /// Called with the selection after each save, and also passed to the undo manager with
        /// every history entry it records.
        /// </summary>
        Action<LanraVia.Db.Selection> _actionAfterSave;

        /// <summary>
        /// Set when this panel is nested in another details panel. Its saves then only copy changes
        /// into the marks without writing them, and the explorer commands are disabled.
        /// </summary>
        public DetailsControl ParentDetailsControl { get; set; }

        /// <summary>
        /// Builds a one-column table with three rows: the optional title in row 0, the toolbar from
        /// initControls in row 1 and the tab control in row 2. initControls adds to _table, so the
        /// table must exist before it runs.
        /// </summary>
        public DetailsControl(XplorerControlWithToolbar xplorer, Action<LanraVia.Db.Selection> action, string title)
        {
            _xplorer = xplorer;
            _actionAfterSave = action;
            _lazyTabControl = new LazyTabControl();

            // Focus and mouse-down both report this panel's selection to the command manager, so
            // commands act on what is shown here. This is skipped when a tab page claims the event
            // through CheckSelectionAfterMouseDown, and for a new mark that has not been saved
            // yet.
            GotFocus += async (s, e) =>
            {
                if (_xplorer == null)
                    return;
                if (_lazyTabControl.SelectedPage == null)
                    return;

                foreach (TabPage p in _lazyTabControl.Pages)
                    if ((p as LazyTabPage).CheckSelectionAfterMouseDown())
                        return;

                if (!_selection.IsBasicDatabaseMarkNew)
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(_selection, this, SelectionCreator.DetailsControl);
            };

            MouseDown += async (s, e) =>
            {
                if (_xplorer == null)
                    return;
                if (_lazyTabControl.SelectedPage == null)
                    return;
                foreach (TabPage p in _lazyTabControl.Pages)
                    if ((p as LazyTabPage).CheckSelectionAfterMouseDown())
                        return;

                if (!_selection.IsBasicDatabaseMarkNew)
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(_selection, this, SelectionCreator.DetailsControl);

            };

            LoadComplete += DetailsControl_LoadComplete;

            _table = new TableLayout(1, 3);
            _table.Add(new Eto.Forms.Panel { Padding = 3, Content = _lazyTabControl }, 0, 2, true, true);

            if (!string.IsNullOrEmpty(title))
            {
                var lbl = new Label { Text = title };
                var p = new Panel { BackgroundColor = Colors.White, Padding = new Padding(12, 12, 6, 12), Content = lbl };
                _table.Add(p, 0, 0, true, false);
            }
            initControls();

            Content = _table;
            
        }

        /// <summary>
        /// Puts the keyboard in the name box once the panel has loaded, if the box exists.
        /// </summary>
        void DetailsControl_LoadComplete(object sender, EventArgs e)
        {
            _txtName?.Focus();
        }

        /// <summary>
        /// Indexes Pages directly, so the index must be in range. The page's content is loaded
        /// before the page is returned, so callers get a populated control.
        /// </summary>
        public Control GetTabByIndex(int index)
        {
            LazyTabPage page = _lazyTabControl.Pages[index] as LazyTabPage;
            page.LazyLoad();
            return page;
        }

        /// <summary>
        /// Only stores the selection. No layout, tab control or commands are built, so members that
        /// use them need an instance made by the other constructor.
        /// </summary>
        public DetailsControl(LanraVia.Db.Selection selection)
        {
            _selection = selection;
        }
        
        /// <summary>
        /// Clearing _selection makes the IsSame test in ShowDetails fail and the datatype
        /// comparison differ, so the same selection is shown again with all tabs rebuilt.
        /// </summary>
        public void ReSelect()
        {
            var selection = _selection;
            _selection = null;
            ShowDetails(selection);
        }

        /// <summary>
        /// Does nothing when the selection equals the one shown. Otherwise it first offers to save
        /// pending edits. The index-changed handler is detached while pages are replaced and
        /// selected, so that work does not overwrite the remembered tab; it is attached again at
        /// the end.
        /// </summary>
        public virtual async Task ShowDetails(LanraVia.Db.Selection selection, Type selectedtab = null)
        {
            if (!selection.IsSame(_selection))
            {
                await CheckDirtySavedCancel();
                if (selection != null)
                {
                    _lazyTabControl.SelectedIndexChanged -= _lazyTabControl_SelectedIndexChanged;
                    // Project entries are mapped to their originals before any datatype
                    // comparison, so both kinds get the same pages.
                    selection = selection.ToOriginalIfProject();
                    // && binds tighter than ||. Pages are rebuilt when the datatype differs, or
                    // when it is none and more than one page exists. Example: going from one Track
                    // to another keeps the Track pages, while going from a Track to a Route
                    // rebuilds them.
                    if (_selection?.Datatype != selection.Datatype || selection.Datatype == eDatatypes.none && _lazyTabControl.Pages?.Count > 1)
                    {
                        LazyUnloadAllTabs();
                        _lazyTabControl.Pages.Clear();
                        _selection = selection;
                        // Selections with a details flag, except routes, get a generic page set
                        // chosen by flags. All others get pages chosen by datatype below.
                        if (selection.HasAnyDetailsFlag() && !selection.IsRoutes)
                        {
                            if (selection.HasFlag(eDatatypesUnionBits.InfoDetails))
                                _lazyTabControl.Pages.Add(new InfoControl(this));
                            if (selection.HasFlag(eDatatypesUnionBits.LatLonDetails))
                                _lazyTabControl.Pages.Add(new XYControl(this));
                            if (selection.HasFlag(eDatatypesUnionBits.LegendDetails))
                                _lazyTabControl.Pages.Add(new MapLegend(this));
                        }
                        else
                        {
                            // Every datatype except GpsOnline gets the info page. The links page
                            // takes precedence, so a GpsOnline selection that can have links gets
                            // no GPS page.
                            if (selection.Datatype != eDatatypes.GpsOnline)
                                _lazyTabControl.Pages.Add(new InfoControl(this));
                            if (selection.CanHaveLinks)
                                _lazyTabControl.Pages.Add(new LinksControl(this));
                            else if (selection.Datatype == eDatatypes.GpsOnline)
                                _lazyTabControl.Pages.Add(new GpsOnlineControl(this));
                            if (selection.Datatype == eDatatypes.SharedLocation || selection.Datatype == eDatatypes.Table ||
                                   selection.Datatype == eDatatypes.Route || selection.Datatype == eDatatypes.Track ||
                                   selection.Datatype == eDatatypes.Roadbook || selection.Datatype == eDatatypes.Drawing ||
                                   selection.Datatype == eDatatypes.PoiDb || selection.Datatype == eDatatypes.ShpPolyl ||
                                   selection.Datatype == eDatatypes.ShpPoint || selection.Datatype == eDatatypes.ShpPolyg ||
                                   selection.Datatype == eDatatypes.Photo)
                                _lazyTabControl.Pages.Add(new StyleControl(this));
                            if (selection.Datatype == eDatatypes.Track)
                            {
                                _lazyTabControl.Pages.Add(new XYControl(this));
                                _lazyTabControl.Pages.Add(new TrackDetailsControl(this));
                                _lazyTabControl.Pages.Add(new TrackpointsControl(this));
                            }
                            else if (selection.Datatype == eDatatypes.Route)
                            {
                                _lazyTabControl.Pages.Add(new XYControl(this));
                                _lazyTabControl.Pages.Add(new RouteControl(this));
                                _lazyTabControl.Pages.Add(new RoadbookControl(this));
                            }
                            else if (selection.Datatype == eDatatypes.Map)
                            {

                                _lazyTabControl.Pages.Add(new MapInfoPage(this));
                                _lazyTabControl.Pages.Add(new CalibrationPage(this));
                                _lazyTabControl.Pages.Add(new VectorMapStyleControl(this));
                                _lazyTabControl.Pages.Add(new MapCacheControl(this));
                                _lazyTabControl.Pages.Add(new MapLegend(this));

                            }
                            else if (selection.Datatype == eDatatypes.SharedLocation)
                                _lazyTabControl.Pages.Add(new SharedLocationControl(this));
                            else if (selection.Datatype == eDatatypes.Drawing)
                                _lazyTabControl.Pages.Add(new DrawingDetailsControl(this));
                            else if (selection.Datatype == eDatatypes.Photo)
                            {
                                _lazyTabControl.Pages.Add(new PhotoMetaControl(this));
                                _lazyTabControl.Pages.Add(new PhotoDetailsControl(this));
                                // Count - 1 points at the PhotoDetailsControl just added. Only the
                                // first photo shown seeds this default, and after that the user's
                                // own choice for photos is kept.
                                if (!_lastTabIndex.ContainsKey(eDatatypes.Photo))
                                    _lastTabIndex.Add(eDatatypes.Photo, _lazyTabControl.Pages.Count - 1);
                            }
                        }
                        // Every page is cast to the feature-flag interface, so each must implement
                        // it. Calibration requires the map-calibration feature, and every other
                        // page requires writeable databases.
                        foreach (TabPage p in _lazyTabControl.Pages)
                        {
                            if (p is CalibrationPage)
                                (p as IAllowed).AllowedInitially = Allowed.CalibrateMaps;
                            else
                                (p as IAllowed).AllowedInitially = Allowed.WriteableDbs;
                        }
                    }
                    // Assigned again here, because when the pages are reused the rebuild branch
                    // above did not run.
                    _selection = selection;
                    // A new, unsaved mark in a writable database opens as dirty with save enabled,
                    // getting a default viewmodel and category if it has none. Any other selection
                    // clears the dirty state.
                    if (_selection.IsBasicDatabaseMarkNew && _selection.IsWritable)
                    {
                        if (_selection.DestViewmodel == null)
                            LanraVia.Db.DefaultTables.AssignDefaultViewmodelAndCat(_selection);
                        _saveButton.Button.Status = StatusButton.eStatus.Dirty;
                        _saveButton.Enabled = true;
                    }
                    else
                        afterChange(false);
                    checkCommandState();
                    RefreshSelection();
                    // An explicitly requested tab type wins; otherwise the tab last used for this
                    // datatype is selected. The resulting index is then stored for the datatype.
                    if (selectedtab != null)
                        _lazyTabControl.SelectTab(selectedtab);
                    else
                    { 
                        if (_lastTabIndex.TryGetValue(_selection.Datatype, out int ind))
                            _lazyTabControl.SelectedIndex = ind;
                    }
                    if (_lazyTabControl.SelectedIndex > -1)
                        _lastTabIndex[_selection.Datatype] = _lazyTabControl.SelectedIndex;

                    _lazyTabControl.SelectedIndexChanged += _lazyTabControl_SelectedIndexChanged;
                }
            }
        }

        /// <summary>
        /// Stores the tab chosen for the current datatype and tells the page it was selected. An
        /// index of -1, meaning no page, is ignored.
        /// </summary>
        void _lazyTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_lazyTabControl.SelectedIndex > -1)
            {
                _lastTabIndex[_selection.Datatype] = _lazyTabControl.SelectedIndex;
                (_lazyTabControl.SelectedPage as LazyTabPage)?.TabSelected();
            }
        }

        /// <summary>
        /// Static, so a tab chosen in one details panel is reopened in every other panel showing
        /// the same datatype.
        /// </summary>
        static Dictionary<eDatatypes, int> _lastTabIndex =  new Dictionary<eDatatypes, int>();

        // COMMAND / TOOLBAR BUTTONS

        protected Button _optionsButton;
        /// <summary>
        /// Creates the toolbar controls, then the commands, then lays them out. The layout uses
        /// _saveButton.Button, so initCommands must run first.
        /// </summary>
        void initControls()
        {
            _optionsButton = ToolbarExExtensions.CreateButton("", IconFactory.Icons.sAddRecord, IconFactory.Icons.sAddRecord, null);
            _optionsButton.Click += (s, e) =>
                {
                    // The menu is rebuilt on every click from whichever commands are enabled at
                    // that moment, and it is shown only if it ended up with any item.
                    ContextMenuEx menu = new ContextMenuEx();
                    if (_showInXplorerCommand.Enabled)
                        menu.Items.Add(_showInXplorerCommand.CreateMenuItem());
                    if (_changeTableCommand.Enabled)
                        menu.Items.Add(_changeTableCommand.CreateMenuItem());
                    if (_selection.IsTourPlanning)
                    {
                        // The new-record command is created on each click, so its text always
                        // matches the current selection's datatype.
                        _newCommand = new Command((ss, ee) =>
                        {
                            NewCommandHandler();
                        }) { MenuText = DbHelper.NewRecord(_selection.Datatype) };
                        menu.Items.Add(new SeparatorMenuItem());
                        menu.Items.Add(_newCommand.CreateMenuItem());
                        menu.Items.Add(new SeparatorMenuItem());
                        menu.Items.Add(_closeCommand.CreateMenuItem());
                    }

                    if (menu.Items.Count > 0)
                        menu.Show(_optionsButton);
                };

            _ratingControl = new RatingControl();
            _ratingControl.OnNewValue += _ratingControl_OnNewValue;

            _txtName = new LabelTextbox("", "") { AllowDrop = false };
            _txtName.OnNewValue += _txtName_OnNewValue;
            // Enter saves immediately. Esc is handled but deliberately does nothing.
            _txtName.OnEnterPressed += async a => { await save(); };
            _txtName.OnEscPressed += async a => { };

            // Moves the cursor of the active explorer's list one row forward or back.
            _nextCommand = new StatusButtonEx(async (s, e) => { QvxApp.XplorerManager.Active.ListControl.CursorSelectNext(1); })
            { Text = AppResources.NextViewCommand, ToolTip = AppResources.NextViewCommandToolTip, Enabled = true, ToolbarGroup = "" };
            _previousCommand = new StatusButtonEx(async (s, e) => { QvxApp.XplorerManager.Active.ListControl.CursorSelectNext(-1); })
            { Text = AppResources.PreviousViewCommand, ToolTip = AppResources.PreviousViewCommandToolTip, Enabled = true, ToolbarGroup = "" };
           
            initCommands(); // saveButton

            Eto.Forms.StackLayout fl = StandardLayouts.StdLayoutV(_optionsButton, _saveButton.Button,
                new StackLayoutItem(_txtName, true),
                _ratingControl,
                StandardLayouts.StdLayoutV(_previousCommand.Button, _nextCommand.Button, 0, new Padding(0)),
                new Padding(3), 0.85f);
            _table.Add(fl, 0, 1, true, false);
        }

        protected StatusButtonEx _saveButton;
        Command  _showInXplorerCommand, _changeTableCommand, _newCommand, _closeCommand;

        void initCommands()
        {
            // Starts disabled and is enabled by setDirty. After a click-save, command state is
            // evaluated again, because it depends on whether the mark is still new.
            _saveButton = new StatusButtonEx(async (a, b) => { await save(); checkCommandState(); })
            { ToolTip = AppResources.AppBarSaveText, Enabled = false, Image = IconFactory.GetToolbarIcon(IconFactory.Icons.sSave, 0, 2), ToolbarGroup = "", AllowedInitially = Allowed.WriteableDbs };
            _showInXplorerCommand = new Command((a, b) => { showInXplorer(); }) { Image = IconFactory.GetToolbarIcon(IconFactory.Icons.sZoomToMap, 0, 2) };
            _changeTableCommand = new Command((a, b) => { changeTable(); }) { MenuText = "", Image = IconFactory.GetToolbarIcon(IconFactory.Icons.sPadding, 0, 2) };
            _closeCommand = new Command((a, b) => { close(); }) { MenuText = AppResources.CloseButton };
        }

        private void checkCommandState()
        {
            // The explorer commands are offered only for a top-level, stand-alone panel with a
            // non-empty selection that is not the active navigation. Show-in-explorer requires a
            // saved mark, and change-table requires a new mark in a writable database.
            if (_selection.IsActiveNavi || ParentDetailsControl != null)
            {
                _showInXplorerCommand.Enabled = false;
                _changeTableCommand.Enabled = false;
            }
            else if (_xplorer != null || _selection.IsEmpty)
            {
                _showInXplorerCommand.Enabled = false;
                _changeTableCommand.Enabled = false;
            }
            else
            {
                _showInXplorerCommand.Enabled = !_selection.IsBasicDatabaseMarkNew;
                _showInXplorerCommand.MenuText = AppResources.TextShowInDb + ": " + DbHelper.GetDatabaseName(_selection.MarkExFirstItem, true) + "";
                _changeTableCommand.MenuText = string.Format(AppResources.TableChangeCommand, DbHelper.GetDatabaseName(_selection.MarkExFirstItem, true));
                _changeTableCommand.Enabled = _selection.IsBasicDatabaseMarkNew && _selection.IsWritable;
            }
            // Tour-planning selections hide the rating and the previous/next buttons.
            _ratingControl.Visible = !_selection.IsTourPlanning;
            _nextCommand.Button.Visible = !_selection.IsTourPlanning;
            _previousCommand.Button.Visible = !_selection.IsTourPlanning;
        }

        async void NewCommandHandler()
        {
            await TourPlanning.RestartIfActive(_selection.MarkExFirstItem);
        }

        /// <summary>
        /// Returns true only when the user cancels. Yes saves; No discards the edits by clearing
        /// the flag, reloading and removing any map preview. A selection that is not dirty returns
        /// false without asking.
        /// </summary>
        public virtual async Task<bool> CheckDirtySavedCancel()
        {
            if (_selection != null && _selection.Dirty)
            {
                DialogResult result = Helper.ShowMessage(AppResources.AskSaveChanged + "\n\n" + _selection, AppResources.Question, MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    await save();
                }
                else if (result == DialogResult.No)
                {
                    _selection.Dirty = false;
                    _selection.Reload();
                    unPreviewMap();
                }
                else if (result == DialogResult.Cancel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selection last drawn on the map as a preview; unPreviewMap removes exactly this one and
        /// forgets it.
        /// </summary>
        Selection _preview;

        internal void previewMap()
        {
            _preview = _selection;
            QvxApp.MapsManager.ActiveInstance?.ShowInMap(_preview, MapSettings.ShowInMapParameters.JustAddToMapCurrent);
        }

        protected void unPreviewMap()
        {
            if (_preview != null)
            {
                QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.RemoveSelection(_preview);
                _preview = null;
            }
        }

        /// <summary>
        /// Renames every mark and the name box. For an existing mark, afterChange schedules the
        /// autosave that writes the name, and setDirty(false) then clears the flag and save button.
        /// </summary>
        internal void changeInternalName(string name)
        {
            _txtName.Text = name;
            foreach (IMarkEx m in _selection)
                m.Mark.Name = name;
            afterChange(true, true);
            setDirty(false);
        }

        /// <summary>
        /// Runs through Application.Instance.Invoke because it is also reached from the timer and
        /// from save's finally block. The flag, the button state and its status change together.
        /// </summary>
        void setDirty(bool dirty)
        {
            Application.Instance.Invoke(() =>
            {
                _selection.Dirty = dirty;
                _saveButton.Enabled = dirty;
                _saveButton.Button.Status = (StatusButton.eStatus)(dirty ? 1 : 0);
            });
        }

        /// <summary>
        /// The name is applied per mark through RenameX, and name and rating are written only when
        /// their controls report a value. The result starts at Name, and each page's SaveChanges
        /// may raise it by ref. Any exception yields Nothing.
        /// </summary>
        internal void getChanges(out WhatsChanging ret)
        {
            try
            {
                RenameX rename = new RenameX(_txtName.Text, _selection);
                for (int i = 0; i < _selection.Count; i++)
                {
                    if (_txtName.HasValue)
                        _selection[i].Mark.Name = rename.DoRename(_txtName.Text, _selection[i]);
                    if (_ratingControl.HasValue)
                        _selection[i].Mark.Rating = _ratingControl.SelectedItem;
                }
                ret = WhatsChanging.Name;
                foreach (TabPage p in _lazyTabControl.Pages)
                    (p as IDetails).SaveChanges(ref ret);
            }
            catch (Exception)
            {
                ret = WhatsChanging.Nothing;
            }
        }

        /// <summary>
        /// A nested panel only applies the changes and clears its dirty state. A top-level panel
        /// writes them on a background task, with a busy status shown meanwhile.
        /// </summary>
        async Task save()
        {
            try
            {
                getChanges(out WhatsChanging whatschanging);
                if (ParentDetailsControl != null)
                    afterChange(false);
                else
                {
                    // Read before the save, so the same value decides the undo entry, saveAll and
                    // the notification below.
                    var isnew = _selection.IsNewMark;
                    QvxApp.MainWindow.ReportStatus(AppResources.AppBarSaveText, LanraVia.eReportStatus.Busy, 0);
                    await Task.Run(() =>
                    {
                        // An existing mark gets its history entry before the save and a new mark
                        // gets one afterwards, each only if the selection has no undo point yet. A
                        // full save runs when the mark is new or the pages reported All.
                        if (!isnew && !_selection.HasUndoPoint)
                            QvxApp.UndoManager.AddHistory(_selection, whatschanging, _actionAfterSave);
                        bool saveAll = isnew || whatschanging == WhatsChanging.All;
                        _selection.Save(saveAll, DuplicateConflictsDialog.Ask);
                        if (isnew && !_selection.HasUndoPoint)
                            QvxApp.UndoManager.AddHistory(_selection, WhatsChanging.New, _actionAfterSave);
                    });
                    if (isnew)
                        await QvxApp.CommandManager.UpdateAfterNew(_selection, false);
                    else
                        await QvxApp.CommandManager.UpdateAfterChange(_selection, this, whatschanging);
                }
                _actionAfterSave?.Invoke(_selection);
            }
            catch (Exception ex)
            {
                Helper.ExceptionHandler(ex);
            }
            finally
            {
                // Runs even after a failure: the button is set again from the selection's real
                // dirty flag, and the status bar returns to ready.
                afterChange(_selection.Dirty, false);
                QvxApp.MainWindow.ReportStatus("", LanraVia.eReportStatus.Ready, 0);
            }
        }

        /// <summary>
        /// New basic-database marks and non-basic selections are found through their parent's first
        /// item. Saved basic-database marks are shown directly.
        /// </summary>
        async void showInXplorer()
        {
            if (_selection.IsBasicDatabaseMarkNew)
                await QvxApp.XplorerManager.Find(_selection.Parent.MarkExFirstItem);
            else if (_selection.IsBasicDatabaseMark)
                await QvxApp.XplorerManager.ShowSomething(_selection.MarkExFirstItem);
            else
                await QvxApp.XplorerManager.Find(_selection.Parent.MarkExFirstItem);
        }

        async void changeTable()
        {
            // The dialog can change the selection's table, and the menu texts and enablement
            // depend on that, so command state is evaluated again afterwards.
            await SelectTable.ShowAsync(_selection);
            checkCommandState();
        }

        async void close()
        {
            await TourPlanning.CloseIfActive(_selection.MarkExFirstItem);
        }
        
        /// <summary>
        /// A rating change goes through the full afterChange path, so on an existing mark it
        /// triggers the autosave.
        /// </summary>
        void _ratingControl_OnNewValue(int val)
        {
            afterChange(true);
        }

        void _txtName_OnNewValue(TextControl t)
        {
            // A name edit only marks the panel dirty, with the tour-planning handling skipped. It
            // is written on Enter or the save button.
            afterChange(true, false);
        }

        /// <summary>
        /// Leaves dirty selections alone so unsaved edits are not lost. Otherwise it waits 100 ms
        /// and then clears the dirty state.
        /// </summary>
        public async Task Refresh()
        {
            if (_selection != null)
            {
                if (_selection.Dirty)
                    return;
                await Task.Delay(100);
                afterChange(false);
            }
        }

        /// <summary>
        /// Read-only selections never become dirty. An existing mark's edit schedules the timer
        /// save and returns early, leaving the dirty flag to the timer. A new tour-planning or
        /// already previewed mark is applied and redrawn on the map. Any other new mark is applied
        /// and reported to the command manager.
        /// </summary>
        internal void afterChange(bool makeDirty, bool checkTourPlanning = true)
        {
            if (_selection == null)
                return;
            if (!_selection.IsWritable)
                makeDirty = false;
            if (makeDirty && checkTourPlanning)
            {
                if (!_selection.IsNewMark)
                {
                    RefreshNoUndo();
                    return;
                }
                else if (_selection.IsTourPlanning || _preview != null)
                {
                    getChanges(out WhatsChanging whatschanging);
                    previewMap();
                }
                else if (_selection.IsNewMark)
                {
                    getChanges(out WhatsChanging whatschanging);
                    QvxApp.CommandManager.UpdateAfterChange(_selection, this, whatschanging);
                }
            }
            setDirty(makeDirty);
        }
        
        /// <summary>
        /// Created on the first autosave request and then keeps ticking every 0.5 s. _save is the
        /// pending flag each tick checks.
        /// </summary>
        UITimer _timer;
        bool _save;

        /// <summary>
        /// Several edits inside one interval produce a single save. Example: two rating changes 0.3
        /// s apart both set _save, and the next tick saves once.
        /// </summary>
        void RefreshNoUndo()
        {
            _save = true;
            if (_timer == null)
            {
                _timer = new UITimer(saveTimer_Elapsed);
                _timer.Interval = 0.5;
                _timer.Start(); 
            }
        }

        async void saveTimer_Elapsed(object sender, EventArgs e)
        {
            // The flag is cleared before saving, so an edit made during the save schedules another
            // one. A nested panel takes the normal save path instead.
            if (!_save)
                return;
            _save = false;
            if (ParentDetailsControl != null)
            {
                await save();
                return;
            }
            try
            {
                getChanges(out WhatsChanging whatschanging);
                if (!_selection.HasUndoPoint)
                    QvxApp.UndoManager.AddHistory(_selection, whatschanging, _actionAfterSave);
                _selection.Save(whatschanging == WhatsChanging.All);
                await QvxApp.CommandManager.UpdateAfterChange(_selection, this, whatschanging);
            }
            catch (Exception ex)
            {
                // On failure the panel is marked dirty again without scheduling another save, so
                // the user can retry manually; finally syncs the button with the flag.
                _save = false;
                afterChange(true, false);
                Helper.ExceptionHandler(ex);
            }
            finally { setDirty(_selection.Dirty); }
        }

        public void RefreshSelection()
        {
            // Updates the controls on the UI thread from the current selection.
            Application.Instance.Invoke(selectionChanged);
        }

        private void selectionChanged()
        {
            if (_selection.Datatype == eDatatypes.Map)
            {
                // The cache page shows only for a single online map. The calibration page shows
                // only for a single map that needs calibration and is not marked as unusable.
                _lazyTabControl.SetTabpageVisibility(typeof(MapCacheControl), _selection.IsSingleMap && (_selection.MarkFirstItem as MapItem).IsOnlineMap);
                _lazyTabControl.SetTabpageVisibility(typeof(CalibrationPage), _selection.IsSingleMap && !(_selection.MarkFirstItem as MapItem).Calibration.DontNeedThis && !(_selection.MarkFirstItem as MapItem).Qv7CantUse);
            }
            else if (_selection.Datatype == eDatatypes.SharedLocation)
            {
                _lazyTabControl.SetTabpageVisibility(typeof(SharedLocationControl), _selection.IsSharedLocation);
            }           

            // The name is editable unless the selection is in the standard database or is folders,
            // and only when it is writable or a new basic-database mark. Drawings hide it.
            _txtName.Writable = !_selection.IsStandardDb && !_selection.IsFolders && (_selection.IsWritable || _selection.IsBasicDatabaseMarkNew);
            _txtName.Visible = _selection.Datatype != eDatatypes.Drawing;

            // Distinct values are passed on, so a multi-selection with differing names or ratings
            // shows them as a list instead of one value.
            var names = _selection.Select(s => s.Mark.Name).Distinct().ToList();
            _txtName.SetListValues(names);

            var rats = _selection.Select(s => s.Mark.Rating).Distinct().ToList();
            _ratingControl.SetSelectedItems(rats);

            foreach (TabPage p in _lazyTabControl.Pages)
            {
                (p as IDetails).Refresh();
            }
        }

        internal void jumpTrackpoint(int idx)
        {
            // Acts only when hosted in an explorer and the selection is a track point or route
            // waypoint. idx is the row in the explorer's list.
            if (_xplorer != null && _selection.IsTrackpointOrRouteWp)
                _xplorer.ListControl.SelectAndScrollToRow(idx);
        }

        /// <summary>
        /// Empties the panel: the pages are unloaded and removed and no selection is shown.
        /// </summary>
        public Task ClearDetails()
        {
            Cancel();
            LazyUnloadAllTabs();
            _lazyTabControl.Pages.Clear();
            // An empty selection is left in place instead of null, so later commands see IsEmpty
            // rather than a missing selection.
            _selection = new LanraVia.Db.Selection();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops the pending autosave and removes the map preview, when the panel is closed.
        /// </summary>
        public void Cancel()
        {
            _timer?.Stop();
            // Clearing the flag keeps a tick that is already due from saving after the panel is
            // closed.
            _save = false;
            unPreviewMap();
        }

        /// <summary>
        /// Lets each page release its loaded content. It runs before pages are cleared, both here
        /// and in ShowDetails.
        /// </summary>
        internal void LazyUnloadAllTabs()
        {
            foreach (TabPage p in _lazyTabControl.Pages)
                (p as LazyTabPage).LazyUnLoad();
        }

        /// <summary>
        /// Keeps the panel in step with a selection changed elsewhere, without rebuilding pages. If
        /// the shown selection is the parent of the incoming one, the panel switches to that
        /// selection's parent. If they overlap, it adopts the incoming one. Otherwise nothing
        /// changes.
        /// </summary>
        public void UpdateSelection(LanraVia.Db.Selection selection)
        {
            if (_selection == null)
                return;

            if (_selection.IsParentOf(selection))
            {
                _selection = selection.Parent;
                RefreshSelection();
            }
            else if (_selection.Intersects(selection))
            {
                _selection = selection;
                RefreshSelection();
            }
        }
    }
}
