using Eto.Forms;
using System;

namespace BelviVo.UI.Controls
{
    /// <summary>
    /// Button that disables itself while its click runs, so a long job cannot be started twice;
    /// the click handler enables it again when the job is done.
    /// </summary>
    public class ButtonWithEnableControl : Button
    {
        protected override void OnClick(EventArgs e)
        {
            Enabled = false;
            base.OnClick(e);
        }
    }
}
