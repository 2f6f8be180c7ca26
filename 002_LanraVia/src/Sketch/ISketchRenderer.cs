/*
 * Sketch view that raises tap and pan events, holds a sketch and background image bytes, and can
 * clear and refresh.
 */
using System.Threading.Tasks;

namespace LanraVia.Sketch
{
	public interface ISketchRenderer
	{
		event TappedDelegate OnTapped;
		event PannedDelegate OnPanned;
		Sketch Sketch { get; set; }
		byte[] BackgroundImage { get; set; }
		Task<byte[]> GetBackgroundImage();

		void Clear();
		void Refresh();
		bool IsOk { get; }
	}
}
