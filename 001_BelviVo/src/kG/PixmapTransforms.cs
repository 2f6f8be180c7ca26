using System;
using SkiaSharp;

namespace kG
{
    public static class PixmapTransforms
    {
        /// <summary>
        /// Scales source to fill target.
        /// </summary>
        public static void Scale(PixmapImage source, PixmapImage target, X4 quality)
        {
            source.Pixmap.ScalePixels(target.Pixmap, SKFilterQuality.High);
        }

        /// <summary>
        /// Draws source into target turned by angle degrees clockwise about the centre.
        /// </summary>
        public static void Rotate(PixmapImage source, PixmapImage target, double angle)
        {
            Draw(source, target, canvas => canvas.RotateDegrees((float)angle, target.Pixmap.Width / 2f, target.Pixmap.Height / 2f));
        }

        /// <summary>
        /// Draws source into target so that the points a land on the points b: the perspective
        /// through the first four pairs, or the affine map through the first three.
        /// </summary>
        public static void Warp(PixmapImage source, PixmapImage target, FloatPoint[] a, FloatPoint[] b)
        {
            int n = a.Length >= 4 ? 4 : 3;
            // The map x' = (m0 x + m1 y + m2) / (m6 x + m7 y + 1), y' = (m3 x + m4 y + m5) / (...)
            // solved from the point pairs; with three pairs m6 = m7 = 0.
            int unknowns = n == 4 ? 8 : 6;
            double[,] eq = new double[unknowns, unknowns + 1];
            for (int i = 0; i < n; i++)
            {
                double x = a[i].X, y = a[i].Y, u = b[i].X, v = b[i].Y;
                int r = 2 * i;
                eq[r, 0] = x; eq[r, 1] = y; eq[r, 2] = 1;
                eq[r + 1, 3] = x; eq[r + 1, 4] = y; eq[r + 1, 5] = 1;
                if (n == 4)
                {
                    eq[r, 6] = -x * u; eq[r, 7] = -y * u;
                    eq[r + 1, 6] = -x * v; eq[r + 1, 7] = -y * v;
                }
                eq[r, unknowns] = u;
                eq[r + 1, unknowns] = v;
            }
            double[] m = Solve(eq, unknowns);
            SKMatrix matrix = new SKMatrix((float)m[0], (float)m[1], (float)m[2], (float)m[3], (float)m[4], (float)m[5],
                n == 4 ? (float)m[6] : 0f, n == 4 ? (float)m[7] : 0f, 1f);
            Draw(source, target, canvas => canvas.SetMatrix(matrix));
        }

        private static void Draw(PixmapImage source, PixmapImage target, Action<SKCanvas> transform)
        {
            using (SKBitmap src = source.ToBitmap())
            using (SKBitmap dst = target.ToBitmap())
            using (SKCanvas canvas = new SKCanvas(dst))
            using (SKPaint paint = new SKPaint { FilterQuality = SKFilterQuality.High, IsAntialias = true })
            {
                canvas.Clear(SKColors.Transparent);
                transform(canvas);
                canvas.DrawBitmap(src, 0, 0, paint);
                canvas.Flush();
            }
        }

        private static double[] Solve(double[,] eq, int n)
        {
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < n; row++)
                {
                    if (Math.Abs(eq[row, col]) > Math.Abs(eq[pivot, col]))
                        pivot = row;
                }
                for (int k = 0; k <= n; k++)
                {
                    double t = eq[col, k];
                    eq[col, k] = eq[pivot, k];
                    eq[pivot, k] = t;
                }
                for (int row = 0; row < n; row++)
                {
                    if (row == col)
                        continue;
                    double f = eq[row, col] / eq[col, col];
                    for (int k = col; k <= n; k++)
                        eq[row, k] -= f * eq[col, k];
                }
            }
            double[] result = new double[n];
            for (int i = 0; i < n; i++)
                result[i] = eq[i, n] / eq[i, i];
            return result;
        }
    }
}
