/*
 * Shows the content of one tree node in a grid, with a filter combo box and a select-all button
 * above it and a progress/status line below it. UpdateDisplay switches to another node: it builds
 * a fresh grid with columns and row height for that node, closes the node's cursor and calls
 * LoadData. LoadData fetches the rows on a background task, assigns them on the UI thread, reports
 * the record count and then runs a post-load action that selects a row. Grid selection changes
 * become a Selection that is shown in the details control and passed to the command manager. The
 * panel is also a drag-drop target that pastes or imports into the node's own selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using Eto.Drawing;
using System.IO;
using System.Collections;
using LanraVia.Db;
using LanraVia;
using LanraVia.DragDrop;
using LanraVia.Files;

namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Most members dereference _treeItem without a null check, so they rely on UpdateDisplay
    /// having stored a node first.
    /// </summary>
    public class ListControl : Panel, IDragDrop
    {
        /// <summary>
        /// Rebuilt as a new object from the selected rows on every List_SelectionChanged; null
        /// until the first selection change, which MouseDown and UpdateCommandManager check for.
        /// </summary>
        private Selection _selection { get; set; }

        /// <summary>
        /// Replaced by a new GridView each time UpdateDisplay shows a different node.
        /// </summary>
        internal GridView _list;
        private XplorerControlWithToolbar _xplorer;
        private ListPresenterTreeItem _treeItem;
        private TableLayout _listControl;
        private ReportProgressControl _status;
        private Panel _listPanel;
        private ComboBox _textFilter; 
        /// <summary>
        /// One source per LoadData call; the next call cancels and disposes it so the continuation
        /// of a superseded load returns without touching the grid.
        /// </summary>
        private CancellationTokenSource _loaddataCancelTokenSource;
        private string menucolumnheader = kG.lyn.QeBC( 168919);//Columns		
        /// <summary>
        /// Set by List_CellClick for a right click outside any row and read by ContextMenu_Opening
        /// to show only the add and import entries.
        /// </summary>
        private bool _emptySpaceClicked = false;
        /// <summary>
        /// While true, List_SelectionChanged returns at once, so row changes made by the code
        /// itself (store swap, reload, unselect) neither rebuild _selection nor notify the command
        /// manager.
        /// </summary>
        private bool _noEvents = false;
        /// <summary>
        /// False only inside MarkFirstItem, so the automatic first-row selection updates the
        /// details view but is not passed to the command manager.
        /// </summary>
        private bool _reportSelectionChange;
        /// <summary>
        /// Selection made of the node's own MarkEx; it is the target for drops and pastes and the
        /// selection used by the empty-space context menu.
        /// </summary>
        private Selection _treeSelection;

        /// <summary>
        /// The filter over the rows, the grid of the tree node's content and its loading status;
        /// the grid itself is built by InitializeComponent whenever another node is shown.
        /// </summary>
        public ListControl(XplorerControlWithToolbar xplorer)
        {
            _xplorer = xplorer;
            _reportSelectionChange = true;

            // The first entry is the "all" text, which TextFilter_TextChanged compares against to
            // clear the filter; the rating filters follow it.
            _textFilter = new ComboBox();
            _textFilter.Items.Add(LanraVia.Localization.AppResources.TextAll);
            foreach (var rating in Ratings.FilterRatings)
                _textFilter.Items.Add(rating);
            _textFilter.TextChanged += TextFilter_TextChanged;

            var selectall = new Button { Text = LanraVia.Localization.AppResources.SelectAll };
            selectall.Click += SelectAll_Click;

            _status = new ReportProgressControl();
            _listPanel = new Panel();
            // Row one holds the filter, stretched, and the button; the middle panel receives each
            // new grid and takes the spare height; the status control sits at the bottom.
            _listControl = new TableLayout(
                new TableRow(new TableCell(_textFilter, true), selectall),
                new TableRow(_listPanel) { ScaleHeight = true },
                new TableRow(_status));
            Content = _listControl;
        }

        /// <summary>
        /// Disposes the previous grid only after the new one has replaced it in _listPanel. The
        /// context menu starts with one item, but ContextMenu_Opening clears and refills its items
        /// each time it opens.
        /// </summary>
        private void InitializeComponent()
        {
            _list = new GridView { AllowMultipleSelection = true };
            BelviVo.UI.DragDrop.DragDropManager.HookDragDrop(this, _list, LanraVia.Db.SelectionCreator.GridView, true, true);

            var oldcontrol = _listPanel.Content;
            _listPanel.Content = _list;
            oldcontrol?.Dispose();

            _list.MouseDown += List_MouseDown;
            _list.ColumnHeaderClick += List_ColumnHeaderClick;
            _list.CellDoubleClick += List_CellDoubleClick;
            _list.CellClick += List_CellClick;
            _list.SelectionChanged += List_SelectionChanged;
            _list.CellEdited += List_CellEdited;
            _list.ContextMenu = new ContextMenuEx();
            _list.ContextMenu.Items.Add(new ButtonMenuItem { Text = kG.lyn.QeBC( 168916) });
            _list.ContextMenu.Opening += ContextMenu_Opening;
        }


        private void List_CellEdited(object sender, GridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// A right click on a row outside the current selection selects only that row and returns,
        /// so the context menu acts on the clicked row. A right click on empty space returns with
        /// no effect. A right click on an already selected row, and any other button, falls through
        /// to UpdateCommandManager.
        /// </summary>
        void List_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.Buttons == MouseButtons.Alternate )
            {
                var item = _list.GetCellAt(e.Location)?.Item as ListPresenterGridItem;
                if (item == null )
                    return;
                //kontextmenü kommt sonst verzögert, wird hier gleich angezeigt
                // es darf aber nicht das aktuelle markieret sein. oder die Selected Rows, sonst gings dahin
                if (_selection == null || _selection.FirstOrDefault(m => m.Mark.IsSame(item.Mark)) == null)
                {
                    // Setting SelectedRows raises SelectionChanged, which rebuilds _selection for
                    // the clicked row.
                    this._list.SelectedRows = new int[] { _list.GetCellAt(e.Location).RowIndex };
                    return;
                }
            }

            UpdateCommandManager();
        }

		/// <summary>
		/// Offset darf nur +1 oder -1 sein, sonst wird zuviel gedreht
		/// </summary>
		/// <param name="offset"></param>
        public void CursorSelectNext(int offset)
        {
            // The target index is clamped to the grid. For example, with 10 rows, row 9 selected
            // and offset +1, index 10 becomes 9. The old row is unselected with events suppressed,
            // so only the final SelectRow raises a selection change.
            var current = _list.SelectedRow;

            var index = current + offset;
            if (index < 0)
                index = 0;
            else if (index >= _list.DataStore.Count())
                index = _list.DataStore.Count() - 1;

            _noEvents = true;

            _list.UnselectRow(current);

            _noEvents = false;

			_list.SelectRow (index);
        }


        /// <summary>
        /// Compares by reference, so nothing is sent when the command manager already holds this
        /// exact Selection object; a null _selection is never sent.
        /// </summary>
        private void UpdateCommandManager()
        {
            if (_selection == QvxApp.CommandManager.Selection)
                return;

            // markieungspfeil etc wurde bewegt

            if( _selection != null)
                QvxApp.CommandManager.UpdateAfterSelectionChanged(_selection, this, LanraVia.Db.SelectionCreator.GridView);
        }


        /// <summary>
        /// Every click first resets _emptySpaceClicked. A left click on a row in a checkbox column
        /// toggles that cell through ListCellCheckChanged.
        /// </summary>
        private void List_CellClick(object sender, GridCellMouseEventArgs e)
        {
            try
            {
                _emptySpaceClicked = false;
                var item = e.Item as ListPresenterGridItem;
                if (e.Buttons == MouseButtons.Alternate)
                {
                    _emptySpaceClicked = item == null;
                }
                else
                    if (item != null) // Klick auf checkbox:
                    if(e.GridColumn.DataCell is CheckBoxCell)
                        ListCellCheckChanged(item, _list.Columns[e.Column].DataCell as CheckBoxCell);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a selection for the clicked row only, but takes writability from _selection. It
        /// inverts the bound checkbox value, saves the row and reports the change as a
        /// marked-property change. Nothing changes when either argument is null or _selection is
        /// not writable.
        /// </summary>
        private void ListCellCheckChanged(ListPresenterGridItem item, CheckBoxCell checkBoxCell)
        {
            if (item == null || checkBoxCell == null)
                return;

            var currentselection = new Selection(_treeItem.GetSelectedAsMarkex(item.Mark));

            // Diese Parameter sind im _selection überschrieben, currentselection enhält evtl keinen writer !

            if (!_selection.IsWritable)
                return;

            var datasrc = checkBoxCell.Binding.GetValue(item);
            checkBoxCell.Binding.SetValue(item, !datasrc);
            currentselection.Save(true);
            QvxApp.CommandManager.UpdateAfterChange(currentselection, _list, WhatsChanging.MarkedProperty);
        }

        /// <summary>
        /// Rows holding a map point, map item or project item run the show-in-map command. Any
        /// other row navigates the tree to that item, using a MarkEx built from the row's mark
        /// under the current node.
        /// </summary>
        private async void List_CellDoubleClick(object sender, GridCellMouseEventArgs e)
        {
            var item1 = e.Item as ListPresenterGridItem;
            if (item1 != null)
            {
                if (item1.Mark is IMarkPoint || item1.Mark is MapItem || item1.Mark is ProjectItem)
                    QvxApp.CommandManager.ExecuteCommandNonBlocking(QvxApp.CommandManager.ShowInMapCommand);
                else
                    await _xplorer.TreeControl.ExpandAndSelect(UID.Create(DbHelper.NewMarkEx(item1.Mark, _treeItem.Viewmodel, QvxApp.DatabaseFactory, _treeItem.MarkEx)), null, false);
            }
        }

        async void TextFilter_TextChanged(object sender, EventArgs eventArgs)
        {
            // Choosing the "all" entry clears QueryFilter to an empty string and reloads.
            if (_textFilter.Text == _textFilter.Items[0].Text)
            {
                _treeItem.QueryFilter = "";
                LoadData(null);
                return;
            }

            // Rating texts are stored as the query filter unchanged; the parsed rating and prefix
            // are not used here.
            if (Ratings.IsRatingFilter(_textFilter.Text, out int rating, out string prefix))
            {
                _treeItem.QueryFilter = _textFilter.Text;
                LoadData(null);
                return;
            }

            if ( string.IsNullOrEmpty(_textFilter.Text) || _textFilter.Text.Length >= 1)
            {
                _treeItem.QueryFilter = _textFilter.Text;
                LoadData( null );
            }
        }

		/// <summary>
		/// Does nothing when treeitem is null or already shown. The grid setup runs through
		/// Application.Instance.Invoke on the UI thread, and the reload starts only after it.
		/// </summary>
		public async Task UpdateDisplay(ListPresenterTreeItem treeitem, IMarkEx selectinlist)
		{
			if (treeitem != null && treeitem != _treeItem)
			{
				Application.Instance.Invoke(() =>
				{
					_treeItem = treeitem;
					// The handler is detached while the filter shows the node's stored
					// QueryFilter, so setting the text does not start a second reload.
					_textFilter.TextChanged -= TextFilter_TextChanged;
					_textFilter.Text = _treeItem.QueryFilter;
					_textFilter.TextChanged += TextFilter_TextChanged;
					InitializeComponent();

					if (_treeItem == null)
						_treeSelection = null;
					else
					{
						_treeSelection = new Selection(_treeItem.MarkEx);
						SetupColumns();
						SetupRowHeight();

						// The node's formatting handler is attached to the freshly built grid each
						// time the node changes.
						if (_treeItem.CellFormattingHandler != null)
							_list.CellFormatting += _treeItem.CellFormattingHandler;
					}
				});


				// After loading, either the first row is selected or the row of selectinlist is
				// selected and scrolled to.
				Action db = selectinlist == null ? (Action)MarkFirstItem : delegate { SelectIndexInList(selectinlist); };

				// je nach typ haben wir das buch offen, oder nicht, das mssen wir wissen, wenn wir den baum direkt wechseln, wie im delete an dieser stelle

				// haben wir das buch geöffnet, dann müssen wir auch hier rausfinden, ob was markiert ist, und das direkt vorher zumachen
				// sonst ist er anschließend immer bei 1 ...
				_treeItem.CloseCursor();

				// Closing the cursor first makes LoadData fetch a new one for the node, as the
				// German comments above explain.
				LoadData(db);
			}
		}

        /// <summary>
        /// Photo lists use the thumbnail size as row height and widen the column with the given ID
        /// to 1.5 times that size; for a size of 100 the rows are 100 and the column is 150. Other
        /// datatypes use rows 24 high.
        /// </summary>
        void SetupRowHeight()
        {
            if (_treeItem.Datatype == EnumsConsts.eDatatypes.Photo)
            {
                _list.RowHeight = QvxApp.Settings.PhotoSettings.ListThumbnailSize;
                var column = _list.Columns.Where(c => c.ID == kG.lyn.QeBC(166930)).FirstOrDefault();
                if (column != null)
                    column.Width = (int)(QvxApp.Settings.PhotoSettings.ListThumbnailSize * 1.5);
            }
            else
                _list.RowHeight = 24;
        }

        /// <summary>
        /// Column zero is the fixed menu column. List_ColumnHeaderClick recognises it only by its
        /// header text, menucolumnheader, so that text must stay distinct from the node's own
        /// column headers.
        /// </summary>
        void SetupColumns()
        {
            _list.Columns.Clear();

            // Erste zeile ein menu
            _list.Columns.Add(new GridColumn { HeaderText = menucolumnheader, Sortable = true, Editable=false, Resizable=false});

            // dann die varaiablen
            foreach (var col in _treeItem.GetColumns())
                _list.Columns.Add(col);
        }

        /// <summary>
        /// A click on the menu column opens the column menu. A click on any other column resets
        /// sorting to that column and reloads the rows.
        /// </summary>
        async void List_ColumnHeaderClick(object sender, GridColumnEventArgs e)
        {
            if (e.Column.HeaderText == menucolumnheader)
            {
                ShowColumnsMenu();
                return;
            }

            _treeItem.SortingReset(e.Column as PresenterExtensions.PresenterGridColumn);

            LoadData(null);
        }

        /// <summary>
        /// ResetDisplay is passed to the column menu as the callback to run after the user changes
        /// the columns; the menu is shown only when it has items.
        /// </summary>
        void ShowColumnsMenu()
        {
            var menu = new ContextMenuEx();

            Action useraction = ResetDisplay;

            ListColumns.BuildColumnMenu(menu.Items, _treeItem.Datatype, useraction);

            if( menu.Items.Count > 0)
                    menu.Show();
        }

        /// <summary>
        /// Subscribed only by the empty-space branch of ContextMenu_Opening. It restores the
        /// explorer selection to the rows' selection and unsubscribes itself, so it runs once per
        /// opening.
        /// </summary>
        void ContextMenu_Closed(object sender, EventArgs e)
        {
            _xplorer.Selection = _selection;
            _list.ContextMenu.Closed -= ContextMenu_Closed;
        }

        /// <summary>
        /// The items are rebuilt on every opening, so they always reflect the current command
        /// states.
        /// </summary>
        void ContextMenu_Opening(object sender, EventArgs e)
        {
            var items = _list.ContextMenu.Items;
            items.Clear();

            if (_emptySpaceClicked)
            {
                // Switches the explorer to the node's own selection so that the add and import
                // commands act on the node rather than on selected rows.
                _xplorer.Selection = _treeSelection;
                items.AddRange(new List<MenuItem>
                {
                    QvxApp.XplorerManager.Active.AddCommand.CreateMenuItem(),
                    QvxApp.XplorerManager.Active.ImportCommand.CreateMenuItem()
                });
                _list.ContextMenu.Closed += ContextMenu_Closed;
                return;
            }

            // When a map control is current, its draw manager adds its own items first for the
            // command manager's first selected mark.
            SylaNor.Maps.World.Draw.DrawManager drawmanager = QvxApp.MapsManager.GetCurrentMapControlQvx()?.DrawInMap;
            drawmanager?.NewContextMenu(items, QvxApp.CommandManager.Selection.MarkFirstItem, true, true);

            items.AddRange(new List<MenuItem>
            {
                QvxApp.CommandManager.InfoCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.CommandManager.ShowInMapCommand.CreateMenuItem(),
                QvxApp.CommandManager.RemoveFromMapCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.MyLocationManager.GotoSelectionCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.CommandManager.CutCommand.CreateMenuItem(),
                QvxApp.CommandManager.CopyCommand.CreateMenuItem(),
                QvxApp.CommandManager.PasteCommand.CreateMenuItem(),
                QvxApp.CommandManager.DuplicateCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.CommandManager.DeleteCommand.CreateMenuItem(),
                QvxApp.CommandManager.RenameCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.XplorerManager.Active.AddCommand.CreateMenuItem(),
                QvxApp.XplorerManager.Active.ActiveTableCommand.CreateMenuItem(),
                QvxApp.XplorerManager.Active.ImportCommand.CreateMenuItem(),
                new SeparatorMenuItem(),
                QvxApp.CommandManager.PrintListCommand.CreateMenuItem(),
                QvxApp.CommandManager.ExportCommand.CreateMenuItem(),
                QvxApp.CommandManager.SendCommand.CreateMenuItem()
            });

            // The disk and backup group is added only when at least one of those two commands is
            // enabled.
            if (QvxApp.CommandManager.ShowOnDiskCommand.Enabled || QvxApp.CommandManager.BackupDbCommand.Enabled)
            {
                items.AddRange(new List<MenuItem>
                {
                    new SeparatorMenuItem(),
                    QvxApp.CommandManager.ShowOnDiskCommand.CreateMenuItem(),
                    QvxApp.CommandManager.BackupDbCommand.CreateMenuItem()
                });
            }
        }

        /// <summary>
        /// Returns without loading while the node is busy. The cursor is fetched on a background
        /// task and handed to the UI thread in a continuation. A cancelled load, or one replaced by
        /// a newer call, never reaches the grid.
        /// </summary>
        private void LoadData(Action postloadaction)
        {
            // we want to loading it in the backgfround an keep the ui responsive 

            if (_treeItem.Busy)
                return;

            // wir müssen jetzt den alten loader zerstören, sobald wir den neuen anzeigen. sonst wird ein altes Ergebnis geladen

            if (_loaddataCancelTokenSource != null)
            {
                _loaddataCancelTokenSource.Cancel();
                _loaddataCancelTokenSource.Dispose();
            }

            _loaddataCancelTokenSource = new CancellationTokenSource();
            var canceltoken = _loaddataCancelTokenSource.Token;

            Task.Run<IEnumerable<object>>(async () => 
                {
                    _status.ReportProgress(kG.lyn.QeBC( 191534), LanraVia.eReportStatus.Neutral, 0 /* noimage*/);
                    try
                    {
                        var result = await _treeItem.GetCursor(_status.ReportProgress, canceltoken);
                        // Enumerates the first element on the background thread before the cursor
                        // is handed to the UI.
                        result.FirstOrDefault();
                        return result;
                    }
                    catch ( Exception)
                    {
                        // A List<string> marks failure; the continuation tells it from a real
                        // cursor by its type.
                        return new List<string> { "" };
                    }
                }
            , canceltoken).ContinueWith((task) =>
            {
                // A newer LoadData call has cancelled this token, so this result is dropped.
                if (canceltoken.IsCancellationRequested)
                    return;

                if (task.Status == TaskStatus.RanToCompletion)
                {
                    Application.Instance.Invoke(() =>
                    {
                        var list = task.Result;
                        // The failure marker holds one empty string, which is reported as the
                        // error text.
                        if (list is List<string>)
                        {
                            _status.ReportProgress((list as List<string>).FirstOrDefault(), LanraVia.eReportStatus.Error, 0);
                        }
                        else
                        {
                            // Selection events stay off while the data store is swapped; the
                            // post-load action selects a row afterwards.
                            _noEvents = true;

                            string text = "";
                            try
                            {
                                _list.DataStore = list;
                                // The count is 0 when the list is null or its first element is
                                // null; otherwise it is the IList count, and the datatype for the
                                // count text comes from the first row's mark.
                                var count = list != null && list.FirstOrDefault() != null ? (list as IList).Count : 0;
                                var datatype = count > 0 ? (list.First() as ListPresenterGridItem).Mark.Datatype() : EnumsConsts.eDatatypes.Unknown;
                                text = DbHelper.CountRecords(datatype, count);
                            }
                            catch (Exception ex)
                            {
                                text = ex.Message;
                            }

                            _noEvents = false;

                            _status.ReportProgress(text, LanraVia.eReportStatus.Error, 0);
                        }

                        // Runs in both the failure and success branches, after the data store has
                        // been assigned.
                        postloadaction?.Invoke();

                        BelviVo.Search.MultiSearchControl.SelectFromShowInMap( _treeSelection);
                    });
                }
            });
        }

        /// <summary>
        /// Returns false when the grid is empty, or when the selection's first item is neither this
        /// node nor a direct child of it. Only the first mark that has the node's viewmodel and is
        /// found in the grid has its row reloaded; the method then returns true.
        /// </summary>
        public async Task<bool> UpdateRow(Selection selection, Control sender = null)
        {
            if (_list?.DataStore == null || _list.DataStore.Count() == 0)
                return false;

            if (!selection.MarkExFirstItem.IsSame(_treeItem.MarkEx) && !UID.Create(selection.MarkExFirstItem).Parent.IsEqual(_treeItem.Uid))
                return false;

            foreach (var mx in selection)
            {
                if (_treeItem.MarkEx.Viewmodel.Equals(mx.Viewmodel))
                {
                    var i = IndexOf(mx.Mark);
                    if (i > -1)
                    {
                        _noEvents = true;
                        _list.ReloadData(i);
                        _noEvents = false;
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// A QueryCursor store is searched by Id. Any other store is scanned row by row with
		/// IsSame. The result is -1 for a null mark, a null store, no match or an exception.
		/// </summary>
		private int IndexOf(IMark m)
		{
			var i = -1;

			try
			{
				if (m != null && _list.DataStore != null)
				{
					if (_list.DataStore is QueryCursor)
						i = (_list.DataStore as QueryCursor).IndexOf(m.Id);
					else
					{
						var n = -1;
						foreach (ListPresenterGridItem ldi in _list.DataStore)
						{
							// If nothing matches, i stays -1.
							n++;
							if (ldi.Mark.IsSame(m))
							{
								i = n;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// kann bei manchen Xplro bereichen, wie project eigenschaften gar nicht existieren
			}

			return i;
		}

        /// <summary>
        /// Without a QueryCursor the list is fully refreshed. If the cursor owns the selection,
        /// only the cache rows it reports as changed are reloaded. If the selection's first item is
        /// the node itself, the list is fully refreshed; otherwise nothing happens.
        /// </summary>
        public async Task RenewFromOutside(Selection selection)
        {
            var cursor = _list?.DataStore as QueryCursor;
            if (cursor == null)
            {
                await RefreshList(selection, null, true);
                return;
            }

            if (cursor.BelongsToMe(selection))
            {
                this._noEvents = true;

                // rows muss immer eine kopie sein, sonst wird da eins rausgelöscht
                var rows = this._list.SelectedRows.ToList();
                var indexes = cursor.UpdateCache(selection);
                _list.ReloadData(indexes);
                // Reapplies the rows that were selected before the reload.
                this._list.SelectedRows = rows;

                this._noEvents = false;
            }
            else if (_treeItem.MarkEx.IsSame(selection.MarkExFirstItem))
                await RefreshList(selection, null, true);
        }

		/// <summary>
		/// Reapplies the row height, then reloads through RefreshList with the current _selection.
		/// RefreshList returns false without reloading when that selection is empty or belongs to
		/// another node.
		/// </summary>
		public async Task<bool> UpdateView(string setting)
		{
			SetupRowHeight();
			return await RefreshList(_selection, null, true);
		}
	
		/// <summary>
		/// Refreshes only when the selection is non-empty, did not come from this grid, and its
		/// first item is this node or a direct child. Otherwise it returns false.
		/// </summary>
		public async Task<bool> RefreshList(Selection selection, Control sender=null, bool keepselecteditems = true)
		{
			if (sender != this._list && _treeItem != null && selection?.Count > 0 && (selection.MarkExFirstItem.IsSame(_treeItem.MarkEx) || UID.Create(selection.MarkExFirstItem).Parent.IsEqual(_treeItem.Uid)))
			{
				await Application.Instance.Invoke<Task>(async () =>
				{
					// Remembers the lowest selected row, or, when nothing is selected, the row of
					// the details control's first item.
					var i = -1;
					if (this._list.SelectedRows != null && this._list.SelectedRows.Count() > 0)
						i = this._list.SelectedRows.Min();
					if (i == -1 && this._xplorer.DetailsControl._selection != null)
						i = IndexOf(this._xplorer.DetailsControl._selection?.MarkFirstItem);

					_treeItem.CloseCursor();
					LoadData(async () =>
					{
						// After the reload the same index is selected again, or the last row when
						// the list has shrunk; for example, i = 7 with 5 rows selects row 4. When
						// the list is empty, the details view is cleared.
						if (keepselecteditems && i > -1)
						{
							var itemcount = this._list.DataStore?.Count();
							if (i < itemcount)
								this._list.SelectedRows = new List<int> { i };
							else if (itemcount > 0)
								this._list.SelectedRows = new List<int> { itemcount.Value - 1 };
							else
								await _xplorer.DetailsControl.ShowDetails(Selection.Empty, null);
						}
					});
				});
				return true;
			}
			return false;
		}

        private void List_CellEditing(object sender, GridViewCellEventArgs e)
        {
        }

        private void List_CellFormatting(object sender, GridCellFormatEventArgs e)
        {
        }

		/// <summary>
		/// For an empty list it calls List_SelectionChanged directly, so the details view shows an
		/// empty selection. Otherwise it selects row 0. The command manager is not notified in
		/// either case.
		/// </summary>
		void MarkFirstItem()                       
		{
			_reportSelectionChange = false;

			if (_list.DataStore == null || _list.DataStore.Count() == 0)
				List_SelectionChanged(null, null);
			else
				_list.SelectRow(0);

			_reportSelectionChange = true;
		}

        /// <summary>
        /// Copies SelectedItems with ToList, skips null rows, and turns each row's mark into a
        /// MarkEx through the tree item. Each call stores a new Selection object, which
        /// UpdateCommandManager's reference check then treats as changed.
        /// </summary>
        private async void List_SelectionChanged(object sender, EventArgs e)
        {
            if (_noEvents)
                return;

            try
            {
                _selection = new Selection();
                foreach (ListPresenterGridItem item in _list.SelectedItems.ToList())
                {
                    if (item != null)
                        _selection.Add(_treeItem.GetSelectedAsMarkex(item.Mark));
                }

                await _xplorer.DetailsControl.ShowDetails(_selection, null);

                if (_reportSelectionChange)
                    QvxApp.CommandManager.UpdateAfterSelectionChanged(_selection, _list, LanraVia.Db.SelectionCreator.GridView);
            }
            catch (Exception)
            {
            }
        }

		// wenn etwas bestimmtes markiert werden soll
		public bool SelectIndexInList(IMarkEx selectinlist)
		{
			// Returns false for null or when the mark is not in the grid; otherwise it selects and
			// scrolls to that row.
			if (selectinlist == null)
				return false;

			var i = IndexOf(selectinlist.Mark);
			if (i > -1)
			{
				SelectAndScrollToRow(i);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Replaces the whole selection with this single row before scrolling to it.
        /// </summary>
        public void SelectAndScrollToRow(int row)
        {
            this._list.SelectedRows = new List<int> { row };
            this._list.ScrollToRow(row);
        }

        /// <summary>
        /// False, so drops cannot be inserted between rows of this list.
        /// </summary>
        bool IDragDrop.AllowInsert
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The node's selection is always the paste target; targetmarker is not used.
        /// </summary>
        DropAction IDragDrop.DropAllowSelection(Selection dragselection, IMarkEx targetmarker, DropAction pastetype)
        {
            return CopyPasteSelections.CanPaste(dragselection, _treeSelection, pastetype);
        }

        /// <summary>
        /// Files are accepted, as a copy, only when their content matches the node's category
        /// datatype.
        /// </summary>
        DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx targetmarker)
        {
            if (Filetypes.MatchContent(files, new List<EnumsConsts.eDatatypes> { this._treeSelection.CategorieDatatype }))
                return DropAction.Copy;
            return DropAction.None;
        }

        /// <summary>
        /// Pastes into the node's selection, then tells the command manager about the paste; an
        /// exception goes to Helper.ExceptionHandler and is not rethrown.
        /// </summary>
        async Task IDragDrop.DropSelection(Selection sourceselection, IMarkEx targetmarker, DropAction pasteaction, int insertindex)
        {
            try
            {
                await CopyPasteSelections.Paste(sourceselection, this._treeSelection, pasteaction, insertindex, QvxApp.MainWindow.ReportStatus);
                await QvxApp.CommandManager.UpdateAfterPaste( sourceselection, this._treeSelection, pasteaction);
            }
            catch( Exception ex)
            {
                Helper.ExceptionHandler(ex, false, null);
            }
        }

        /// <summary>
        /// Imports the dropped files into the node's selection; targetmarker is not used.
        /// </summary>
        async Task IDragDrop.DropFiles(string[] files, IMarkEx targetmarker)
        {
            var targetselection = this._treeSelection;
            await BelviVo.Import.ImportDialogs.ImportFilesInto( files, targetselection);
        }

        void SelectAll_Click(object sender, EventArgs e)
        {
            _list.SelectAll();
        }

        async void ShowParent_Click(object sender, EventArgs eventArgs)
        {
            var parent = _selection.Parent;
            if (parent.Count > 0)
                await QvxApp.XplorerManager.ShowSomething(parent.MarkExFirstItem);
        }

        /// <summary>
        /// Clearing _treeItem makes UpdateDisplay see a different node, so it rebuilds the grid and
        /// columns for the same node after the column menu changes.
        /// </summary>
        private async void ResetDisplay()
        {
            // _treeItem sonst geht bei onnodeselection nix mehr an der alten zelle
            var treeitem = _treeItem;

            _treeItem = null;

            await UpdateDisplay(treeitem, null);
        }
    }
}
