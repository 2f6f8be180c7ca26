using Eto.Forms;

namespace BelviVo.UI.Controls
{
    /// <summary>
    /// Icon button for high-density screens: its image, made at a multiple of the screen's pixels,
    /// fills the button in place of a text.
    /// </summary>
    public class HDButton : Button
    {
        public HDButton()
        {
            ImagePosition = ButtonImagePosition.Overlay;
        }
    }
}
