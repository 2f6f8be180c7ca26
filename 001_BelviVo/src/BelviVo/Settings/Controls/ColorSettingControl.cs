/*
 * Lays out a label and an alpha-enabled color picker side by side, bound by reflection to an int
 * property that stores a color as packed ARGB. The picker is seeded from the stored int. Every
 * change writes the repacked int back and passes it to ValueChangedAction.
 */
using System;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    class ColorSettingControl : StackLayout, ISettingsControl
    {
        public ColorSettingControl(string text, object settingsclass, string propertyname, int tabwidth = 0, int lablewidth = 0)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop.GetValue(obj);
            ColorPicker colpicker = new ColorPicker() { AllowAlpha = true };
            // The property must hold an int; Color.FromArgb unpacks it into the four channels the
            // picker shows.
            colpicker.Value = Color.FromArgb((int)val);

            colpicker.ValueChanged += (s, e) =>
            {
                int col = colpicker.Value.ToArgb();
                prop.SetValue(obj, col);
                ValueChangedAction?.Invoke(this, col);
            };

            Label label = new Label { Text = text+":" };
            // A width of zero leaves the label sized to its text.
            if (lablewidth > 0)
                label.Width = lablewidth;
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
                Control = colpicker,
                VerticalAlignment = VerticalAlignment.Center,
            });
        }

    
        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }

    }
}
