/*
 * A read-only multi-line text area with the system control background; defaultRow wraps it in a
 * TableRow that takes spare height.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI
{
    public class TextBoxReadonly : TextArea
    {
        public TextBoxReadonly()
        {
            ReadOnly = true;
            BackgroundColor = SystemColors.Control;
        }

        public TableRow defaultRow()
        {
            return new TableRow(this) { ScaleHeight = true };
        }
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
