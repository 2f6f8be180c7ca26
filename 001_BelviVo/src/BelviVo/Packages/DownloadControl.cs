/*
 * Lets the user pick a package server, loads that server's file list, narrows it by category and
 * by a text filter, and offers download, install, delete and navigation commands for each package
 * through a context menu. The constructor builds the layout and starts loading the server list.
 * Picking a server clears the view and calls FillListGrid, which fetches the list, asks the
 * PackageManager for each file's status, and fills the category picker. Category and filter
 * changes redraw the grid through SelectCatAndFilter. The loaded list in _filelist is read by the
 * filter, the server link, the download and the menu commands. The chosen server name is kept in a
 * static field, so a later Show preselects it.
 */
using Eto.Drawing;
using Eto.Forms;
using NetTopologySuite.Operation.Union;
using LanraVia;
using LanraVia.Db;
using LanraVia.DragDrop;
using LanraVia.Localization;
using LanraVia.Packages;
using BelviVo.UI;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static BelviVo.UI.Xplorer.PresenterExtensions;
using static BelviVo.UI.StandardLayouts;
using static BelviVo.UI.DialogEx;
using System.IO;
using LanraVia.Navi;
using BelviVo;
using static LanraVia.Packages.QvFiles;
using static LanraVia.Packages.PackageManager;
using System.Threading.Tasks;
using Extensions = LanraVia.Extensions;

namespace BelviVo.Packages
{
	/// <summary>
	/// Implements IPresenterExtra so that the ListPresenter, which is given this control, calls
	/// back here for the context menu, for double clicks and for selection changes.
	/// </summary>
	public class DownloadControl : TableLayout, IPresenterExtra
	{
		/// <summary>
		/// Show this control in a modal dialog
		/// </summary>
		public async static Task Show()
		{
			var dialog = new DownloadControl();
			// The dialog hosts a new control each time, so the server list and the file list are
			// fetched again on every Show.
			var dlg = new DialogEx(AppResources.PackageDownload, AppResources.PackageDownloadHint, dialog, "DownloadControl")
			{ Size = new Size(600, 800) };


			// The close caption is set first, and then the abort button's text is replaced, so the
			// single dismiss button reads as Close.
			dlg.SetCloseCaption();
			dlg.AbortButton.Text = AppResources.CloseButton;
			await dlg.ShowModalAsync();
		}

		/// <summary>
		/// Show this control with the purchases server preselected
		/// </summary>
		public async static Task ShowMyPurchases()
		{
			// Stored before Show, so that InitServers in the new control's constructor matches a
			// server by this name and selects it.
			App_Settings_QvDownloadServerName = AppResources.QvShopMyPurchases;
			Show();
		}

		/// <summary>
		/// Reads the user's packages, the modules of the account, from the server again; the
		/// account manager tells its listeners when the list has changed.
		/// </summary>
		public static async Task UpdatePackagesOnServer()
		{
			await QvxApp.AccountManager.Update();
		}

		#region fields and constructor

		private static DialogEx _dialog = null;
		private static bool _dialogLoaded = false;
		/// <summary>
		/// Static, so the last picked server name outlives the dialog and is restored by name the
		/// next time the control is built.
		/// </summary>
		static string App_Settings_QvDownloadServerName = "";


		// Fields
		QvFiles _qvFiles;
		/// <summary>
		/// The file list of the current server; it stays null until FillListGrid has loaded one.
		/// </summary>
		QvFiles.FileList _filelist;
		/// <summary>
		/// Checks and updates the install status of each package, finds its installed records and
		/// deletes its files.
		/// </summary>
		PackageManager _qmpManager;

		// Controls
		OptionPicker<QvFiles.Server> _pickServer;
		OptionPicker<string> _pickCat;
		ReportProgressControl _progress;
		ListPresenter _list;
		Label _lblServerinfo;
		LinkButton _serverUrl;
		LabelTextbox _filter;
		UITimer _timer;
		Button btnItemclick;

		// Vars
		string _catAll;

