/*
 * Subclasses the option picker so the picker itself is the settings control. It is filled with
 * values, labels and optional images, and it preselects the property's current value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BelviVo.UI;

namespace BelviVo.Settings.Controls
{
    class PickerSettingControl<T> : OptionPicker<T>, ISettingsControl
    {
        public PickerSettingControl(string label, object settingsclass, string propertyname, List<T> values, List<string> valuelabels, int lablewidth=0, int valuewith=0, int tabwidth = 0, Action<object,object> valueAction = null, bool callonsetvalue = true, List<string> valueImageRecource = null)
            : base(label, valuewith, tabwidth, lablewidth)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            T val = (T)prop.GetValue(obj);
            ValueImageRecource = valueImageRecource;
            ValueLabels = valuelabels;
            Values = values;
            SelectedItem = val;
            ValueChangedAction = valueAction;
            // With callonsetvalue the callback fires once for the starting value, so listeners see
            // it before any user pick.
            if (callonsetvalue)
                ValueChangedAction?.Invoke(this, val);
            // Subscribed after SelectedItem is set, so the preselection itself does not write the
            // property back.
            OnNewValue += (v) =>
            {
                prop.SetValue(obj, v);
                ValueChangedAction?.Invoke(this, v);
            };
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }
    }
}
