/*
 * Builds the map export and print panel, keeps a temporary preview drawing on the map, and runs
 * the export through a MapExportWorker. All settings live in the shared _parameter, which every
 * picker, slider and format change writes into. Most of these edits then call UpdateResults, which
 * re-prepares the export and enables the start button only when the prepared result passes its
 * limits. The constructor builds the layout and the worker. Start must be called afterwards to add
 * the preview mark, compute limits, run the first update and subscribe to map and selection
 * changes. CancelDialog removes those subscriptions and the preview drawing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Db;
using BelviVo;
using BelviVo.UI.Controls;
using BelviVo.UI.Maps;
using SylaNor.Maps;
using SylaNor.Maps.Export;
using SylaNor.Maps.Source;
using VersionFeatures = kG.Feature;

namespace BelviVo.UI.Maps.Dialogs
{
    /// <summary>
    /// Implements kG.ISelectionUpdater so that, once Start registers it with the command manager,
    /// edits to the preview drawing's selection reach UpdateAfterChange and UpdateAfterDelete.
    /// </summary>
    public class MapExportControl : Scrollable, kG.ISelectionUpdater	
	{
	    static FormEx _dialog;
	    static bool _dialogLoaded;
	    static MapExportFormat _originalChoice;
	    TextBoxReadonly _results;
		ImageView _image;
		private Button btnStart;
		private ReportProgressControl _exportProgress;
		private ReportProgressControl _refereshProgress;
		OptionPicker<double> printscalepicker;
		OptionPicker<int> exportscalepicker;
		LabelNumericStepper exportlevelpicker;

	    IMapControlQvm3 _mapControlQvm3;

        /// <summary>
        /// Shared state for the whole control: pickers write into it, the destination and worker
        /// read it, and its ToString is what the results box shows.
        /// </summary>
        internal MapExportParameter _parameter;
	   
	    IMapControlQvx1 _mapControl;
        MapExportWorker _worker;
        IDestination _dest;
        /// <summary>
        /// Stays false until the end of the constructor, and UpdateResults returns at once while it
        /// is false.
        /// </summary>
        bool _loaded;
		IMarkEx _preview;
        /// <summary>
        /// Set while UpdateResults runs; a call arriving meanwhile is dropped, not queued, so one
        /// edit made during a recalculation may not be reflected until the next change.
        /// </summary>
        bool _busy;

        /// <summary>
        /// Reverses Start: unsubscribes from map changes and selection updates, then removes the
        /// preview drawing if the layer still holds it.
        /// </summary>
        public void CancelDialog()
        {
            _mapControl.OnContentChanged -= MapChanged;

            QvxApp.CommandManager.RemoveUpdater(this);
            var d=_mapControl.Layer.GetDrawing(_parameter.PreviewDrawing);
            if (d != null) _mapControl.RemovePois(d);
        }

        
        /// <summary>
        /// The constructor must have run first, because this reads the pickers and
        /// _parameter.PreviewDrawing it created.
        /// </summary>
        public async Task Start()
        {
			Helper_SetUnitsVisibility();
			
			await _mapControlQvm3.AddMark(_parameter.PreviewDrawing);
			_parameter.Prepare = new Preparation();
			
			// Limits are taken from the layer's current save list and must exist before
			// UpdateResults, which calls Prepare.CheckLimits.
			_parameter.Prepare.Limits = Limits.GetLimits(_mapControl.Layer.SaveList());
			

			await UpdateResults();

			// Map-change handling is hooked up only after the first update has finished.
			_mapControl.OnContentChanged += MapChanged;
					
			QvxApp.CommandManager.AddUpdater(this);
        }
       
        public MapExportControl(IMapControlQvm3 mapControlQvm3, MapExportParameter parameter)
        {
            _loaded = false;
            _parameter = parameter;
            _mapControlQvm3 = mapControlQvm3;
            _mapControl = mapControlQvm3.PerformCommand(LanraVia.Maps.MapHelpers.Commands.GetIMapControlQvx1) as IMapControlQvx1;
            // Shows a working status while the layout is built; the last line of the constructor
            // clears it with a success status.
            _mapControl.ReportProgress("Indexing...", eReportStatus.Working, 0);

			// The preview is a temporary drawing flagged Dont_Save, so the export pages drawn on
			// the map are not written out with the user's data.
			_parameter.PreviewDrawing = new DrawingEx(new Drawing() { Name = EnumsConsts.InternalLayer.Tmp_Export.ToString(), Flags = (int)EnumsConsts.DrawingFlags.Dont_Save, Layer = 10001 }, null);

            // Fixed at construction: printing hides the format picker and changes the start
            // button's text.
            var toprinter = _parameter.Format == MapExportFormat.Printer;
	        var text = LanraVia.Localization.AppResources.Start + " " + (toprinter ? LanraVia.Localization.AppResources.TextPrint : LanraVia.Localization.AppResources.MapExport);
            btnStart = new ButtonEx { Text = text, Enabled = false };
            btnStart.Click += this.OnStart;
            _exportProgress = new ReportProgressControl(true, true);
	        _results = new TextBoxReadonly { Width = 250, Height = 65 };

		    var layoutExport = StandardLayouts.StdLayoutVLRStd(StandardLayouts.StdLayoutV(btnStart, _exportProgress), StandardLayouts.StretchV(_results));


            Panel layoutComputeMapDetail;
            {
				OptionPicker<ExportWhat> where;
				// Declared before the picker's handler so the lambda captures the variable; it is
				// assigned below, before the user can change the selection.
				Button btnRefresh = null;

				where = new OptionPicker<ExportWhat>(LanraVia.Localization.AppResources.FindWhat, 0, 0, 0)
	            {
	                Values = new List<ExportWhat>()
	                {
	                    ExportWhat.CurrentMapDetail,
	                    ExportWhat.CurrentSelection,
	                    ExportWhat.SelectWithRectangle,
	                    ExportWhat.MainmapExtents,
	                }
	            };
				where.OnNewValue += v =>
				{
					_parameter.What =v;
					// A new area choice goes through the same path as pressing the refresh button.
					btnRefresh.PerformClick();
				};
				where.SelectValue(_parameter.What);

				btnRefresh = new Button()
	            {
	                Text =LanraVia.Localization.AppResources.PrintRecreateArea ,
	                Size = EtoHelper.ButtomImageSize
	            };
	            btnRefresh.Click += this.OnRefresh;

                _refereshProgress = new ReportProgressControl(false, false);

				layoutComputeMapDetail=new ExpanderEx("MapDetail",true, true)
				{
					Header=LanraVia.Localization.AppResources.TextMapDetail1,
					Content =  StandardLayouts.StdLayoutVLRStd(where, StandardLayouts.StdLayoutV(btnRefresh,_refereshProgress))
				};
            
            }

            Panel layoutPoiFactors;
            {

	            var labelWidth = 90;
                // Labels and values are parallel lists matched by index; value 0 is the Automatic
                // entry, and for example "1:25'000" maps to 25000.
                printscalepicker = new OptionPicker<double>(LanraVia.Localization.AppResources.MapScale1, labelWidth, 0, 0)
                {
                    ValueLabels = new List<string>()
                    {
	                    LanraVia.Localization.AppResources.TextAutomatic,
                        "1:5'000",
                        "1:10'000",
                        "1:15'000",
	                    "1:20'000",
						"1:25'000",
						"1:40'000",
	                    "1:50'000",
	                    "1:100'000",
	                    "1:150'000",
	                    "1:200'000",
	                    "1:250'000", 
	                    "1:400'000",
	                    "1:500'000",
	                    "1:1'000'000",
	                    "1:1'500'000",
	                    "1:2'000'000",
	                    "1:2'500'000",
	                    "1:4'000'000",
	                    "1:5'000'000",
	                    "1:10'000'000"
                    },
                    Values = new List<double>()
                    {
	                    0,
	                    5000, 
	                    10000,
	                    15000,
	                    20000,
	                    25000,
	                    40000,
	                    50000,
	                    100000,
	                    150000,
	                    200000,
	                    250000,
	                    400000,
	                    500000,
	                    1000000,
	                    1500000,
	                    2000000,
	                    2500000,
	                    4000000,
	                    5000000,
	                    10000000
                    }
                };
                printscalepicker.SelectValue(_parameter.PrintRealMapScale);

				printscalepicker.OnNewValue += async v =>
                {
	                this._parameter.PrintRealMapScale =printscalepicker.SelectedItem;
                    await UpdateResults();
                };

                // Percent values shown after a "1:" label; the picked value is stored as
                // ExportScalePercent.
                exportscalepicker = new OptionPicker<int>("1:", labelWidth, 0, 0)
                {
                    Values = new List<int>()
                {
                    100, 75, 50,25,10,5
                }
                };
                exportscalepicker.SelectValue(_parameter.ExportScalePercent);
                exportscalepicker.OnNewValue += async v =>
                {
                    this._parameter.ExportScalePercent = exportscalepicker.SelectedItem;
                    await UpdateResults();
                };

                // Tile level stepper limited to 0–18 in steps of 1; its value is cast to int when
                // stored.
                exportlevelpicker = new LabelNumericStepper(LanraVia.Localization.AppResources.RasterTileLevel, _parameter.ExportLevel, 0, 18, 1, labelWidth);
                exportlevelpicker.OnNewValue += async v =>
                {
                    this._parameter.ExportLevel = (int) exportlevelpicker.Value;
                    await UpdateResults();
                };

				// The poi, line and name size factors share the range 0–300 in steps of 5, and
				// each change triggers a recalculation.
				var slider = new LabelNumericStepper(LanraVia.Localization.AppResources.TextPoi, _parameter.PoiFactor, 0, 300, 5, labelWidth);
				slider.OnNewValue += async c =>
				{
					_parameter.PoiFactor = slider.Value;
					await UpdateResults();
				};

				var slider2 = new LabelNumericStepper(LanraVia.Localization.AppResources.TextLines, _parameter.LineFactor, 0, 300, 5, labelWidth);
				slider2.OnNewValue += async c =>
				{
					_parameter.LineFactor = slider2.Value;
					await UpdateResults();
				};

				var slider3 = new LabelNumericStepper(LanraVia.Localization.AppResources.TextName, _parameter.LabelFactor, 0, 300, 5, labelWidth);
				slider3.OnNewValue += async c =>
				{
					_parameter.LabelFactor = slider3.Value;
					await UpdateResults();
				};
				
				layoutPoiFactors = new ExpanderEx("Size", true, true)
				{
					Header = LanraVia.Localization.AppResources.TextSize,
					Content = StandardLayouts.StdLayoutVLRStd(printscalepicker, exportscalepicker, exportlevelpicker, slider,slider2,slider3)
				};

			}

			Panel layoutFile;
			Panel layoutAndSave;
			{
				
				layoutFile = new ExpanderEx("Write File",true, true) {Header = LanraVia.Localization.AppResources.TextOutput, Width = 300};

				var formatpicker = new OptionPicker<MapExportFormat>(LanraVia.Localization.AppResources.Format, 45, 0, 0);

				List<MapExportFormat> lres;
				// Offered formats depend on the version features: MapExport gives the four raster
				// formats plus Printer, Print alone gives only Printer, and otherwise the list is
				// empty.
				if (QvxApp.ActualVersion.tBxI(VersionFeatures.MapExport))
                    lres = new List<MapExportFormat>()
					{
                        MapExportFormat.Raster_Png_32,
                        MapExportFormat.Raster_Jpg,
                        MapExportFormat.Raster_Qmz,
						MapExportFormat.Raster_Cyterix,
						MapExportFormat.Printer
					};
				else if (QvxApp.ActualVersion.tBxI(VersionFeatures.Print))
					lres = new List<MapExportFormat>()
					{
						MapExportFormat.Printer
					};
				else lres = new List<MapExportFormat>() { };

				// Each format change builds a new destination from _parameter, wires its parameter
				// changes to UpdateResults, and replaces the file panel with the picker plus that
				// destination's own settings control.
				Action<MapExportFormat> formatchangedaction = async f =>
				{
					_parameter.Format = f;
					_dest = MapExportWorker.ProduceDestination(_parameter);
					_dest.ParameterChangedAction = async () =>
					{
						await UpdateResults();
					};
					layoutFile.Content = StandardLayouts.StdLayoutVLRStd(formatpicker, VerticalAlignment.Top, _dest.ParameterControl, HorizontalAlignment.Stretch);
					Helper_SetUnitsVisibility();
					await UpdateResults();
				};

				formatpicker.Values = lres;
	            formatpicker.OnNewValue += async f =>
	            {
		            formatchangedaction(formatpicker.SelectedItem);
	            };

				// When the current format is not offered (for example with an empty list), the
				// action is called directly so _dest and the file panel still exist before
				// UpdateResults uses them.
				if (formatpicker.Values.Contains(_parameter.Format))
					formatpicker.SelectedItem = _parameter.Format;
				else  formatchangedaction(_parameter.Format);

				formatpicker.Visible = !toprinter;
				
				_image = new ImageView();
				// Clicking the sample image simply recalculates it.
				_image.MouseDown += async (a, b) =>
				{
					await UpdateResults();
				};

				var sampleResolutionLayout = new ExpanderEx("Sampleimage", !toprinter, true)
				{
					Header = LanraVia.Localization.AppResources.TextSampleResolution,
					Content = StandardLayouts.StdLayoutVLRStd(this._image, Eto.Forms.HorizontalAlignment.Stretch)
				};

				layoutAndSave = StandardLayouts.StdLayoutVLRStd(new Padding(6),layoutExport, layoutFile, layoutComputeMapDetail, layoutPoiFactors, sampleResolutionLayout);
            }


			this.Content = layoutAndSave;

            // Export progress from the worker is shown in the progress control next to the start
            // button.
            this._worker = new MapExportWorker(_mapControl, _exportProgress.ReportProgress);
            this._loaded = true;

            this._mapControl.ReportProgress.Invoke("", eReportStatus.Success, 0);
        }
        /// <summary>
        /// Printing shows only the print scale; otherwise a raster basemap shows the tile level and
        /// any other basemap shows the percent scale.
        /// </summary>
        void Helper_SetUnitsVisibility()
        {
            printscalepicker.Visible = _parameter.ToPrinter;
            exportscalepicker.Visible = !_parameter.ToPrinter && !_mapControl.Layer.Basemap.IsRasterMap();
            exportlevelpicker.Visible = !_parameter.ToPrinter && _mapControl.Layer.Basemap.IsRasterMap();
        }
        void MapChanged()
        {
	        // Map change events are handled on the UI thread through Application.Instance.Invoke,
	        // because the handler touches controls.
	        Application.Instance.Invoke<Task>(async () =>
	        {
		        Helper_SetUnitsVisibility();
		        await UpdateResults();
	        });
		}

        /// <summary>
        /// Recomputes the export area: rectangle mode asks the user to pick an area on the map, and
        /// every other mode clears the custom area and recalculates.
        /// </summary>
        async void OnRefresh(Object a, EventArgs b)
        {
	        if (_parameter.What == ExportWhat.SelectWithRectangle)
	        {
				// Runs after the user has picked an area; storing it discards any page edits and
				// recalculates on the UI thread.
				Action<LocationArea> ac = area =>
				{
					_parameter.AreaWgs = area;
					_parameter.PagesWhereEditedByUser = false;
					Application.Instance.Invoke<Task>(async () => { await UpdateResults(); });
				};

		        var text = LanraVia.Localization.AppResources.SelectTwoPointsInMap;

				// If the user cancels the prompt, nothing changes.
				if (!Helper.AskCancel(text, null, MessageBoxDefaultButton.OK))
					return;
				
				_mapControl.DrawInMap.SelectArea(ac);
				return;
			}
			 // Without a custom area the export area follows the chosen ExportWhat mode, and
			 // earlier manual page edits are dropped.
			 _parameter.AreaWgs = null;
			 _parameter.PagesWhereEditedByUser = false;
			await UpdateResults();
		}

        private bool Thread_CanExport()
        {
	        return this._exportProgress.IsRunning;
        }

        /// <summary>
        /// Disables the start button while the document is written; a failure's message replaces
        /// the results text, and the button is re-enabled in both cases.
        /// </summary>
        async void OnStart(Object a, EventArgs b)
        {
            btnStart.Enabled = false;
            _exportProgress.Restart();
            _results.Text = _parameter.ToString();
            try
            {
                await _worker.CreateDocumentAsync(_dest);
            }
            catch (Exception e)
            {
                _results.Text = LanraVia.HelperX.CreateExeptionMessage(e);
            }
            btnStart.Enabled = true;
        }
        /// <summary>
        /// Reacts only when the deleted selection belongs to the preview drawing, marking the pages
        /// as user-edited before recalculating.
        /// </summary>
        public async Task UpdateAfterDelete(Selection selection)
        {
            if (selection?.Parent?.MarkExFirstItem == _parameter.PreviewDrawing)
            {
                _parameter.PagesWhereEditedByUser = true;
                await UpdateResults();
            }
        }
        /// <summary>
        /// Same rule as after a delete: only changes to the preview drawing's pages mark them as
        /// user-edited and trigger a recalculation.
        /// </summary>
        public async Task UpdateAfterChange(Selection selection, Control controlWithUnits, WhatsChanging whatsChanging)
        {
            if (selection?.Parent?.MarkExFirstItem == _parameter.PreviewDrawing)
            {
                _parameter.PagesWhereEditedByUser = true;
                await UpdateResults();
            }
        }

		public async Task UpdateAfterNew(Selection selection,bool isReset)
        {
        }
        public async Task UpdateAfterUnitsChange()
        {
        }

		/// <summary>
		/// Validates the parameters, lets the destination check the thumb size, then prepares the
		/// export, shows the sample image and enables start only if the limits pass; any failure
		/// ends in Status Error.
		/// </summary>
		public async Task UpdateResults()
        {
            if (!_loaded||_busy) return;
            _exportProgress.ReportProgress("", eReportStatus.Stop, 0);
            _refereshProgress.ReportProgress(LanraVia.Localization.AppResources.CalculatingExportsize, eReportStatus.Working, 0);
            string error = "";
			try
            {
				_busy = true;
				_parameter.Error = null;
				btnStart.Enabled = false;
				// OnThumbSizeChanged fills error only on failure. The else branch turns that message into an
				// exception, so both failure paths end in the same Status/Error handling below.
				if (_parameter.ParameterIsOk && _dest.OnThumbSizeChanged(_mapControl, out error))
                {

					// Fills _parameter.Prepare, including the optional TestImage used below.
					await _worker.PrepareExportAsync(_dest, _parameter);

					// Cleared first so a stale sample is not left when the new preparation has no
					// test image.
					_image.Image=null;
					if (this._parameter.Prepare.TestImage!=null)
					{
						var b = EtoHelper.ImageSmallFromImageBytes(this._parameter.Prepare.TestImage.ToBytes(), null, 0);
						_image.Image = b;
					}
				

                    var enable = _parameter.Prepare.CheckLimits();
                    btnStart.Enabled = enable;
                }
                else throw new Exception(error);
            }
            catch (Exception e)
            {
				// The start button stays disabled here because it was turned off before the try.
				this._parameter.Status = ExportStatus.Error;
				this._parameter.Error =e.Message ;
                
            }
            finally
            {
                _busy = false;
                _exportProgress.ReportProgress("", eReportStatus.Stop, 0);
                _refereshProgress.ReportProgress("", eReportStatus.Success, 0);
                // The results box is refreshed on success and on failure, so it always shows the
                // latest parameter state and error.
                _results.Text = _parameter.ToString();
            }
        }
	}
}
