/*
 * Builds and shows a modal dialog for choosing a table. Each connected database that has
 * categories for the selection's datatype becomes a parent row, and those categories become its
 * child rows. The row that matches the selection's current category and view is preselected, and
 * its parent is expanded. OK is enabled only while a category row is selected. On OK, the chosen
 * category is assigned to the selection and, if the checkbox is ticked, is also set as the active
 * explorer instance's table.
 */
using System;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
	using LanraVia.Db;
	using LanraVia.Localization;
	using static BelviVo.QvxApp;
	using LanraVia.Portal;

	/// <summary>
	/// Select table dialog
	/// </summary>
	public class SelectTable
	{
		/// <summary>
		/// Shows the selection dialog async.
		/// </summary>
		/// <param name="selection">The selection.</param>
		/// <returns></returns>
		public static async Task ShowAsync(Selection selection)
		{
			// Declared before the list so the SelectionChanged handler can capture it, since that
			// handler reads dialog.DefaultButton.
			DialogEx dialog = null;
			var treeItems = new TreeGridItemCollection();
			TreeGridItem selectedItem = null;
			var viewlist = await QvxApp.ConnectionManager.FindConnectedDatabasesAsync(DatabaseFactory.StandardDb());
			foreach (var view in viewlist)
			{
				var catlist = view.GetCategories(selection.Datatype);
				// Databases with no categories of this datatype get no parent row at all.
				if (catlist.Count > 0)
				{
					var parentItem = new Maps.PmTreeGridItem(DbHelper.NewMarkEx(new FileItem()
					{
						Source = view.Path,
						Name = view.Name
					},null));
					treeItems.Add(parentItem);

					foreach (var cat in catlist)
					{
						var child = new Maps.PmTreeGridItem(DbHelper.NewMarkEx(cat, view,null));
						parentItem.Children.Add(child);
						// Both the category id and the view path must match, so an equal id in
						// another database is not preselected.
						if (cat.Id == selection.MarkFirstItem.IdCat && view.Path == selection.DestViewmodel.Path)
						{
							parentItem.Expanded = true;
							selectedItem = child;
						}
					}
				}
			}

			var list = new ListPresenter(SelectionCreator.Listview);
			list.Columns.Add(PresenterExtensions.ImageTextIconNameColumn);
			list.DataStore = treeItems;
			list.SelectionChanged += delegate (object s, EventArgs e) 
			{
				var item = list.SelectedItem as Maps.PmTreeGridItem;
				var cat = item.MarkEx;
				// OK is enabled only when the selected row's mark is a CatEx; the database rows
				// are built from a FileItem instead.
				dialog.DefaultButton.Enabled = cat is CatEx;
			};
			list.Focus();
			var chkSetDefault = new CheckBox()
			{
				Text = AppResources.TableSetDefault,
				Checked = true
			};
			var contentLayout = new StackLayout() {
				Orientation = Orientation.Vertical,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Padding = 6,
				Spacing = 6
			};
			contentLayout.Items.Add(new StackLayoutItem(list, true));
			contentLayout.Items.Add(chkSetDefault);
			var content = contentLayout;

			var title = AppResources.TableSelect;
			var hint = string.Format(AppResources.TableSelectHint, DbHelper.DatatypeToString(selection.Datatype));
			Action afterShow = delegate ()
			{
				var item = list.SelectedItem as Maps.PmTreeGridItem;
				var cat = item.MarkEx;
				// Runs only on OK, which the handler above enables only while a category row is
				// selected.
				DefaultTables.AssignViewmodelAndCat(selection, new Selection(cat));
				if (chkSetDefault.Checked.Value)
				{
					QvxApp.XplorerManager.ActiveInstance?.SetActiveTable(cat);
				}
			};
			dialog = new DialogEx(title, hint, content, null, okaction: afterShow, resizable: true, restoreposition: false) { Size = new Size(350, 400) };
			dialog.HideKeepOpen();

			// Set after the dialog exists, because this assignment fires the handler that touches
			// dialog.DefaultButton. If no row matched, selectedItem stays null.
			list.SelectedItem = selectedItem;

			await dialog.ShowModalAsync();
		}
	}
}
