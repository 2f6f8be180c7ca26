/*
 * Exports the visible map into a single SQLite-backed map file whose tiles hold rendered raster
 * images, one zoom level at a time. The ParameterControl getter builds the UI and wires the file
 * picker, minimum level, image format and copy-from-map option straight into the shared
 * MapExportParameter. OnThumbSizeChanged needs a filename and a tile or vector basemap before it
 * stores the path in DestParams. PrepareExport sizes pages and runs a first ExportMap call,
 * ValidateParameter checks that the first page fits in an image, and Export renders each level
 * from the minimum to the chosen level, writing non-blank tiles through a callback.
 */
using Eto.Forms;
using kG;
using QvLoc.Resources;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Db;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using SQLite;
using BelviVo;
using BelviVo.UI;
using SylaNor.Maps.Source;
using BelviVo.UI.Xplorer.Dialogs;
using QI = kG.RasterImage;
using Padding = Eto.Drawing.Padding;

namespace SylaNor.Maps.Export
{
    class CyterixDest : IDestination
    {
        /// <summary>
        /// Shared with the caller and mutated by the UI handlers and by the Export loop;
        /// PrepareExport replaces the instance given to the constructor.
        /// </summary>
        MapExportParameter _parameter;
        Control _control;
        /// <summary>
        /// _filePicker and btnOpenResult exist only after the ParameterControl getter has run;
        /// Export uses both without a null check, so the control must be built first.
        /// </summary>
        SaveFilePickerControl _filePicker;
        LinkButton btnOpenResult;

        public CyterixDest(MapExportParameter a) // gets parameters given in definition
        {
            _parameter = a;
        }

        // called by QV after leaving the Export-page (map selection)
        async Task IDestination.PrepareExport(MapExportParameter parameter, IMapControlQvx1 mapcontrol)
        {
            _parameter = parameter;
            // Pages are limited by pixel count, and the millimetre page size is cleared before the
            // preparation call.
            _parameter.Prepare.MaxAreaPixelPage = LocationArea.MaxPixel;
            _parameter.Prepare.SizeOnePageMM = null;

            // Called with true here; Export repeats a true call followed by a false call for every
            // zoom level.
            await mapcontrol.ExportMap(parameter, true);
        }

        bool IDestination.ValidateParameter(out string a)
        {
            a = string.Empty;
            try
            {
                // Creating an image of the first page's output size is the whole check: an empty
                // page list or a size the image constructor rejects throws, and the message is
                // returned with false.
                Preparation.Page p = _parameter.Prepare.Pages[0];
                var b = new QI((int)p.out_pixel_w, (int)p.out_pixel_h);
                return true;
            }
            catch (Exception ex)
            { a = HelperX.CreateExeptionMessage(ex); }
            return false;
        }

