/*
 * Lays out controls in horizontal rows of a fixed size, stacked vertically. It also keeps a flat
 * Items list in insertion order.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Collections.Generic;

namespace BelviVo.UI
{
    public class WrappingStacklayout : Panel
    {
        private int _controlsPerLine;
        private StackLayout _layout;
        private StackLayout _row;

        public List<Control> Items { get; set; }

        public WrappingStacklayout(int controlsPerLine)
        {
            _controlsPerLine = controlsPerLine;
            Items = new List<Control>();
            _layout = new StackLayout() { Orientation = Orientation.Vertical, Padding = 0, Spacing = 6 };
            Content = _layout;
        }

        /// <summary>
        /// A new row starts when none exists or the current one is full, so with 3 per line, seven
        /// controls give rows of 3, 3 and 1. A count of 0 or less never matches after the first
        /// add, so all controls share one row.
        /// </summary>
        public void AddControl(Control c)
        {
            //wrap every nn items to a new line
            if (_row == null || _row.Items.Count == _controlsPerLine)
            {
                _row = new StackLayout() { Orientation = Orientation.Horizontal, Padding = 0, Spacing = 6 };
                _layout.Items.Add(_row);
            }
            _row.Items.Add(c);

            Items.Add(c);
        }

        /// <summary>
        /// Clears/empties the wrapping layout fully
        /// </summary>
        public void Empty()
        {
            // Resetting _row makes the next AddControl open a fresh row.
            Items.Clear();
            _layout.Items.Clear();
            _row = null;
        }
    }
}
