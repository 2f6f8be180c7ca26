using Eto.Forms;

namespace Imaging
{
    /// <summary>
    /// The push button of the program's dialogs and tools that runs an action when clicked.
    /// </summary>
    public class ActionButton : Button
    {
    }
}
