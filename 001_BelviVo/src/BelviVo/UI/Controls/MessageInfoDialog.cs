/*
 * Opens a window titled t (default "Info") holding info in a read-only TextArea; it is opened with
 * Show, and the method returns without waiting.
 */
using Eto.Forms;
using LanraVia;

namespace BelviVo.UI.Controls
{
    public class MessageInfoDialog
    {
        public static void Show(string info, string t = "Info")
        {
            var labelWithMessage = new TextArea { ReadOnly = true, Text = info };

            var l2 = StandardLayouts.StdLayoutVLRStd(labelWithMessage);
            var f = new FormEx(t, l2);
            f.Show();
        }
    }
}
