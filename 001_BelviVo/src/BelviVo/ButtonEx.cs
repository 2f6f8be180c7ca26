using Eto.Drawing;
using Eto.Forms;

namespace BelviVo
{
    /// <summary>
    /// The program's push button: without the platform's minimum button size, so it takes the
    /// width its text or a given Width asks for.
    /// </summary>
    public class ButtonEx : Button
    {
        public ButtonEx()
        {
            MinimumSize = Size.Empty;
        }
    }
}
