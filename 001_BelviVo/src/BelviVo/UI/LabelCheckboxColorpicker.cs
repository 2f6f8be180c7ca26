/*
 * Pairs a labelled checkbox with an alpha-enabled color picker and exposes both as one (checked,
 * ARGB) value. A change in either control raises OnNewValue with the picker as sender, except
 * while Init is applying values. The picker is enabled only while the checkbox is checked.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BelviVo.UI
{
    public class LabelCheckboxColorpicker : StackLayout
    {
        private LabelCheckbox _checkbox;
        private ColorPicker _colPicker;

        public delegate void ValueChangedDelegate(Control sender);

        public event ValueChangedDelegate OnNewValue;

        public Tuple<bool, int> Value
        {
            get
            {
                // Reading the value requires the checkbox to hold one; a null checkbox value makes
                // Nullable.Value throw.
                return new Tuple<bool, int>( _checkbox.Value.Value, _colPicker.Value.ToArgb());
            }
            set
            {
                _checkbox.Value = value?.Item1;
                // Setting null clears the checkbox to no value and sets the picker to ARGB 0.
                _colPicker.Value = Color.FromArgb(value != null ? value.Item2 : 0 ); 
            }
        }

        public LabelCheckboxColorpicker(string labelText, int maxSelectableValues = 0, bool arrangeVertically = false) : base()
        {
            {
                _checkbox = new LabelCheckbox(labelText, maxSelectableValues, arrangeVertically);
                _colPicker = new ColorPicker() { AllowAlpha = true };
                _colPicker.ValueChanged += this.OnValueChanged;
                _checkbox.OnNewValue += this.ChkValueChanged;
            }

            this.Padding = 0;
            this.Spacing = 0;
            this.Orientation = Orientation.Horizontal;

            this.VerticalContentAlignment = VerticalAlignment.Top;
            this.Items.Add(_checkbox);
            this.Items.Add(_colPicker);
        }


        /// <summary>
        /// The picker follows both the enabled state and the checkbox, so either disabling the
        /// control or unchecking the box turns the picker off.
        /// </summary>
        public override bool Enabled { get => _checkbox.Enabled;set { _checkbox.Enabled = value; _colPicker.Enabled = value && _checkbox.IsChecked; } }


        public bool HasValue => _checkbox.HasValue;


        private bool _noevent;
        /// <summary>
        /// Shows a shared value only when all entries are equal. { (true, red), (true, red) } gives
        /// (true, red), while { (true, red), (false, red) } or an empty list leaves Value null.
        /// Each comparison reads Value back from the controls as a new tuple, and Tuple equality
        /// compares contents.
        /// </summary>
        public void Init(System.Collections.Generic.List<Tuple<bool, int>> values)
        {
            _noevent = true;
            Value = null;
            for ( int i=0 ; i < values.Count; i++ )                    
            {
                if ( i == 0 ) { Value = values[0]; continue; }
                if (Equals(Value, values[i])) { continue; }
                Value = null;
                break;
            }
            _noevent = false;
        }


        private void OnValueChanged(object sender, EventArgs e)
        {
            if (_noevent) { return; }
            this.OnNewValue?.Invoke(_colPicker);
        }

        private void ChkValueChanged(Control sender)
        {
            // The picker's enabled state is updated before the _noevent check, so it follows the
            // checkbox even while Init runs.
            _colPicker.Enabled = _checkbox.Value.HasValue && _checkbox.Value.Value;
            if (_noevent) { return; }
            this.OnNewValue?.Invoke(_colPicker);
        }
    }
}
