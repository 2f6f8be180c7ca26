/*
 * Pairs a caption with a horizontal slider and an optional text showing the slider position, and
 * reports user moves through OnNewValue. Value can run inverted against the maximum. The Assign
 * methods set the slider with events muted. AssignMultiValues marks the control as holding no
 * single value when its inputs differ, until the user moves the slider.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviVo.UI.Controls
{
    public class LabelSlider : StackLayout
    {
        public enum ValueMode
        {
            None,
            Value,
            Percent
        }

        public delegate void ValueChangedDelegate(Control sender);
        public event ValueChangedDelegate OnNewValue;

        Label label;
        Label valueLabel;

        Slider _numeric;
        bool _isMulti;
        bool _noevent = false;
        bool _invert;
        int _max;

        public int Value 
        { 
            get 
            {
                // With invert on, Value mirrors against the maximum: with max 100, a slider at 30
                // reads as 70, and writing 70 moves the slider to 30.
                if (_invert) return _max - _numeric.Value;
                return _numeric.Value;
            } 
            set 
            {
                _numeric.Value = _invert ? _max - value : value;
            } 
        }

        public LabelSlider(string t, int value, int min, int max, int interval = 0, bool snapTick = false, bool invert = false, int labelWidth = 0, int sliderWidth = 0, ValueMode showvalue = ValueMode.None)
        {
            Action valuelabelaction = () =>
            {
                // The text shows the slider's raw position, not the inverted Value. Percent
                // divides by max and prints two decimals, so 25 of 100 shows 0.25.
                valueLabel.Text = showvalue == ValueMode.Value ? _numeric.Value.ToString() : showvalue == ValueMode.Percent ? ((float)_numeric.Value / (float)max).ToString("F") : "";
            };

            valueLabel = StandardLayouts.Label("");
            label = StandardLayouts.Label(t);
            if (labelWidth > 0) label.Width = labelWidth;

            _numeric = new Slider { Value = value, MinValue = min, MaxValue = max, TickFrequency = interval, SnapToTick = snapTick };
            _invert = invert;
            _max = max;

            valuelabelaction.Invoke();

            _numeric.ValueChanged += (s, e) =>
            {
                // Set by the Assign methods, so their own writes neither update the text nor raise
                // OnNewValue.
                if (_noevent) return;
                if (_isMulti) // change from multi-value to single control
                {
                    _isMulti = false;
                }

                valuelabelaction.Invoke();
                OnNewValue?.Invoke(_numeric);
            };
            if (sliderWidth > 0)
                _numeric.Width = sliderWidth;

            base.Padding = 0;
            base.Spacing = 6;
            base.Orientation = Orientation.Horizontal;
            base.Items.Add(new StackLayoutItem(label, VerticalAlignment.Top, false));
            base.Items.Add(_numeric);
            if (showvalue != ValueMode.None)
                base.Items.Add(valueLabel);

            
        }

        public bool HasValue
        {
            get { return !_isMulti; }
        }

        public void AssignMultiValues(List<int> _lst)
        {
            _noevent = true; // disable events to prevent assigning a value
            Value = 0;
            // An empty list leaves Value at 0 and the multi flag unchanged. For 5, 5, 7 the slider
            // shows 5, and HasValue turns false at the 7.
            for(var i=0; i<_lst.Count; i++)
            {
                if (i == 0)
                {
                    Value = _lst[i];
                    _isMulti = false;
                }
                else if (Value != _lst[i])
                {
                    _isMulti = true;
                    break;
                }
            }
            _noevent = false;
        }

        public void AssignSingleValue(int singlevalue)
        {
            _noevent = true; // disable events to prevent assigning a value
            Value = singlevalue;
            _noevent = false;
        }
    }

}