		/// <summary>
		/// Constructor
		/// </summary>
		public DownloadControl()
		{
			// A label width of 70 and a field width of 200 are shared by the three pickers so that
			// their columns line up.
			var w = 70; var width = 200;

			_progress = new ReportProgressControl(false, true, false);
			_lblServerinfo = new Label() { Text = AppResources.Info_ };
			// Stays hidden until a category change finds a list with an OriginalUrl.
			_serverUrl = new LinkButton() { Visible = false };
			_serverUrl.Click += _serverUrl_Click;

			_pickServer = new OptionPicker<QvFiles.Server>(AppResources.ServerToSearch, w, width);
			_pickServer.OnNewValue += _pickServer_OnNewValue;

			_pickCat = new OptionPicker<string>(AppResources.TextCategorie, w, width);
			_pickCat.OnNewValue += _pickCat_OnValueChanged;

			_filter = new LabelTextbox(AppResources.Filter_, "", w, width);
			_filter.KeyUp += _filter_KeyUp_;

			var btnReload = new Button()
			{
				ToolTip = AppResources.TextRefresh,
				Image = IconFactory.GetToolbarIcon("refresh", 16),
				Size = EtoHelper.ButtomImageSize,
				Style = "small",
			};
			// Reloads the server that is currently selected; unlike a server pick, it leaves the
			// saved server name as it is.
			btnReload.Click += async(x, y) => 
			{
				ClearServer();
				await FillListGrid(_pickServer.SelectedItem);
			};

			// Opens the same context menu as a right click; it starts disabled and
			// ProcessSelectionChanged enables it only while a row is selected.
			btnItemclick = new Button()
			{
				Image = IconFactory.GetToolbarIcon("menu", 16),
				Size = EtoHelper.ButtomImageSize,
				Style = "small",
				Enabled = false,
			};
			btnItemclick.Click += BtnItemclick_Click;

			_list = new ListPresenter(SelectionCreator.FilterMarkedEx, this)
			{
				ShowHeader       = false,
				FillColumn       = 0,
				SetCursorOnDoubleClick = false,
			};

			_list.Columns.Add(CheckedIconColumn("", "done16x16", "30", "30"));
			_list.Columns.Add(NameDateInfoColumn(AppResources.DateQvNameCat, 150));

			//---------- LAYOUT ----------
			Padding = new Padding(6);
			Spacing = new Size(6, 6);

			// The first row holds the server picker together with the reload and options buttons.
			Rows.Add(StandardLayouts.StdLayoutV(_pickServer, btnReload, btnItemclick, null));
			Rows.Add(_pickCat);
			Rows.Add(_filter);
			Rows.Add(_progress);
			Rows.Add(_lblServerinfo);
			Rows.Add(_serverUrl);
			Rows.Add(_list);




			//---------- INIT ----------
			_qvFiles = new QvFiles();
			// The manager reports its work to the same progress control as the downloads.
			_qmpManager = new PackageManager(new AllMyData(QvxApp.DatabaseFactory, QvxApp.FileOperations, QvxApp.HomeDir), _progress.ReportProgress);
			// InitServers runs asynchronously, so the constructor returns before the server list
			// has arrived.
			InitServers();
		}
		#endregion

		#region filesgrid clicks

		private void Grid_CellMouseDown(object sender, GridCellMouseEventArgs e)
		{
		}
		#endregion


		#region Init and clicks  server, cat, filter

		private async void _pickServer_OnNewValue(QvFiles.Server server)
		{
			// The view is cleared before the null check, so clearing the picker also empties the
			// list and the server info.
			ClearServer();
			if (server == null)
			{
				return;
			}
			DownloadControl.App_Settings_QvDownloadServerName = server.Name;
			await FillListGrid(server);
		}

		private void _pickCat_OnValueChanged(string cat)
		{
			// The text filter is reset first, so a new category shows all of its files.
			_filter.Text = "";
			SelectCatAndFilter();
			// The link is shown only when the loaded list has an OriginalUrl; its caption is the
			// list name followed by the copy-URL text.
			_serverUrl.Visible = !string.IsNullOrEmpty(_filelist.OriginalUrl);
			_serverUrl.ToolTip = _filelist.OriginalUrl;
			_serverUrl.Text = _filelist.Name + " " + AppResources.CopyUrl;
		}

