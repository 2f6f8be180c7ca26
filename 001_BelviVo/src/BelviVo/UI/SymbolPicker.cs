/*
 * Shows a label, a button with the current symbol's bitmap and the symbol's full name in one
 * horizontal row, and opens a modal dialog for picking a new symbol when the button is clicked.
 * The dialog lists the symbols of the chosen SymbolSet, building the items on a background task
 * and then filtering them by name, sorting them by the clicked column and selecting the row that
 * matches the current Value. Confirming the dialog stores the selected item's path in Value and
 * raises OnNewValue. The Value setter redraws the button image at once but looks up the display
 * name on a worker thread, then writes it back through the UI thread.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.DragDrop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using System.Threading.Tasks;
using Eto.Drawing;
using LanraVia.Files;
using static BelviVo.QvxApp;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using LanraVia.Localization;
using static BelviVo.UI.Xplorer.PresenterExtensions;
using BelviVo.UI.Icons;

namespace BelviVo.UI
{
	/// <summary>
	/// A SymbolPicker with SymbolSet selector and filter text box
	/// </summary>
	public class SymbolPicker : StackLayout
	{
		private Label label;
		private Button _symbolButton;
		private Label _symbolName;
		private string _symbol; 	// Symbol path as it is stored in datatable 
		private int _symbolHeight;
		/// <summary>
		/// Because it is static, every instance shares it; ShowSymbolSet sets it, and the dialog's
		/// timer falls back to it when no set can be found for Value.
		/// </summary>
		private static SymbolSet _currentSymbolSet; // Needed because it is not sent as parameter to the SymbolFilter programs

		private ListPresenter _list;
		private LabelTextbox _filter;
		/// <summary>
		/// Replaced on a background task in ShowSymbolSet; SelectSymbolInGrid reads only each
		/// item's Symbol and builds fresh items for the rows that pass the filter.
		/// </summary>
		private IEnumerable<SymbolGridItem> _symbolGridItems;    // All SymbolGridItems

		private ReportProgressControl progress2;
		private OptionPicker<SymbolSet> picker;
		private Button symbolsetoptions;
		private DialogEx dialog;

		public delegate void ValueChangedDelegate(Control sender);
		public event ValueChangedDelegate OnNewValue;

		public SymbolPicker(int separatorWidth = 0, int symbolHeight = 24)
		{
			_symbolHeight = symbolHeight;
			label = new Label { Text = AppResources.TextSymbol };
			if (separatorWidth > 0)
				label.Width = separatorWidth;
			
			_symbolButton = new Button { Width = _symbolHeight, Height = _symbolHeight };
			_symbolButton.Click += ShowSymbols;
			_symbolName = new Label();

			Padding = 0;
			Spacing = 6;
			Orientation = Orientation.Horizontal;
			VerticalContentAlignment = VerticalAlignment.Top;
			Items.Add(label);
			Items.Add(_symbolButton);
			Items.Add(_symbolName);
		}


		public string Value
		{
			get
			{ return _symbol; }

			set
			{
				// The multi-value marker and an empty value both leave the button without an
				// image.
				_symbolButton.Image = (value == _multi || string.IsNullOrEmpty(value)) ? null : 
					StyleFactory.GetBitmap(new MarkStyle { Symbol = value, Flagstyle = (int)EnumsConsts.eFlagsStyle.UseBitmapColors }, 0);

				if (_symbolButton.Image != null) // Adjust image button size according to the symbol aspect ratio
				{
					// For example, a 48 by 24 bitmap gives a ratio of 2, so with a height of 24
					// the button becomes 48 by 24.
					float ratio = (float)_symbolButton.Image.Width / _symbolButton.Image.Height;
					_symbolButton.Size = new Size((int)(_symbolHeight * ratio), _symbolHeight);
				}

				_symbol = value;
				string text = "";        // Default filename
				_symbolName.Text = AppResources.TextRefresh;	// While we are refreshing the symbol name
				Task.Run(() =>			// This may take some time. Some symbols must be refreshed to determine fullname
				{
					// Values of 100 or more characters are not looked up and show the
					// not-supported text instead.
					text = 			// Find symbol fullname is slow so run it in a different thread
						value == _multi ? _multi : value.Length < 100 ? StyleFactory.FindSymbolFullName(value) : AppResources.TextNotSupport;    

				}).ContinueWith((t) => 
				Eto.Forms.Application.Instance.Invoke(() => _symbolName.Text = text));
			}
		}


		private void SelectSymbolInGrid(GridColumn sortColumn = null)
		{
			// Column 1 is the Symbol column, added after the icon column in ShowSymbols.
			if (sortColumn == null)       // if none is selected, sort Automatic
				sortColumn = _list.GetColumn(1);
				
			IEnumerable<Symbol> symbols = _symbolGridItems.Select(s => s.Symbol);
			// The match is a case-insensitive substring test against the trimmed filter text; an
			// empty filter keeps every symbol.
			IEnumerable<Symbol> filtered = string.IsNullOrEmpty(_filter.Text) ? symbols : symbols.Where(s => s.Name.ContainsCaseInvariant(_filter.Text.Trim()));
			IEnumerable<Symbol> sorted = sortColumn == null ? filtered : (sortColumn as PresenterGridColumn).Sort(filtered);
			// If Sort returns null, the grid keeps its previous rows, but the current symbol is
			// still reselected.
			if (sorted != null)
			{
				IEnumerable<SymbolGridItem> treelist = sorted.Select(symbol => new SymbolGridItem(symbol, _symbolHeight));
				_list.DataStore = new TreeGridItemCollection(treelist);
			}

			SelectCurrentSymbol();
		}

		/// <summary>
		/// Scans the rows in order and selects, focuses and scrolls to the first row that the
		/// selected set matches with Value; with no match the selection is left as it was.
		/// </summary>
		private void SelectCurrentSymbol()
		{
			SymbolSet set = picker.SelectedItem;
			for (int i = 0; i < _list.DataStore.Count; i++)
			{
				SymbolGridItem item = _list.DataStore[i] as SymbolGridItem;
				if (set.MatchWithSymbol(item.Symbol, Value))
				{
					_list.Focus();
					_list.SelectRow(i);
					_list.ScrollToRow(i);
					break;
				}
			}

			UpdateControls();
		}

		/// <summary>
		/// The dialog's default button is enabled only while a row is selected, so SelectIcon has
		/// an item to take.
		/// </summary>
		private void UpdateControls()
		{
			SymbolSet set = picker.SelectedItem;
			symbolsetoptions.Enabled = set != null && set.HasOptions;
			dialog.DefaultButton.Enabled = set != null && _list.SelectedItem != null;
		}


		/// <summary>
		/// Clears the grid and shows an indeterminate progress bar, builds the items off the UI
		/// thread, and then fills and selects on the UI thread before setting the progress back to
		/// idle.
		/// </summary>
		private void ShowSymbolSet()
		{
			_currentSymbolSet = picker.SelectedItem;
			symbolsetoptions.Enabled = _currentSymbolSet.HasOptions;

			// Show/hide import icons button
			_list.Columns[2].Visible = _currentSymbolSet is FolderSymbolSet;
			_list.Clear();

			progress2.ReportProgress("", eReportStatus.InfiniteDeterminatedProgress);
			Task.Run(() =>
			{
				// ToList makes the items, and the bitmaps they render, on the worker thread rather
				// than lazily later on the UI thread.
				_symbolGridItems = _currentSymbolSet.Symbols.Select(symbol => new SymbolGridItem(symbol, _symbolHeight)).ToList();
			}).ContinueWith((t) =>
			Eto.Forms.Application.Instance.Invoke(() =>
			{
				SelectSymbolInGrid();
				progress2.ReportProgress("", eReportStatus.Idle);
			}));
		}

		/// <summary>
		/// A null list from the file dialog means nothing was chosen, and nothing changes;
		/// otherwise each file is copied into SymbolsDir under its own file name before the set is
		/// re-read.
		/// </summary>
		private void ImportIcons()
		{
			List<string> filenames = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportIcons, AppResources.TextImportNewSymbolInAmen, null, this);

			if (filenames != null)
			{
				foreach (string filename in filenames)
				{
					// Copy to relevant import folder
					string targetfile = Path.Combine(SymbolsDir, Path.GetFileName(filename));
					FileOperations.CopyFile(filename, targetfile, false, false);
				}

				picker.SelectedItem.Refresh();		// Read new symbols
				ShowSymbolSet();
			}
		}



		private async void ShowSymbols(object sender, EventArgs e)
		{

			// Create Grid list of symbols
			_list = new ListPresenter(selectionCreator: SelectionCreator.None, sortColumnClicked: SelectSymbolInGrid);
			_list.Columns.Add(_list.IconColumn);
			_list.Columns.Add(_list.CreateColumn(AppResources.TextSymbol, AppResources.TextSymbol, AppResources.TextSymbol));
			_list.Columns.Add(_list.CreateColumn(AppResources.TextDescription, AppResources.MenuFile, AppResources.TextDescription));
			_list.SelectedItemChanged += (s5, e5) => UpdateControls();

			// Description filter box
			const int width = 90;
			_filter = new LabelTextbox(AppResources.TextFilter, "", width);
			// Every filter change rebuilds and reselects the whole grid.
			_filter.OnNewValue += (s) => SelectSymbolInGrid();

			// Picker for choosing SymbolSet
			picker = new OptionPicker<SymbolSet>(AppResources.TextSymbolSet, width)
			{
				ValueLabels = StyleFactory.SymbolSets.Select(s => s.Name).ToList(),
				Values = StyleFactory.SymbolSets
			};
			picker.OnNewValue += s => ShowSymbolSet();

			symbolsetoptions = new Button
			{
				Image = IconFactory.GetWindowIcon("MapCreator.folder-import-2.png"),
				Size = EtoHelper.ButtomImageSize
			};
			// Opens a popup menu with import and refresh commands, separated by a divider.
			symbolsetoptions.Click += (s1, e1) =>
			{
				PopupMenuCommandEx addcommand = new PopupMenuCommandEx(Import_Click) { Text = AppResources.TextImportIcon };
				PopupMenuCommandEx refreshcommand = new PopupMenuCommandEx(Refresh_Click) { Text = AppResources.TextRefresh };
				List<MenuItem> cmdlist = new List<MenuItem> { addcommand, new SeparatorMenuItem(), refreshcommand  };

				ContextMenuEx menu = new ContextMenuEx();
				menu.Items.AddRange(cmdlist);
				menu.Show();
			};


			// Create progress bar
			progress2 = new ReportProgressControl(false);

			StackLayout toprow = StandardLayouts.StdLayoutV(_filter, null, progress2);

			StackLayout firstrow = StandardLayouts.StdLayoutV(new StackLayoutItem(picker, true), symbolsetoptions);

			// Create content
			StackLayout layout = new StackLayout
			{
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Padding = 6,
				Spacing = 6,
				Items = 
				{
					firstrow,
					toprow,
					new StackLayoutItem(_list, true)
				}
			};

			// SelectIcon is passed to the dialog as the action for its selected button.
			dialog = new DialogEx(AppResources.TextSymbol,
				AppResources.ChooseNewSymbol, layout, AppResources.TextSelected, SelectIcon, true, true, false)
			{ Size = new Size(300, 500) };
			QvxApp.Settings.Dialogs.LoadPosition(dialog); // lets restore the size and position

			// Fires once, half a second after start, because it stops itself; it selects the set
			// that holds Value, or else the set shown last.
			var timer = new UITimer { Interval = 0.5 };
			timer.Elapsed += (s3, e3) =>
			{
				timer.Stop();
				SymbolSet set;     // Find what SymbolSet the symbol belongs to
				Symbol symbol;
				StyleFactory.TryFindSymbolSet(Value, out set, out symbol);
				picker.SelectedItem = set ?? _currentSymbolSet;
				UpdateControls();
			};
			timer.Start();

			await dialog.ShowModalAsync();



			// Stores the item's path form, not its name, so Value keeps the format that
			// SymbolGridItem produces.
			void SelectIcon()
			{
				SymbolGridItem selectedItem = _list.SelectedItem as SymbolGridItem;
				if (selectedItem != null)
				{
					Value = selectedItem.Iconpath;
					OnNewValue?.Invoke(this);
				}
			}

			void Import_Click(object s3, EventArgs e3)
			{
				ImportIcons();
			}

			void Refresh_Click(object s3, EventArgs e3)
			{
				picker.SelectedItem.Refresh();
				ShowSymbolSet();
			}

		}

		/// <summary>
		/// The getter reflects only the label, while the setter applies the value to all three
		/// child controls.
		/// </summary>
		public override bool Enabled
		{
			get { return label.Enabled; }
			set
			{
				label.Enabled = value;
				_symbolButton.Enabled = value;
				_symbolName.Enabled =  value;
			}
		}

		/// <summary>
		/// Converts the symbol's resource to a path and renders its icon once, when the item is
		/// constructed.
		/// </summary>
		internal class SymbolGridItem : ListPresenterItem
		{
			public Symbol Symbol { get; private set; }
			public SymbolGridItem(Symbol symbol, int symbolHeight) : base(null)
			{
				Symbol = symbol;	// Store it for later references
				Iconpath = Rootfolder.ToQvmPath(symbol.Resource);      // After refresh all symbol paths can not be used anymore 

				// Get icon for this symbol
				Waypoint waypoint = new Waypoint { Name = Name, Symbol = Iconpath, Size1 = 100 };
				_icon = StyleFactory.GetBitmap(waypoint, symbolHeight);
			}

			public string Name { get { return Symbol.Name; } }
			public string Iconpath { get; private set; }
			private Image _icon;
			protected override Image Icon { get { return _icon; } }
		}



		/// <summary>
		/// Marker value shown when several differing symbols are edited together.
		/// </summary>
		private string _multi = "<multiple>";
		public bool HasValue
		{
			// True for an empty Value as well; only the multi-value marker gives false.
			get { return Value != _multi;  }
		}

		/// <summary>
		/// Non-null entries from index 0 onward set or compare Value: ["a", null, "a"] gives "a"
		/// and ["a", "b"] gives the marker; because only index 0 seeds Value, [null, "b"] compares
		/// "b" against "" and also gives the marker.
		/// </summary>
		public void InitializeIcon(List<string> symbollist)
		{
			Value = "";
			for (int i = 0; i < symbollist.Count; i++)
				if (symbollist[i] != null)
				{
					if (i == 0)
						Value = symbollist[i];
					else if (Value != symbollist[i])
					{
						Value = _multi;
						break;
					}
				}
		}

	}
}
