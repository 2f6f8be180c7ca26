/*
 * Holds the chosen coordinate system, distance units and area units, plus one degree grid and one
 * metre grid, and builds a panel of pickers bound to these properties by name. A change to a
 * coordinate system or unit first re-initialises the global Coordinatesystems or Units state and
 * then awaits the command manager's refresh. Each grid gets its own group box, and that box's
 * line-scale picker is enabled only while the grid width is zero.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using LanraVia.Geo;
using BelviVo.UI;
using BelviVo.Settings.Controls;
using LanraVia.Localization;
using static LanraVia.Geo.Units;

namespace BelviVo.Settings
{
	public class UnitsSettings
	{
		/// <summary>
		/// These defaults apply until stored values are assigned: WGS84, km and km2.
		/// </summary>
		public eCoordinatesystem CoordinateUnits { get; set; } = eCoordinatesystem.WGS84;
		public eUnits GeneralUnits { get; set; } = eUnits.km;
		public eUnits AreaUnits { get; set; } = eUnits.km2;
		/// <summary>
		/// The two grids are separate objects, and each is built with its own grid unit, which sets
		/// the bounds and title in gridPanel.
		/// </summary>
		public GridSettings DegreeGrid { get; set; } = new GridSettings(eGridUnit.Degree);
		public GridSettings MeterGrid { get; set; } = new GridSettings(eGridUnit.Meter);

		public Control UnitControl()
		{
			var wl = 120;
			var wr = 80;
			// All three pickers share this handler. The runtime type of the value chooses which
			// global Init runs, so a coordinate change leaves Units alone, and the refresh runs
			// after either branch.
			Action<object, object> ValChangedAction = async (s, v) =>
			{
				if (v is eCoordinatesystem)
					Coordinatesystems.Init((eCoordinatesystem)v);
				else if (v is eUnits)
					Units.Init((eUnits)v);
				await QvxApp.CommandManager.UpdateAfterUnitsChange();
			};
			var pkrCoordinateSystems = new PickerSettingControl<eCoordinatesystem>(
				AppResources.SelectCoordinateSystems,
				this, nameof(CoordinateUnits),
				new List<eCoordinatesystem>()
				{
					eCoordinatesystem.WGS84,
					eCoordinatesystem.Metric,
					eCoordinatesystem.Gauss_Krueger,
					eCoordinatesystem.DHDN,
					eCoordinatesystem.UTM,
					eCoordinatesystem.CH1903,
					eCoordinatesystem.DK,
					eCoordinatesystem.NATO_MGRS,
					eCoordinatesystem.Swiss_Grid,
					eCoordinatesystem.Metergrid
				}, null, 0, wl, wr * 2, ValChangedAction, false, null);
			var pkrGeneral = new PickerSettingControl<eUnits>(
				AppResources.SettingUnits,
				this,
				nameof(GeneralUnits),
				new List<eUnits>()
				{
					eUnits.km,
					eUnits.mile,
					eUnits.Meter,
				}, null, 0, wl, wr * 2, ValChangedAction, false, null);
			var pkrAreaUnits = new PickerSettingControl<eUnits>(
				AppResources.TextArea,
				this,
				nameof(AreaUnits),
				new List<eUnits>()
				{
					eUnits.km2,
					eUnits.Hectar,
					eUnits.mile2,
					eUnits.Inch2,
				}, null, 0, wl, wr * 2, ValChangedAction, false, null);
			// Both grid panels are built anew on each call, so repeated calls produce separate
			// controls that bind to the same GridSettings objects.
			return StandardLayouts.Table(pkrCoordinateSystems, 
				pkrGeneral, pkrAreaUnits,
				gridPanel(DegreeGrid), 
				gridPanel(MeterGrid), new Padding(0), Colors.LightYellow);

		}
		public Control gridPanel(GridSettings gs)
		{
			// Declared null first so that the lambda below can capture it. The lambda reads it
			// only when a value changes, and it is assigned after the stepper and colour controls
			// that take the lambda have been built.
			PickerSettingControl<float> factor = null;
			var wl = 90;
			var wr = 80;
			// Used in the group box title; for a metre grid the title reads the grid text, " / ",
			// then "m".
			var unit = gs.Unit == eGridUnit.Degree ? AppResources.TextDegree : "m";
			Action<object, object> ValChangedAction = async (s, v) =>
			{
				await QvxApp.CommandManager.UpdateAfterUnitsChange();
				// This keeps the factor picker in step with the width stepper, whose label is the
				// TextWidthAuto resource. Width 0 enables the picker, and a width such as 500
				// disables it.
				factor.Enabled = gs.Width == 0;
			};
			// The bounds depend on the grid unit: 0 to 45 for degree grids and 0 to 10000000 for
			// metre grids.
			var nsMax = new NumericStepperSettingControl(AppResources.TextWidthAuto, gs,
				nameof(GridSettings.Width), 0,
				gs.Unit == eGridUnit.Degree ? 45 : 10000000,
				gs.Unit == eGridUnit.Degree ? 4 : 0,
				gs.Unit == eGridUnit.Degree ? 1 : 500,
				0, wl, stepperwith: wr){ValueChangedAction = ValChangedAction};
			var colSt = new ColorSettingControl(AppResources.ParameterColor, gs, nameof(GridSettings.Color),
				0, wl){ValueChangedAction = ValChangedAction};

			// The values pair with the labels by position: 2 with TextFine, 1 with "Normal" and
			// 0.5 with TextWide. The initial Enabled state applies the same width-zero rule as the
			// handler.
			factor = new PickerSettingControl<float>(" / ",
				gs,
				nameof(GridSettings.LineScaleFactor),
				new List<float>() { 2f, 1f, 0.5f },
				new List<string>() { AppResources.TextFine, "Normal", AppResources.TextWide },
				valueAction:ValChangedAction, callonsetvalue: false)
			{ Enabled = gs.Width == 0 };
			var gb = new GroupBox();
			gb.Text = $"{AppResources.TextGrid}{ " / "}{unit}";
			gb.Content = StandardLayouts.Table(StandardLayouts.StdLayoutV(nsMax, factor, new Padding(0)),
				colSt, new Padding(0));
			return gb;
		}
    }
}