		private void SelectCatAndFilter()
		{
			try
			{
				List<QvFiles.File> files;
				// No selection, or the first "all" category, means no category filter at all.
				if (_pickCat.SelectedItem == null || _pickCat.SelectedItem == _catAll)
				{
					files = _filelist.Files;
				}
				else
				{
					// Keeps files whose Categories contain the picked entry; with the category
					// "Europe", a file listed under "Europe" and "Maps" stays in the list.
					files = _filelist.Files.Where((f) => f.Categories.Contains(_pickCat.SelectedItem)).ToList();
				}

				if (!string.IsNullOrEmpty(_filter.Text))
				{
					// A case-insensitive substring match on the name, the info or DateCatSize; the
					// filter "alp" keeps a file named "Alps West".
					files = files.Where((f) =>
							Extensions.ContainsCaseInvariant(f.Name, _filter.Text)
						 || Extensions.ContainsCaseInvariant(f.Info, _filter.Text)
						 || Extensions.ContainsCaseInvariant(f.DateCatSize, _filter.Text)).ToList()
						 ;
				}

				// Each file is wrapped in a grid item that is bound to _list; the enumerable is
				// kept in _items.
				_items = files.Select((file)=>new PackagefilesTreeGridItem(file, _list));
				_list.DataStore = new Eto.Forms.TreeGridItemCollection(_items);
				// Reports the number of shown files as a finished state.
				_progress.ReportProgress(DbHelper.CountRecords(EnumsConsts.eDatatypes.other, files.Count), eReportStatus.fertig);
				_lblServerinfo.Text = _filelist.Info;
				// The grid gets a new data store, so no row is selected and the options button is
				// disabled again.
				btnItemclick.Enabled = false;
			}
			catch (Exception e)
			{}
		}

		private IEnumerable<PackagefilesTreeGridItem> _items;

		private void _filter_KeyUp_(object sender, KeyEventArgs e)
		{
			// Refilters on every key release, so the list follows the text as the user types.
			SelectCatAndFilter();
		}

		#endregion

		#region ITEMCLICK
		private void BtnItemclick_Click(object sender, EventArgs e)
		{
			var menu = new ContextMenuEx();
			// The explicit interface member can only be called through the interface, hence the
			// cast; it fills the menu for the selected row.
			IPresenterExtra _this = this as IPresenterExtra;
			_this.ContextmenuOpening(menu.Items, (_list.SelectedItem as ListPresenterItem));
			menu.Show();
		}
		#endregion

		#region Fill candidates, showstatus, backgroundtasks


		private void ClearServer()
		{
			// Empties the grid and the server texts, but keeps _filelist and the categories until
			// the next load replaces them.
			_list.Clear();
			_lblServerinfo.Text = "";
			_serverUrl.ToolTip = "";
			_serverUrl.Text = "";
		}

		private async Task InitServers()
		{
			// Fetches the published server list, then puts the default server first and the
			// OpenAndroMaps server last.
			var servers = await _qvFiles.GetServers(_progress.ReportProgress, QvFiles.DefaultServerListQvx2022);
			servers.Insert(0, QvFiles.DefaultServerQvx);
			servers.Add(MapsForge.OpenAndroMapsServer);

			_pickServer.Values = servers;

			if (servers != null)
			{
				foreach (var server in servers)
				{
					// Restores the saved server by name, but the commercial maps server is never
					// chosen this way.
					if (App_Settings_QvDownloadServerName == server.Name && server.Name != QvShopCommercialMaps.MyQvShopMapsServer.Name)
					{
						_pickServer.SelectedItem = server;
						break;
					}
				}

				// When no saved server matched, the server whose name starts with "ERX" is taken
				// on that platform, and the first entry otherwise.
				if (_pickServer.SelectedItem == null)
				{
					if (PlatformDependant.IsERX)
					{
						_pickServer.SelectedItem = servers.Find((s) => s.Name.StartsWith("ERX"));
					}
					else
					{
						_pickServer.SelectedItem = servers.FirstOrDefault();
					}
				}
			}
		}

		private async Task FillListGrid(QvFiles.Server server)
		{
			// Separator entries only group the picker and have no files to load.
			if (server == null || server.Type == QvFiles.Server.Types.Separator)
			{
				return;
			}

			// The Navigation server and the purchases list get rows of 50 pixels; all other
			// servers get rows of 100.
			_list.RowHeight = server.Name=="Navigation"  || server.Name==AppResources.QvShopMyPurchases ? 50 : 100;

			// A null result leaves the category picker and the filter disabled, as set below.
			_filelist = await _qvFiles.GetFiles(server, _progress.ReportProgress);
			if (_filelist != null)
			{
				// An empty list is put in place of a missing one, so the filtering and status code
				// can loop over it.
				if (_filelist.Files == null)
				{
					_filelist.Files = new List<QvFiles.File>();
				}

				// The manager is given the whole list before the statuses are checked one file at
				// a time, in order.
				_qmpManager.AllFiles = _filelist.Files;
				foreach (var file in _filelist.Files)
				{
					await _qmpManager.CheckPackageStatus(file);
				}

				var categories = _filelist.GetCategories();
				// The first category is treated as "all" by SelectCatAndFilter.
				_catAll = categories[0];
				_pickCat.Values = categories;
				_pickCat.SelectedItem = _catAll;

				// A category named after the newer status means that at least one installed
				// package has an update.
				if (categories.Contains(eNewPackageStatus.newer.ToString()))
				{
					Helper.ShowMessageBox(AppResources.PackageUpdatesAvailable, MessageBoxType.Information);
				}
			}

			_pickCat.Enabled = _filelist != null;
			_filter.Enabled = _filelist != null;
		}

