/*
 * Exports the prepared map as a single raster image file. PrepareExport sets the page limit to
 * LocationArea.MaxPixel with no millimetre page size and runs ExportMap with the flag true.
 * ValidateParameter test-allocates a raster of the first page's size. Export runs ExportMap again
 * with false and a tile callback that scales each tile and paints it into one buffer, which is
 * then saved. The ParameterControl getter creates the file picker and result link that Export and
 * OnThumbSizeChanged read, so it has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using Eto.Drawing;
using LanraVia;
using LanraVia.Geo;
using BelviVo;
using BelviVo.UI;
using RasterImage = kG.RasterImage;
using RasterBuffer = kG.RasterImage;

namespace SylaNor.Maps.Export
{
    class ImageDest : IDestination
    {
        private MapExportParameter _parameter;
        private Control _control;
        private SaveFilePickerControl _filePicker;
        private LinkButton btnOpenResult;

        public ImageDest(MapExportParameter a)
        {
            _parameter = a;
        }

        async Task IDestination.PrepareExport(MapExportParameter a, IMapControlQvx1 b)
        {
            _parameter = a;
            _parameter.Prepare.MaxAreaPixelPage = LocationArea.MaxPixel;
            _parameter.Prepare.SizeOnePageMM = null;
            await b.ExportMap(a, true);
        }

        bool IDestination.ValidateParameter(out string report)
        {
            report = string.Empty;

            try
            {
                var page = _parameter.Prepare.Pages[0];

                // The buffer is only allocated to prove that one of the first page's pixel size
                // can be created; any exception becomes the report text and the method returns
                // false.
                var bitmap = new RasterBuffer((int)page.out_pixel_w, (int)page.out_pixel_h);
                return true;
            }
            catch (Exception e)
            {
                report = e.CreateExeptionMessage();
            }

            return false;
        }

        async Task IDestination.Export(IMapControlQvx1 mapcontrol)
        {
            // The file name is read on the calling thread before Task.Run. The open-result link
            // stays disabled until a save has succeeded.
            var filename = _filePicker.Value;
            btnOpenResult.Enabled = false;
            var pp = _parameter.Prepare;
            _parameter.ReportProgress(LanraVia.Localization.AppResources.DestImageAxportRasterImage, eReportStatus.New_Time, 1);
            await Task.Run(async () =>
            {
                var firstPage = pp.Pages[0];
                var dest = new kG.RasterImage((int)firstPage.out_pixel_w, (int)firstPage.out_pixel_h);
                // Each tile is scaled by out_exportscale and drawn at its grid index times the
                // scaled tile size, shifted back by the page offset. For example, a 256-pixel-wide
                // scaled tile at x = 3 with out_offset_x 100 lands at dx = 668.
                pp.ProcessTileAction = (image, x, y, page, webtile) =>
                {
                    var img = image.Scale(pp.out_exportscale, true);
                    var dx = (x * img.Width) - firstPage.out_offset_x;
                    var dy = (y * img.Height) - firstPage.out_offset_y;
                    dest.DrawOverlayAt(img, (int)dx, (int)dy, false);
                };
                await mapcontrol.ExportMap(_parameter, false);
                if (_parameter.Status == ExportStatus.Success)
                {
                    _parameter.ReportProgress("Save to disk...", eReportStatus.New_Time, 0);
                    // CheckForOverwrite may return a different name in fname. When it returns
                    // false nothing is written, but Status can still report success below.
                    if (_filePicker.CheckForOverwrite(filename, out var fname))
                    {
                        kG.ImageCodec.Save(dest.Pixels, fname);
                    }
                }
            });
            if (_parameter.Status == ExportStatus.Success)
            {
                btnOpenResult.Enabled = true;
                this._parameter.ReportProgress(LanraVia.Localization.AppResources.TextSuccess, eReportStatus.Information_PM, 0);
            }
            else
            {
                this._parameter.ReportProgress(_parameter.Status.ToString(), eReportStatus.Information_PM, 0);
            }
        }

        public Action ParameterChangedAction { get; set; }

        /// <summary>
        /// Each read builds new controls and replaces _filePicker and btnOpenResult, so the fields
        /// refer to the most recently returned control.
        /// </summary>
        Control IDestination.ParameterControl
        {
            get
            {
                int WIDTH = 45;

                _filePicker = new SaveFilePickerControl((BelviVo.UI.Xplorer.Dialogs.FileDialogPurpose)_parameter.Format, WIDTH);
                btnOpenResult = new LinkButton { Text = LanraVia.Localization.AppResources.TextShowOnDisc, Enabled = false };
                btnOpenResult.Click += (a, b) => { QvxApp.CommandManager.ShowOnDisk(_filePicker.Value); };

                _control = StandardLayouts.StdLayoutVLRStd(_filePicker, btnOpenResult, new Padding(0, 6, 0, 0));

                return _control;
            }
        }

        bool IDestination.OnThumbSizeChanged(IMapControlQvx1 mapcontrol, out string report)
        {
            // An empty file name clears DestParams and blocks the export. Otherwise the chosen
            // path is passed on as the only destination parameter.
            if (string.IsNullOrEmpty(_filePicker.Value))
            {
                _parameter.DestParams = null;
                report = "no file";
                return false;
            }
            report = "";
            this._parameter.DestParams = new List<object> { _filePicker.Value };
            return true;
        }
    }
}
