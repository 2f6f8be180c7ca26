/*
 * Checks a remote XML feed for a newer build of the running app, shows the result in a modal
 * dialog, and lets the user download and start the installer. Check downloads the feed, picks the
 * first entry for the current OS platform and release channel, and compares its version with the
 * running assembly; the readme is fetched only when the entry is newer. ShowResult fills the
 * dialog from the chosen entry. The download handler saves the file and stores its path in
 * UpdateFile, which enables the Update button. CreateUi must run before ShowDialog and ShowResult,
 * and Check must finish before ShowResult reads _update.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using HelperAssemblies = BelviVo.HelperAssemblies;
using HelperX = LanraVia.HelperX;
using HelperWeb = LanraVia.HelperWeb;
using eReportStatus = LanraVia.eReportStatus;
using BelviVo.UI;

namespace BelviVo.Update
{
	public class UpdateQv
	{
		// WebUpdater
		private bool _dirty;
		private TextArea _txtReadme;
		private Button _btnUpdate;
		private Button _btnDownload;
        private Control _ui;
		private ReportProgressControl _progress;
		private UpdateInfoUpdateInfoApp _update;

        /// <summary>
        /// Manual check: the dialog is built and shown first so that Check can report progress into
        /// it, and the result is filled in afterwards.
        /// </summary>
        public static async void CheckForNewVersion()
        {
            var updater = new UpdateQv();
            updater.CreateUi();
            updater.ShowDialog();
            await updater.Check();
            updater.ShowResult();
        }

        public static void CheckForNewVersionAtStart()
        {
			if (QvxApp.Settings.General.UpdateAutoCheck)
		    {
				// The first check runs 5 seconds after start and then every 7 days (604,800,000
				// ms, which still fits in an int); the static field keeps the timer referenced.
				_timer = new Timer(timerCallback, null, (int)TimeSpan.FromSeconds(5).TotalMilliseconds, (int)TimeSpan.FromDays(7).TotalMilliseconds);
            }
        }
        private static Timer _timer;
		private static void timerCallback(object dummy)
		{
		    // The timer fires on a thread-pool thread, so the work is marshalled to the UI thread.
		    // Check runs before CreateUi here, so _progress is null and its calls are skipped. The
		    // dialog appears only when a download is offered, and the timer is then disposed;
		    // otherwise checking goes on weekly.
		    Application.Instance.Invoke(new Func<Task>(async () =>
			{
				var dlgInfo = new UpdateQv();
				await dlgInfo.Check();
				if (dlgInfo._update.HasDownload)
				{
					dlgInfo.CreateUi();
					dlgInfo.ShowDialog();
					dlgInfo.ShowResult();
					_timer.Dispose();
				}
			}));
		}

	    private void ShowDialog()
		{
			var title = HelperX.EasySystem;
			var info = QvLoc.Resources.Resources7.r4046 + " - " + (QvxApp.Settings.General.UpdateCheckDevs ? QvLoc.Resources.Resources7.r0752 : QvLoc.Resources.Resources7.r0751);
			// ShowModalAsync is not awaited, so the callers go on to fill the dialog while it is
			// open.
			var dlg = new DialogEx(title, info, _ui, HelperX.EasySystemFull) {Size = new Size(450, 450), Resizable = true};
			dlg.HideKeepOpen();
			dlg.AbortButton.Text = LanraVia.Localization.AppResources.CloseButton;
			dlg.Closed += Dlg_Closed;
			dlg.ShowModalAsync();
		}
		private void Dlg_Closed(object sender, EventArgs e)
		{
		}
		private void CreateUi()
		{
			_txtReadme = new TextArea { ReadOnly = true, BackgroundColor = SystemColors.Control};
			// Both buttons stay disabled until ShowResult or a finished download enables them.
			_btnDownload = new ButtonEx {Text = HelperX.EasySystem, Enabled = false};
			_btnDownload.Click += _btnDownload_Click;
			_btnUpdate = new ButtonEx {Text = "Update", Enabled = false};
			_btnUpdate.Click += _btnUpdate_Click;
			_progress = new ReportProgressControl(true, true, false);

			var ui = new TableLayout { Padding = 6, Spacing = new Size(6, 6) };
			ui.Rows.Add(new TableRow(_txtReadme) {ScaleHeight = true});
			ui.Rows.Add(StandardLayouts.StdLayoutV(_btnDownload, _btnUpdate, null));
			ui.Rows.Add(_progress);

            _ui = ui;
		}

        private async void _btnDownload_Click(object sender, EventArgs e)
		{
			try
			{
				_btnDownload.Enabled = false;
				_btnUpdate.Enabled = false;

				// The local file takes the last segment of the download URL and is placed in the
				// downloads folder.
				var file = Path.Combine(QvxApp.DownloadsDir, Path.GetFileName(_update.Download));
				// When a file of the expected size already exists and the user declines to
				// overwrite it, that file is reused. The finally block still runs, so the Update
				// button becomes enabled.
				if (File.Exists(file) && QvxApp.FileOperations.GetSize(file) == _update.Filesize)
				{
					if (!(Helper.AskYesNo(string.Format(LanraVia.Localization.AppResources.MessageExistsOverwrite, file))))
					{
						_update.UpdateFile = file;
						return;
					}
				}
				// Nothing is downloaded unless the license allows this version; UpdateFile then
				// keeps its previous value.
				if (LicenseInfo.UpdateAvailable(_update.Version))
				{
					await Task.Run(async () =>
					{
						// download
						_progress?.ReportProgress(QvLoc.Resources.Resources7.r4045, eReportStatus.Message);

						using (var fs = File.Create(file))
						{
							// A failed download sets UpdateFile to empty, so HasUpdate turns false
							// and the Update button stays disabled.
							var result = await HelperWeb.DownloadFile(_update.Download, fs, _progress.ReportProgress, false);
							if (result)
								_update.UpdateFile = file;
							else
								_update.UpdateFile = "";
						}
					});
				}
			}
			catch (Exception ex)
			{
				Helper.ShowMessageBox(HelperX.CreateExeptionMessage(ex));
			}
			finally
			{
				// Control changes are marshalled to the UI thread because this can run after work
				// on a background thread. The Download button is re-enabled even after an error.
				Application.Instance.Invoke(() =>
				{
					_btnDownload.Enabled = true;
					_btnUpdate.Enabled = _update.HasUpdate;
					if (_update.HasUpdate)
						_progress.ReportProgress(LanraVia.Localization.AppResources.UpdateReadyToInstall, eReportStatus.Finish);
				});
			}
		}

		private void _btnUpdate_Click(object sender, EventArgs e)
		{
			// After confirmation, the saved installer is started and the app quits.
			if (Helper.AskCancel(LanraVia.Localization.AppResources.UpdateEndAndInstall, null, MessageBoxDefaultButton.OK))
			{
				Helper.OpenApp(_update.UpdateFile);
				QvxApp.Quit(true);
			}
		}

		private void ShowResult()
		{
			if (_update.HasDownload)
			{
				// The German comment is used when the resource language is "de", otherwise the
				// English one. It is followed by the date, the URL, the formatted size and the
				// readme text.
				_txtReadme.Text = (LanraVia.Localization.AppResources.ResourceLanguage == "de" ? _update.Comment_de : _update.Comment_en) + "\r\n" +
								  _update.Date + " - " + _update.Download + " (" + LanraVia.Geo.Units.FormatSizeMem(_update.Filesize) + "\r\n" +
								  _update.Result;
				_txtReadme.CaretIndex = 0;
				_btnDownload.Enabled = true;
			}
			else
			{
				_txtReadme.Text = _update.Result;
				_btnDownload.Enabled = false;
			}
			_btnUpdate.Enabled = false;
        }

        /// <summary>
        /// Runs the network work on the thread pool. Because of the catch, _update is never null
        /// once this finishes.
        /// </summary>
        private async Task Check()
		{
			_update = null;
			await Task.Run(async () =>
			{
				try
				{
					_progress?.ReportProgress(LanraVia.Localization.AppResources.MsgClickToUpdate, eReportStatus.Message);
					var xml = QvxApp.OemConfig.UpdateXml;
					var update2 = QvxApp.OemConfig.UpdateTxt;

					var result = await HelperWeb.DownloadAsyncResult(xml, HelperWeb.eWhat.text);
					if (!result.IsOk)
						throw new Exception(result.ErrorMessage);

					var update = HelperX.DeserialiseXmlString<UpdateInfo>(result.ResultAsString, out var _);
					// With the developer setting on, only entries whose Name contains "DEVEL"
					// qualify; otherwise only the others do. Both cases also need an exact
					// platform match, and the first match wins.
					if (QvxApp.Settings.General.UpdateCheckDevs)
						_update = update.Apps.FirstOrDefault(a => a.Name.Contains("DEVEL") && (a.Platform == LanraVia.PlatformDependant.OS_Platform.ToString()));
					else
						_update = update.Apps.FirstOrDefault(a => !a.Name.Contains("DEVEL") && (a.Platform == LanraVia.PlatformDependant.OS_Platform.ToString()));

					// With no matching entry, a placeholder holding only a message is used; its
					// Download is null, so no download is offered.
					if (_update == null)
						_update = new UpdateInfoUpdateInfoApp {Result = QvLoc.Resources.Resources7.r4044};
					else if (HelperAssemblies.QvxAssemblyVersion >= _update.Version)
					{
						_update.Result = QvLoc.Resources.Resources7.r4043 + " " + HelperAssemblies.QvxAssemblyVersion;
						_update.Download = "";
					}
					else
					{
						// get Readme
						result = await HelperWeb.DownloadAsyncResult(update2, HelperWeb.eWhat.text);
						if (!result.IsOk)
							throw new Exception(result.ErrorMessage);

						_update.Result = result.ResultAsString;
					}
				}
				catch (Exception ex)
				{
					// Any failure, such as a network error or bad XML, becomes a placeholder entry
					// carrying the exception message.
					_update = new UpdateInfoUpdateInfoApp { Result = HelperX.CreateExeptionMessage(ex) };
				}
				finally
				{
					// Finish with empty text ends the progress display whether or not the check
					// succeeded.
					_progress?.ReportProgress("", eReportStatus.Finish);
				}
			});
        }

		[XmlRoot(Namespace = "", IsNullable = false)]
		[XmlTypeAttribute(AnonymousType = true)]
		public class UpdateInfo
		{
			/// <summary>
			/// Filled from an Apps element whose children are UpdateInfoApp elements.
			/// </summary>
			private UpdateInfoUpdateInfoApp[] appsField;
			[XmlArrayItemAttribute("UpdateInfoApp", IsNullable = false)]
			public UpdateInfoUpdateInfoApp[] Apps
			{
				get { return this.appsField; }
				set { this.appsField = value; }
			}
		}

		[XmlTypeAttribute(AnonymousType = true)]
		public class UpdateInfoUpdateInfoApp
		{
			private string platformField;
			private string nameField;
			private DateTime dateField;
			private byte majorField;
			private byte minorField;
			private byte buildField;
			private byte revisionField;
			private string comment_deField;
			private string comment_enField;
			private uint filesizeField;
			private string downloadField;

			//additional
			public string Result { get; set; }
			/// <summary>
			/// HasDownload decides whether a download is offered; HasUpdate decides whether the
			/// saved installer can be launched.
			/// </summary>
			public bool HasDownload => !string.IsNullOrEmpty(this.Download);
			public string UpdateFile { get; set; }
			public bool HasUpdate => !string.IsNullOrEmpty(this.UpdateFile);

			public string Platform
			{
				get { return this.platformField; }
				set { this.platformField = value; }
			}

			public string Name
			{
				get { return this.nameField; }
				set { this.nameField = value; }
			}

			public DateTime Date
			{
				get { return this.dateField; }
				set { this.dateField = value; }
			}

			public byte Major
			{
				get { return this.majorField; }
				set { this.majorField = value; }
			}

			public byte Minor
			{
				get { return this.minorField; }
				set { this.minorField = value; }
			}

			public byte Build
			{
				get { return this.buildField; }
				set { this.buildField = value; }
			}

			public byte Revision
			{
				get { return this.revisionField; }
				set { this.revisionField = value; }
			}

			public string Comment_de
			{
				get { return this.comment_deField; }
				set { this.comment_deField = value; }
			}

			public string Comment_en
			{
				get { return this.comment_enField; }
				set { this.comment_enField = value; }
			}

			public uint Filesize
			{
				get { return this.filesizeField; }
				set { this.filesizeField = value; }
			}

			public string Download
			{
				get { return this.downloadField; }
				set { this.downloadField = value; }
			}

			/// <summary>
			/// Built from four byte fields, each 0 to 255, and compared with the running assembly's
			/// version.
			/// </summary>
			public Version Version
			{
				get { return new Version(this.Major, this.Minor, this.Build, this.Revision); }
			}
		}

		public UpdateQv()
		{
		}
	}
}