		#endregion

		#region Download Commands

		/// <summary>
		/// Info about package  
		/// </summary>
		/// <param name="qmpfile">QvFiles.File</param>
		private async Task Info(QvFiles.File qmpfile)
		{
			Helper.Todo($"InFo about {qmpfile.Name}");
		}

		/// <summary>
		/// Download and install package
		/// </summary>
		/// <param name="qvfile">QvFiles.File</param>
		private async Task Download(QvFiles.File qvfile)
		{
			try
			{
				// The local name is the last URL segment: ".../maps/alps.qmp" becomes
				// DownloadsDir/alps.qmp.
				var localfile = Path.Combine(QvxApp.DownloadsDir, qvfile.Url.Split('/').Last());

				if (System.IO.File.Exists(localfile))
				{
					System.IO.File.Delete(localfile);
				}

				var result = false;
				{
					_progress.ReportProgress("Downloading ...", eReportStatus.bezig);
					// The stream is disposed before the import, so the file is complete and closed
					// when the importer reads it.
					using (System.IO.FileStream stream = System.IO.File.Create(localfile))
					{
						result = await HelperWeb.DownloadFile(qvfile.Url, stream, _progress.ReportProgress);
					}
				}

				if (result)
				{
					var importer = new PackageImporter();
					await importer.ImportFile(localfile, _progress.ReportProgress, qvfile, _filelist.Name, true);

					// Only a non-empty import refreshes the commands, shows the first imported
					// item, marks the package as on the device and redraws the rows.
					if (!importer.Imported.IsEmpty)
					{
						await QvxApp.CommandManager.UpdateAfterNew(importer.Imported, false);
						await QvxApp.XplorerManager.ShowSomething(importer.Imported.MarkExFirstItem);

						qvfile.VersionInfo = eNewPackageStatus.mydevice;
						_list.ReloadData();
					}
				}
			}
			catch (Exception ex)
			{
				// A failure in either the download or the import is reported here.
				_progress.ReportProgress("Error importing file", eReportStatus.error);
				Helper.ExceptionHandler(ex);
			}
		}

		#endregion

		#region ContextMenu

		/// <summary>
		/// Create context menu for packages and start operation
		/// </summary>
		/// <param name="menuitems"></param>
		/// <param name="currentlistitem"></param>