        /// <summary>
        /// Export task spawned after PrepareExport has finished
        /// </summary>
        async Task IDestination.Export(IMapControlQvx1 mapcontrol)
        {
            // Read before Task.Run, so the picker value is taken on the calling thread.
            var filename = _filePicker.Value;
            btnOpenResult.Enabled = false;
            _parameter.ReportProgress("Schreibe .CYTERIX-Datei...", eReportStatus.Progress, 1);

            await Task.Run(async () =>
            {
                MapItem mri = null;
                if (_parameter.QmzCopyFromMap)
                {
                    // With copy-from-map, the file takes the name of the first visible map's item
                    // but keeps the chosen directory, e.g. out/x.cyterix with map "Alps" becomes
                    // out/Alps.cyterix.
                    mri = mapcontrol.Layer.FirstVisibeMap?.MarkEx.Mark as MapItem;  // source map item copy from
                    if (mri != null) 
                        filename = Path.Combine(Path.GetDirectoryName(filename), $"{mri .Name}.cyterix");
                }

                // If overwriting is declined, the task returns before any file is written.
                if (!_filePicker.CheckForOverwrite(filename, out var actualsavepath))
                    return;

                // create cyterix in database
                var cyterix = new MapItem
                {
                    Name = Path.GetFileNameWithoutExtension(actualsavepath), // default name on map preview list
                    Url = Path.GetFileName(actualsavepath),
                };

                cyterix.Info = "Erzeugt mit " + QvxApp.NameVersion + "\n" + DateTime.Now.ToString();
                // E.g. ExportLevel 12 and QmzMinLevel 14 give 12..12, so at least one level is
                // rendered; QmzMinLevel 8 gives 8..12, five levels.
                cyterix.MinZoomLevel = Math.Min(_parameter.ExportLevel, _parameter.QmzMinLevel);    // in case level is < Chosen MinLevel
                cyterix.MaxZoomLevel = _parameter.ExportLevel;
                cyterix.AreaNorth = _parameter.AreaWgs.North;
                cyterix.AreaSouth = _parameter.AreaWgs.South;
                cyterix.AreaWest = _parameter.AreaWgs.West;
                cyterix.AreaEast = _parameter.AreaWgs.East;

                // Overrides the generated Name and Info, while Url keeps the actual file name.
                if (_parameter.QmzCopyFromMap && mri != null)
                {
                    cyterix.Scale = mri.Scale;
                    cyterix.Info = mri.Info;
                    cyterix.Name = mri.Name;
                }

                using (var exmapdb = new SQLiteConnectionEx(actualsavepath, false, false))
                {
                    var vecMap = new VectorMap(exmapdb);
                    vecMap.CreateNew(cyterix);

                    // Every tile uses this single style; Count starts at 1 and grows by one per
                    // stored tile.
                    var styletag = new StyleTags()
                    {
                        Id = 100000,
                        Count = 1,
                        Z0 = 0f,
                        Z1 = 18f,
                        Tags = @"[{""key"":""kind"",""value"":""none""},{""key"":[""name"",""region""],""value"":""region""}]"
                    };

                    // Pre-incremented in the callback, so the first stored tile gets id 1001.
                    var _id = 1000;
                    // Invoked per rendered tile during ExportMap; blank images return before an id
                    // is consumed.
                    _parameter.Prepare.ProcessTileAction = (image, x, y, page, webtile) =>
                    {
                        if (image.IsBlank)
                            return;

                        // The format is passed by its enum name, Png or Jpg.
                        var bmp = image.ToBytes(_parameter.QmzImageFormat.ToString());
                        webtile.RecalcBounds();

                        var tile = new Tile
                        {
                            Id = (long)++_id,
                            Bitmap = bmp,
                            StyleId = styletag.Id,
                            Boundingbox = new BoundingBox()
                            {
                                X0 = (float)webtile.West,
                                X1 = (float)webtile.East,
                                Y0 = (float)webtile.South,
                                Y1 = (float)webtile.North,
                                Z0 = webtile.Z - 0.5f,
                                Z1 = webtile.Z + 0.5f
                            },
                        };
                        tile.Left = (float)webtile.West; tile.Right = (float)webtile.East; tile.Bottom = (float)webtile.South; tile.Top = (float)webtile.North;

                        // Only tiles with encoded bytes are counted and added.
                        if (tile.Bitmap != null)
                        {
                            styletag.Count++;
                            vecMap.AddTile(tile);
                        }
                    };

                    for (var z = cyterix.MinZoomLevel; z <= cyterix.MaxZoomLevel; z++)
                    {
                        // One transaction per level; it commits after both calls, so a level
                        // during which cancellation happened is still committed.
                        vecMap.Connection.Execute("BEGIN;");
                        _parameter.ReportProgress("Erzeuge Kacheln zoom-level: " + z, eReportStatus.Progress, 0);

                        // The loop overwrites ExportLevel for each pass and restores the maximum
                        // once the loop ends.
                        _parameter.ExportLevel = z;
                        await mapcontrol.ExportMap(_parameter, true);
                        await mapcontrol.ExportMap(_parameter, false);

                        vecMap.Connection.Execute("COMMIT;");

                        // Cancellation is checked only between levels, after the commit.
                        if (_parameter.Status == ExportStatus.Cancelled)
                            break;
                    }

                    _parameter.ExportLevel = cyterix.MaxZoomLevel;

                    // Finalizes with the single style tag, whose Count now includes all stored
                    // tiles.
                    vecMap.FinalizeNewMap(new List<StyleTags>() { styletag }, _parameter.ReportProgress, false);
                    if (_parameter.Status == ExportStatus.Success)
                        _parameter.ReportProgress("Done.", eReportStatus.Progress, 0);
                };

            });

            // Runs back on the caller after the background work; the open-result link is enabled
            // only on success.
            if (_parameter.Status == ExportStatus.Success)
            {
                btnOpenResult.Enabled = true;
                _parameter.ReportProgress(AppResources.TextSuccess, eReportStatus.Final, 0);
            }
            else
                _parameter.ReportProgress(_parameter.Status.ToString(), eReportStatus.Final, 0);
        }

