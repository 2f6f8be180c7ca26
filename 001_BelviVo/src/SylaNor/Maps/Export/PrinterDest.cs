/*
 * Prints the map across one or more printer pages. The ParameterControl getter supplies the
 * PrintSettings that PrepareExport turns into a page limit in pixels and millimetres before
 * running ExportMap with the flag true. Export then runs ExportMap with false, collecting every
 * rendered tile as an Eto bitmap tagged with its grid position and page index. It then hands these
 * to a PrintDocument whose PrintPage handler scales and draws each page's tiles and adds a scale
 * legend and a page number.
 */
using System;
using System.Threading.Tasks;
using Eto.Forms;
using Eto.Drawing;
using System.Collections.Generic;
using LanraVia;
using LanraVia.Geo;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Controls;

namespace SylaNor.Maps.Export
{
    class PrinterDest : IDestination
	{
		MapExportParameter _parameter;
		private PrintDocument _doc;
		private PrintSettings _settings;

        public PrinterDest(MapExportParameter a)
		{
			this._parameter = a;
		}

        async Task IDestination.PrepareExport(MapExportParameter a, IMapControlQvx1 b)
		{
			// A zero printable width or height is rejected before any layout. _settings must
			// already have been set by the ParameterControl getter, because it is read here.
			if (this._settings.MorePrintSettings.PrintableAreaHeight == 0.0 || this._settings.MorePrintSettings.PrintableAreaWidth == 0.0)
			{
				throw new Exception(LanraVia.Localization.AppResources.PrintingInvalidPrintableArea);
			}
			this._parameter = a;
			// 0.26458333… is 25.4 / 96, the millimetres per pixel at 96 pixels per inch, so
			// dividing turns the printable area in millimetres into a pixel limit. For example,
			// 200 mm gives about 756 pixels.
			this._parameter.Prepare.MaxAreaPixelPage = new LocationArea((double)this._settings.MorePrintSettings.PrintableAreaHeight / 0.26458333333333334, 0.0, 0.0, (double)this._settings.MorePrintSettings.PrintableAreaWidth / 0.26458333333333334)
			{
				Name = LanraVia.Localization.AppResources.PrintingPrintablePage,
				Unit = global::LanraVia.Geo.Units.eUnits.eUnitPixel
			};
			this._parameter.Prepare.SizeOnePageMM = new LocationArea((double)this._settings.MorePrintSettings.PrintableAreaHeight, 0.0, 0.0, (double)this._settings.MorePrintSettings.PrintableAreaWidth)
			{
				Name = LanraVia.Localization.AppResources.PrintingPrintablePage,
				Unit = global::LanraVia.Geo.Units.eUnits.eUnitMM
			};
			await b.ExportMap(a, true);
		}

