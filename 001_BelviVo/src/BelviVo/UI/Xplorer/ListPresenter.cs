/*
 * A tree grid that lists marks as ListPresenterItem rows, keeps a Selection built from the
 * selected rows, and hands selection, double-click and context-menu work to an optional
 * IPresenterExtra and the application's command manager. The constructor wires every grid event.
 * The selection handler rebuilds Selection, then informs the command manager and then the extra.
 * UID lookups search the top-level rows, optionally the selected row first, through
 * PresenterExtensions.FindItemByUid. The refresh methods use these lookups on the UI thread to
 * swap a row's MarkEx and reload it, then put back the previously selected row.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.DragDrop;

#endregion

namespace BelviVo.UI.Xplorer {
	public partial class ListPresenter : TreeGridView {
		/// <summary>
		/// Passed to the command manager on selection updates and to the drag-drop hook.
		/// </summary>
		public SelectionCreator _control;
		private IPresenterExtra _extra;
		/// <summary>
		/// Receives the clicked column after its sort order was toggled; it can be null, but the
		/// header handler is only attached when it is not.
		/// </summary>
		private System.Action<PresenterExtensions.PresenterGridColumn> _refillGridAction;

		/// <summary>
		/// Null until the first selection change; each change replaces it with a new Selection.
		/// </summary>
		public Selection Selection { get; private set; }

		public ListPresenter(SelectionCreator control) : this(control, null, null, false, false, false, null, null) {
		}

		/// <summary>
		/// extra gets the selection, double click and context menu of the grid; dragdrop makes the
		/// grid a drop target and reorderable lets its rows be dragged. sortColumnClicked refills
		/// the grid after a header click.
		/// </summary>
		public ListPresenter(SelectionCreator selectionCreator, IPresenterExtra extra = null, IDragDrop dragdrop = null,
			bool multiselect = false, bool reorderable = false, bool reordercolumnenabled = false,
			System.Action<PresenterExtensions.PresenterGridColumn> sortColumnClicked = null,
			EventHandler<GridCellFormatEventArgs> cellformatting = null) {
			_control = selectionCreator;
			_extra = extra;
			_refillGridAction = sortColumnClicked;
			// -1 makes the size handler return at once, so no column is stretched.
			FillColumn = -1;
			AllowMultipleSelection = multiselect;
			AllowColumnReordering = reordercolumnenabled;
			DataStore = new TreeGridItemCollection();
			ContextMenu = new ContextMenu();

			// The header handler calls the refill callback without a null check, so it is attached
			// only when a callback exists.
			if (sortColumnClicked != null)
				ColumnHeaderClick += ListPresenter_ColumnHeaderClick;
			if (cellformatting != null)
				CellFormatting += cellformatting;
			SizeChanged += ListPresenter_SizeChanged;
			MouseUp += ListPresenter_CellMouseUp;
			KeyDown += ListPresenter_KeyDown;
			CellDoubleClick += ListPresenter_CellMouseDoubleClick;
			SelectedItemChanged += ListPresenter_SelectedItemChanged;
			ContextMenu.Opening += ListPresenter_ContextMenuOpening;
			GotFocus += (s, e) => _extra?.GotFocus();

			// The hook is installed for a drop target, row reordering or both; the last argument
			// enables dropping only when a dragdrop handler was given.
			if (dragdrop != null || reorderable)
				BelviVo.UI.DragDrop.DragDropManager.HookDragDrop(dragdrop, this, selectionCreator, reorderable, dragdrop != null);
		}

		#region Cell bindings

		// Control properties bound by the explorer cells, and the row properties of
		// ListPresenterItem they show.
		public const string ImagePropertyName = nameof(ImageView.Image);
		public const string ItemImagePropertyName = nameof(ListPresenterItem.ItemImage);
		public const string IsCheckedPropertyName = nameof(CheckBox.Checked);
		public const string ItemIsCheckedPropertyName = nameof(ListPresenterItem.ItemIsChecked);
		public const string IsRunningPropertyName = nameof(Spinner.Enabled);
		public const string IsBlinkingPropertyName = nameof(ListPresenterItem.IsBlinking);
		public const string IsVisiblePropertyName = nameof(Control.Visible);
		public const string ColumnTextPropertyName = nameof(Label.Text);
		public const string DescriptionPropertyName = "CheckBoxVisible";

		#endregion

		public GridColumn IconColumn => PresenterExtensions.ImageColumn;

		public GridColumn CreateColumn(string id, string header, string property) => PresenterExtensions.CreateColumn(id, header, property);

		/// <summary>
		/// The column at index i, null when there is none.
		/// </summary>
		public GridColumn GetColumn(int i) => i >= 0 && i < Columns.Count ? Columns[i] : null;

		/// <summary>
		/// Runs on the UI thread. For each mark it finds the first row with the same UID among
		/// expanded nodes, stores the new MarkEx and reloads that row without its children. Marks
		/// with no such row are skipped. The selected row is read before the loop and assigned back
		/// afterwards.
		/// </summary>
		public async Task SelectSelection(Selection selection) {
			await Application.Instance.Invoke(async () => {
				ITreeGridItem selected = SelectedItem;
				foreach (IMarkEx markex in selection) {
					ListPresenterItem treeitem = await GetTreeItemFromMarkEx(markex);
					if (treeitem == null)
						continue;
					treeitem.MarkEx = markex;

					ReloadItem(treeitem, false);
				}

				SelectedItem = selected;
			});
		}

		/// <summary>
		/// Null yields null; otherwise the mark becomes a UID and the search covers only expanded
		/// nodes by default.
		/// </summary>
		public async Task<ListPresenterItem> GetTreeItemFromMarkEx(IMarkEx markex, bool only_expanded_nodes = true) {
			if (markex == null)
				return null;

			UID uid = UID.Create(markex);

			return await GetListPresenterItemFromUID(uid, only_expanded_nodes);
		}

		public void SetColumnVisibility(string columnheadertext, bool visibility) {
			// Matches a PresenterGridColumn by its Title and any other column by its header text;
			// only the first match changes.
			GridColumn column = Columns.FirstOrDefault(c => ((c as PresenterExtensions.PresenterGridColumn)?.Title ?? c.HeaderText) == columnheadertext);
			if (column != null)
				column.Visible = visibility;
		}

		/// <summary>
		/// The items on the top level of the tree; empty while no data store is set.
		/// </summary>
		public TreeGridItemCollection Root() => DataStore as TreeGridItemCollection ?? new TreeGridItemCollection();

		public void CollapseAllFirstLevelItems() {
			// Only children of top-level rows are considered, and only expanded ones, because
			// CollapseNode toggles and would open a closed node. Top-level rows keep their state.
			foreach (ListPresenterItem item in DataStore as TreeGridItemCollection) {
				foreach (ITreeGridItem sub_item in item.Children) {
					if (sub_item.Expanded) {
						CollapseNode(sub_item as TreeGridItem);
					}
				}
			}
		}

		public void Clear() {
			// A fresh empty store plus ReloadData empties the visible grid.
			DataStore = new TreeGridItemCollection();
			ReloadData();
		}

		/// <summary>
		/// An invalid UID returns null. Otherwise the selected row, when asked for, is searched
		/// before each top-level row in order, and the first hit wins. If the selected row is also
		/// a top-level row, it is searched twice.
		/// </summary>
		public async Task<ListPresenterItem> GetListPresenterItemFromUID(UID uid, bool only_expanded_nodes,
			bool selected_node_first = false) {
			if (uid.IsValid==false)
				return null;

			List<ListPresenterItem> nodes = new List<ListPresenterItem>();

			if (selected_node_first && SelectedItem != null)
				nodes.Add(SelectedItem as ListPresenterItem);
			
			if (DataStore != null) {
				for (int i = 0; i < DataStore.Count; i++)
					nodes.Add(DataStore[i] as ListPresenterItem);
			}
			
			
			foreach (ListPresenterItem item in nodes) {
				ListPresenterItem result = await PresenterExtensions.FindItemByUid(item, uid, only_expanded_nodes, this);
				if (result != null)
					return result;
			}

			return null;
		}

		/// <summary>
		/// Like SelectSelection, but every matching row for each mark's UID is updated, not only
		/// the first, and null marks are skipped.
		/// </summary>
		public async Task Refresh_First_Level_Nodes_From_Markex_List(Selection selection) { 
			await Application.Instance.Invoke(async () => {
				ITreeGridItem selected=SelectedItem;
				foreach (IMarkEx markex in selection) {
					if (markex == null)
						continue;
					UID uid=UID.Create(markex);
					List<ListPresenterItem> items = await GetListPresenterItemsFromUID(uid);
					foreach (ListPresenterItem item in items) {
						item.MarkEx = markex;
						
						ReloadItem(item, false);
					}
				}
				SelectedItem = selected;
			});
		}

		/// <summary>
		/// Each searched root adds at most one match, so a UID present twice under one root yields
		/// one item. An invalid UID gives an empty list. When the selected row is searched first
		/// and is also a root, the same item can appear twice.
		/// </summary>
		public async Task<List<ListPresenterItem>> GetListPresenterItemsFromUID(UID uid, bool only_expanded_nodes = true, bool selected_node_first = false) {
			

			List<ListPresenterItem> result = new List<ListPresenterItem>();
			if (uid.IsValid) {
				List<ListPresenterItem> nodes = new List<ListPresenterItem>();

				if (selected_node_first && SelectedItem != null)
					nodes.Add(SelectedItem as ListPresenterItem);
				
				if (DataStore != null) {
					for (int i = 0; i < DataStore.Count; i++)
						nodes.Add(DataStore[i] as ListPresenterItem);
				}
				
				
				foreach (ListPresenterItem item in nodes) {
					ListPresenterItem res = await PresenterExtensions.FindItemByUid(item, uid, only_expanded_nodes, this);
					if (res != null)
						result.Add(res);
				}
			}

			return result;
		}


		#region Member Control Settings

		/// <summary>
		///     If it is -1, no column is set for auto fill
		/// </summary>
		public int FillColumn { get; set; }

		public bool SetCursorOnDoubleClick { get; set; }

		#endregion

		#region Events

		private void ListPresenter_ColumnHeaderClick(object sender, GridColumnEventArgs e) {
			// The foreach casts every column to PresenterGridColumn. The clicked column toggles
			// its order and triggers the refill, and every other column is cleared, so only one
			// column carries a sort order.
			foreach (PresenterExtensions.PresenterGridColumn col in Columns) {
				if (col.Equals(e.Column)) {
					col.ToggleOrder();
					_refillGridAction(col);
				}
				else
					col.SetNoOrder();
			}
		}

		private void ListPresenter_SizeChanged(object sender, EventArgs e) {
			if (FillColumn == -1)
				return;

			// Fixed columns count their width, auto-sized ones a flat 50, plus 20 spare. For
			// example, a fixed 100 column and an auto column before fill column 2 give 170; a 600
			// wide grid then sets the fill column to 430. AutoSize is turned off so that width
			// holds.
			int width = 0;
			for (int i = 0; i < Columns.Count; i++)
				if (i == FillColumn)
					Columns[i].AutoSize = false;
				else if (!Columns[i].AutoSize)
					width += Columns[i].Width;
				else
					width += 50;

			width += 20;
			Columns[FillColumn].Width = Width - width;
		}

		private void ListPresenter_MouseDown(object sender, MouseEventArgs e) {
		}

		private void ListPresenter_CellMouseUp(object sender, MouseEventArgs e) {
			// A right-click on a row outside the current Selection selects that row and returns,
			// leaving the selection handler to update the command manager. Otherwise the command
			// manager is re-synced.
			if (e.Buttons == MouseButtons.Alternate) {
				if (!(GetCellAt(e.Location)?.Item is ListPresenterItem item))
					return;

				if (Selection == null || !Selection.Contains(item.MarkEx)) {
					SelectedItem = item;
					return;
				}
			}

			Procsess_CommandManagerSelection();
		}

        void ListPresenter_MouseUp(object sender, MouseEventArgs e)
        {
            // The menu is built fresh from the extra for the selected row and shown only if the
            // extra added items.
            if (e.Buttons == MouseButtons.Alternate)
            {
                ContextMenuEx ctxmnu = new ContextMenuEx();
                _extra?.ContextmenuOpening(ctxmnu.Items, SelectedItem as ListPresenterItem);

                if (ctxmnu.Items.Count > 0)
                    ctxmnu.Show(this);
            }
        }

		private void ListPresenter_LayoutChanged(object sender, EventArgs e) {
		}

		#endregion

		/// <summary>
		/// Sets column i ascending and clears the others, returning column i. Any exception, such
		/// as i out of range or a column that is not a PresenterGridColumn, is swallowed and null
		/// is returned.
		/// </summary>
		public GridColumn SetSortOrder(int i) {
			try {
				for (int x = 0; x < Columns.Count; x++) {
					PresenterExtensions.PresenterGridColumn col = Columns[x] as PresenterExtensions.PresenterGridColumn;

					if (x == i)
						col.SetOrderAscending();
					else
						col.SetNoOrder();
				}

				return Columns[i];
			} catch (Exception) {
			}

			return null;
		}

		private void ListPresenter_KeyDown(object sender, KeyEventArgs e) {
			// The D2 key toggles the selected row's expansion unless a cell is being edited, and
			// it is marked handled.
			if (e.KeyData == Keys.D2) {
				if (IsEditing == false) {
					CollapseNode(SelectedItem as TreeGridItem);
					e.Handled = true;
				}
			}
		}

		private void ListPresenter_MouseDoubleClick(object sender, GridCellMouseEventArgs e) {
		}

		private void ListPresenter_CellMouseDoubleClick(object sender, GridCellMouseEventArgs e) {
			// A row that can have tree children only toggles its expansion. Other rows go to the
			// extra first; if the extra declines, the show-in-map command runs, and the map cursor
			// moves when the option is set and the mark is an IMarkPoint.
			if (e.Item is ListPresenterTreeItem tree_item && tree_item.CanHaveTreeChildren) {
				CollapseNode(tree_item);
				return;
			}

			// Let the listener try to handle the doubleclick
			if (_extra != null && _extra.ProcessDoubleClick())
				return;

			// Listener hasn't handled the doubleclick
			QvxApp.CommandManager.ExecuteCommandNonBlocking(QvxApp.CommandManager.ShowInMapCommand);

			// Then we do the default
			if (SetCursorOnDoubleClick) {
				IMarkPoint item = (e.Item as ListPresenterItem)?.Mark as IMarkPoint;
				if (item == null) return;

				QvxApp.MapsManager.Active._mapControlQvm3.CursorLocation = item.Coordinate;
			}
		}

		private void ListPresenter_SelectedItemChanged(object sender, System.EventArgs e) {
			Selection selection = Selection.Empty;

			// With multiselect, leaf rows add their own marks and parent rows add their direct
			// children's marks. In single mode only the selected row counts. No selection or null
			// marks give an empty Selection.
			if (AllowMultipleSelection) {
				foreach (ListPresenterItem item in SelectedItems)
					if (item.Children.Count == 0)
						Sub_HandleSingleNode(item, ref selection);
					else
						Sub_HandleSingleSubNode(item, ref selection);
			}
			else
				Sub_HandleSingleNode(SelectedItem as ListPresenterItem, ref selection);

			Selection = selection;
			QvxApp.CommandManager.UpdateAfterSelectionChanged(Selection, this, _control);
			_extra?.ProcessSelectionChanged(Selection);
		}

		private void Procsess_CommandManagerSelection() {
			// Skips the update when the grid's Selection equals the command manager's current one.
			if (Selection == QvxApp.CommandManager.Selection)
				return;
			
			if (Selection != null)
				QvxApp.CommandManager.UpdateAfterSelectionChanged(Selection, this, _control);
		}

		private void Sub_HandleSingleNode(ListPresenterItem item, ref Selection selection) {
			IMarkEx markEx = item?.MarkEx;
			if (markEx == null)
				return;

			selection.Add(markEx);
		}

		private void Sub_HandleSingleSubNode(ListPresenterItem item, ref Selection selection) {
			// A map row that is a POI layer contributes its own mark instead of its children.
			// Deeper descendants are never visited.
			if (item.MarkEx is MapEx mapEx && (item.MarkEx.Mark as MapItem).IsPoiLayer) {
				Sub_HandleSingleNode(item, ref selection);
				return;
			}

			if (item.Children?.Count > 0) 
				foreach (ListPresenterItem subitem in item.Children)
					Sub_HandleSingleNode(subitem, ref selection);
		}

		private void ListPresenter_ContextMenuOpening(object sender, System.EventArgs e) {
			// The menu is cleared and rebuilt on each opening. The extra gets the current
			// Selection and adds its items, then the map adds entries for the command manager's
			// first mark. Any exception is swallowed, so the menu shows whatever was added before
			// it.
			try {
				MenuItemCollection col = ContextMenu.Items;
				col.Clear();

				ListPresenterItem item = SelectedItem as ListPresenterItem;

				_extra?.ProcessSelectionChanged(Selection);
				_extra?.ContextmenuOpening(col, item);

				SylaNor.Maps.IMapControlQvx1 abstractMap =
					QvxApp.MapsManager.ActiveInstance?._mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as
						SylaNor.Maps.IMapControlQvx1;
				abstractMap.DrawInMap?.NewContextMenu(col,
					QvxApp.CommandManager.Selection.MarkFirstItem, true, true);
			} catch (Exception) {
			}
		}

		#region Functions

		/// <summary>
		/// toggles the expansion of the item
		/// </summary>
		private void CollapseNode(TreeGridItem item)
		{
			if (item == null)
				return;

			SetNodeExpansion(item, !item.Expanded);
		}


		/// <summary>
		/// On a change, the new state is set first, then the Expanding or Collapsing event is
		/// raised and the row is reloaded with its children. Without a change, the row is reloaded,
		/// and its children only when it is expanded.
		/// </summary>
		public void SetNodeExpansion(TreeGridItem item, bool expanded) {
			if (item.Expanded != expanded) {
				item.Expanded = expanded;

				if (item.Expanded)
					OnExpanding(new TreeGridViewItemCancelEventArgs(item));
				else
					OnCollapsing(new TreeGridViewItemCancelEventArgs(item));

				ReloadItem(item, true);
			}
			else
				ReloadItem(item, expanded);
		}

		#endregion
	}




}
