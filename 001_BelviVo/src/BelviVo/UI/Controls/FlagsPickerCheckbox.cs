/*
 * Shows one checkbox per enum value inside a group box and maps between the ticked boxes and a
 * single flags value kept as an int. Values must be assigned first, since that builds the boxes.
 * The Value setter ticks each box whose flag is set, and a box change raises OnNewValue with
 * Value.
 */
using Eto.Forms;
using LanraVia;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelviVo.UI.Controls
{
    public class FlagsPickerCheckbox<T> : GroupBox where T : struct, IConvertible
    {
        public delegate void ValueChangedDelegate(T value);

        public event ValueChangedDelegate OnNewValue;

        int _currentvalue;
        WrappingStacklayout _layout;
        List<T> _values;

        public FlagsPickerCheckbox(string t)
        {
            _layout = new WrappingStacklayout(3);
            Padding = 0;
            Text = t;
            Content = _layout;
        }

        public List<T> Values
        {
            get => _values;
            set
            {
                _layout.Empty();
                _values = value;
                foreach (var v in _values)
                {
                    // Each box keeps its enum value in Tag, which both the change handler and the
                    // Value setter read back as an int flag.
                    var chk = new CheckBox() { Text = LocalizedStrings.LocalizeEnum(v as Enum), Tag = v };
                    chk.CheckedChanged += (s, e) =>
                    {
                        _currentvalue.FlagSet((int)chk.Tag, chk.Checked.Value);
                        OnNewValue?.Invoke(Value);
                    };

                    _layout.AddControl(chk);
                }
            }
        }

        public T Value
        {
            get
            {
                // Enum.ToObject turns the stored int back into T, so a combination of flags comes
                // back as a single T.
                return (T)Enum.ToObject(typeof(T), _currentvalue);
            }
            set
            {
                _currentvalue = value.ToInt32(CultureInfo.CurrentCulture);
                foreach (var item in _layout.Items)
                {
                    var chk = item as CheckBox;
                    chk.Checked = _currentvalue.IsFlagSet((int)chk.Tag);
                }
            }
        }
    }
}
