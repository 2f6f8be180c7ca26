using System;

namespace kG
{
	/// <summary>
	/// One pixel of a 32-bit image, its channels in memory order.
	/// </summary>
	public struct Pixel<T> where T : struct
	{
		public T Blue;
		public T Green;
		public T Red;
		public T Alpha;

		public Pixel(T blue, T green, T red, T alpha)
		{
			pya.KLDsXz();
			Blue = blue;
			Green = green;
			Red = red;
			Alpha = alpha;
		}

		/// <summary>
		/// The pixel of a colour stored as int ARGB (alpha in the top byte).
		/// </summary>
		public static Pixel<byte> y7v(int argb)
		{
			return new Pixel<byte>((byte)argb, (byte)(argb >> 8), (byte)(argb >> 16), (byte)(argb >> 24));
		}

		/// <summary>
		/// The transparent black pixel, all channels zero.
		/// </summary>
		public static Pixel<T> Null()
		{
			return default(Pixel<T>);
		}
	}
}
