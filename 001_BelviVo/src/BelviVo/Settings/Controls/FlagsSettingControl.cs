/*
 * Feeds a flags picker the allowed values from one settings property and the current value from
 * another. Each new value the picker reports is written back into the value property.
 */
using System;
using System.Reflection;
using BelviVo.UI;

namespace BelviVo.Settings.Controls
{
    class FlagsSettingControl<T> : FlagsPicker<T> where T : struct, IConvertible
    {
        
        public FlagsSettingControl(string label, object settingsclass, string valuepropertyname, string valuelistpropertyname)
            : base(label)
        {
            object obj = settingsclass;
            object val = obj.GetType().GetProperty(valuelistpropertyname).GetValue(obj);
            Values = (System.Collections.Generic.List<T>)val;
            var prop = obj.GetType().GetProperty(valuepropertyname);
            var vali = prop.GetValue(obj);
            Value = (T)vali;
            OnNewValue += (v) =>
            {
                prop.SetValue(obj, v);
                // Here the sender passed to the callback is null, not this control.
                ValueChangedAction?.Invoke(null, v);
            };
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }
    }
}
