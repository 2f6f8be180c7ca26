/*
 * Builds two dialogs that turn user-chosen PBF files into compiled output: one for a map database
 * with chosen render and tag-mapping themes, one for routing data with per-vehicle profiles. Each
 * dialog opens a file picker first, lays out its options, and runs its compile when the progress
 * button is clicked, re-enabling the button afterwards. The map dialog keeps its button and result
 * box in static fields so the static ReportProgress callback, which is handed to the compiler, can
 * reach them. The routing dialog uses locals of the same names instead, so ReportProgress never
 * touches it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using BelviVo.Renderthemes;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer.Dialogs;

namespace BelviVo.QmvrCompiler
{
	public class CompilerUi
	{
		/// <summary>
		/// Set by CompileMapAsync each time it runs, so ReportProgress only works after that and
		/// always talks to the most recently opened map dialog.
		/// </summary>
		private static ButtonWithProgress start;
		private static TextBoxReadonly txtResults;
		private static string lastrt;
		private static string lasttm;

		/// <summary>
		/// Runs on the UI thread through Invoke and returns the captured flag afterwards. Progress
		/// messages go to the button, and the button's answer is returned so the compiler can stop.
		/// Every other status appends the message to the result box and returns true.
		/// </summary>
		public static bool ReportProgress(string message, eReportStatus status, int percent)
		{
			bool go_on = true;
			Eto.Forms.Application.Instance.Invoke(() =>
			{
				if (status == eReportStatus.Progress)
				{
					go_on = start.ReportProgress(message, status, percent);
					return;
				}
				txtResults.Append(Environment.NewLine + message, false);
				// Setting the caret past the end scrolls the box to the newest line.
				txtResults.CaretIndex = int.MaxValue;
			});
			return go_on;
		}

		private static StatusButtonEx CreateOpenExternButton(OptionPicker<string> picker)
		{
			// The picker is read at click time, so the button opens whatever file is selected
			// then, not the file selected when the button was made.
			StatusButtonEx button = new StatusButtonEx((s, e) => Helper.OpenApp(picker.SelectedItem))
			{
				Image = IconFactory.GetToolbarIcon(kG.lyn.QeBC(144158), 0, 2),
				ToolbarGroup = "",
				ToolTip = AppResources.OpenXmlExtern,
				Allowed = kG.Feature.QmvrCompiler
			};
			button.Button.Visible = QvxApp.Settings.Maps.CyterixExpertEditMode;
			return button;
		}

		public static async Task CompileMapAsync()
		{
			// These must exist before the theme download below, because its progress is reported
			// through this button.
			start = new ButtonWithProgress(kG.lyn.QeBC(118370), 0, true, true) { Padding = new Padding(0, 6) };
			txtResults = new TextBoxReadonly();
			// A false result ends the command with an information message before any file dialog
			// is shown.
			if (!await RenderThemeFactory.GetCyterixRtTm(start.ReportProgress))
			{
				Helper.ShowMessageBox(kG.lyn.QeBC(183326), MessageBoxType.Information);
				return;
			}

			CompilerSettings settings = QvxApp.Settings.CompilerSettings;
			List<string> files = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportPbf, AppResources.QmrSelectPbf, "", QvxApp.MainWindow);
			// Null means the file dialog was cancelled.
			if (files == null)
				return;

			int labelWidth = 90;
			int pickerWidth = 150;

			OptionPicker<string> rtPicker = new OptionPicker<string>(kG.lyn.QeBC(183456), labelWidth, pickerWidth, 0);
			// Labels and values are parallel lists, so the names shown map position by position to
			// theme file paths.
			rtPicker.ValueLabels = RenderThemeFactory.NamesRt;
			rtPicker.Values = RenderThemeFactory.FilesRt;
			rtPicker.SelectedItem = settings.ResolveDefaultRt(RenderThemeFactory.FilesRt);
			rtPicker.OnNewValue += v => settings.DefaultRt = v;
			StatusButtonEx rtButton = CreateOpenExternButton(rtPicker);

			OptionPicker<string> tmPicker = new OptionPicker<string>(kG.lyn.QeBC(183482), labelWidth, pickerWidth, 0);
			tmPicker.ValueLabels = RenderThemeFactory.NamesTm;
			tmPicker.Values = RenderThemeFactory.FilesTm;
			tmPicker.SelectedItem = settings.ResolveDefaultTm(RenderThemeFactory.FilesTm);
			tmPicker.OnNewValue += v => settings.DefaultTm = v;
			StatusButtonEx tmButton = CreateOpenExternButton(tmPicker);

			// The default name comes from the first chosen file, e.g. "region.osm.pbf" gives
			// "region.osm".
			LabelTextbox txtName = new LabelTextbox(kG.lyn.QeBC(134160), Path.GetFileNameWithoutExtension(files.First()), labelWidth, 0, false, true, "");
			LabelTextbox txtInfo = new LabelTextbox(AppResources.Properties, kG.lyn.QeBC(183506) + DateTime.Now.ToString() + kG.lyn.QeBC(183526) + QvxApp.NameVersion, labelWidth, 0, true, true, "");
			txtInfo.Height = 50;

			LabelCheckbox delabels = new LabelCheckbox(AppResources.TextLabel + kG.lyn.QeBC(183542));
			delabels.OnNewValue += v => settings.LabelsDe = delabels.IsChecked;
			delabels.Value = settings.LabelsDe;

			LabelCheckbox enlabels = new LabelCheckbox(AppResources.TextLabel + kG.lyn.QeBC(183552));
			enlabels.OnNewValue += v => settings.LabelsEn = enlabels.IsChecked;
			enlabels.Value = settings.LabelsEn;

			List<string> landshapes = null;
			LabelCheckbox shps = new LabelCheckbox(kG.lyn.QeBC(183562) + AppResources.TextArea);
			shps.SetState(false);
			// Checking the box downloads the land shapefiles. If that yields null, the box is
			// unchecked again, so the compile never adds a missing list.
			shps.OnNewValue += async v =>
			{
				settings.UseLandPolygons = shps.IsChecked;
				if (shps.IsChecked)
				{
					landshapes = await RenderThemeFactory.GetCyterixShapefiles(false, start.ReportProgress);
					if (landshapes == null)
						shps.SetState(false);
				}
			};
			shps.Value = settings.UseLandPolygons;

			// The result box starts by listing the chosen input files, one per line.
			txtResults.Text = string.Join(Environment.NewLine, files);

			StackLayout layout = StandardLayouts.StdLayoutVLRStd(
				new StackLayoutItem(txtName, HorizontalAlignment.Stretch, false),
				new StackLayoutItem(txtInfo, HorizontalAlignment.Stretch, false),
				StandardLayouts.StdLayoutV(tmPicker, tmButton.Button),
				StandardLayouts.StdLayoutV(rtPicker, rtButton.Button),
				StandardLayouts.StdLayoutV(shps, delabels, enlabels, 5),
				start,
				new StackLayoutItem(txtResults, HorizontalAlignment.Stretch, true));

			FormEx dialog = new FormEx(AppResources.CyterixNew, AppResources.CyterixHint, layout, kG.lyn.QeBC(183576), null, true, true)
			{
				Minimizable = true,
				ShowInTaskbar = true,
				Size = new Size(650, 400)
			};

			// Runs as an async lambda without an awaiting caller, so the try/catch is where
			// failures end up. They are shown through the button's Error status.
			Action importaction = async () =>
			{
				try
				{
					start.ReportProgress(kG.lyn.QeBC(191208), eReportStatus.Start, 0);
					start.Enabled = false;
					// The land polygon files are added to a copy of the chosen input files, so
					// each press of start begins from the chosen files alone.
					List<string> inputFiles = new List<string>(files);
					if (shps.IsChecked)
						inputFiles.AddRange(landshapes);

					// The first language is always included; the two checkboxes can only add to
					// it.
					List<string> languages = new List<string> { kG.lyn.QeBC(9638) };
					if (delabels.IsChecked)
						languages.Add(kG.lyn.QeBC(191234));
					if (enlabels.IsChecked)
						languages.Add(kG.lyn.QeBC(191252));

					CyterixCompiler.Project project = new CyterixCompiler.Project
					{
						Name = txtName.Text,
						Info = txtInfo.Text,
						Files = inputFiles.ToArray()
					};
					// Only one render theme is compiled even though the project accepts a list.
					// The map database is produced and the routing output is not.
					project.Renderthemes = new List<string> { rtPicker.SelectedItem };
					project.Tagmapping = tmPicker.SelectedItem;
					project.LabelLanguages = languages;
					project.CompileCyterix = true;
					project.CompileQmr = false;

					// ReportProgress, not start.ReportProgress, is passed so non-progress messages
					// also reach the result box. The tag-mapping file's folder is passed as the
					// last argument.
					bool success = await project.Compile(ReportProgress, QvxApp.MapsRoot, Path.GetDirectoryName(tmPicker.SelectedItem));
					start.ReportProgress("", eReportStatus.Finished, 0);
					start.Enabled = true;
					// Showing the dialog again after a long compile brings it back in view.
					dialog.Show();
					if (success)
					{
						MapItem map = project._map;
						// The compiled database file becomes the map's URL before the info dialog
						// for the new map is opened.
						map.Url = project.DbFile;
						QvxApp.XplorerManager.InfoDialogs.NewInfo(new MapEx(map, null), null, kG.lyn.QeBC(191270), null, null, null);
					}
				}
				catch (Exception ex)
				{
					string message = HelperX.CreateExeptionMessage(ex, true, null);
					start.ReportProgress(message, eReportStatus.Error, 0);
				}
			};

			start.Click += (s, e) => importaction();
			// Closing sends Cancel to the button. Progress calls made after that return the
			// button's answer to the compiler through ReportProgress.
			dialog.Closing += (s, e) => start.ReportProgress("", eReportStatus.Cancel, 0);
			// This later size replaces the one set in the initializer.
			dialog.Size = new Size(450, 550);
			dialog.Show();
		}

		public static async Task CompileRoutingAsync()
		{
			// Declared as null first so checkparameter can capture them. It may only run once they
			// and start are assigned.
			CheckBox chkDriving = null;
			CheckBox chkOverland = null;
			CheckBox chkBicycle = null;
			CheckBox chkWalking = null;
			CheckBox chkContract = null;
			CheckBox chkJoin = null;
			ButtonWithProgress start = null;
			TextBoxReadonly txtResults = new TextBoxReadonly();
			List<string> files = OpenFileDialogEx.GetOpenFilenames(FileDialogPurpose.ImportPbf, AppResources.QmrSelectPbf, "", QvxApp.MainWindow);
			if (files == null)
				return;

			// Total input size in bytes drives the size and time estimates.
			long infilessize = files.Sum(f => new FileInfo(f).Length);

			// Enables start only when at least one profile is checked, and rewrites the result box
			// with estimates. With 100,000,000 input bytes, contraction on and two profiles: size
			// = 100,000,000 × 2 × 2 / 2 = 200,000,000 bytes; time = 100,000,000 × 8 × 2 / 2 /
			// 600,000 ≈ 1333 s.
			Action checkparameter = () =>
			{
				int sizeFactor = chkContract.Checked.Value ? 2 : 1;
				int timeFactor = chkContract.Checked.Value ? 8 : 1;
				int profiles = chkDriving.Checked.Value ? 1 : 0;
				profiles += chkOverland.Checked.Value ? 1 : 0;
				profiles += chkBicycle.Checked.Value ? 1 : 0;
				profiles += chkWalking.Checked.Value ? 1 : 0;
				start.Enabled = profiles != 0;
				long estimatedSize = (long)(infilessize * sizeFactor * profiles / 2f);
				TimeSpan estimatedTime = TimeSpan.FromSeconds(infilessize * timeFactor * profiles / 2f / 600000f);
				txtResults.Text = string.Format(AppResources.QmrEstimations,
					files.Count,
					Units.FormatSizeMem(infilessize, Units.eSizeUnit.Auto, false),
					Units.ToStringDuration(estimatedTime),
					Units.FormatSizeMem(estimatedSize, Units.eSizeUnit.Auto, false));
			};

			// Used only to give the vehicle checkboxes their starting states from a fast-car
			// profile's flags.
			Profile profile = new Profile(OptionFlags.VehicleCar | OptionFlags.VehicleFastest);
			// The localized option string is split on '|'. Indexes 2, 3 and 4 are the car, walking
			// and bicycle labels.
			string[] naviOptions = AppResources.NaviOptions.Split('|');

			chkDriving = new CheckBox
			{
				Text = naviOptions[2],
				Checked = profile.HasFlag(OptionFlags.VehicleCar)
			};
			chkOverland = new CheckBox
			{
				Text = naviOptions[2] + kG.lyn.QeBC(183078),
				Checked = false,
				ToolTip = kG.lyn.QeBC(183100)
			};
			chkBicycle = new CheckBox
			{
				Text = naviOptions[4],
				Checked = profile.HasFlag(OptionFlags.VehicleBicycle)
			};
			chkWalking = new CheckBox
			{
				Text = naviOptions[3],
				Checked = profile.HasFlag(OptionFlags.VehicleWalking)
			};
			chkContract = new CheckBox
			{
				Text = AppResources.QmrParameterContracted,
				Checked = true
			};
			// Merging only applies to several inputs, so it is disabled for a single file.
			chkJoin = new CheckBox
			{
				Text = AppResources.QmrMergePbfs,
				Checked = false,
				Enabled = files.Count > 1
			};
			// Contraction stays checked and cannot be changed, so the estimates always use factors
			// 2 and 8.
			chkContract.Enabled = false;

			// Handlers are attached after the initial Checked values are set, so checkparameter
			// does not run while start is still null.
			chkDriving.CheckedChanged += (s, e) => checkparameter();
			chkOverland.CheckedChanged += (s, e) => checkparameter();
			chkBicycle.CheckedChanged += (s, e) => checkparameter();
			chkWalking.CheckedChanged += (s, e) => checkparameter();
			chkContract.CheckedChanged += (s, e) => checkparameter();

			start = new ButtonWithProgress(kG.lyn.QeBC(118370), 0, false, true) { Padding = new Padding(0, 6) };
			// First estimate, run once start exists because checkparameter sets its Enabled state.
			checkparameter();

			TableLayout layout = new TableLayout { Padding = 6, Spacing = new Size(5, 5) };
			layout.Rows.Add(chkDriving);
			layout.Rows.Add(chkBicycle);
			layout.Rows.Add(chkWalking);
			layout.Rows.Add(chkContract);
			layout.Rows.Add(chkJoin);
			layout.Rows.Add(start);
			layout.Rows.Add(txtResults.defaultRow());

			FormEx dialog = new FormEx(AppResources.QmrNew, AppResources.QmrHint, layout, kG.lyn.QeBC(183276), null, true, true)
			{
				Minimizable = true,
				ShowInTaskbar = true,
				Size = new Size(650, 400)
			};

			Action importaction = async () =>
			{
				DateTime startTime = DateTime.Now;
				start.Enabled = false;
				string routingRoot = QvxApp.RoutingRoot;
				// Argument order is driving, overland, walking, bicycle, contract, join, which is
				// not the layout order.
				string result = await QmrTools.CompileQmrMulti(files, routingRoot,
					chkDriving.Checked.Value, chkOverland.Checked.Value, chkWalking.Checked.Value,
					chkBicycle.Checked.Value, chkContract.Checked.Value, chkJoin.Checked.Value,
					start.ReportProgress);
				txtResults.Text = txtResults.Text + kG.lyn.QeBC(5766) + result;
				// The routing file list is reloaded so the new output can be found.
				RouterDbFactory.RefresRoutingFiles();
				start.ReportProgress("", eReportStatus.Finished, 0);
				start.Enabled = true;
				TimeSpan elapsed = DateTime.Now - startTime;
				// Elapsed wall-clock time, measured from before the compile, is appended after the
				// compiler's result text.
				txtResults.Text += string.Format(kG.lyn.QeBC(191298), Units.ToStringDuration(elapsed));
				dialog.Show();
			};

			start.Click += (s, e) => importaction();
			dialog.Closing += (s, e) => start.ReportProgress("", eReportStatus.Cancel, 0);
			dialog.Size = new Size(450, 550);
			dialog.Show();
		}
	}
}
