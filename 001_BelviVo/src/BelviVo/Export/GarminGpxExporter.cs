/*
 * Converts each route with GarminHelper.ConvertRoute under point limits read from the parameter,
 * while other marks pass through unchanged. It then gives the new selection to a plain
 * GpxExporter, together with a mapper from mark style symbols to names in
 * StyleFactory.GarminSymbolSet. The option panel writes the fill-up switch and the pair of limits
 * straight into the shared parameter, which Export reads later, so options must be set before
 * exporting.
 */
using LanraVia;
using LanraVia.Export;
using LanraVia.Db;
using ZensaLix.Usb;
using LanraVia.Localization;
using LanraVia.Gps;
using static BelviVo.QvxApp;
using BelviVo.UI;
using BelviVo.UI.Xplorer.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;

namespace BelviVo.Export
{
	public class GarminGpxExporter : IDbExportDestination
	{
		MarksExportParameter _parameter;
		ReportProgressDelegate _progress;

		OptionPicker<int> _modelPicker;
		CheckBox _chkFillupPoints;

		public GarminGpxExporter(MarksExportParameter para, ReportProgressDelegate progress)
		{
			_parameter = para;
			_progress = progress;
		}

		public async Task Export(Selection selection, object moreparameter)
		{

			var marks2 = new List<IMarkEx>();
			foreach (var m in selection)
			{
				if (m is RouteEx r)
				{
					// Each limit is taken from its own stored parameter.
					GpsDeviceLimits cap = new GpsDeviceLimits()
					{
						MaxRoutePts = _parameter.GarminMaxRoutePts,
						MaxShapingPtsBetweenVias = _parameter.GarminMaxShapingPtsBetweenVias
					};
					var newm = GarminHelper.ConvertRoute(r, _parameter.GarminRouteFillUp, cap);
					marks2.Add(newm);

				}
				else
				{
					marks2.Add(m);
				}
			}

			// This mapper is passed to GpxExporter as its extra parameter, so every mark style
			// symbol is translated through GarminSymbolSet.
			Func<string, string> markstylesym2icon = (markstylesym) => // gpx to icon
			{
				return StyleFactory.GarminSymbolSet.MarkstyleToName(markstylesym);
			};

			var gpxexp = new GpxExporter(_parameter, _progress);
			await gpxexp.Export(new Selection(marks2), markstylesym2icon);
		}

		public Control GetOptionControl()
		{
			_chkFillupPoints = new CheckBox() { Text = AppResources.ExportFillupRoutepoints, Checked = _parameter.GarminRouteFillUp };
			_chkFillupPoints.CheckedChanged += (o, s) =>
			{
				_parameter.GarminRouteFillUp = _chkFillupPoints.Checked.Value;
				// The model picker can be used only while fill-up is checked.
				_modelPicker.Enabled = _chkFillupPoints.Checked.Value;
			};


			_modelPicker = new OptionPicker<int>(AppResources.ExportRouteCapabilities, 0, 0, 0);
			_modelPicker.ValueLabels = new List<string>() { "GPS-1200", "Nuvi2599/GPS-5000" };
			_modelPicker.Values = new List<int>() { 1, 2 };
			_modelPicker.Enabled = _chkFillupPoints.Checked.Value;
			_modelPicker.OnNewValue += (v) =>
			{
				// Each choice writes a fixed pair of limits: 1 gives 50 route points, and 2 gives
				// 28 route points with up to 125 shaping points between vias.
				if (v == 1) // gps-1200
				{
					_parameter.GarminMaxRoutePts = 50;
					_parameter.GarminMaxShapingPtsBetweenVias = 0;  // no tp's via in this mode
				}
				else if (v == 2) // gps-5000
				{
					_parameter.GarminMaxRoutePts = 28;
					_parameter.GarminMaxShapingPtsBetweenVias = 125;
				}

			};

			// The stored shaping limit decides the initial choice: 0 maps back to option 1, and
			// any other value, such as 125, maps to option 2.
			_modelPicker.SelectedItem = (_parameter.GarminMaxShapingPtsBetweenVias == 0) ? 1 : 2;

			StackLayout st = StandardLayouts.StdLayoutVLRStd(6, _chkFillupPoints, _modelPicker, null);
			var gb = new GroupBox() { Text = "Garmin" };
			gb.Content = StandardLayouts.StdLayoutVLRStd(st);

			return gb;

		}

		public BelviVo.UI.Xplorer.Dialogs.FileDialogPurpose FileDialogPurpose
		{
			get
			{
				return FileDialogPurpose.ExportGpx;
			}
		}
	}
}
