using System;

namespace kG
{
	/// <summary>
	/// One pixel of a 32-bit image, in memory order blue, green, red, alpha (V7A, n71, I7Q,
	/// I7F). The SylaNor files name it Pixel.
	/// </summary>
	public struct VGP<T> where T : struct
	{
		public T V7A;
		public T n71;
		public T I7Q;
		public T I7F;

		public VGP(T blue, T green, T red, T alpha)
		{
			pya.KLDsXz();
			V7A = blue;
			n71 = green;
			I7Q = red;
			I7F = alpha;
		}

		/// <summary>
		/// The pixel of a colour stored as int ARGB (alpha in the top byte).
		/// </summary>
		public static VGP<byte> y7v(int argb)
		{
			return new VGP<byte>((byte)argb, (byte)(argb >> 8), (byte)(argb >> 16), (byte)(argb >> 24));
		}

		/// <summary>
		/// The transparent black pixel, all channels zero.
		/// </summary>
		public static VGP<T> Null()
		{
			return default(VGP<T>);
		}
	}
}