		bool IDestination.ValidateParameter(out string report)
        {
            report = string.Empty;

            try
			{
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
            _parameter.ReportProgress(LanraVia.Localization.AppResources.Printing, eReportStatus.New_Time, 1);
            // Tiles of all pages are kept in memory until printing, because PrintPage runs later
            // and picks them out by page index.
            var cache = new List<Tuple<Bitmap, int, int, int>>();
            var pp = _parameter.Prepare;
            pp.ProcessTileAction = (image, x, y, page, webtile) =>
            {
                var bm = kG.EtoBitmapConverter.ToBitmap(image.Pixels);
                cache.Add(new Tuple<Bitmap, int, int, int>(bm, x, y, page));
            };
            await Task.Run(() => mapcontrol.ExportMap(this._parameter, false));

            var doc = new PrintDocument();
            doc.PrintSettings = this._settings;
            doc.Name = mapcontrol.Layer.Basemap.MarkEx.Mark.Name + " " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            doc.PageCount = this._parameter.Prepare.TotalPages;
			doc.PrintPage += (object sender, PrintPageEventArgs e) =>
			{
				var size = Eto.Drawing.Size.Round(e.PageSize);

				// CurrentPage is a zero-based index into Pages, which is why the footer shows
				// CurrentPage + 1.
				var page = pp.Pages[e.CurrentPage];
				float fx, fy;
                // With PrintRealMapScale zero the map is fitted to the page, and the smaller ratio
                // is used on both axes to keep the aspect. For example, an 800×600 page and a
                // 2000×1000 pixel map give 0.4 and 0.6, so 0.4 is used. Otherwise the per-page
                // print_fx and print_fy factors adjust each axis separately.
                if (_parameter.PrintRealMapScale == 0)
				{
					fx = (float)(size.Width / page.out_pixel_w);
					fy = (float)(size.Height / page.out_pixel_h);
					fx = fy = Math.Min(fx, fy);
				}
				else
				{
					fx = (float)(size.Width / page.out_pixel_w * page.print_fx);
					fy = (float)(size.Height / page.out_pixel_h * page.print_fy);
				}
				foreach (var d in cache)
				{
					var bm = d.Item1;
                    int x = d.Item2;
                    int y = d.Item3;
                    if (d.Item4 == e.CurrentPage)
					{
						// Position and size are truncated to int and each gets one extra pixel, so
						// neighbouring tile rectangles meet or overlap.
						var nx = (int)((x * bm.Width - page.out_offset_x) * fx) + 1;
						var ny = (int)((float)(y * bm.Height - page.out_offset_y) * fy) + 1;
						int nw = (int)(bm.Width * fx) + 1;
						int nh = (int)(bm.Height * fy) + 1;
						var rf = new RectangleF(nx, ny, nw, nh);
						e.Graphics.DrawImage(bm, rf);
					}
				}

				// Margins and font size grow with the printer's vertical resolution relative to
				// 96. At 600 the factor is 6.25, giving a 100-pixel inset, a 200-pixel bottom
				// offset and font size 56.
				var mul = _settings.MorePrintSettings.ResolutionY / 96d;
				var offsetorg = (int)(16 * mul);
				var offset = 2 * offsetorg;
				// Above 1, white fills cover the page beyond the scaled map's width and below its
				// height. This hides any tile parts drawn past the map edge.
				if (_parameter.PrintRealMapScale > 1)
				{
					var rr = new RectangleF((float)page.out_pixel_w * fx, 0, size.Width, size.Height);
					e.Graphics.FillRectangle(Brushes.White, rr);
					e.Graphics.FillRectangle(Brushes.White, new RectangleF(0, (float)page.out_pixel_h * fy, size.Width, size.Height));
				}
				var ft = new Font("Arial", (int)(9*mul));
				var text = pp.GetMapScaleLegend();
				var fs = Size.Round(e.Graphics.MeasureString(ft, text));
				e.Graphics.DrawText(ft, Colors.Black, new Point(offsetorg, size.Height - fs.Height - offset), text);
				var text2 = string.Format(LanraVia.Localization.AppResources.TextPage, e.CurrentPage + 1, pp.Pages.Count);
				var fs2 = Size.Round(e.Graphics.MeasureString(ft, text2));
				e.Graphics.DrawText(ft, Colors.Black, new Point(size.Width - fs2.Width - offset, size.Height - fs2.Height - offset), text2);
			};

            doc.Print();

            // This status comes from the map export run earlier in this method.
            if (_parameter.Status == ExportStatus.Success)
            {
                this._parameter.ReportProgress(LanraVia.Localization.AppResources.TextSuccess + "\r\n" + LanraVia.Localization.AppResources.PrintingSending, eReportStatus.Information_PM, 0);
            }
            else
            {
                this._parameter.ReportProgress(_parameter.Status.ToString(), eReportStatus.Information_PM, 0);
            }
        }

        public Action ParameterChangedAction { get; set; }

		Control IDestination.ParameterControl
		{
			get
			{
				var l = new PrinterSettingsControl(false);
				l.Padding = new Padding(0, 6, 0, 0);
				// The initial settings come from the static PrinterSettingsControl.Settings. Later
				// choices replace _settings and notify ParameterChangedAction.
				_settings = PrinterSettingsControl.Settings;
				l.OnNewValue += (s) =>
				{
					this._settings = s;
                    ParameterChangedAction?.Invoke();
				};
				return l;
			}
		}

		bool IDestination.OnThumbSizeChanged(IMapControlQvx1 mapcontrol, out string report)
		{
			report = "";
			// Without settings the export is blocked with an empty report, and without
			// MorePrintSettings it reports "no parameter". Otherwise those settings become the
			// only destination parameter.
			if (_settings == null)
				return false;
			if (_settings.MorePrintSettings == null)
			{
				report = "no parameter";
				return false;
			}
			this._parameter.DestParams = new List<object> { this._settings.MorePrintSettings };
			return true;
        }
    }
}
