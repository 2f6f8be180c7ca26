/*
 * Plain three-byte colour with red, green and blue channels, each 0 to 255.
 */
namespace Internals
{
	public struct Rgb
	{
		public byte R;
		public byte G;
		public byte B;
	}
}
