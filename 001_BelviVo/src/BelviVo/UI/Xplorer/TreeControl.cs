/*
 * Builds and runs the explorer's tree panel: a one-column tree grid whose root entries are the
 * root connection item, filled in by the connection manager, and a GPS device list. A selection
 * change in the tree updates the owning explorer's list control, and ExpandAndSelect can pass
 * along a mark that the list applies on the next such change only. Nodes flagged as having unknown
 * content load their children when they are expanded. The panel also builds context menus based on
 * the kind of selection, refreshes changed nodes while keeping the selected position, and passes
 * drops of selections or files onto a node to paste or import.
 */
using BelviVo.Database;
using BelviVo.Import;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia.Db;
using static BelviVo.UI.Xplorer.PresenterExtensions;
using LanraVia.Files;
using LanraVia.DragDrop;
using Eto.Drawing;

namespace BelviVo.UI.Xplorer
{
	public class TreeControl : Panel, IPresenterExtra, IDragDrop
	{
		internal ListPresenter _tree;
		private XplorerControlWithToolbar _xplorer;
		/// <summary>
		/// Set by ExpandAndSelect and used by the next ProcessSelectionChanged, which then clears
		/// it.
		/// </summary>
		private IMarkEx _onceoffSelectInList;

		/// <summary>
		/// The tree of the explorer: the connections with their folders and databases, and the
		/// GPS devices.
		/// </summary>
		public TreeControl(XplorerControlWithToolbar xplorer)
		{
			_xplorer = xplorer;
			// Starts as an empty selection so that ContextmenuOpening can call Contains before any
			// selection change has happened.
			_selection = Selection.Empty;
			Init();
			LoadClouds();
		}

		public override void Focus()
		{
			_tree.Focus();
		}

		void Init()
		{
			_tree = new ListPresenter(SelectionCreator.TreegridView, this, this); //cut, copy, paste only in List
		
			_tree.ShowHeader = false;
			_tree.Columns.Add(new PresenterGridColumn { DataCell = new CheckboxActivityImageTextCell(), HeaderText = "Data" });
			_tree.Expanding += _tree_Expanding;
			_tree.Collapsing += _tree_Collapsing;

			// With wrapping on, column 0 becomes the fill column so its text wraps at the panel
			// width.
			if (QvxApp.Settings.XPlorer.ListTreeTextWrap)
			{
				_tree.FillColumn = 0;
			}

			// This overrides the earlier false, so the header ends up shown.
			_tree.ShowHeader = true;

			this.Content = _tree;
		}

        /// <summary>
        /// Returns false if no tree item matches the UID. If the item is not already selected, or
        /// the list holds no data, selecting it raises ProcessSelectionChanged, which passes
        /// selectinlist to the list. Otherwise the list already shows this item, so the mark is
        /// selected in the list directly.
        /// </summary>
        public async Task<bool> ExpandAndSelect(UID uid, IMarkEx selectinlist = null, bool expand = false)
        {
            ListPresenterItem item = await _tree.GetListPresenterItemFromUID(uid, false, false);
            if (item != null)
			{
				if (_tree.SelectedItem != item || _xplorer.ListControl._list == null)
				{
					_onceoffSelectInList = selectinlist;
					_tree.SelectedItem = item;
				}
				else _xplorer.ListControl.SelectIndexInList(selectinlist);
                if (expand) _tree.SetNodeExpansion(item, expand);
				return true;
			}
			return false;
		}

		void LoadClouds()
		{
			TreeGridItemCollection collection = new TreeGridItemCollection();

			// The root connection item is added before PopulateTree, and the GPS list is added
			// after it.
			ListPresenterTreeItem cloudItem = QvxApp.ConnectionManager.CreateTreeItem(ConnectionManager.RootConnection);
			collection.Add(cloudItem);

			QvxApp.ConnectionManager.PopulateTree(_tree,collection);

			GpsDeviceList gps = new GpsDeviceList(new GpsDeviceListItem() { Name = ConnectionManager.DeviceListConnection.Name, Source = ConnectionManager.DeviceListConnection.Source }, _tree);
			collection.Add(gps);

			// The DataStore is assigned only after all entries are in the collection, so the tree
			// binds to the complete set.
			_tree.DataStore = collection;
		}

		
		/// <summary>
		/// Only items flagged ContentUnknown are loaded; after loading, the item is reloaded so its
		/// new children appear.
		/// </summary>
		async void _tree_Expanding(object sender, TreeGridViewItemCancelEventArgs e)
		{
			ListPresenterTreeItem item = e.Item as ListPresenterTreeItem;
			if (!item.ContentUnknown) return;
			await item.LoadUnknownContent();
			_tree.ReloadItem( e.Item, true);
		}

