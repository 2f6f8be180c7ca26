/*
 * A button that records every click with the usage tracker before normal click handling, naming
 * the click by the button's text, else its tooltip, else its width.
 */
using Eto.Forms;
using System;

namespace kG
{
    public class Bdz : Button
    {
        protected override void OnClick(EventArgs a)
        {
            string text = Text;
            if (string.IsNullOrEmpty(text)) text = ToolTip;
            if(string.IsNullOrEmpty(text)) text = "  BUTTON_" + Width.ToString();
            UsageTracker.Track(UsageTracker.Category.Wo6g, text, 0, string.Empty);
            base.OnClick(a);
        }
    }
}
