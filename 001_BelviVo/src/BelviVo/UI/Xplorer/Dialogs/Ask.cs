/*
 * Asks for a name in a modal dialog with a message and a text box prefilled with the current name,
 * and returns the entered text.
 */
using System.Threading.Tasks;
using Eto.Forms;
using BelviVo.UI;

namespace BelviVo.UI.Xplorer.Dialogs
{
    public class Ask
    {
        public static async Task<string> AskName(string message, string currentname)
        {
            TextBox txtName = new TextBox { Text = currentname };
            StackLayout holder = new StackLayout() { Orientation = Orientation.Vertical, Padding = 6, Spacing = 6, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            Label messagelabel = new Label { Text = message };
            holder.Items.Add(messagelabel);
            holder.Items.Add(StandardLayouts.StdLayoutV(new StackLayoutItem(txtName, true)));
            // Stays null unless the dialog action runs with non-empty text, so callers get null
            // rather than an empty string when nothing usable was entered.
            string newname = null;

            System.Action action = delegate
            {
                if (!string.IsNullOrEmpty(txtName.Text))
                {
                    newname = txtName.Text;
                }
            };

            DialogEx v = new DialogEx(QvLoc.Resources.Resources7.r3859, QvLoc.Resources.Resources7.r3829, holder, string.Empty, action);
            v.HideKeepOpen();
            await v.ShowModalAsync();

            return newname;
        }
    }
}