		void _tree_Collapsing(object sender, TreeGridViewItemCancelEventArgs e)
		{
		}

		internal Selection _selection { get;  set; }

		async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
		{
			//selection is not the full selection. use _tree.Selection
			_selection = _tree.Selection;

			// A selected item that is not a ListPresenterTreeItem reaches the list as null.
			await _xplorer.ListControl.UpdateDisplay(_tree.SelectedItem as ListPresenterTreeItem, _onceoffSelectInList);

			// Cleared so that only the selection change set off by ExpandAndSelect applies the mark, not later
			// user clicks.
			_onceoffSelectInList = null;
			return false;  //nicht in die Liste wechseln
		}

		bool IPresenterExtra.ProcessDoubleClick()
		{
			return false;
		}

		void IPresenterExtra.GotFocus()
		{
		}

		/// <summary>
		/// Info is always the first entry. The rest depends on the selection: cloud/FTP or QVMA,
		/// connection or single folder, GPS list or device, and otherwise the full set of data
		/// commands.
		/// </summary>
		void IPresenterExtra.ContextmenuOpening(MenuItemCollection mnic, ListPresenterItem item)
		{
			mnic.Add(QvxApp.CommandManager.InfoCommand);

			// If the right-clicked item is part of the current selection, the menu applies to the
			// whole selection; otherwise it applies to that item alone.
			Selection sel = _selection.Contains(item.MarkEx) ? _selection : new Selection(item.MarkEx);

			if (sel.IsCloudOrFtp || sel.IsQVMA)
			{
				bool connected=(item as ListPresenterTreeItem).Connected;
				QvxApp.XplorerManager.Active.ConnectedCheckCommand.Checked = connected;
                // The &= keeps Paste enabled only if it was already enabled and the item is
                // connected.
                QvxApp.CommandManager.PasteCommand.Enabled &= connected;
				mnic.AddRange(new MenuItem[]
				{ 
					QvxApp.XplorerManager.Active.ConnectedCheckCommand,
					new SeparatorMenuItem(),
					QvxApp.CommandManager.PasteCommand,
					new SeparatorMenuItem(),
					QvxApp.XplorerManager.Active.ImportCommand,
				});
			}
			else if (sel.IsConnection || sel.IsSingleFolder)
			{
				mnic.AddRange(new MenuItem[] //Ordner + Tabelle
				{
					QvxApp.XplorerManager.Active.RefreshCommand,
					new SeparatorMenuItem(),
					QvxApp.CommandManager.PasteCommand,
					new SeparatorMenuItem(),
					QvxApp.XplorerManager.Active.AddCommand,
					QvxApp.XplorerManager.Active.ImportCommand
				});
			}else if (sel.IsGpsDeviceList || sel.IsGpsDevice)
			{
				mnic.Add(QvxApp.XplorerManager.Active.RefreshCommand);
				if (sel.IsGpsDevice)
				{
					mnic.Add(QvxApp.CommandManager.CopyCommand);
					mnic.Add(new SeparatorMenuItem());
					mnic.Add(QvxApp.CommandManager.BackupGpsCommand);
				}

			}
			else
			{
				mnic.AddRange(new MenuItem[]
				{
					new SeparatorMenuItem(),
					QvxApp.CommandManager.ShowInMapCommand,
					QvxApp.CommandManager.RemoveFromMapCommand,
					new SeparatorMenuItem(),
					QvxApp.MyLocationManager.GotoSelectionCommand,
					new SeparatorMenuItem(),
					QvxApp.CommandManager.CutCommand,
					QvxApp.CommandManager.CopyCommand,
					QvxApp.CommandManager.PasteCommand,
					QvxApp.CommandManager.DuplicateCommand,
					new SeparatorMenuItem(),
					QvxApp.CommandManager.DeleteCommand,
					QvxApp.CommandManager.RenameCommand,
					new SeparatorMenuItem(),
					QvxApp.XplorerManager.Active.AddCommand,
					QvxApp.XplorerManager.Active.ActiveTableCommand,
					QvxApp.XplorerManager.Active.ImportCommand,
					new SeparatorMenuItem(),
					QvxApp.CommandManager.PrintListCommand,
					QvxApp.CommandManager.ExportCommand,
					QvxApp.CommandManager.SendCommand
				});
			}
			// The disk and backup entries are added only when at least one of them is enabled.
			if (QvxApp.CommandManager.ShowOnDiskCommand.Enabled || QvxApp.CommandManager.BackupDbCommand.Enabled)
				mnic.AddRange(new MenuItem[] {
					new SeparatorMenuItem(),
					QvxApp.CommandManager.ShowOnDiskCommand,
					QvxApp.CommandManager.BackupDbCommand
				});
		}

