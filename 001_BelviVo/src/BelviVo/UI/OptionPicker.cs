/*
 * A labelled drop-down for picking one value of type T. Values fills the list with one entry per
 * value, using an image with a label, a plain label, a localized enum name or ToString. The entry
 * index maps back into _values to give SelectedItem. OnNewValue reports user changes, while
 * SetValue and SelectValue change the selection with _noevent raised so that no event fires;
 * SetValue shows an empty selection when several items disagree.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;


namespace BelviVo.UI
{
    public class OptionPicker<T> : StackLayout
    {
        DropDown _picker;
        Label _label;
        List<T> _values = new List<T>();

        public delegate void ValueChangedDelegate(T value);

        public event ValueChangedDelegate OnNewValue;

        public OptionPicker(string labeltext, int labelwidth = 0, int pickerWidth = 0, int padding = 0)
        {
            _picker = new DropDown();
            if (pickerWidth > 0)
                _picker.Width = pickerWidth;
            _picker.SelectedIndexChanged += Picker_SelectedIndexChanged;

            // Padding is applied on the left side only.
            this.Padding = padding == 0 ? Padding.Empty : new Padding(padding, 0, 0, 0);
            this.Spacing = 6;
            this.Orientation = Orientation.Horizontal;
            this.VerticalContentAlignment = VerticalAlignment.Center;

            if (labeltext != null)
            {
                _label = new Label { Text = labeltext };
                if (labelwidth > 0)
                    _label.Width = labelwidth;
                Items.Add(_label);
            }

            // The picker stretches to fill the row only when no fixed width was given.
            Items.Add(new StackLayoutItem(_picker, VerticalAlignment.Stretch, (pickerWidth == 0)));
        }

        /// <summary>
        /// Needs a label, which exists only when the constructor received a non-null labeltext.
        /// </summary>
        public void SetLabel(string text)
        {
            _label.Text = text;
        }


        public void SetValues(List<T> vals, object itemtoselect)
        {
            Values = vals;
            SelectedItem = (T)itemtoselect;
        }

        public List<string> ValueLabels { get; set; }
        public List<string> ValueImageRecource { get; set; }

        public List<T> Values
        {
            get
            {

                return _values;
            }
            set
            {
                _values = value;

                // Labels are dropped when their count differs from the values, including when only
                // one of the two is null, so labels meant for a different list are not shown with
                // new values.
                if (_values?.Count != ValueLabels?.Count)
                {
                    ValueLabels = null;
                }

                if (_values == null)
                    return;

                if (ValueLabels == null)
                {
                    // Enum values get localized names as labels; other types without labels fall
                    // back to ToString further down.
                    if (typeof(T).IsEnum)
                        ValueLabels = Values.Select(v => LanraVia.Localization.LocalizedStrings.LocalizeEnum(v as Enum)).ToList();
                }

                _picker.Items.Clear();

                // Each image is paired with the label at the same index, so ValueLabels must be
                // set and hold at least as many entries as ValueImageRecource.
                if (ValueImageRecource != null)
                {
                    for (int i = 0; i < ValueImageRecource.Count; i++)
                    {
                        var bmp = QvxApp.StyleFactory.GetBitmap(ValueImageRecource[i], 16);
                        var label = ValueLabels[i];
                        _picker.Items.Add(new ImageListItem() { Text = label, Image = bmp });
                    }
                    return;
                }

                if (ValueLabels != null)
                {
                    foreach (var v in ValueLabels)
                    {
                        _picker.Items.Add(v);
                    }
                    return;
                }

                if (_values != null)
                {
                    foreach (var v in _values)
                    {
                        _picker.Items.Add(v.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when value was not found and the first entry was chosen instead.
        /// Returns true when value was found, and also when the list is empty and nothing could be
        /// selected. Either selection change raises OnNewValue unless _noevent is set.
        /// </summary>
        public bool SelectItemOrFirstIfnotExists(T value)
        {
            SelectedItem = value;
            if (_picker.SelectedIndex == -1)
            {
                if (_picker.Items?.Count > 0)
                {
                    _picker.SelectedIndex = 0;
                    return false;
                }
            }

            return true;
        }


        public T SelectedItem
        {
            get
            {
                // Drop-down indexes match positions in _values because Values adds one entry per
                // value, in order.
                if (_picker.SelectedIndex != -1)
                    return _values[_picker.SelectedIndex];
                return default(T);
            }
            set
            {
                // A value that is not in the list gives index -1, which clears the selection.
                var index = _values.FindIndex(x => x.Equals(value));
                _picker.SelectedIndex = index;
            }
        }



        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_noevent)
                return;
            OnNewValue?.Invoke(SelectedItem);
        }


        /// <summary>
        /// Only the setter is overridden; the getter is inherited.
        /// </summary>
        public override bool Enabled
        {
            set
            {
                _picker.Enabled = value;
                if (_label != null)
                    _label.Enabled = value;
                base.Enabled = value;
            }
        }

        bool _noevent;

        public bool HasValue => _picker.SelectedIndex > -1;
        public bool HasValues => _values != null && _values.Count > 0;


        public void SetValue(List<T> lc)
        {
            _noevent = true;

            // Example: [a, a] selects a; [a, b] selects a and then clears it; an empty list leaves
            // nothing selected.
            _picker.SelectedIndex = -1;

            for (int i = 0; i < lc.Count; i++)
            {
                if (i == 0)
                {
                    SelectedItem = lc[i];
                }
                else
                {
                    // If lc[0] was not found, SelectedItem is default(T), which is null for
                    // reference types, so the static Equals is used here.
                    if (!object.Equals(SelectedItem, lc[i]))
                    {
                        _picker.SelectedIndex = -1;
                        break;
                    }
                }
            }

            _noevent = false;
        }

        /// <summary>
        /// Selects a single value without raising OnNewValue; an unknown value clears the
        /// selection.
        /// </summary>
        public void SelectValue(T target)
        {
            List<T> values = new List<T>();
            values.Add(target);
            SetValue(values);
        }


    }
}
