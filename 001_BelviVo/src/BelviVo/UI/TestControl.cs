/*
 * Defines an empty panel with no content or behaviour of its own.
 */
using Eto.Drawing;
using Eto.Forms;

namespace BelviVo.UI
{
    public class TestControl : Panel
    {
        public TestControl()
        {

        }
    }
}
