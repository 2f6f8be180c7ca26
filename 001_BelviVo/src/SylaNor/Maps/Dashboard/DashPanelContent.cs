using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SkiaSharp;
using OpenTK.Graphics.OpenGL4;

using LanraVia;
using LanraVia.Db;


using LanraVia.Geo;

using LanraVia.Cyterix;



using SylaNor.Maps.OTK;
using Newtonsoft.Json;
using SylaNor.Maps.Source;
using Newtonsoft.Json.Linq;
using LanraVia.Gps;
using Internals;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.Dashboard
{
	/// <summary>
	/// Callback invoked with the popup parameter on a panel action.
	/// </summary>
	public delegate void DashPopupDelegate(object parameter);

	/// <summary>
	/// A panel in the map dashboard, e. g. info panel or gps data or navigation messages
	/// </summary>
	public interface IDashPanel
	{
		/// <summary>
		/// Called upon each panel action, eg. increase or decrease the font size
		/// </summary>
		DashPopupDelegate PopupFunc { get; set; }

		/// <summary>
		/// Parameter for popup func
		/// </summary>

		// ReSharper disable once InconsistentNaming
		object PopupFuncParams { get; set; }

		/// <summary>
		/// The panel is rendered into this viewport
		/// </summary>
		ScreenVector ViewportSize { get; set; }

		/// <summary>
		/// Refresh the content of this panel
		/// </summary>
		Task RefreshData(params object[] parameter);

		/// <summary>
		/// Render the panel
		/// </summary>
		void Render(List<Tuple<string, object>> shader_params);

		/// <summary>
		/// Hiden
		/// </summary>
		bool Hidden { get; set; }

		/// <summary>
		/// Horizontal position
		/// </summary>
		int X { get; set; }

		/// <summary>
		/// Vertical position
		/// </summary>
		int Y { get; set; }

		/// <summary>
		/// Size, font size, icon size and alpha of the panel in its viewport.
		/// </summary>
		int Width { get; set; }
		int Height { get; set; }
		int FontSize { get; set; }
		int IconSize { get; set; }
		int Alpha { get; set; }

		/// <summary>
		/// Element identifies the kind of panel and is read only; ElementInfos selects which
		/// information lines it shows.
		/// </summary>
		DashElement Element { get; }
		DashElementInfos ElementInfos { get; set; }

		/// <summary>
		/// Alignment flags combine, e.g. Top | Right = 3 anchors the panel to the top right corner.
		/// </summary>
		PanelAllign Allign { get; set; }

		/// <summary>
		/// Check if screen point is (not) over an element which can be clicked/tapped/longtapped
		/// </summary>
		bool CanInteract(int x, int y, ref List<object> cds);

		/// <summary>
		/// Releases the panel's rendering resources.
		/// </summary>
		void Dispose();

		/// <summary>
		/// Called when the viewport size changes.
		/// </summary>
		void Resize(int width, int height);

		/// <summary>
		/// Initialises the panel; force requests initialisation even when already done.
		/// </summary>
		void Init(bool force);

		/// <summary>
		/// Creates a copy of the panel.
		/// </summary>
		IDashPanel Clone();
	}

	/// <summary>
	/// Each member is a single bit, so elements combine with bitwise OR; the value 4 is unused and
	/// nothing is 0, so an empty set matches no name.
	/// </summary>
	[Flags]
	public enum DashElement
	{
		/// <summary>
		/// Information about the mouse position.
		/// </summary>
		Mouse = 1,
		Cursor = 2,
		Camera = 8,
		Scale = 16,
		Tooltip = 32,
		NaviInstructions = 64,
		NaviCurrent = 128,
		Compass = 256,
		Toolbar = 512,
		Busy = 1024,
		GpsTrip = 2048,
	}

	/// <summary>
	/// Info flags combine with OR; None = 0 means no info. Bits 512, 32768, 2 ^ 21 and 2 ^ 31 are
	/// unused.
	/// </summary>
	[Flags]
	public enum DashElementInfos
	{
		None = 0,
		Coordinates = 1,
		DistMouseCursor = 2,
		DistLocationCursor = 4,
		Elevation = 8,
		MagneticVariation = 16,
		TimeZoneOnline = 32,
		AddresseOnline = 64,
		ElevationOnline = 128,
		RoadsurfaceOnline = 256,
		ViewAngles = 1024,
		Level = 2048,
		Fps = 4096,
		CamZ = 8192,
		/// <summary>
		/// Instruction text, icon and speech are separate bits, e.g. InstructionText |
		/// InstructionIcon = 196608.
		/// </summary>
		InstructionText = 65536,
		InstructionIcon = 131072,
		InstructionSpeech = 262144,
		DistTimeToDest = 524288,
		Info123 = 1048576,
		/// <summary>
		/// GPS flags run from bit 22 upward; Trip is bit 30, the highest value that fits a positive
		/// int.
		/// </summary>
		GpsSpeed = 4194304,
		GpsCourse = 8388608,
		GpsAlt = 16777216,
		GpsTime = 33554432,
		GpsHorizontalAccuracy = 67108864,
		GpsVerticalAccuracy = 134217728,
		GpsSatellites = 268435456,
		GpsOkFix = 536870912,
		Trip = 1073741824,
	}

	/// <summary>
	/// Alligning and padding of an dashboard element
	/// </summary>
	[Flags]
	public enum PanelAllign
	{
		/// <summary>
		/// Align to top
		/// </summary>
		Top = 0x01,

		/// <summary>
		/// Align to right
		/// </summary>
		Right = 0x02,

		/// <summary>
		/// Dynamic width for texture label panel
		/// </summary>
		DynamicWidth = 0x04,

		/// <summary>
		/// Dynamic height for texture label panel
		/// </summary>
		DynamicHeight = 0x08,

		/// <summary>
		/// Text alignment bits, combinable with the panel alignment bits above.
		/// </summary>
		CenterTextHorizontally = 16,
		CenterTextVertically = 32,
		AllignTextBottom = 64,

		/// <summary>
		/// Whole overlay is centened horizontally
		/// </summary>
		CenterHorizontally = 128
	}
}
