using System;

namespace kG
{
	public static class ddt
	{
		/// <summary>
		/// The share of rect's area that lies inside contRect, from 0 (apart or empty) to 1 (wholly inside).
		/// </summary>
		public static float Ffu(FloatRectangle rect, FloatRectangle contRect)
		{
			float area = rect.Width * rect.GetHeight();
			if (area <= 0f)
			{
				return 0f;
			}
			float w = Math.Min(rect.GetRight(), contRect.GetRight()) - Math.Max(rect.X, contRect.X);
			float h = Math.Min(rect.GetBottom(), contRect.GetBottom()) - Math.Max(rect.Y, contRect.Y);
			if (w <= 0f || h <= 0f)
			{
				return 0f;
			}
			return w * h / area;
		}
	}
}