        public Action ParameterChangedAction { get; set; }

        Control IDestination.ParameterControl
        {
            get
            {
                // Shared row height for the level and format pickers.
                int height = 65;

                // Level range 0 to 18 in steps of 1; each change writes into _parameter and raises
                // ParameterChangedAction.
                var exportlevelpicker = new LabelNumericStepper(AppResources.LabelMinExportLevel, _parameter.QmzMinLevel, 0, 18, 1, height);
                exportlevelpicker.OnNewValue += (a) => { _parameter.QmzMinLevel = (int)exportlevelpicker.Value; ParameterChangedAction(); };

                var formatpicker = new OptionPicker<QmzImageFormat>(AppResources.LabelImageFormat, height, height)
                {
                    Values = new List<QmzImageFormat> { QmzImageFormat.Png, QmzImageFormat.Jpg }
                };
                formatpicker.OnNewValue += (a) => { _parameter.QmzImageFormat = formatpicker.SelectedItem; ParameterChangedAction(); };
                // Set after the handler is attached, so the initial selection is also written back
                // and notified, if the picker raises on assignment.
                formatpicker.SelectedItem = _parameter.QmzImageFormat;

                var chkQmzCopyFromMap = new CheckBox { Text = AppResources.LabelCopyFromMap };
                chkQmzCopyFromMap.Checked = _parameter.QmzCopyFromMap;
                chkQmzCopyFromMap.CheckedChanged += (a, b) => { _parameter.QmzCopyFromMap = chkQmzCopyFromMap.Checked.Value; ParameterChangedAction(); };

                int controlheight = 45;
                // The export format value is cast directly to the file dialog purpose.
                _filePicker = new SaveFilePickerControl((FileDialogPurpose)_parameter.Format, controlheight);

                btnOpenResult = new LinkButton { Text = AppResources.TextShowOnDisc, Enabled = false, Height = 25 };
                // Opens the picker's current path on disk.
                btnOpenResult.Click += (a, b) => QvxApp.CommandManager.ShowOnDisk(_filePicker.Value);

                _control = StandardLayouts.StdLayoutVLRStd(
                    _filePicker,
                    btnOpenResult,
                    exportlevelpicker,
                    formatpicker,
                    chkQmzCopyFromMap,
                    new Padding(0, 6, 0, 0));

                return _control;
            }
        }

        bool IDestination.OnThumbSizeChanged(IMapControlQvx1 mapcontrol, out string msg)
        {
            // DestParams is cleared on each failure so an earlier path is not kept.
            if (string.IsNullOrEmpty(_filePicker?.Value))
            {
                _parameter.DestParams = null;
                msg = AppResources.ErrorFilenameIsEmpty;
                return false;
            }
                
            // Only tile or vector basemaps can feed this export.
            if (!mapcontrol.Layer.Basemap.IsTileOrVectorSource())
            {
                _parameter.DestParams = null;
                msg = Resources7.r6164;
                return false;
            }

            msg = "";
            // On success the chosen path is handed on as the only destination parameter.
            _parameter.DestParams = new List<object>() { _filePicker.Value };
            return true;
        }
    }
}
