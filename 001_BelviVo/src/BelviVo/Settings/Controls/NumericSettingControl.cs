/*
 * Binds a text or password box, with a label on its left, to an int, double or string property
 * named by string. Every keystroke parses the text by the type argument T and writes only text
 * that parses. For an int, half-typed input such as "1." therefore leaves the last good value
 * stored. SetText and GetText reach the same box, and SetText runs through the same write path.
 */
using System;
using System.Reflection;
using Eto.Forms;

namespace BelviVo.Settings.Controls
{
    
    class NumericSettingControl<T> : StackLayout, ISettingsControl
    {

        TextControl _textbox;

        public NumericSettingControl(string text, object settingsclass, string propertyname, int tabwidth = 0, int labelwidth = 0, int stepperwith=0, bool passwordChar = false)
        {
            object obj = settingsclass;
            PropertyInfo prop = obj.GetType().GetProperty(propertyname);
            object val = prop.GetValue(obj);

            if (passwordChar)
                _textbox = new PasswordBox();
            else
                _textbox = new TextBox();

            _textbox.Text = val!=null ? val.ToString() : null;
            if (stepperwith > 0)
                _textbox.Width = stepperwith;
            _textbox.TextChanged += (s, e) =>
            {
                string v = _textbox.Text.ToString();
                // Any T other than int, double or string never writes the property but still
                // reports the text.
                if (typeof(T) == typeof(int))
                {
                    int intval;
                    if (int.TryParse(v, out intval))
                        prop.SetValue(obj, intval);
                }
                else if (typeof(T) == typeof(double))
                {
                    double dVal;
                    // double.TryParse reads the text by the thread's current culture, so the
                    // accepted decimal separator follows it.
                    if (double.TryParse(v, out dVal))
                        prop.SetValue(obj, dVal);
                }
                else if (typeof(T) == typeof(string))
                {
                    prop.SetValue(obj, v);
                }

                // The raw text is reported even when it failed to parse, so listeners may see
                // values the property never took.
                ValueChangedAction?.Invoke(this, v);
            };

            Label label = new Label { Text = text + ":" };
            if (labelwidth > 0)
                label.Width = labelwidth;
            Padding = 0;
            Spacing = 6;
            Orientation = Orientation.Horizontal;
            Items.Add(new StackLayoutItem(label, VerticalAlignment.Center));

            // With no fixed width the box is set to expand and fill the row; with one it keeps
            // that width.
            Items.Add(new StackLayoutItem(_textbox, VerticalAlignment.Center, stepperwith == 0));
        }

        /// <summary>
        /// Change the text value.
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            _textbox.Text = text;
        }

        /// <summary>
        /// Get the text value.
        /// </summary>
        public string GetText()
        {
            return _textbox.Text;
        }


        public Action<ISettingsControl, object> ValueChangedAction { private get; set; }


    }
}
