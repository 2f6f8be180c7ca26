/*
 * Declares an Eto form whose constructor sets nothing, so it is a default empty window.
 */
using Eto.Forms;
using Eto.Drawing;
using System.Security.Policy;
using LanraVia.Localization;
using Color = System.Drawing.Color;

namespace BelviVo.UI.Dialogs
{
    public class Toast : Form
    {
        public Toast()
        {
        }
    }
}
