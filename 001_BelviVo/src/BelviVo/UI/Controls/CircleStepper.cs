/*
 * Shows a caption next to a size-by-size drawing area where a circle and a needle show Value as a
 * compass direction. A mouse click, or a drag with the primary button, sets Value from the pointer
 * position, repaints and raises OnNewValue. Painting reads Value, Enabled and PrintCOurse each
 * time, so a Value set from code appears only on the next repaint.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;

namespace BelviVo.UI.Controls
{
    public class CircleStepper : StackLayout
    {
        public delegate void ValueChangedDelegate(Control sender);
        public event ValueChangedDelegate OnNewValue;

        Label label;

        Color _textColor;

        Drawable drawable;
        Panel panel;

        public double Value { get; set; }
        public bool PrintCOurse { get; set; }

        /// <summary>
        /// A caption and a circle of size pixels. The value is a direction in degrees, 0 north and
        /// clockwise; a click or drag on the circle points it there.
        /// </summary>
        public CircleStepper(string text, double value, int labelwidth, int size)
        {
            Value = value;
            PrintCOurse = true;
            _textColor = SystemColors.ControlText;

            label = StandardLayouts.Label(text);
            if (labelwidth > 0)
                label.Width = labelwidth;

            drawable = new Drawable { Size = new Size(size, size) };
            drawable.Paint += Drawable_Paint;
            drawable.MouseDown += Drawable_Mouse;
            // Only moves with the primary button held count, which turns a drag into a stream of
            // updates.
            drawable.MouseMove += (s, e) =>
            {
                if (e.Buttons == MouseButtons.Primary)
                    Drawable_Mouse(s, e);
            };
            panel = new Panel { Content = drawable };

            Orientation = Orientation.Horizontal;
            Spacing = 6;
            VerticalContentAlignment = VerticalAlignment.Center;
            Items.Add(label);
            Items.Add(panel);
        }

        void Drawable_Mouse(object sender, MouseEventArgs e)
        {
            if (!Enabled)
                return;
            var center = new PointF(drawable.Width / 2f, drawable.Height / 2f);
            // Atan2 takes the horizontal offset first and the upward offset second, giving 0 at
            // the top and rising clockwise. In a 40-pixel area centred at (20,20), a click at
            // (30,20) gives 90 and one at (10,20) gives -90, which becomes 270.
            double degree = System.Math.Atan2(e.Location.X - center.X, center.Y - e.Location.Y) * 180 / System.Math.PI;
            if (degree < 0)
                degree += 360;
            // Rounding can give 360 (from 359.6, say); the modulo folds that back to 0, keeping
            // Value within 0 to 359.
            Value = System.Math.Round(degree) % 360;
            drawable.Invalidate();
            OnNewValue?.Invoke(this);
            e.Handled = true;
        }

        void Drawable_Paint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            var color = Enabled ? _textColor : SystemColors.DisabledText;
            // A 2-pixel margin keeps the outline inside the area, so a 40-pixel area gives radius
            // 18.
            float radius = System.Math.Min(drawable.Width, drawable.Height) / 2f - 2;
            var center = new PointF(drawable.Width / 2f, drawable.Height / 2f);

            g.DrawEllipse(color, center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
            double rad = Value * System.Math.PI / 180;
            // Sine for x and minus cosine for y mirror the mouse mapping, so 90 points right and
            // 180 points down.
            var end = new PointF(center.X + (float)(System.Math.Sin(rad) * radius), center.Y - (float)(System.Math.Cos(rad) * radius));
            g.DrawLine(color, center, end);
            g.FillEllipse(color, center.X - 2, center.Y - 2, 4, 4);

            if (PrintCOurse)
            {
                var font = SystemFonts.Default();
                string text = Value.ToString("0") + "\u00B0";
                var textsize = g.MeasureString(font, text);
                g.DrawText(font, color, center.X - textsize.Width / 2, center.Y + radius / 3, text);
            }
        }

        public override bool Enabled 
        { 
            get => base.Enabled; 
            set 
            { 
                base.Enabled = value;
                // Forces a repaint so the outline and needle switch between the text colour and
                // the disabled colour.
                drawable.Update(panel.Bounds);
            } 
        }

        
    }

}
