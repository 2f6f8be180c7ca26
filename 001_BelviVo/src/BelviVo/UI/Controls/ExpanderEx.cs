/*
 * An Expander whose open state is remembered per key in QvxApp.Settings.Dialogs.Expanded. A stored
 * value overrides the expanded default, and every change is written back. With isStateAllowed
 * false, neither the default nor any stored state is applied.
 */
using Eto.Forms;

namespace BelviVo.UI.Controls
{
    public class ExpanderEx : Expander
    {
        public ExpanderEx(string key, bool expanded = true, bool isStateAllowed = true)
        {
            Padding = new Eto.Drawing.Padding(26, 6, 0, 0);

            if (isStateAllowed)
            {
                if (QvxApp.Settings.Dialogs.Expanded.TryGetValue(key, out var substate))
                    Expanded = substate;
                else
                    Expanded = expanded;

                ExpandedChanged += (a, b) => { QvxApp.Settings.Dialogs.Expanded[key] = Expanded; };
            }
        }

        public new Control Content 
        { 
            get => base.Content; 
            set 
            {
                if (value is Panel) (value as Panel).Padding = new Eto.Drawing.Padding(0);
                base.Content = value;
            }  
        }
    }
}
