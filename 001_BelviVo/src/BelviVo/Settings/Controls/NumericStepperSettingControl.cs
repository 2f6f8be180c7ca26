/*
 * Binds a bounded numeric stepper, with a label beside it, to an int property named by string. The
 * stepper starts from the stored value as a double. Each change converts the stepper's value to
 * int, stores it and reports the same int.
 */
using System;
using System.Reflection;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    class NumericStepperSettingControl : StackLayout, ISettingsControl
    {
        public NumericStepperSettingControl(string text, object settingsclass, string propertyname, int min, int max, int decplaces, int increment, int tabwidth = 0, int labelwidth = 0, int stepperwith=0)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop.GetValue(obj);

            NumericStepper textbox = new NumericStepper() { MinValue = min, MaxValue = max, DecimalPlaces = decplaces, Increment = increment };
            textbox.Value = Convert.ToDouble(val);
            if (stepperwith > 0)
                textbox.Width = stepperwith;
            textbox.ValueChanged += (s, e) =>
            {
                // Convert.ToInt32 rounds to the nearest whole number, with ties going to even, so
                // with decimal places 2.5 is stored as 2 and 3.5 as 4.
                int i = Convert.ToInt32(textbox.Value);
                prop.SetValue(obj,i);
                ValueChangedAction?.Invoke(this, i);
            };

             Label label = new Label { Text = text + ":" };
            if (labelwidth > 0)
                label.Width = labelwidth;
            Padding = 0;
            Spacing = 6;
            Orientation = Orientation.Horizontal;
            Items.Add(new StackLayoutItem
            {
                Control = label,
                VerticalAlignment = VerticalAlignment.Center,
            });

            Items.Add(new StackLayoutItem
            {
                Control = textbox,
                VerticalAlignment = VerticalAlignment.Center,
            });

        }


        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }


    }
}
