using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

using SylaNor.Maps.Export;

using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Maps;
using LanraVia.Cyterix;
using SylaNor.Maps.World.Shape;
using Internals;
using Bitmap32 = kG.RasterImage;

namespace SylaNor.Maps.Scene
{
	/// <summary>
	/// A 32 bit image renderer
	/// </summary>
	public interface IGraphicsRendererImg32
	{
		/// <summary>
		/// Target bitmap, with its width, height and segment count.
		/// </summary>
		Bitmap32 Image { get; set; }

		int Width { get; }

		int Height { get; }

		int Segments { get; }

		/// <summary>
		/// Whether a background has to be drawn before the content.
		/// </summary>
		bool NeedBackground { get; set; }

		bool IsPrinting { get; }

		/// <summary>
		/// Export parameters used while rendering for an export or print.
		/// </summary>
		MapExportParameter ExportParameter { get; set; }

		/// <summary>
		/// Replaces the image pixel data with a raw byte array.
		/// </summary>
		void SetPixels(byte[] pixels);
	}

	public interface IRenderScene
	{
		/// <summary>
		/// Resets state for the given box radius before drawing.
		/// </summary>
		void ResetRadius(int boxradius);

		/// <summary>
		/// Render text symbols without dy and dx offset
		/// </summary>
		void DrawSign(int boxradius, float x, float y, SingleStyle style, string sign);

		/// <summary>
		/// Render text symbols with angle
		/// </summary>
		/// <param name="x">x pos</param>
		/// <param name="y">y pos</param>
		/// <param name="useConnectableArrows">Compass is rendered with connect Arrows = false for App, true for Exporters</param>
		void DrawSign(int boxradius, float[] x, float[] y, SingleStyle style, string sign, int[] angle, bool useConnectableArrows = false);

		/// <summary>
		/// Draws a bitmap centred on a geo position, shifted by deltaX and deltaY; overrideSize
		/// ignores the bitmap's own size.
		/// </summary>
		void DrawBitmapSymbol(int boxradius, float latitudeMiddle, float longitudeMittle, float deltaY, float deltaX, Bitmap32 thumb, bool overrideSize = false);

		/// <summary>
		/// A line through the points (x[i], y[i]) on level, or an area when fill is set; indize
		/// holds first and last index of each part, label is drawn along it.
		/// </summary>
		void DrawPolygon(int level, float[] x, float[] y, SingleStyle style, string label = null, int[] indize = null, bool fill = false);

		/// <summary>
		/// Polygon, line, text
		/// </summary>
		void DrawGeometryType(int boxradius, float[] x, float[] y, SingleStyle defaultstyle, SingleStyle einzelstyle, DrawingEntityType typ);

		/// <summary>
		/// Passes the current zoom and vector settings to the scene before rendering.
		/// </summary>
		void UpdateVectorSettings(float currentZoom, VecmapSettings vecSettings);

		/// <summary>
		/// Renders into the renderer; the token can cancel rendering before it completes.
		/// </summary>
		Task RenderAsync(IGraphicsRendererImg32 renderer, CancellationToken cancel);

		/// <summary>
		/// Renders into the renderer and returns when the image is drawn.
		/// </summary>
		void DrawAll(IGraphicsRendererImg32 renderer, CancellationToken cancel);

		/// <summary>
		/// The colour the image is cleared with before drawing (ARGB).
		/// </summary>
		void SetCleanupColor(int argb);

		/// <summary>
		/// Takes the line and label sizes of an export before its marks and lines are added.
		/// </summary>
		void StartExportMapmarks(MapExportParameter exportparam);

		/// <summary>
		/// Completes drawing after all elements are added.
		/// </summary>
		void FinishDrawingElements(MapExportParameter exportparam);

		void Clear();
	}
}
