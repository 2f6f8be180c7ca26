using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.Db;
using LanraVia.Db.Style;

namespace BelviVo.UI
{
    /// <summary>
    /// Screen and button measures of the program's windows, and small image helpers.
    /// </summary>
    public static class EtoHelper
    {
        /// <summary>
        /// Pixel size of the image on a small image button.
        /// </summary>
        public const int ButtonImageSize = 16;

        /// <summary>
        /// Size of a small button that shows only an image.
        /// </summary>
        public static Size ButtomImageSize => new Size(ButtonImageSize + 8, ButtonImageSize + 8);

        public static Screen MainScreen => Screen.PrimaryScreen;

        /// <summary>
        /// Device pixels per logical pixel of the main screen, 1 where it is not known.
        /// </summary>
        public static float ScreenDpiFactor
        {
            get
            {
                float f = MainScreen?.LogicalPixelSize ?? 1f;
                return f > 0 ? f : 1f;
            }
        }

        /// <summary>
        /// False for 0 and for values that are not numbers.
        /// </summary>
        public static bool IsNonZero(double value) => !double.IsNaN(value) && value != 0;

        /// <summary>
        /// False for values that are not numbers or infinite.
        /// </summary>
        public static bool IsReal(this double value) => !double.IsNaN(value) && !double.IsInfinity(value);

        /// <summary>
        /// The value, or 0 where it is not a real number.
        /// </summary>
        public static double DecimalSafe(this double value) => value.IsReal() ? value : 0;

        /// <summary>
        /// Places the window at the stored position if a screen shows it there, else on the main
        /// screen, and shrinks it to the working area of that screen.
        /// </summary>
        public static void CorrectDisplay(Window window, int left, int top, int width, int height)
        {
            var screens = Screen.Screens?.ToList();
            if (screens == null || screens.Count == 0)
                return;

            var screen = screens.FirstOrDefault(s => s.WorkingArea.Contains(new PointF(left, top))) ?? MainScreen ?? screens[0];
            var area = screen.WorkingArea;

            width = (int)Math.Min(width, area.Width);
            height = (int)Math.Min(height, area.Height);
            if (!area.Contains(new PointF(left, top)))
            {
                left = (int)area.X;
                top = (int)area.Y;
            }
            left = (int)Math.Max(area.X, Math.Min(left, area.Right - width));
            top = (int)Math.Max(area.Y, Math.Min(top, area.Bottom - height));

            window.Location = new Point(left, top);
            if (width > 0)
                window.Width = width;
            if (height > 0)
                window.Height = height;
        }

        /// <summary>
        /// The legend of a mark's segment colours: a strip of its colours from the lowest value to
        /// the highest, each value below its colour; null when the mark has no segment colours.
        /// </summary>
        public static Bitmap GetColorsetLegendImage(IMarkEx markex)
        {
            var legend = markex == null ? null : SegmentColors.GetLegend(markex);
            if (legend == null || legend.Count == 0)
                return null;
            const int cell = 40, strip = 12;
            var bitmap = new Bitmap(cell * legend.Count, strip * 2 + 4, PixelFormat.Format32bppRgba);
            using (var g = new Graphics(bitmap))
            {
                var font = SystemFonts.Label(8);
                for (int i = 0; i < legend.Count; i++)
                {
                    g.FillRectangle(Color.FromArgb(legend[i].Item2), i * cell, 0, cell, strip);
                    g.DrawText(font, Colors.Black, i * cell + 1, strip + 2, legend[i].Item1.ToString("0.#"));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Places the window in the middle of the parent; without a parent it stays where it is.
        /// </summary>
        public static void CenterDialog(this Window window, Window parent)
        {
            if (parent == null)
                return;
            window.Location = new Point(parent.Location.X + (parent.Width - window.Width) / 2, parent.Location.Y + (parent.Height - window.Height) / 2);
        }

        /// <summary>
        /// The image stored in the bytes, scaled to size pixels on its longer side; null without
        /// bytes or for bytes that hold no image.
        /// </summary>
        public static Bitmap ImageSmallFromImageBytes(byte[] bytes, string name, int size)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            try
            {
                var bitmap = new Bitmap(bytes);
                if (size <= 0 || (bitmap.Width <= size && bitmap.Height <= size))
                    return bitmap;
                float scale = (float)size / Math.Max(bitmap.Width, bitmap.Height);
                return new Bitmap(bitmap, Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)), ImageInterpolation.High);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
