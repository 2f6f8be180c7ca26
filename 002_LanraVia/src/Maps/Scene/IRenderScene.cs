/*
 * Render scene that collects styled polylines and bitmaps, each with a draw order, and renders
 * them asynchronously into an IGraphicsRenderer with cancellation.
 */
using LanraVia.Cyterix;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Maps.Scene
{
	public interface IRenderScene<TGraphics>
	{
		void SetBackColor(int argb);
		void AddElement(int draworder, float[] x, float[] y, SingleStyle style, string label, int[] outerinneridx);
		/// <summary>
		/// The bounds come as left, top, bottom, right, so bottom comes before right.
		/// </summary>
		void AddElement(int draworder, float left, float top, float bottom, float right, byte[] bitmap);
		void PrepareRender(float zoomlevel, VecmapSettings _vmapsettings);
		void Clear();
		Task RenderContent(IGraphicsRenderer<TGraphics> graphics, CancellationToken cancellationtoken);
	}
}
