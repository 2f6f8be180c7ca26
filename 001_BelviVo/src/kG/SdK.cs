/*
 * A whole-pixel size compared by value: two sizes are equal when both width and height match.
 */
namespace kG
{
	/// <summary>
	/// A size in whole pixels: Width and, through GetHeight, the height.
	/// </summary>
	public struct SdK
	{
		public SdK(int width, int height)
		{
			pya.KLDsXz();
			this.Width = width;
			this.height = height;
		}

		public int Width;

		private int height;

		public int GetHeight()
		{
			return this.height;
		}

		public void SetHeight(int value)
		{
			this.height = value;
		}

		public bool IsEmpty()
		{
			// A size of 0 by 5 is not empty; both values must be zero.
			return this.Width == 0 && this.height == 0;
		}

		public static bool operator ==(SdK sz1, SdK sz2)
		{
			return sz1.Width == sz2.Width && sz1.height == sz2.height;
		}

		public static bool operator !=(SdK sz1, SdK sz2)
		{
			return !(sz1 == sz2);
		}

		public override bool Equals(object obj)
		{
			return obj is SdK && this == (SdK)obj;
		}

		public override int GetHashCode()
		{
			// XOR gives 3 by 5 and 5 by 3 the same hash, 6; this only costs lookup speed, since
			// equality still checks both values.
			return this.Width ^ this.height;
		}
	}
}
