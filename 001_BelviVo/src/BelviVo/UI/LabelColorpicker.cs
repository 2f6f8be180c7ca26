/*
 * Pairs a label with a color picker in one horizontal row and passes colors in and out as ARGB
 * integers. SetValue loads the colors of several items at once: a shared color is shown as it is,
 * while differing colors show the _multi value. _noevent blocks the picker's change event during
 * that load, so OnNewValue fires only for user edits.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;


namespace BelviVo.UI
{
    public class LabelColorpicker : StackLayout
    {
        private Label label;
        private ColorPicker _colPicker;
        bool _noevent;

        public delegate void ValueChangedDelegate(Control sender);

        public int Value
        {
            set
            {
                // Converts between ARGB integers and Eto colors in both directions; alpha is kept
                // because the picker allows it.
                _colPicker.Value = Eto.Drawing.Color.FromArgb(value);
            }
            get
            {
                return _colPicker.Value.ToArgb();
            }
        }

        public LabelColorpicker(string label, int labelwidth = 0, int colorpickerWidth = 0)
        {
            this.label = new Label { Text = label };
            if (labelwidth > 0)
                this.label.Width = labelwidth;

            _colPicker = new ColorPicker();
            _colPicker.AllowAlpha = true;
            _colPicker.ValueChanged += _colPicker_ValueChanged;

            if (colorpickerWidth > 0)
                _colPicker.Width = colorpickerWidth;

            this.Padding = 0;
            this.Spacing = 6;
            this.Orientation = Orientation.Horizontal;
            this.VerticalContentAlignment = VerticalAlignment.Center;

            Items.Add(this.label);
            Items.Add(_colPicker);
        }

        public override bool Enabled { get { return label.Enabled; } set { label.Enabled = value; _colPicker.Enabled = value; } }

        private int _multi = 0;

        /// <summary>
        /// _multi is 0, so a real pick whose ARGB is 0 (fully transparent black) also reports no
        /// value.
        /// </summary>
        public bool HasValue => Value == _multi ? false : true;

        public void SetValue(List<int> lclr)
        {
            _noevent = true;
            // With an empty list, Value stays 0 and HasValue is false. Example: [red, red] shows
            // red, while [red, blue] stops at blue and shows 0.
            Value = 0;

            for (int i = 0; i < lclr.Count; i++)
            {
                if (i == 0)
                {
                    Value = lclr[i];
                }
                else
                {
                    if (Value != lclr[i])
                    {
                        Value = _multi;
                        break;
                    }
                }
            }
            _noevent = false;
        }

        private void _colPicker_ValueChanged(object sender, EventArgs e)
        {
            if (_noevent)
                return;
            OnNewValue?.Invoke(_colPicker);
        }

        public event ValueChangedDelegate OnNewValue;

    }
}
