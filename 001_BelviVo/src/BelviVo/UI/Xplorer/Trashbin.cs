/*
 * Shows the deleted-items search in a dialog and serves as that search control's presenter extra,
 * so its context menu offers restore, delete-forever and empty-trash commands. Selection changes
 * enable restore and delete, and a finished search with results enables empty trash. Each action
 * reports busy status, does the data work in a Task.Run task, and then reruns the search to
 * refresh the list. Errors go to the shared exception handler. Permanent deletes can also vacuum
 * the affected databases when the settings ask for it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Search;
using BelviVo.Search;
using LanraVia.Portal;

namespace BelviVo.UI.Xplorer
{
	public class Trashbin : IPresenterExtra
	{
		MultiSearchControl _search;
		Command _restoreCommand;
		Command _deleteCommand;
		Command _emptyTrashCommand;
		/// <summary>
		/// Last selection reported by the search list; restore and delete act on it.
		/// </summary>
		Selection _selection;

		public async Task ShowAsync()
		{
			// The commands are created first because the interface callbacks and SearchFinished
			// below dereference them.
			CreateCommands();
			SearchParameter param = SearchParameter.DeletedItems;
			_search = new MultiSearchControl(param, false, null, this, null, null);
			_search.OnSearchFinished += SearchFinished;

			var dialog = new DialogEx(AppResources.TextTrashbin, param.Hint, _search);
			dialog.Size = new Size(500, 400);
			dialog.HideKeepOpen();
			dialog.AbortButton.Text = AppResources.CloseButton;
			dialog.Closing += delegate (object s, System.ComponentModel.CancelEventArgs e)
			{
			};

			await dialog.ShowModalAsync();
		}

		void CreateCommands()
		{
			// All commands start disabled until a selection or a search result enables them.
			_restoreCommand = new Command(OnRestore) { MenuText = AppResources.TextRestore, Enabled = false };
			_deleteCommand = new Command(OnDelete) { MenuText = AppResources.TextDelete, Enabled = false };
			_emptyTrashCommand = new Command(OnEmptyTrash) { MenuText = AppResources.TreeApEmptyTrash, Enabled = false };
		}

		private void SearchFinished(object sender, SearchResults results)
		{
			// A null result, or one without hits, leaves empty trash disabled.
			_emptyTrashCommand.Enabled = results is object && results.HasResult;
		}

		#region IPresenterExtra
		void IPresenterExtra.ContextmenuOpening(MenuItemCollection menu, ListPresenterItem clickedItem)
		{
			// The menu is rebuilt from scratch, so it shows the same commands whichever item was
			// clicked.
			menu.Clear();
			menu.Add(_restoreCommand.CreateMenuItem());
			menu.Add(_deleteCommand.CreateMenuItem());
			menu.Add(new SeparatorMenuItem());
			menu.Add(_emptyTrashCommand.CreateMenuItem());
		}

		async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
		{
			_selection = selection;
			_restoreCommand.Enabled = !_selection.IsEmpty;
			// Delete follows restore: both need a non-empty selection.
			_deleteCommand.Enabled = _restoreCommand.Enabled;
			return true;
		}

		bool IPresenterExtra.ProcessDoubleClick()
		{
			return true;
		}

		void IPresenterExtra.GotFocus()
		{

		}
		#endregion

		async void OnRestore(object sender, EventArgs e)
		{
			_search._status.ReportProgress(AppResources.TextRestore + ": " + _selection.ToString(), eReportStatus.Busy);

			try
			{
				// The restore runs off the UI thread, and the search is then restarted so restored
				// items drop out of the list.
				await Task.Run(() => RestoreSelection());
				_search.StartSearchAutomated();
				foreach (var i in _selection)
				{
					// Each restored item is passed to the command manager on its own, wrapped in a
					// one-item selection.
					await QvxApp.CommandManager.UpdateAfterNew(new Selection(i), false);
				}
			}
			catch (Exception ex)
			{
				Helper.ExceptionHandler(ex, false, null);
			}

			// Reached after success or a handled exception, so the busy status is always cleared.
			_search._status.ReportProgress("");
		}

		void RestoreSelection()
		{
			_selection.Restore();
		}

		Task DeleteForever(Selection sel)
		{
			return Task.Run(() =>
			{
				// Vacuuming happens only if the forced delete returns true and the setting is on.
				// Each distinct view model's database is vacuumed once.
				if (sel.Delete(DeleteMode.Force) && QvxApp.Settings.XPlorer.VacuumAfterEmptyTrash)
				{
					_search._status.ReportProgress("optimizing database", eReportStatus.Busy);
					var viewlist = sel.DistinctViewmodels;
					foreach (ViewModel vm in viewlist)
					{
						vm.GetConenction().VacuumDb();
					}
				}
			});
		}

		async void OnDelete(object sender, EventArgs e)
		{
			if (Helper.AskYesNo(AppResources.TextDeleteQuestion + ": " + _selection.ToString(), null, MessageBoxDefaultButton.Yes))
			{
				_search._status.ReportProgress(AppResources.TextDelete + ": " + _selection.ToString(), eReportStatus.Busy);
				_search.Enabled = false;
				try
				{
					await DeleteForever(_selection);
					// Re-enabled before rerunning the search; finally re-enables it again to cover
					// the failure path.
					_search.Enabled = true;
					_search.StartSearchAutomated();
				}
				catch (Exception ex)
				{
					Helper.ExceptionHandler(ex, false, null);
				}
				finally
				{
					_search.Enabled = true;
					_search._status.ReportProgress("");
				}
			}
		}

		private async void OnEmptyTrash(object sender, EventArgs e)
		{
			// Empty trash works on every mark in the current results, not on the user's selection.
			var delObjects = new Selection(_search._results.Marks);
			if (delObjects == null) return;
			// The question shows how many items will be deleted, taken from the Count of
			// delObjects.
			if (Helper.AskYesNo(string.Format(AppResources.TextEmptyTrashQuestion, delObjects.Count), null, MessageBoxDefaultButton.Yes))
			{
				_search._status.ReportProgress(AppResources.TextDelete + ": " + delObjects.ToString(), eReportStatus.Busy);
				_search.Enabled = false;
				try
				{
					await DeleteForever(delObjects);
					_search.Enabled = true;
					_search.StartSearchAutomated();
				}
				catch (Exception ex)
				{
					Helper.ExceptionHandler(ex, false, null);
				}
				finally
				{
					_search.Enabled = true;
					_search._status.ReportProgress("");
				}
			}
		}
	}
}
