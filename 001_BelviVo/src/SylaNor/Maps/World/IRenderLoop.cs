/*
 * Declares the request flags for the render loop, plus two contracts: one for the platform's
 * native map control and one for objects drawn into the map.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Primitives;
using Internals;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World
{
	/// <summary>
	/// Requests for the render loop
	/// </summary>
	[Flags]
	public enum eRenderLoopFlags
	{
		/// <summary>
		/// None is 0, so a single request is tested with (flags &amp; X) != 0; HasFlag(None) is
		/// true for any value.
		/// </summary>
		None = 0,
		Texture = 1,
		Vertices = 2,
		UV = 4,
		Render = 8,
		/// <summary>
		/// Skips from 8 to 32; no member uses 16.
		/// </summary>
		LayerDirty = 32,
		MouseEvent = 64,
		KeyEvent = 128,
		Resize = 256,
		CamChanged = 512,
		CreateGlobe = 1024,
		TileMeshCreated = 2048,
		MeshDirty = 4096,
		UnitsChanged = 8192,
		ScaleFactorChanged = 16384,
		UpdateVisibleTiles = 32768,
		Delayed = 65536,
		RedrawAllTiles = 131072,
		DashSettingsChanged = 262144,
		CaliOrShapeChanged = 524288,
		MapWindowCountChanged = 1048576,
		SaveRenderbuffer = 2097152,
		ResolutionChanged = 4194304,
		QRefresh = 8388608,
		CyterixRefresh = 16777216,
		RenderSuspendTillNextResize = 33554432,
		/// <summary>
		/// Largest flag is bit 26, so all members fit in a 32-bit int and can be combined with
		/// bitwise OR.
		/// </summary>
		RenderResume = 67108864,
	}

	/// <summary>
	/// The platform specific map control
	/// </summary>
	public interface INativeMapControl
	{
		void MakeCurrentInThread(IMapControlQvx1 mapcontrol);

		void DoneRender();

		void CleanUp();

		void SetFocus();

		Size<int> ViewportSize { get; }

		void SetCursor(string cursorName);
	}

	/// <summary>
	/// An object rendered into the map
	/// </summary>
	public interface IRenderObject
	{
		bool CanInteract(Vector3 world, Coordinate geo, ref List<object> cds);

		void Render(List<Tuple<string, object>> shader_params);

		void Place(IRenderObject parent, ScreenVector position, bool force = false);

		bool Hidden { get; set; }

		bool RenderLast { get; set; }

		string Name { get; set; }

		Vector3 Size { get; set; }

		void Dispose();

		bool IsMouseOver { get; set; }

		void Update(object sender, WhatsChanging changes);
	}
}
