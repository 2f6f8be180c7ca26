/*
 * Binds a label slider to an int property named by string. The slider is built starting at min and
 * then moved to the stored value. Each new value it reports is stored and passed on as an int.
 */
using System;
using System.Reflection;
using Eto.Forms;
using BelviVo.UI;
using BelviVo.UI.Controls;

namespace BelviVo.Settings.Controls
{
    class SliderSettingControl : LabelSlider, ISettingsControl
    {

        public SliderSettingControl(string text, object settingsclass, string propertyname, int min, int max, bool plusminus, int sliderwidth=0, int lablewidth=0, int tabwidth = 0)
            : base(text, min, min, max, 0, false, plusminus, lablewidth, tabwidth, ValueMode.None)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop.GetValue(obj);
            Value = Convert.ToInt32(val);

            // The handler reads Value rather than its argument and converts it to int before the
            // write.
            OnNewValue += (s) =>
            {
                int v = Convert.ToInt32(Value);
                prop.SetValue(obj, v);
                ValueChangedAction?.Invoke(this, v);
            };
        }

        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }
    }
}
