/*
 * Drawing target over a graphics type, with size, segments, an emptiness flag, loading from a
 * bitmap and finalizing.
 */
namespace LanraVia.Maps.Scene
{
	public interface IGraphicsRenderer<TGraphics>
	{
		object FinalizeBitmap();

		int Width { get; }
		int Height { get; }
		int Segments { get; }
		bool IsEmpty { get; set; }
		void CreateFromBitmap(byte[] bitmap);
		TGraphics Graphics { get; }
	}
}
