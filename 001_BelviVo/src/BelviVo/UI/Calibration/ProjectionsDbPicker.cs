/*
 * Lists stored projection parameters in a grid and reports row selection through OnNewValue. The
 * rows are filtered by a query chosen in an option picker and by free text. Both filter controls
 * call DissplayRecords with the current option value and text, and it rebuilds the grid's data
 * from a fresh query each time. Value maps between grid rows and ProjParams through each row's
 * Mark.
 */
using Eto.Forms;
using LanraVia.Db;
using BelviVo.UI.Xplorer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanraVia;
using System.Threading;

namespace BelviVo.UI.Calibration
{
	public class ProjectionsDbPicker : IProjParamsPicker<ProjParams>
	{
		private readonly GridView _list;
		private readonly Eto.Forms.Label _counts;
		private readonly TableLayout _table;

		public ProjectionsDbPicker(ParameterMode mode)
		{
			_list = new GridView();
			_list.Columns.Add(PresenterExtensions.TextColumn(LanraVia.Localization.AppResources.ColumnNumber, LanraVia.Localization.AppResources.ColumnNumber, TextAlignment.Right));
			_list.Columns.Add(PresenterExtensions.CommentColumn);
			_list.Columns.Add(PresenterExtensions.TextColumn(LanraVia.Localization.AppResources.ColumnUsedForTiles, LanraVia.Localization.AppResources.ColumnUsedForTiles, TextAlignment.Left));
			_list.SelectionChanged += _list_SelectionChanged;
			_counts = new Eto.Forms.Label();
			var textfilter = new LabelTextbox(LanraVia.Localization.AppResources.ColumnProj4, "");
			var pickerType = new OptionPicker<string>("Filter");
			// The mode decides which query options exist: All offers three and Datums offers one.
			// Each value string becomes the base of the query, and its label is what the user
			// sees.
			if(mode == ParameterMode.All)
			{
				pickerType.ValueLabels = new List<string>() { LanraVia.Localization.AppResources.FindAll, QvxEpsgImport.NameLocalized, QvLoc.Resources.Resources7.r1827 };
				pickerType.Values = new List<string>() { "private void DbFilter(x) {true;}", $"private void DbFilter(x) {{ x is {QvxEpsgImport.Name}; }}", $"private void DbFilter(x) {{ x is {QvxEpsgImport.EpsgIOImportName}; }}" };
			}
			else if (mode == ParameterMode.Datums)
			{
				pickerType.ValueLabels = new List<string>() { QvxEpsgImport.NameDatumsLocalized };
				pickerType.Values = new List<string>() { $"private void DbFilter(x) {{ x is {QvxEpsgImport.EpsgDatumsImport}; }}" };
			}

			pickerType.OnNewValue += s => { DissplayRecords(pickerType.SelectedItem, textfilter.Text); };
			pickerType.SelectedItem = pickerType.Values.First();

			textfilter.OnNewValue += (s) =>
			{
				DissplayRecords(pickerType.SelectedItem, textfilter.Text);
			};
			_table = StandardLayouts.Table(StandardLayouts.StdLayoutV(pickerType, textfilter, null, _counts, 6), new TableRow(_list) { ScaleHeight = true }, new Eto.Drawing.Size(6, 6));
		}
		void DissplayRecords(string filter, string text)
		{

			var projdbViewModel = QvxApp.DatabaseFactory.ProjectionsDb;

			var conn = new QueryCursor(QvxApp.MainWindow.ReportStatus, CancellationToken.None);
			var q = filter;
			// Non-empty text appends a clause matching rows whose Source or Info contains it.
			// Apostrophes are doubled so they stay inside the quoted literal, so "o'x" becomes
			// '%o''x%'.
			if (!string.IsNullOrEmpty(text))
				q += $"\nwhere {nameof(ProjParams.Source)} like '%{text.Replace("'", "''")}%'\nor {nameof(ProjParams.Info)} like '%{text.Replace("'", "''")}%'";

			// The table name is the literal "ProjParams" taken from nameof. The cursor becomes the
			// grid's data store, and its ICollection count feeds the counts label.
			conn.SetQuery<ProjParams>(projdbViewModel.GetConenction(), nameof(ProjParams), 0, q, "", null);
			_list.DataStore = conn;
			var count = ((ICollection)conn).Count;
			_counts.Text = DbHelper.CountRecords(EnumsConsts.eDatatypes.ProjParams, count);
		}
		public Control PickerControl => _table;

		public ProjParams Value
		{
			get => (_list.SelectedItem as ListPresenterGridItem)?.Mark as ProjParams;
			set
			{
				// Compares each row's Mark with Equals. When no row matches, nothing is selected,
				// scrolled or focused.
				var item = _list.DataStore.FirstOrDefault(i => ((i as ListPresenterGridItem).Mark as ProjParams).Equals(value));
				if (item != null)
				{
					var idx = (item as ListPresenterGridItem).IndexOf;
					_list.SelectRow(idx);
					_list.ScrollToRow(idx);
					_list.Focus();
				}
			}
		}

		public event ProjParamsChangedDelegate<ProjParams> OnNewValue;

		void _list_SelectionChanged(object sender, EventArgs e)
		{
			// Forwards null when the selection is cleared or the selected row is not a grid item.
			var sel = (_list.SelectedItem as ListPresenterGridItem)?.Mark as ProjParams;
			OnNewValue?.Invoke(sel);
		}
	}
}
