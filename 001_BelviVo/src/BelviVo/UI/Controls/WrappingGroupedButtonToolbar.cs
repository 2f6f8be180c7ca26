/*
 * Lays toolbar controls out in rows that wrap to the parent's width. The constructor flattens the
 * controls into one list and inserts a separator image, tagged with the new group, each time a
 * button's tag differs from the previous button's. On every size change, and after
 * SetToolbarButtonVisibility, UpdateWithChanges packs the visible controls greedily into rows. It
 * rebuilds the vertical stack only when the row count or a row's length has changed. Both the
 * available width and the control widths are scaled by the screen DPI factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using BelviVo.UI.Icons;

namespace BelviVo.UI.Controls
{
    public class WrappingGroupedButtonToolbar : Panel
    {
        private readonly int SPACING = 5;
        private readonly Padding padding = new Padding(3, 3, 3, 3); // left, top, right, bottom


        private List<Control> _buttons;
        private StackLayout _stack;
        private int _size;

        public WrappingGroupedButtonToolbar(float bgcolor, params Control[] controls)
        {
            _stack = StandardLayouts.StdLayoutVLRStd(padding);
            _stack.BackgroundColor = bgcolor > 0 ? Color.FromGrayscale(bgcolor) : Colors.Transparent;
            Content = _stack;
            _buttons = new List<Control>();
            var clist = controls.ToList();
            // Seeding with the first control's tag means a leading run of buttons gets no
            // separator in front.
            string grp = clist.FirstOrDefault()?.Tag as string;
            foreach (var c in clist)
                if (c != null)
                {
                    if (c is Button b)
                    {
                        b.BackgroundColor = Colors.Transparent;
                        string tag = b.Tag as string;
                        if (tag != grp)
                        {
                            grp = tag;
                            // For example, tags "--a", "--a", "--b" give button, button, a
                            // separator tagged "--b", then the button.
                            _buttons.Add(Separator(tag));
                        }
                        _buttons.Add(b);
                    }
                    else
                        _buttons.Add(c);
                }
        }

        public void SetToolbarButtonVisibility(string tag, bool visible)
        {
            foreach (var c in _buttons)
            {
                var ct = c.Tag as string;
                // Matching is by suffix, so "file" hits "--file", the separator that opened that
                // group (it carries the same tag), and also any tag like "--profile".
                if (ct != null && ct.EndsWith(tag))
                    c.Visible = visible;
            }
            UpdateWithChanges();
        }
        void UpdateWithChanges()
        {
            // Without a parent there is no width to wrap to, so nothing is laid out.
            if (Parent == null) return;

            int newsize = (int)(Parent.Width * EtoHelper.ScreenDpiFactor);

            _size = newsize;

            List<List<Control>> lists = new List<List<Control>>();

            List<Control> currlist = null;
            int currwidth = 0;
            int dotwidth = SPACING;

            foreach (var control in _buttons)
            {
                if (control.Visible)
                {
                    // Add to current one
                    int width = GetControlSize(control);
                    // A row starts for the first visible control, or when this control plus
                    // spacing would pass the width. For example, with width 100, padding 6 and
                    // controls 40 wide, the running widths are 51, then 96, then 141 > 100, so the
                    // third control opens a new row. A control wider than the whole width gets a
                    // row of its own.
                    if (currlist == null || currwidth + width + dotwidth > _size)
                    {
                        currlist = new List<Control>();
                        lists.Add(currlist);
                        currwidth = _stack.Padding.Left + _stack.Padding.Right;
                    }
                    currlist.Add(control);
                    currwidth += width + dotwidth;
                }
            }

            // Rebuilding is skipped when the row count and every row's length match the existing
            // layout; the controls themselves are not compared one by one.
            bool recreate = _stack.Items.Count != lists.Count;
            if (!recreate)
            {
                for (int i = 0; i < lists.Count; i++)
                {
                    if ((_stack.Items[i].Control as StackLayout).Items.Count != lists[i].Count)
                    {
                        recreate = true;
                        break;
                    }
                }
            }

            if (recreate)
            {
                // All old rows are dropped and the controls are placed into fresh horizontal
                // stacks.
                _stack.Items.Clear();
                foreach (var l in lists)
                {
                    var row = new StackLayout(l.Select(r1 => new StackLayoutItem(r1, false)).ToArray())
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = SPACING,
                        Padding = 0,
                        VerticalContentAlignment = VerticalAlignment.Top,
                    };
                    _stack.Items.Add(row);
                }
            }
            // The stack is hidden when no visible control was laid out, which leaves currwidth at
            // 0.
            _stack.Visible = currwidth > 0;
        }

        int GetControlSize(Control control)
        {
            if (control == null) return 0;

            int width = 0;
            // An existing width wins. Otherwise the width is estimated as the image width plus 8
            // per text character, so a 16-pixel icon with "Open" gives 48; unknown controls count
            // as 16.
            if (control.Width > 0)
                width = control.Width;
            else if (control is StatusButton sb)
                width = sb.Image.Width + (!string.IsNullOrEmpty(sb.Text) ? sb.Text.Length * 8 : 0);
            else if (control is Button b)
                width = b.Image.Width + (!string.IsNullOrEmpty(b.Text) ? b.Text.Length * 8 : 0);
            else if (control is ImageView iv)
                width = iv.Image.Width;
            else
                width = 16;


            // Multiplied by the DPI factor, as the available width is, so both
            // sides compare in the same scale.
            return (int)(width * EtoHelper.ScreenDpiFactor);
        }

        /// <summary>
        /// The separator carries the tag of the group it opens, so SetToolbarButtonVisibility hides
        /// it along with that group.
        /// </summary>
        public static Control Separator(string tag = null) =>
            new ImageView
            {
                BackgroundColor = Colors.Transparent,
                Image = IconFactory.GetToolbarIcon(IconFactory.Icons.toolbarseparator),
                Size = EtoHelper.ButtomImageSize,
                Tag = tag
            };

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Each resize re-wraps the rows against the parent's current width.
            UpdateWithChanges();
        }
    }
}
