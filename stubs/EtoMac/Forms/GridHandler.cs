// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): a headless grid or tree grid
// keeps its selection as row numbers and reads the selected items from its data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace Eto.Mac.Forms
{
	public class GridHandler : ControlHandler
	{
		List<int> rows = new List<int>();

		Grid.ICallback Callback => (Grid.ICallback)Callbacks;

		IList<object> Items => (Proxy.Stored("DataStore") as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();

		public IEnumerable<int> SelectedRows
		{
			get => rows.ToList();
			set
			{
				rows = value?.Distinct().ToList() ?? new List<int>();
				Changed();
			}
		}

		public IEnumerable<object> SelectedItems
		{
			get
			{
				if (Owner is TreeGridView)
					return Proxy.Stored("SelectedItem") is object item ? new[] { item } : new object[0];
				var items = Items;
				return rows.Where(r => r >= 0 && r < items.Count).Select(r => items[r]).ToList();
			}
		}

		public ITreeGridItem SelectedItem
		{
			get => Proxy.Stored("SelectedItem") as ITreeGridItem;
			set
			{
				if (Equals(value, SelectedItem))
					return;
				Proxy.Store("SelectedItem", value);
				Proxy.RaiseChanged("SelectedItem");
				Callback?.OnSelectionChanged((Grid)Owner, EventArgs.Empty);
			}
		}

		public void SelectRow(int row)
		{
			if (!Value<bool>("AllowMultipleSelection"))
				rows.Clear();
			if (!rows.Contains(row))
				rows.Add(row);
			// SelectionChanged is raised even when the row was already selected, where an AppKit
			// table view notifies only when its selection changes.
			Changed();
		}

		public void UnselectRow(int row)
		{
			if (rows.Remove(row))
				Changed();
		}

		public void SelectAll()
		{
			rows = Enumerable.Range(0, Items.Count).ToList();
			Changed();
		}

		public void UnselectAll()
		{
			rows.Clear();
			Changed();
		}

		void Changed() => Callback?.OnSelectionChanged((Grid)Owner, EventArgs.Empty);
	}
}
