/*
 * Builds Eto layouts with the program's usual padding, spacing and grey backgrounds. Table and the
 * params overloads of StdLayoutV and StdLayoutVLRStd take loose argument lists and sort each item
 * by its runtime type. Controls and rows become entries, while Size, Padding, alignment, int and
 * float values change the layout's settings instead. A setting applies wherever it appears in the
 * list, and a later one of the same kind overwrites an earlier one.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace BelviVo.UI
{
    public class StandardLayouts
    {
        /// <summary>
        /// An empty table with padding 3, no spacing and a 0.85 grey background.
        /// </summary>
        public static TableLayout StandardLayout()
        {
            var tl = new TableLayout()
            {
                Padding = 3,
                Spacing = new Size(0, 0),
                BackgroundColor = Color.FromGrayscale(0.85f)
            };
            return tl;
        }

        /// <summary>
        /// A white table with 15 pixels of padding around a vertically centred header label in one
        /// row that takes no extra height.
        /// </summary>
        public static TableLayout Control(string header)
        {
            var hdrlbl = new Label() { Text = header, VerticalAlignment = VerticalAlignment.Center };
            var hdrlayout = new TableLayout()
            {
                Padding = new Padding(15),
                BackgroundColor = Color.FromGrayscale(1f),
                Rows =
                {
                    new TableRow(hdrlbl) { ScaleHeight = false }
                }
            };
            return hdrlayout;
        }

        public static Control DVBox(Control control)
        {
            // The 0 is an int in the params list, so it sets the spacing to zero rather than
            // adding an item.
            return StdLayoutV(control, 0);
        }

        public static Control StdLayoutV(Control control, Control control2)
        {
            // Three arguments can only match the params overload, so this does not call itself;
            // the trailing 6 is read as spacing.
            return StdLayoutV(control, control2, 6);
        }

        public static TableLayout Table(params object[] rows)
        {
            var tableLayout = new TableLayout() { Padding = 6, Spacing = new Size(3, 3) };

            foreach (var v in rows)
            {
                if (v == null)
                {
                    tableLayout.Rows.Add(null);
                    continue;
                }
                if (v is TableRow)
                {
                    tableLayout.Rows.Add((v as TableRow));
                    continue;
                }
                if (v is Size)
                {
                    tableLayout.Spacing = (Size)v;
                    continue;
                }
                if (v is Padding)
                {
                    tableLayout.Padding = (Padding)v;
                    continue;
                }
                // Anything else is cast with as, so a value that is not a Control, such as a
                // string, gives a row with a null cell.
                tableLayout.Rows.Add(new TableRow(v as Control));
            }
            return tableLayout;
        }

        public static Label Label(string txt)
        {
            return new Label() { Text = txt, VerticalAlignment = VerticalAlignment.Center };
        }

        public static Label LabelScale(string txt)
        {
            return new Label() { Text = txt, VerticalAlignment = VerticalAlignment.Center, Height = 31 };
        }

        public static Panel GArea(string txt, int width = 0)
        {
            // The text is shown in upper case on a 0.85 grey panel; the width is set only when
            // positive.
            var panel = new Panel { Padding = 6, BackgroundColor = Color.FromGrayscale(0.85f), Content = new Label { Text = txt.ToUpper() } };
            if (width > 0)
                panel.Width = width;
            return panel;
        }

        public static StackLayout StdLayoutVLRStd(params object[] items)
        {
            var sl = new StackLayout() { Padding = 6, Spacing = 6, Orientation = Orientation.Vertical };
            StdLayoutVLR(sl, items);
            return sl;
        }


        /// <summary>
        /// Wraps the control centred vertically and not expanded; StretchV instead stretches it
        /// vertically and lets it expand.
        /// </summary>
        public static StackLayoutItem Stretch(Control c)
        {
            return new StackLayoutItem(c, VerticalAlignment.Center, false);
        }

        public static StackLayoutItem StretchV(Control c)
        {
            return new StackLayoutItem(c, VerticalAlignment.Stretch, true);
        }

        public static StackLayout StdLayoutV(params object[] items)
        {
            // Despite the V, this stack is horizontal with items centred vertically and no
            // padding; StdLayoutVLRStd gives the vertical one, padded by 6.
            var sl = new StackLayout() { Padding = 0, Spacing = 6, Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center };
            StdLayoutVLR(sl, items);
            return sl;
        }

        /// <summary>
        /// Items are applied in order. A null adds an empty expanding item that pushes its
        /// neighbours apart, an int sets spacing and a float sets a grey background, e.g. 0.85f
        /// matches StandardLayout. Any other type, such as a double or a string, is ignored.
        /// </summary>
        static void StdLayoutVLR(StackLayout sl, params object[] items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item == null)
                    {
                        sl.Items.Add(new StackLayoutItem { Expand = true });
                        continue;
                    }
                    if (item is VerticalAlignment)
                    {
                        sl.VerticalContentAlignment = (VerticalAlignment)item; continue;
                    }
                    if (item is HorizontalAlignment)
                    {
                        sl.HorizontalContentAlignment = (HorizontalAlignment)item; continue;
                    }
                    if (item is int)
                    {
                        sl.Spacing = (int)item; continue;
                    }
                    if (item is Padding)
                    {
                        sl.Padding = (Padding)item; continue;
                    }
                    if (item is StackLayoutItem)
                    {
                        sl.Items.Add(item as StackLayoutItem);
                        continue;
                    }
                    if (item is Eto.Forms.Control)
                    {
                        sl.Items.Add(item as Control);
                        continue;
                    }
                    if (item is float)
                    {
                        sl.BackgroundColor = Color.FromGrayscale((float)item);
                    }
                }
            }
        }
    }
}
