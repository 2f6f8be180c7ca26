/*
 * Shows a checkbox bound by reflection to a bool property, named by string, on any settings
 * object. Each toggle writes the new state straight into that property and then reports it through
 * ValueChangedAction.
 */
using System;
using System.Reflection;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    class BoolSettingControl : Panel, ISettingsControl
    {
        public CheckBox Checkbox;
        public BoolSettingControl(string checkboxtext, object settingsclass, string propertyname, int tabwidth = 0)
        {
       
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop.GetValue(obj);
            Checkbox = new CheckBox();
            // The named property must exist and hold a bool, or construction throws here or on
            // GetValue.
            Checkbox.Checked = (bool)val;
            ValueChangedAction?.Invoke(this, Checkbox.Checked.Value);
            Checkbox.CheckedChanged += (s, e) =>
            {
                prop.SetValue(obj, Checkbox.Checked);
                ValueChangedAction?.Invoke(this, Checkbox.Checked.Value);
            };
            Checkbox.Text = checkboxtext;


            Content = Checkbox;
            Padding = new Eto.Drawing.Padding(tabwidth, 0, 0, 0);
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }

    }
}
