/*
 * Lays toolbar controls out in a single table row and packs runs of consecutive buttons that share
 * a string tag into horizontal stacks. It can later copy those grouped buttons' commands into a
 * context menu. The constructor walks the controls once and starts a new stack whenever a button's
 * tag differs from the previous button's. Null entries become stretching empty cells, and other
 * controls get a cell of their own. UpdateToolbar reads the stack cells of the first row back and
 * adds one menu item per button command.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;
using LanraVia.Localization;

namespace BelviVo.UI.Controls
{
    public class GroupedButtonToolbar : Panel
    {
        private readonly int SPACING = 5;
        private readonly Padding padding = new Padding(3, 3, 3, 3); // left, top, right, bottom

        public GroupedButtonToolbar(float bgcolor, params Control[] controls)
        {
            TableLayout layout = new TableLayout
            {
                Padding = padding,
                Spacing = new Size(16, 0),
                BackgroundColor = bgcolor > 0 ? Color.FromGrayscale(bgcolor) : Colors.Transparent,
            };
            TableRow row = new TableRow();
            // This is compared by content with each button's tag, and stack stays null until the
            // first change of tag opens one.
            string grp = "ç";
            StackLayout stack = null;
            foreach (var c in controls)
                if (c == null)
                    row.Cells.Add(new TableCell(null, true));
                else if (c is Button b)
                {
                    b.BackgroundColor = Colors.Transparent;
                    string tag = b.Tag as string;
                    // For example, tags "--a", "--a", "--b" give two stacks holding two buttons
                    // and one button. A later "--a" after "--b" opens a third stack rather than
                    // rejoining the first.
                    if (tag != grp)
                    {
                        grp = tag;
                        stack = new StackLayout
                        {
                            Orientation = Orientation.Horizontal,
                            Padding = 0,
                            Spacing = SPACING,
                            VerticalContentAlignment = VerticalAlignment.Top,
                        };
                        row.Cells.Add(stack);
                    }
                    stack.Items.Add(b);
                }
                else
                    row.Cells.Add(c);

            layout.Rows.Add(row);
            Content = layout;
        }

        public void UpdateToolbar(ContextMenuEx menu, bool includeinsubmenu)
        {
            var subm = menu.Items.GetSubmenu(AppResources.TextToolbar);
            // Only row 0 is read because the constructor puts everything in one row. Single
            // controls and spacers are not stacks, so they produce no menu items.
            var collections = (Content as TableLayout).Rows[0].Cells.Where(c => c.Control is StackLayout);
            foreach (var tablecell in collections)
            {
                // The constructor places only buttons in stacks, so each child here is a Button.
                var buttons = (tablecell.Control as StackLayout).Children.Select(c => c as Button).ToList();
                // Assumes every grouped button has a string tag; a null tag is taken as "--".
                string tag = (string)buttons.First().Tag ?? "--";
                // A tag ending in a hyphen, such as "--" from a null tag, leaves the group out of
                // the menu. An empty tag and one like "--edit" both pass.
                if (!tag.EndsWith("-")) // no item
                {
                    ButtonMenuItem submenu;
                    // With includeinsubmenu, the group goes straight into the toolbar submenu
                    // after a separator. Otherwise it gets its own nested submenu named by its
                    // tag.
                    if (includeinsubmenu)
                    {
                        submenu = subm;
                        submenu.Items.Add(new SeparatorMenuItem());
                    }
                    else
                        submenu = subm.Items.GetSubmenu(tag);

                    foreach (var button in buttons)
                    {
                        var c = button.Command as Command;
                        // This overwrites the command's own MenuText with its tooltip, so any
                        // other menu item later built from the same command shows that text too.
                        c.MenuText = c.ToolTip;
                        submenu.Items.Add(c.CreateMenuItem());
                    }
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
    }
}
