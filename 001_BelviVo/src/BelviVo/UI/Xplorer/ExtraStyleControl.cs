/*
 * Edits one extra style, chosen by a WhichExtra value, inside each selected mark's MarkStyleEx:
 * its size and two colours, plus minimum and maximum duration and a unit when the kind is Breaks.
 * The constructor builds the steppers and pickers, and each change calls the caller's action.
 * LoadSelection reads distinct values from every selected mark. SaveChanges writes back only the
 * fields that hold a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace BelviVo.UI.Xplorer
{
    using LanraVia.Db;
    using LanraVia.Db.Style;
    using LanraVia.Localization;
    public class ExtraStyleControl
    {
        DetailsControl _details;
        LabelNumericStepper _size1;
        LabelNumericStepper _breakDurationMin;
        LabelNumericStepper _breakDurationMax;

        LabelCheckboxColorpicker _color1;
        LabelCheckboxColorpicker _color2;


        /// <summary>
        /// Picks the extra style that GetExtra returns. The break widgets exist only for Breaks,
        /// and both LoadSelection and SaveChanges test the same condition before using them.
        /// </summary>
        MarkStyleEx.WhichExtra _whichExtra;
        OptionPicker<int> _unitPicker;

        public Control Control { get; private set; }
        public ExtraStyleControl(DetailsControl details, Action onnewvalueaction, MarkStyleEx.WhichExtra whichExtra, int colw)
        {


            int numw = 100;

            _details = details;
            _whichExtra = whichExtra;
            _size1 = new LabelNumericStepper(LanraVia.Localization.AppResources.TextSize + ":", 100, 0, 2000, 10, numw) { };
            _size1.OnNewValue += (v) => { onnewvalueaction(); };
            _color1 = new LabelCheckboxColorpicker(LanraVia.Localization.AppResources.ParameterColor, numw, false);
            _color1.OnNewValue += (v) => { onnewvalueaction(); };
            _color2 = new LabelCheckboxColorpicker("", 0, false);
            _color2.OnNewValue += (v) => { onnewvalueaction(); };
            var cc = StandardLayouts.StdLayoutV(_color1, _color2);

            if (_whichExtra == MarkStyleEx.WhichExtra.Breaks)
            {
                _breakDurationMin = new LabelNumericStepper(LanraVia.Localization.AppResources.MinDuration , 10, 0, 1000, 1, numw) ;
                _breakDurationMin.OnNewValue += (v) => { onnewvalueaction(); };
                _breakDurationMax = new LabelNumericStepper(LanraVia.Localization.AppResources.MaxDuration, 10, 0, 1000, 1, numw);
                _breakDurationMax.OnNewValue += (v) => { onnewvalueaction(); };
                _unitPicker = new OptionPicker<int>("", 0, 0, 0);
                _unitPicker.ValueLabels = new List<string> { LanraVia.Localization.AppResources.UnitsMinutes, LanraVia.Localization.AppResources.UnitsHours, LanraVia.Localization.AppResources.UnitsDays };
                // Values match the labels by position, so 0, 1 and 2 stand for minutes, hours and
                // days; the chosen int is stored as BreaksStyle.Unit.
                _unitPicker.Values = new List<int> { 0, 1, 2 };
                _unitPicker.OnNewValue += (v) => { onnewvalueaction(); };

                var unit = StandardLayouts.StdLayoutV(_breakDurationMin, _unitPicker);

                // The left padding of colw indents the whole block under its parent row.
                Control = StandardLayouts.StdLayoutVLRStd(unit,
                            _breakDurationMax   , _size1, cc, new Eto.Drawing.Padding(colw, 0, 0, 0)); // indentation
            }
            else
                Control = StandardLayouts.StdLayoutVLRStd(_size1, cc, new Eto.Drawing.Padding(colw, 0, 0, 0)); // indentation
        }

        /// <summary>
        /// Despite the name, both the getter and the setter deal only with visibility.
        /// </summary>
        public bool IsEnabledOrVisible
        {
            get => Control.Visible; set
            {
                Control.Visible = value;
            }
        }

        /// <summary>
        /// Casts the selection item's mark to IMarkStyle and looks up the extra style of this
        /// control's kind; GetExtra(s) as BreaksStyle below assumes that kind is Breaks.
        /// </summary>
        private MarkStyleEx.ExtraStyle GetExtra(IMarkEx markEx)
        {
            return (markEx.Mark as IMarkStyle).MarkStyleEx.GetExtraStyle(_whichExtra);
        }

        public void LoadSelection(Selection sel)
        {
            if (_whichExtra == MarkStyleEx.WhichExtra.Breaks)
            {
                // Durations are widened to double for the stepper, and duplicates are removed, so
                // a uniform selection gives one value.
                var vals = sel.Select(s => (double)(GetExtra(s) as MarkStyleEx.BreaksStyle).Duration).ToList().Distinct().ToList();
                _breakDurationMin.SetState(vals);
                vals = sel.Select(s => (double)(GetExtra(s) as MarkStyleEx.BreaksStyle).DurationMax).ToList().Distinct().ToList();
                _breakDurationMax.SetState(vals);
                var vals3 = sel.Select(s => (GetExtra(s) as MarkStyleEx.BreaksStyle).Unit).ToList().Distinct().ToList();
                _unitPicker.SetValue(vals3);
            }
            var val = sel.Select(s => (double)GetExtra(s).MarkStyle.Size1).ToList().Distinct().ToList();
            _size1.SetState(val);
            var col = sel.Select(s => GetExtra(s).MarkStyle.GetColorAndUse(1)).ToList().Distinct().ToList();
            _color1.Init(col);
            col = sel.Select(s => GetExtra(s).MarkStyle.GetColorAndUse(2)).ToList().Distinct().ToList();
            _color2.Init(col);
        }

        public void SaveChanges(ref WhatsChanging whatsChanging)
        {
            for (int i = 0; i < _details._selection.Count; i++)
            {
                var extstyle = GetExtra(_details._selection[i]);
                var mark = extstyle.MarkStyle;
                if (_whichExtra == MarkStyleEx.WhichExtra.Breaks)
                {
                    var b = extstyle as MarkStyleEx.BreaksStyle;
                    // Stepper values are cast back to int, which drops any fraction; for example,
                    // 12.7 becomes 12.
                    if (_breakDurationMin.HasValue) b.Duration = (int)_breakDurationMin.Value;
                    if (_breakDurationMax.HasValue) b.DurationMax = (int)_breakDurationMax.Value;
                    if (_unitPicker.HasValue) b.Unit = _unitPicker.SelectedItem;
 
                }

                // Size and colours go to the extra style's own MarkStyle, not to the mark's main
                // style.
                if (_size1.HasValue) mark.Size1 = (int)(_size1.Value);
                if (_color1.HasValue) mark.SetColorAndUSe(1, _color1.Value);
                if (_color2.HasValue) mark.SetColorAndUSe(2, _color2.Value);
            }

        }
    }
}