		public async Task Refresh(Selection selection)
		{
			await Refresh(selection, false);
		}

		/// <summary>
		/// Each mark is looked up in the tree and handled on the UI thread, and the returned Task
		/// is awaited. The refreshed node is the item itself when selectionisparentofnewdata is
		/// true, and its parent otherwise.
		/// </summary>
		public async Task Refresh(Selection selection, bool selectionisparentofnewdata)
		{
			foreach (IMarkEx markEx in selection)
			{
				ListPresenterItem item = await _tree.GetTreeItemFromMarkEx(markEx, true);
				if (item != null) await Application.Instance.Invoke<Task>(async () => {
					var parent = selectionisparentofnewdata ? item as ListPresenterTreeItem : item.Parent as ListPresenterTreeItem;
					if (parent != null)
					{
						int index = -1;

						var selected=_tree.SelectedItem;

						// IndexOf gives -1 if the selection is not a child of parent, in which
						// case nothing is reselected.
						if (selected != null)
							index = parent.Children.IndexOf(selected);
							
						await parent.Refresh(_tree);

						// The selection is restored by position. For example, with index 3 and 2
						// children after the refresh, child 1 (the last) is selected; with 0
						// children, the parent is selected.
						if (index > -1)
						{
							int tot = parent.Children.Count;
							if (index < tot)
								_tree.SelectedItem = parent.Children[index];
							else if (tot > 0)
								_tree.SelectedItem = parent.Children[tot - 1];
							else _tree.SelectedItem = parent;
						}

						// A node left with no children is collapsed, has its cursor closed, and is
						// reloaded.
						if (parent.Children.Count == 0)
						{
							parent.Expanded = false;
							parent.CloseCursor();
							_tree.ReloadItem(parent, true);
						}
					}
					});
			}
		}

		bool IDragDrop.AllowInsert
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A drop is judged by the paste rules, with the destination wrapped as a one-item
		/// selection.
		/// </summary>
		DropAction IDragDrop.DropAllowSelection(Selection selection, IMarkEx destination, DropAction pasteaction)
		{
			return CopyPasteSelections.CanPaste(selection, new Selection(destination), pasteaction);
		}

		async Task IDragDrop.DropSelection(Selection sourceselection, IMarkEx destination, DropAction pasteaction, int dummy)
		{
			Selection destinationselection = new Selection(destination);
			await QvxApp.CommandManager.Execute_pasteaction(sourceselection, destinationselection, pasteaction);
		}

		DropAction IDragDrop.DropAllowFiles(string[] files, IMarkEx destination)
		{
			Selection destinationselection = new Selection(destination);
			List<EnumsConsts.eDatatypes> datatypes = new List<EnumsConsts.eDatatypes>();
			datatypes.Add(destinationselection.CategorieDatatype);
			// Files are accepted, as a link, only if their content matches the datatype of the
			// destination's category.
			return Filetypes.MatchContent(files, datatypes) ? DropAction.Link : DropAction.None;
		}

		async Task IDragDrop.DropFiles(string[] files, IMarkEx destination)
		{
			Selection selection = new Selection(destination);
			// The dropped files are imported into the destination node.
			await ImportDialogs.ImportFilesInto(files, selection);
		}
	}
}
