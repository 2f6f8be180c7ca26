/*
 * Lets the user edit a flags enum value: a button opens a popup with a check item for each allowed
 * value, and a label beside it lists the selected values. Values or ValueLabels must be set before
 * the button is clicked, since the click handler reads both. The Value setter clips the bitmask to
 * the allowed values and redraws the label. The popup's close handler raises OnNewValue only when
 * the mask changed.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Label = Eto.Forms.Label;
using Pos = LanraVia.Localization.AppResources;
using LocalXtra = LanraVia.Localization.LocalizedStrings;
using HelperX = LanraVia.HelperX;
using LanraVia;
using BelviVo.UI.Icons;

namespace BelviVo.UI
{
	public class FlagsPicker<T> : StackLayout where T : struct, IConvertible
	{
		public delegate void ValueChangedDelegate(T value);
		public event ValueChangedDelegate OnNewValue;

		Label _label;
		Button _button;
		int _currentvalue;
		public FlagsPicker(string iconfilename, int buttonwidth = 0, int labelwidth = 0)
		{
			_button = new Button {Image = IconFactory.GetIcon(iconfilename),Size = EtoHelper.ButtomImageSize};
			_button.Click += ValueBox_Click;

			// A missing icon name gives the button a fixed width of 37, and a positive
			// buttonwidth, applied next, overrides it.
			if (string.IsNullOrEmpty(iconfilename))
				_button.Width = 37;
			if (buttonwidth > 0)
				_button.Width = buttonwidth;

			_label = new Label();
			if (labelwidth > 0)
			{
				_label.Wrap = WrapMode.Word;
				_label.Width = labelwidth;
			}

			Padding = 0;
			Spacing = 6;
			Orientation = Orientation.Horizontal;
			VerticalContentAlignment = VerticalAlignment.Center;

			Items.Add(_button);
			Items.Add(_label);
		}

		private void ValueBox_Click(object sender, EventArgs e)
		{
			ContextMenuEx popup = new ContextMenuEx();
			// Items follow enum declaration order, and only values that are both allowed and
			// labelled get one; each item's Tag keeps the enum value for the close handler.
			foreach (var val in Enum.GetValues(typeof(T)))
				if (Values.Contains((T)val) && _valueLabels.ContainsKey((T)val))
					popup.Items.Add(new CheckMenuItem { Text = _valueLabels[(T)val], Checked = _currentvalue.IsFlagSet((int)val), Tag = val });
			if (popup.Items.Count == 0)
				return;
			// The close handler starts from the current mask and sets or clears each listed flag
			// by its check state, so flags that have no item keep their bits.
			popup.Closed += delegate
			{
				var newvalue = _currentvalue;
				foreach (CheckMenuItem item in popup.Items)
					HelperX.FlagSet(ref newvalue, (int)item.Tag, item.Checked);
				if (newvalue != _currentvalue)
				{
					Value = (T)Enum.ToObject(typeof(T), newvalue);
					OnNewValue?.Invoke(Value);
				}
			};
			popup.Show(_button);
		}

		Dictionary<T, string> _valueLabels;
		public Dictionary<T, string> ValueLabels
		{
			get
			{
				return _valueLabels;
			}
			set
			{
				_valueLabels = value;
				// Assigning labels also replaces the allowed values with the dictionary's keys.
				Values = value.Keys.ToList();
			}
		}
		List<T> _values;
		public List<T> Values
		{
			get
			{
				return _values;
			}
			set
			{
				_values = value;
				// Localized labels are generated only when none exist yet; an empty list resets
				// Value to default.
				if (_valueLabels == null)
				{
					_valueLabels = new Dictionary<T, string>();
					foreach (var v in _values)
						_valueLabels.Add(v, LocalXtra.LocalizeEnum(v as Enum));
				}
				if (_values.Count == 0)
					Value = default(T);
			}
		}

		public void UpdateAvailableValues(List<T> newvalues)
		{
			// A null or empty list is ignored and a single value is selected outright; with more
			// values, the label asks for input and HasValue turns false while the mask is kept.
			if (newvalues == null || newvalues.Count == 0)
				return;
			if (newvalues.Count == 1)//if there is only one value left, set it
			{
				Value = newvalues.First();
				return;
			}
			_label.Text = Pos.InputNotification;
			HasValue = false;
		}

		public bool HasValue { get; private set; }

		public T Value
		{
			get
			{
				return (T)Enum.ToObject(typeof(T), _currentvalue);
			}
			set
			{
				HasValue = true;
				if (_values != null)
				{
					// Masks the value with the sum of the allowed values: allowed values 1 and 4
					// sum to 5, so setting 7 stores 5.
					var newvalue = value.ToInt32(CultureInfo.CurrentCulture);
					var sum = _values.Sum(v => v.ToInt32(CultureInfo.CurrentCulture));
					_currentvalue = newvalue & sum;
				}
				else
					_currentvalue = value.ToInt32(CultureInfo.CurrentCulture);
				//visualise
				if (_currentvalue == 0)
				{
					// Zero shows the none text even when no values are set.
					_label.Text = Pos.TextNone;
					return;
				}
				if (_values == null)
				{
					_label.Text = string.Empty;
					return;
				}
				try
				{
					// Joins, with commas, the label of each allowed value that IsFlagSet reports
					// in the mask, in the order of Values.
					var b = _values.Where(s => _currentvalue.IsFlagSet(Convert.ToInt32(s))).Select(xx => _valueLabels[xx]);
					_label.Text = string.Join(", ", b);
				}
				catch (Exception)
				{
					// If building the text throws, the first allowed value (or default) is
					// assigned instead, which runs this setter again.
					Value = _values.FirstOrDefault();
				}

			}
		}
		public override bool Enabled
		{
			set
			{
				_button.Enabled = value;
				_label.Enabled = value;
			}
		}
	}  
}