		async void IPresenterExtra.ContextmenuOpening(MenuItemCollection menuitems, ListPresenterItem currentlistitem)
		{
			if (currentlistitem != null)
			{
				var qmpfile  = (currentlistitem as PackagefilesTreeGridItem).File;
				// The status is checked again each time the menu opens, so the enabled items match
				// the current install state.
				await _qmpManager.CheckPackageStatus(qmpfile);

				var info     = new ButtonMenuItem() { Text = AppResources.Properties + " | " + qmpfile.Name, Image = IconFactory.GetToolbarIcon("Property16x16", 16) };
				info.Click  += (s, e) => this.Info(qmpfile);

				// Every item starts disabled except Properties; the status switch below enables
				// the ones that apply.
				var delete   = new ButtonMenuItem() { Text = AppResources.AppBarDeleteButtonText, Image = IconFactory.GetToolbarIcon("Delete16x16", 16), Enabled = false };
				delete.Click += async (s, e) =>
				 {
					 var mez = string.Format(AppResources.PackageDeleteMessage, qmpfile.Name);
					 if (Helper.AskYesNo(mez, defaultanswer: MessageBoxDefaultButton.Yes))
					 {
						 // The package's installed records are found by URL and sent to the
						 // recycler; its files are removed only if that step succeeds.
						 var mexs = await _qmpManager.GetInstalledMarkex(qmpfile.Url);
						 if (await Delete.EditX(mexs, DeleteMode.DeleteDataToRecycler))
						 {
							 var message = _qmpManager.DeleteFiles(qmpfile.Url);

							 qmpfile.VersionInfo = eNewPackageStatus.notinstalled;
							 _list.ReloadData();

							 // The routing files are refreshed after the package files have been
							 // removed.
							 RouterDbFactory.RefresRoutingFiles();

							 if (!string.IsNullOrEmpty(message))
							 {
								 Helper.ShowMessageBox(message, MessageBoxType.Information);
							 }

							 //Delete also local downloadfile
							 var localfile = Path.Combine(QvxApp.DownloadsDir, qmpfile.Url.Split('/').Last());
							 if (System.IO.File.Exists(localfile))
							 {
								 System.IO.File.Delete(localfile);
							 }
						 }
					 }
				 };

				var link = new ButtonMenuItem() { Text = AppResources.OpenWebpage, Enabled = false };
				link.Click += (s, e) => Helper.OpenApp(qmpfile.Url);

				var download = new ButtonMenuItem() { Text = AppResources.DownloadAndInstall, Enabled = false};
				download.Click += (s, e) => this.Download(qmpfile);

				var copyLink = new ButtonMenuItem() { Text = AppResources.CopyDownloadAddress, Enabled = false };
				copyLink.Click += async (s, e) =>
				{
					Clipboard.Instance.Text = qmpfile.Url;
				};


				var showinmap = new ButtonMenuItem() { Text = AppResources.TextShowInMap, Enabled = false };
				showinmap.Click += async (s, e) =>
				{
					var imark = await _qmpManager.GetInstalledMarkex(qmpfile.Url);
					// The null-conditional check covers both a null result and an empty one.
					if (imark?.Count>0)
					{
						await ShowInMap.ShowSelection(new Selection(imark));
					}
					else Helper.ShowMessageBox(AppResources.TextNotFound + ": " + qmpfile.Name, MessageBoxType.Information);
				};

				var showinxpr = new ButtonMenuItem() { Text = AppResources.TextShowInDb, Enabled = false };
				showinxpr.Click += async (s, e) =>
				{
					var imark = await _qmpManager.GetInstalledMarkex(qmpfile.Url);
					if (imark?.Count > 0)
					{
						await QvxApp.XplorerManager.ShowSomething(imark.First());
					}
					else Helper.ShowMessageBox(AppResources.TextNotFound + ": " + qmpfile.Name, MessageBoxType.Information);
				};

				// Each listed status enables its own items and then jumps to the info case, which
				// adds all items in a fixed order. For notinstalled, only download and copy link
				// are active. A status outside these cases adds no items.
				switch (qmpfile.VersionInfo)
				{
					case eNewPackageStatus.downloadable : link.Enabled   = true; goto case eNewPackageStatus.info;
					case eNewPackageStatus.mydevice     : delete.Enabled = true;
														  showinmap.Enabled = true;
														  showinxpr.Enabled = true; goto case eNewPackageStatus.info;
					case eNewPackageStatus.newer        : delete.Enabled = true;
														  download.Enabled = true;
														  copyLink.Enabled = true; goto case eNewPackageStatus.info;
					case eNewPackageStatus.notinstalled : download.Enabled = true;
														  copyLink.Enabled = true; goto case eNewPackageStatus.info;
					case eNewPackageStatus.info         : menuitems.Add(link);
														  menuitems.Add(download);
														  menuitems.Add(copyLink);
														  menuitems.Add(new SeparatorMenuItem());
														  menuitems.Add(showinmap);
														  menuitems.Add(showinxpr);
														  menuitems.Add(new SeparatorMenuItem());
														  menuitems.Add(delete);

														  break;
				}
			}
		}

		#endregion

		#region IPresenterExtra


		void IPresenterExtra.GotFocus()
		{
		}

		/// <summary>
		/// Open URL with browser or show the context menu
		/// </summary>
		bool IPresenterExtra.ProcessDoubleClick()
		{
			if (_list.SelectedItem != null)
			{
				var model = (_list.SelectedItem as PackagefilesTreeGridItem).File;
				// A downloadable package opens its URL; any other status shows the list's context
				// menu.
				if (model.VersionInfo == eNewPackageStatus.downloadable)
				{
					Helper.OpenApp(model.Url);
				}
				else
				{
					_list.ContextMenu.Show();
				}
			}
			// Always reports the double click as handled.
			return true;
		}

		private void _serverUrl_Click(object sender, EventArgs e)
		{
			Helper.OpenApp(_filelist.OriginalUrl);
		}

		async Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection a)
		{
			// The options button follows the selection and its tooltip names the selected package;
			// returning false leaves the selection handling unchanged.
			btnItemclick.Enabled = _list.SelectedItem != null;
			btnItemclick.ToolTip = btnItemclick.Enabled ? AppResources.AppBarOptionsText + ": " + (_list.SelectedItem as PackagefilesTreeGridItem).File.Name : AppResources.AppBarOptionsText;
			return false;
		}

		#endregion
	}
}
