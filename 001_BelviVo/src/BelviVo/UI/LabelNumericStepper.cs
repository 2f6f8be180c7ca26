/*
 * A label, a NumericStepper and an optional hint text laid out in one row, raising OnNewValue on
 * user edits. SetState loads one value or several; when several values differ, the number is
 * hidden by painting its text in the background colour and HasValue turns false. The next user
 * edit makes the text visible again. _noevent keeps changes made from code from raising the event.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using Eto.Drawing;

namespace BelviVo.UI
{
	public class LabelNumericStepper : StackLayout
	{
		public delegate void ValueChangedDelegate(Control sender);
		public event ValueChangedDelegate OnNewValue;

		Label label;
		NumericStepper _numeric;
		Color _textColor;
		bool _isMulti;
		bool _noevent;

		public double Value { get { return _numeric.Value; } set { _numeric.Value = value; } }

		public LabelNumericStepper(string text, double initial, double minv, double maxv, double increment, int widthLabel = 0, int widthNumeric = 0, string hint = "", int decimalPlaces = 0, string formatting = null)
		{
			label = StandardLayouts.Label(text);
			if (widthLabel > 0)
			{
				label.Width = widthLabel;
			}

			// A fractional step needs at least one decimal place; for example, increment 0.5 with
			// 0 decimals becomes 1 decimal.
			if (increment < 1 && decimalPlaces == 0) decimalPlaces = 1;

			_numeric = new NumericStepper()
			{
				Value = initial,
				MinValue = minv,
				MaxValue = maxv,
				Increment = increment,
				DecimalPlaces = decimalPlaces,
				FormatString = formatting
				
			};
			_numeric.ValueChanged += _numeric_ValueChanged;
			
			if (widthNumeric > 0)
			{
				_numeric.Width = widthNumeric;
			}

			// The default text colour is kept so it can be restored after the mixed-value hiding.
			_textColor = _numeric.TextColor;

			this.Padding = 0;
			this.Spacing = 6;

			this.Orientation = Orientation.Horizontal;
			this.VerticalContentAlignment = VerticalAlignment.Center;

			this.Items.Add(label);
			this.Items.Add(_numeric);

			

			if (!string.IsNullOrEmpty(hint))
			{
				this.Items.Add(new Label() { Text = hint });				
			}

		}
		/// <summary>
		/// False only after a SetState list whose values differed, until the next set or user edit.
		/// </summary>
		public bool HasValue { get { return !_isMulti; } }

		public void SetState(List<double> values)
		{
			_noevent = true;
			// An empty list leaves the value at 0 and not mixed.
			this.Value = 0;
			_numeric.TextColor = this._textColor;
			_isMulti = false;

			for (int i = 0; i < values.Count; i++)
			{
				if (i == 0)
				{
					this.Value = values[i];
					_numeric.TextColor = this._textColor;
					_isMulti = false;
				}
				else if (this.Value != values[i])
				{
					// On mixed values the stepper keeps the first entry but hides it; for example,
					// [2, 2, 3] shows nothing and HasValue is false.
					_numeric.TextColor = _numeric.BackgroundColor;
					_isMulti = true;
					break;
				}
			}
			_noevent = false;
			
		}

		public void SetState(double value)
		{
			this._noevent = true;
			Value = value;
			_numeric.TextColor = this._textColor;
			_isMulti = false;
			this._noevent = false;
		}

		private void _numeric_ValueChanged(object sender, EventArgs e)
		{
			if (_noevent) return;

			// A user edit replaces the mixed state, so the text colour is restored before
			// reporting.
			if (this._isMulti)
			{
				this._numeric.TextColor = this._textColor;
				_isMulti = false;
			}

			OnNewValue?.Invoke(this._numeric);
		}
	}
}
