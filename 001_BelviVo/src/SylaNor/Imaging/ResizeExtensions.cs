using System;
using System.Drawing;
using kG;

namespace Imaging
{
    public static partial class ResizeExtensions
    {
        /// <summary>
        /// Fills target with the part of source whose top left corner is location (in fractional
        /// pixels): each float channel is interpolated bilinearly between the four source pixels
        /// around its place; places past the edge take the edge pixels.
        /// </summary>
        static unsafe void CopyBilinear<T>(mCw<T> source, PointF location, mCw<T> target) where T : struct, zTn<float>
        {
            int channels = source.ColorInfo.GetChannelCount();
            int maxX = source.Width - 1;
            int maxY = source.Height - 1;
            for (int y = 0; y < target.Height; y++)
            {
                float sy = Math.Min(Math.Max(location.Y + y, 0f), maxY);
                int y0 = (int)sy;
                int y1 = Math.Min(y0 + 1, maxY);
                float dy = sy - y0;
                float* dest = (float*)target.GetData(y);
                for (int x = 0; x < target.Width; x++)
                {
                    float sx = Math.Min(Math.Max(location.X + x, 0f), maxX);
                    int x0 = (int)sx;
                    int x1 = Math.Min(x0 + 1, maxX);
                    float dx = sx - x0;
                    float* p00 = (float*)source.GetData(x0, y0);
                    float* p10 = (float*)source.GetData(x1, y0);
                    float* p01 = (float*)source.GetData(x0, y1);
                    float* p11 = (float*)source.GetData(x1, y1);
                    for (int c = 0; c < channels; c++)
                    {
                        float top = p00[c] + (p10[c] - p00[c]) * dx;
                        float bottom = p01[c] + (p11[c] - p01[c]) * dx;
                        dest[x * channels + c] = top + (bottom - top) * dy;
                    }
                }
            }
        }
    }
}
