/*
 * Wraps an option picker in a panel that can be indented by tabwidth, and binds the picker to a
 * property named by string. Unlike PickerSettingControl, it always fires the callback once with
 * the starting value and offers no images.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI;

namespace BelviVo.Settings.Controls
{
    class PickerSettingControl_Panel<T> : Panel, ISettingsControl
    {
        public PickerSettingControl_Panel(string label, object settingsclass, string propertyname, List<T> values, List<string> valuelabels, int tabwidth = 0, int valuewidth=0, int lablewidth=0, Action<object, object> valueAction = null)
        {
            object obj = settingsclass;

            // A zero or negative width leaves the panel's padding unchanged.
            if (tabwidth > 0)
                Padding = new Padding(tabwidth, 0, 0, 0);

            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            T val = (T)prop.GetValue(obj);
            var root = new OptionPicker<T>(label, valuewidth, lablewidth, 0);
            root.ValueLabels = valuelabels; 
            root.Values = values;
            root.SelectedItem = val;
            ValueChangedAction = valueAction;
            ValueChangedAction?.Invoke(this, val);
            // Each pick writes the property and then reports it. Because SelectedItem was set
            // before this subscription, the preselection does not write back.
            root.OnNewValue += (v) =>
            {
                prop.SetValue(obj, v);
                ValueChangedAction?.Invoke(this, v);
            };

            Content = root;
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }

    }
}
