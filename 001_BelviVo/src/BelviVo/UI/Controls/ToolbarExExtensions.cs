/*
 * Creates altbutton-style toolbar buttons, either bound to a Command or built from text and an
 * icon name. Each button is tagged with "--" plus its group name, or with an empty string when no
 * group is given. GroupedButtonToolbar and WrappingGroupedButtonToolbar read these tags to group
 * the buttons.
 */
using Eto.Forms;
using BelviVo.UI.Icons;
using System;

namespace BelviVo.UI.Controls
{
    public static class ToolbarExExtensions
    {
        public static StatusButton CreateStatusButton(this Command command, string group = null)
        {
            // Fills whichever of MenuText and ToolTip is empty from the other, changing the
            // command itself. When both are empty, both stay empty.
            if (string.IsNullOrEmpty(command.MenuText))
                command.MenuText = command.ToolTip;
            else if (string.IsNullOrEmpty(command.ToolTip))
                command.ToolTip = command.MenuText;

            var button = new StatusButton(command.Image)
            {
                Command = command,
                ToolTip = command.ToolTip,
                Enabled = command.Enabled,
                Size = EtoHelper.ButtomImageSize,
                Style = "altbutton"
            };
            // Group "view" gives the tag "--view", and no group gives an empty tag, which the
            // toolbars treat as a group of its own.
            button.Tag = group != null ? "--" + group : string.Empty;

            // Keeps the button's Enabled in step with later changes to the command. The handler
            // holds on to the button for as long as the command holds the handler.
            command.EnabledChanged += (s, e) => button.Enabled = command.Enabled;

            return button;
        }

        public static Button CreateButton(string ShortText, string LongText, string Icon, string group = null)
        {
            Button button = new Button();
            button.Text = ShortText;
            button.ToolTip = LongText;
            button.Image = IconFactory.GetToolbarIcon(Icon);
            button.Style = "altbutton";
            button.Size = EtoHelper.ButtomImageSize;

            // Height is capped at 20 regardless of the icon's height; an icon the resources lack
            // leaves the cap.
            button.Height = Math.Min(button.Image?.Height ?? 20, 20);
            button.Tag = group != null ? "--" + group : string.Empty;
            return button;
        }
    }
}
