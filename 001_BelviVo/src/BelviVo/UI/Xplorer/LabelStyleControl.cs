/*
 * Builds the label section for the selected marks. It holds a checkbox for showing the name and a
 * font style panel. For tracks or routes it adds a statistics checkbox and a picker for which
 * statistics to show. SetDetails loads the selection's states, and PropertiesChanged writes them
 * back to each mark, leaving a value untouched wherever its control holds no value.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;
using Eto.Forms;
using Eto.Drawing;
using System;
using LanraVia.Db.Statistic;
using System.Linq;
using BelviVo.UI.Controls;

namespace BelviVo.UI.Xplorer
{
	public class LabelStyleControl
	{
		DetailsControl _details;
		LabelCheckbox _chkShowName, _chkShowStatistics;

		FlagsPicker<eStatisticFlags> _statFlags;
		ExtraStyleControl _extraFont;

		bool _hasStats;

		public Control Control { get; private set; }

		public LabelStyleControl(DetailsControl details, System.Action onnewvalueaction)
		{
			_details = details;
			_extraFont = new ExtraStyleControl(details, onnewvalueaction, MarkStyleEx.WhichExtra.Label, 0);

			_chkShowName = new LabelCheckbox(AppResources.TextName);
			_chkShowName.OnNewValue += (e) => { onnewvalueaction(); };

			// The statistics controls exist only when this is true, and every later use of them
			// checks the same field.
			_hasStats = _details._selection.IsTracks || _details._selection.IsRoutes;
			StackLayout labelContent = null;

			ExpanderEx content;

			if (_hasStats)
			{
				_chkShowStatistics = new LabelCheckbox(AppResources.TextStatistics);
				_chkShowStatistics.OnNewValue += (e) => { onnewvalueaction(); };

				// The flag labels come from the track or route statistics set, to match the
				// selection type.
				_statFlags = new FlagsPicker<eStatisticFlags>("", 40)
				{
					ValueLabels = _details._selection.IsTracks ? Statistics.TrackStatFlagsLabels : Statistics.RouteStatFlagsLabels
				};
				_statFlags.OnNewValue += (e) => { onnewvalueaction(); };

				labelContent = StandardLayouts.StdLayoutV(_chkShowStatistics, _statFlags, 6);

				content = new ExpanderEx(kG.lyn.QeBC(163004), false)
				{
					Header = new Label { Text = AppResources.TextLabel },
					Content = StandardLayouts.StdLayoutVLRStd(_chkShowName, labelContent, _extraFont.Control),
				};
			}
			else
			{
				content = new ExpanderEx(kG.lyn.QeBC(163004), false)
				{
					Header = new Label { Text = AppResources.Label },
					Content = StandardLayouts.StdLayoutVLRStd(_chkShowName,  _extraFont.Control),

				};
			}



		

			Control = content;
		}

		public void SetDetails(Selection selection)
		{
			// The checkbox means "shown", so it is loaded from the inverse of HideLabel. For
			// example, one hidden and one shown label give [false, true].
			var labels = selection.Select(s => (s.Mark as IMarkStyle).Flagstyle.IsFlagNotSet(MarkStyleEx.MarkStyleFlags.HideLabel)).Distinct().ToList();
			_chkShowName.SetState(labels);
            _extraFont.LoadSelection(selection);

            if (_hasStats)
			{
				var stats = selection.Select(s => (s.Mark as IMarkStyle).MarkStyleEx.LabelStatsShow).Distinct().ToList();
				_chkShowStatistics.SetState(stats);

				var flags = selection.Select(s => (s.Mark as IMarkStyle).MarkStyleEx.LabelStatsFlags).Distinct().ToList();
				// The distinct flag combinations found in the selection are passed to the picker.
				_statFlags.UpdateAvailableValues(flags);
			}
		}

		public void PropertiesChanged(ref WhatsChanging details)
		{
			for (int i = 0; i < _details._selection.Count; i++)
			{
				var mark = _details._selection[i].Mark as IMarkStyle;
				var flags = mark.Flagstyle;
				// A checked name box clears HideLabel and an unchecked one sets it; with no value,
				// the mark keeps its own bit.
				flags.FlagSet(MarkStyleEx.MarkStyleFlags.HideLabel, _chkShowName.HasValue ? !_chkShowName.Value.Value : mark.Flagstyle.IsFlagSet(MarkStyleEx.MarkStyleFlags.HideLabel));
				mark.Flagstyle = flags;

				if (_hasStats)
				{
					// MarkStyleEx is read into a local, changed only where a control has a value,
					// and assigned back as a whole.
					var style = mark.MarkStyleEx;

					if (_chkShowStatistics.HasValue)
						style.LabelStatsShow = _chkShowStatistics.Value.Value;
					if (_statFlags.HasValue)
						style.LabelStatsFlags = _statFlags.Value;

					mark.MarkStyleEx = style;
				}
			}
			// The font panel saves once, after every mark's flags and statistics settings are
			// written.
			_extraFont.SaveChanges(ref details);
		}

	}
}
