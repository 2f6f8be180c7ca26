using System;

namespace SylaNor.Maps.Source
{
    /// <summary>
    /// Takes a smaller image from a larger one so that every source pixel counts.
    /// </summary>
    public static class DigestiveSampling
    {
        /// <summary>
        /// Fills all of dest from all of source: each dest pixel is the mean of the source pixels
        /// under its area, partly covered ones weighted by the part covered. Colours are weighted
        /// by alpha, so transparent pixels do not darken their neighbours.
        /// </summary>
        public static void Digest(PixelAccessor source, PixelAccessor dest, SamplingMode mode)
        {
            double fx = (double)source.Width / dest.Width;
            double fy = (double)source.Height / dest.Height;
            for (int y = 0; y < dest.Height; y++)
            {
                double y0 = y * fy, y1 = (y + 1) * fy;
                for (int x = 0; x < dest.Width; x++)
                {
                    double x0 = x * fx, x1 = (x + 1) * fx;
                    double sb = 0, sg = 0, sr = 0, sa = 0, weight = 0;
                    for (int sy = (int)y0; sy < Math.Min(source.Height, (int)Math.Ceiling(y1)); sy++)
                    {
                        double wy = Math.Min(y1, sy + 1) - Math.Max(y0, sy);
                        for (int sx = (int)x0; sx < Math.Min(source.Width, (int)Math.Ceiling(x1)); sx++)
                        {
                            double w = wy * (Math.Min(x1, sx + 1) - Math.Max(x0, sx));
                            source.Get(sx, sy, out double b, out double g, out double r, out double a);
                            sb += b * a * w;
                            sg += g * a * w;
                            sr += r * a * w;
                            sa += a * w;
                            weight += w;
                        }
                    }
                    if (sa > 0)
                        dest.Set(x, y, sb / sa, sg / sa, sr / sa, sa / weight);
                    else
                        dest.Set(x, y, 0, 0, 0, 0);
                }
            }
        }
    }
}
