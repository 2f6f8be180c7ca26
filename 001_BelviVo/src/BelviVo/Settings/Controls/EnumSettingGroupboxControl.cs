/*
 * Builds one radio button per candidate value inside a titled group and keeps the bound property
 * in step with whichever button is checked. Unlike the other settings controls it tolerates a
 * missing property, only reporting picks, and it takes its change callback as a constructor
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    /// <summary>
    /// A group of radio buttons, one per value, bound to a settings property of the enum type; a
    /// value marked false in supported cannot be picked.
    /// </summary>
    class EnumSettingGroupboxControl<T> : GroupBox, ISettingsControl
    {
        public EnumSettingGroupboxControl(string title, object settingsclass, string propertyname, List<T> values, List<string> valuelabels, List<bool> supported = null, Orientation orientation = Orientation.Vertical, Action<object, object> valueAction = null)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop?.GetValue(obj);
            ValueChangedAction = valueAction;

            Text = title;
            var stack = new StackLayout { Orientation = orientation, Spacing = 6, Padding = 6 };
            RadioButton first = null;
            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];
                // Passing the first button to each later one puts them all in one exclusive group;
                // the first button itself gets null and starts the group.
                var radio = new RadioButton(first)
                {
                    Text = valuelabels != null && i < valuelabels.Count ? valuelabels[i] : value.ToString(),
                    Checked = Equals(value, val),
                    Enabled = supported == null || i >= supported.Count || supported[i]
                };
                first = first ?? radio;
                radio.CheckedChanged += (s, e) =>
                {
                    // Unchecking also raises CheckedChanged, so only the newly checked button
                    // writes and reports, once per pick.
                    if (radio.Checked != true)
                        return;
                    prop?.SetValue(obj, value);
                    ValueChangedAction?.Invoke(this, value);
                };
                stack.Items.Add(radio);
            }
            Content = stack;
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }
    }
}
