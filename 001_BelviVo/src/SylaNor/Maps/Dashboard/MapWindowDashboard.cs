using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using BelviVo;
using SylaNor.Maps.World;
using Eto.Forms;
using BelviVo.Settings.Controls;
using BelviVo.UI;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelviVo.Settings;
using BelviVo.UI.Icons;
using LanraVia.Localization;
using Newtonsoft.Json.Linq;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.Dashboard
{
#if false // DashElement and DashElementInfos build from their copy in DashPanelContent.cs
	public enum DashElement
	{
		CursorInfo,
		MouseInfo,
		CameraInfo,
		MapScale,
		Tooltip,
		Busy,
		GpsInfo,
		NaviInstruction,
		CompassNaviSyms,
		Toolbar,
		GpsTrip
	}

	public enum DashElementInfos
	{
		Unknown,
		Position,
		Offset,
		Height, 
		Bearing,
		Slope,
		Course,
		Delta,
		Precision, 
		Speed,
		SpeedBar, 
		Mode,
		ElevationInDeviceCrs,
        InstructionLong,
        InstructionShort,
        Trip
    }
#endif

    public class MapWindowDashboard : IRenderObject
	{
		public static Control CreateMapSettingsControl(MapWindowDashboard d) {

			// Any setting change triggers the render loop with DashSettingsChanged, so the view
			// redraws with the new values.
			Action<Object, Object> action = (s, v) => {
				BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.DashSettingsChanged);
			};

			GroupBox box = new GroupBox();
			box.Text = AppResources.Dashboard + ": " + AppResources.MapPageTitle;

			// Only panels present in the default map dashboard are bound here. Each Show* property
			// needs its panel to exist.
			box.Content = (Control)StandardLayouts.StdLayoutVLRStd(new object [] {
					StandardLayouts.StdLayoutV(new object [] {
						new BoolSettingControl(AppResources.CursorInfo, d, "ShowCursor") { ValueChangedAction = action },
						new FlagsSettingControl<DashElementInfos>("", d.CursorInfos, "ElementInfos", "AvailableInfos") { ValueChangedAction = action },
					}),
					new BoolSettingControl(AppResources.MouseInfo, d, "ShowMouse") { ValueChangedAction = action },
					new BoolSettingControl(AppResources.ViewInfo, d, "ShowCamera") { ValueChangedAction = action },
					new BoolSettingControl(AppResources.ScaleInfo, d, "ShowScale") { ValueChangedAction = action },
					new BoolSettingControl(AppResources.Tooltips, d, "ShowTooltip") { ValueChangedAction = action },

					new NumericStepperSettingControl(AppResources.FontSize, d, "FontSize", FONT_MIN_SIZE, FONT_MAX_SIZE, 0, 1, 0, ALPHA_DEFAULT) { ValueChangedAction = action },
					new SliderSettingControl(AppResources.TextTransparency, d, "Alpha", 0, 255, true, 0, ALPHA_DEFAULT) { ValueChangedAction = action },
				});

			return box;
		}

		public static Control CreateNaviSettingsControl(MapWindowDashboard d) {

			Action<Object, Object> action = (s, v) => {
				BelviVo.QvxApp.MapsManager.NotifyUpdate(eRenderLoopFlags.DashSettingsChanged);
			};

			BoolSettingControl bscGps = new BoolSettingControl(AppResources.GpsInfo, d, "ShowGpsCurrent") { ValueChangedAction = action };
			FlagsSettingControl<DashElementInfos> fscGpsInfos = new FlagsSettingControl<DashElementInfos>("", d.NaviCurrentInfos, "ElementInfos", "AvailableInfos") { ValueChangedAction = action };
			BoolSettingControl bscNavi = new BoolSettingControl(AppResources.NaviInstructions, d, "ShowNaviInstructions") { ValueChangedAction = action };
			FlagsSettingControl<DashElementInfos> fscNaviInstructionInfos = new FlagsSettingControl<DashElementInfos>("", d.NaviInstructionInfos, "ElementInfos", "AvailableInfos") { ValueChangedAction = action };
			BoolSettingControl bscCompass = new BoolSettingControl(AppResources.CompassNaviSyms, d, "ShowCompass") { ValueChangedAction = action };
			BoolSettingControl bscNaviToolbar = new BoolSettingControl(AppResources.TouchscreenToolbar, d, "ShowNaviToolbar") { ValueChangedAction = action };
			BoolSettingControl bscGpsTrip = new BoolSettingControl(AppResources.TripInfo, d, "ShowGpsTripPanel") { ValueChangedAction = action };

			GroupBox box = new GroupBox();
			box.Text = AppResources.Dashboard + ": " + AppResources.GpsNavi;

			// These bindings need the navi panels, including GpsTripPanel, to be present in the
			// dashboard passed in.
			box.Content = (Control)StandardLayouts.StdLayoutVLRStd(new object[] {
					StandardLayouts.StdLayoutV(new object[] {
						bscGps,
						fscGpsInfos
					}),
					StandardLayouts.StdLayoutV(new object[] {
						bscNavi,
						fscNaviInstructionInfos
					}),
					new NumericStepperSettingControl(AppResources.FontSize, d, "FontSize", FONT_MIN_SIZE, FONT_MAX_SIZE, 0, 1, 0, ALPHA_DEFAULT) { ValueChangedAction = action },
					bscCompass,
					new NumericStepperSettingControl(AppResources.ParameterSymbolSize, d, "IconSize", 20, 400, 0, 5, 0, ALPHA_DEFAULT) { ValueChangedAction = action },
					bscNaviToolbar,
					bscGpsTrip,
					new SliderSettingControl(AppResources.TextTransparency, d, "Alpha", 0, 255, true, 0, ALPHA_DEFAULT) { ValueChangedAction = action },
				});

			return box;
		}

		[JsonIgnore]
		public int FontSize {
			// Getters read the first panel only and need Panels to be non-empty. Setters write the
			// value to every panel.
			get { return Panels [0].FontSize; }
			set {
				Panels.ForEach(p => p.FontSize = value);
			}
		}

		[JsonIgnore]
		public int Alpha {
			get { return Panels [0].Alpha; }
			set {
				Panels.ForEach(p => p.Alpha = value);
			}
		}

		[JsonIgnore]
		public int IconSize {
			get { return Panels [0].IconSize; }
			set {
				Panels.ForEach(p => p.IconSize = value);
			}
		}

		[JsonIgnore]
		public bool ShowCursor {
			get { return !GetPanelFromType(typeof(CursorInfoPanel)).Hidden; }
			set { GetPanelFromType(typeof(CursorInfoPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowMouse {
			get { return !GetPanelFromType(typeof(MouseInfoPanel)).Hidden; }
			set { GetPanelFromType(typeof(MouseInfoPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowCamera {
			get { return !GetPanelFromType(typeof(CameraInfoPanel)).Hidden; }
			set { GetPanelFromType(typeof(CameraInfoPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowScale {
			get { return !GetPanelFromType(typeof(MapScalePanel)).Hidden; }
			set { GetPanelFromType(typeof(MapScalePanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowTooltip {
			get { return !GetPanelFromType(typeof(ToolTipPanel)).Hidden; }
			set { GetPanelFromType(typeof(ToolTipPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowCompass {
			get { return !GetPanelFromType(typeof(CompassPanel)).Hidden; }
			set { GetPanelFromType(typeof(CompassPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowNaviToolbar {
			get { return !GetPanelFromType(typeof(NaviToolbar)).Hidden; }
			set { GetPanelFromType(typeof(NaviToolbar)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowGpsTripPanel {
			get { return !GetPanelFromType(typeof(GpsTripPanel)).Hidden; }
			set { GetPanelFromType(typeof(GpsTripPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		CursorInfoPanel CursorInfos
		{
			get { return GetPanelFromType(typeof(CursorInfoPanel)) as CursorInfoPanel; }
		}
		[JsonIgnore]
		GpsCurrentPanel NaviCurrentInfos
		{
			get { return GetPanelFromType(typeof(GpsCurrentPanel)) as GpsCurrentPanel; }
		}
		[JsonIgnore]
		NaviInstructionsPanel NaviInstructionInfos
		{
			get { return GetPanelFromType(typeof(NaviInstructionsPanel)) as NaviInstructionsPanel; }
		}

		[JsonIgnore]
		public bool ShowGpsCurrent {
			get { return !GetPanelFromType(typeof(GpsCurrentPanel)).Hidden; }
			set { GetPanelFromType(typeof(GpsCurrentPanel)).Hidden = !value; }
		}

		[JsonIgnore]
		public bool ShowNaviInstructions {
			get { return !GetPanelFromType(typeof(NaviInstructionsPanel)).Hidden; }
			set { GetPanelFromType(typeof(NaviInstructionsPanel)).Hidden = !value; }
		}

		/// <summary>
		/// Only an exact runtime type matches, not subclasses. When no panel of that type exists,
		/// the result is null, so the Show* properties below need that panel present in Panels.
		/// </summary>
		private IDashPanel GetPanelFromType(Type type) {
			return Panels.Find(p => p.GetType() == type);
		}

		public List<IDashPanel> Panels  { get; set; }
		public string Name  { get; set; }
        public bool Hidden  { get; set; }
		public bool RenderLast  { get; set; }

		/// <summary>
		/// ALPHA_DEFAULT is the reset value passed to the transparency and size controls, on a
		/// scale from 0 to 255.
		/// </summary>
		static MapWindowDashboard() {
			ALPHA_DEFAULT = 70;
		}

		/// <summary>
		/// When settings hold no dashboard yet, the default is stored in them. A clone is always
		/// returned, so changes to the live dashboard do not alter the stored settings object.
		/// </summary>
		public static MapWindowDashboard GetMapDashboard(MapSettings settings)
		{
			if (settings.MapDashbord == null)
			{
				settings.MapDashbord = _defaultMapDashboard;
			}
			return settings.MapDashbord.Clone();
		}

		public static MapWindowDashboard GetNaviDashboard(MapSettings settings)
		{
			if (settings.NaviDashbord == null)
			{
				settings.NaviDashbord = _defaultNaviDashboard;
			}
			return settings.NaviDashbord.Clone();
		}

		/// <summary>
		/// A new instance is built on every access, so callers never share panels with each other.
		/// </summary>
		internal static MapWindowDashboard _defaultMapDashboard {
			get {
				MapWindowDashboard d = new MapWindowDashboard { Name = "Map dashboard default", Hidden = false };
				d.Panels = new List<IDashPanel>
				{
					new MouseInfoPanel(),
					new CursorInfoPanel(),
					new CameraInfoPanel() { Hidden = true },
					new MapScalePanel(),
					new ToolTipPanel(),
					new BusyPanel(),
				};
				d.FontSize = 12;

				return d;
			}
		}

		internal static MapWindowDashboard _defaultNaviDashboard {
			get {
				// Hidden is taken from the location manager state at the moment the default is
				// created. It is not updated later.
				MapWindowDashboard d = new MapWindowDashboard { Name = "Navi dashboard default", Hidden = QvxApp.MyLocationManager.IsActive };
				d.Panels = new List<IDashPanel>
				{
					new NaviInstructionsPanel(),
					new GpsCurrentPanel(),
					new CompassPanel(),
					new NaviToolbar(),
					new GpsTripPanel() { Hidden = true },
				};
				d.FontSize = 18;
				d.IconSize = 128;

				return d;
			}
		}

		public static MapWindowDashboard Empty {
			get {
				return new MapWindowDashboard { Name = "EmptyDashboard", Hidden = true, Panels = new List<IDashPanel>() };
			}
		}

		public MapWindowDashboard() {
			_lastParameter = new Dictionary<DashElement, Object[]>();
		}

		/// <summary>
		/// Only Name, Hidden and deep-cloned panels are copied. RenderLast, Parent, the viewport
		/// and the last parameters start fresh.
		/// </summary>
		public MapWindowDashboard Clone() {
			return new MapWindowDashboard { Name = Name, Hidden = Hidden, Panels = Panels.Select(p => p.Clone()).ToList() };
		}

		/// <summary>
		/// Panels are paired by index. r needs at least as many panels as this dashboard, in the
		/// same order. Afterwards the stored parameters are re-sent so panels redraw with the new
		/// settings.
		/// </summary>
		public void CopySettingsFrom(MapWindowDashboard r) {
			this.FontSize = r.FontSize;
			this.Alpha = r.Alpha;
			for (int i_ = 0; i_ < Panels.Count; i_++)
			{
				DashTextPanel.CopySettings(r.Panels [i_], this.Panels [i_], false);
			}
			RefreshParameters();
		}

		[JsonIgnore]
		public IMapControlQvx1 Parent  { get; set; }

		[JsonIgnore]
		public OpenTK.Vector3 Size  {
			get { throw new NotImplementedException(); }
			set {
				// The viewport always starts at the origin. Only X and Y become width and height,
				// and Z is ignored.
				_vp = new ScreenVector(0, 0, (int)value.X, (int)value.Y);
				Panels.ForEach(p => p.ViewportSize = _vp);
			}
		}

		public void SetParameter(DashElement element, params Object[] parameter) {
			IDashPanel panel = Panels.Find(p => p.Element == element);
			if (panel == null)
			{
				return;
			}

			// A popup delegate only registers the callback. It is not stored in _lastParameter, so
			// RefreshParameter never replays it.
			if (parameter != null && parameter [0] is DashPopupDelegate)
			{
				panel.PopupFunc = parameter [0] as DashPopupDelegate;
				return;
			}

			// The last arguments are kept per element so RefreshParameter and CopySettingsFrom can
			// push them again after settings change.
			_lastParameter [element] = parameter;
			panel.RefreshData(parameter);
		}

		/// <summary>
		/// The panel receives its last arguments plus a trailing "REFRESH" string, which separates
		/// a settings-driven redraw from fresh data. Elements that never got parameters are
		/// skipped.
		/// </summary>
		public void RefreshParameter(DashElement element) {
			if (_lastParameter.ContainsKey(element) && _lastParameter [element] != null)
			{
				var args = _lastParameter [element].ToList();
				args.Add("REFRESH");
				this.SetParameter(element, args.ToArray());
			}
		}
		public void RefreshParameters() {
			foreach (DashElement element in Enum.GetValues(typeof(DashElement)))
			{
				RefreshParameter(element);
			}
		}

		public void Init() {
			Panels.ForEach(p => p.Init(true));
		}

		/// <summary>
		/// The matching panel is found by Element, not by type. A dashboard without that element
		/// ignores the call.
		/// </summary>
		public void ChainPanel(IDashPanel frompanel) {
			IDashPanel panel = Panels.Find(p => p.Element == frompanel.Element);
			if (panel == null)
			{
				return;
			}

			DashTextPanel.CopySettings(frompanel, panel, true);
		}

		public void Render(List<Tuple<string, object>> shader_params) {
			// A hidden dashboard draws nothing, but panels still keep their parameters.
			if (this.Hidden) {
				return;
			}
			foreach (IDashPanel panel in Panels)
			{
				panel.Render(shader_params);
			}
		}

		/// <summary>
		/// Every panel is tested, even after a hit, so a later panel can still change
		/// popupFuncParams. The result is true if any panel reported a hit.
		/// </summary>
		public bool CanInteract(OpenTK.Vector3 mousePosition, Coordinate mouseCoordinate, ref List<Object> popupFuncParams) {
			if (this.Hidden) {
				return false;
			}
			int x = (int)mousePosition.X;
			int y = (int)mousePosition.Y;
			bool ok = false;
			foreach (IDashPanel panel in Panels)
			{
				if (panel.CanInteract(x, y, ref popupFuncParams))
				{
					ok = true;
				}
			}

			return ok;
		}

		public void Dispose() {
			foreach (IDashPanel panel in Panels)
			{
				panel.Dispose();
			}
		}

		public void Place(IRenderObject from, ScreenVector actualViewport, bool animationNow) {
		}

		public void OnRenderLoop(eRenderLoopFlags flag) {
			throw new NotImplementedException();
		}

		public void Update(Object sender, WhatsChanging whatsChanging) {
			throw new NotImplementedException();
		}

		[JsonIgnore]
		public bool Selected {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		[JsonIgnore]
		public bool IsChanging {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}
		[JsonIgnore]
		public bool IsMouseOver {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}
		[JsonIgnore]
		public Vector3 Location {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}
		[JsonIgnore]
		public Vector4 Rotation {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}
		[JsonIgnore]
		public String Key {
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		const int FONT_MIN_SIZE = 4;
		const int FONT_MAX_SIZE = 44;
		static int ALPHA_DEFAULT;
		private ScreenVector _vp;
		private Dictionary<DashElement, Object[]> _lastParameter; 
	}

	public class GpsTripPanel : DashTextPanel
	{
		public GpsTripPanel() {
			Element = DashElement.GpsTrip;
			AvailableInfos = new List<DashElementInfos> { DashElementInfos.Trip };
			textc = String.Empty;
			texts = String.Empty;

			SetText("track mark");
			_foreColor = Colors.White;
			_backColor = Colors.Black;

			// These values are the initial layout. TopOffset places the panel below other
			// top-aligned panels.
			FontSize = 20;
			Allign = PanelAllign.Top | PanelAllign.DynamicWidth | PanelAllign.DynamicHeight;
			ElementInfos = DashElementInfos.Trip;

			X = 0;
			Y = 300;
			Width = 300;
			Height = 45;
			TopOffset = 300;
		}

		public override DashElement Element { get; }
		public override List<DashElementInfos> AvailableInfos { get; }

		public async override Task RefreshData(params Object[] parameter) {
			// Only a TrackEx whose Mark is a Track updates the text. Any other argument leaves the
			// previous text unchanged.
			Track tr = (parameter [0] as TrackEx)?.Mark as Track;
			if (tr != null) {
                // Elapsed time is measured against UtcNow, so tr.Datetime is treated as UTC. For
                // example, a track started 90 seconds ago shows its length followed by a 90-second
                // duration.
                double d = (DateTime.UtcNow - tr.Datetime).TotalSeconds;
				string text = tr.LengthMeters.ToStringDist() + " • " + d.ToStringDuration(true);
				SetText(text);
			}
		}

		private string textc;
		private string texts;
	}

	public class NaviToolbar : DashTextPanel
	{
		public override DashElement Element { get; }
		public override List<DashElementInfos> AvailableInfos { get; }

		public override bool CanInteract(int x, int y, ref List<Object> popupFuncParams) {
			PopupFuncParams = null;
			if (base.CanInteract(x, y, ref popupFuncParams))
			{
				// find command with relative y
				int command_index = (Height - (y - Y)) / (_size + _pad * 2);
				command_index.Clip(0, _command.Length - 1);

				// PopupFuncParams is reset to null at the top, so a miss leaves no command from an
				// earlier hit.
				PopupFuncParams = _command [command_index];

				return true;
			}

			return false;
		}

		internal override void Init() {
			_foreColor = Colors.White;
			_backColor = Colors.Black;

			X = 0;
			Y = 0;
			TopOffset = 210;

			Allign = PanelAllign.Top | PanelAllign.Right;

			int scale = 40;

			kG.RasterImage info = new kG.RasterImage(IconFactory.LoadSvg(IconFactory.Dash_Toolbar_Info, scale, 1));
			kG.RasterImage course = new kG.RasterImage(IconFactory.LoadSvg(IconFactory.Dash_Toolbar_Gear, scale, 1));
			kG.RasterImage zoomin = new kG.RasterImage(IconFactory.LoadSvg(IconFactory.Dash_Toolbar_ZoomIn, scale, 1));
			kG.RasterImage zoomout = new kG.RasterImage(IconFactory.LoadSvg(IconFactory.Dash_Toolbar_ZoomOut, scale, 1));
			kG.RasterImage stop = new kG.RasterImage(IconFactory.LoadSvg(IconFactory.Dash_Toolbar_Stop, scale, 1));

			// Padding and icon size scale with screen DPI, so the values set in the constructor
			// only apply until Init runs. At a DPI factor of 1.5, _pad is 15 and _size is 60.
			_pad = (int)(10 * EtoHelper.ScreenDpiFactor);
			_size = (int)(scale * EtoHelper.ScreenDpiFactor);

			// The strip holds five slots, each _size + 2 * _pad square, stacked in the same order
			// as _command below. Adding an icon means updating the slot count here and the
			// _command array together.
			kG.RasterImage each = new kG.RasterImage(_size + _pad * 2, 5 * _size + 5 * _pad * 2);
			int i = -1;
			each.DrawOverlayAt(info, _pad, ++i * (_size + _pad * 2) + _pad);
			each.DrawOverlayAt(course, _pad, ++i * (_size + _pad * 2) + _pad);
			each.DrawOverlayAt(zoomin, _pad, ++i * (_size + _pad * 2) + _pad);
			each.DrawOverlayAt(zoomout, _pad, ++i * (_size + _pad * 2) + _pad);
			each.DrawOverlayAt(stop, _pad, ++i * (_size + _pad * 2) + _pad);
			Width = each.Width;
			Height = each.Height;

			// The order must match the drawing order above, because CanInteract maps a slot index
			// straight to this array.
			_command = new String [] { "show_info", "show_last", "zoom_in", "zoom_out", "stop" };

			SetText("symbols");
			SetIcon(each);
		}

		public NaviToolbar() {
			_size = 40;
			_pad = 3;
			Element = DashElement.Toolbar;
			AvailableInfos = new List<DashElementInfos>();
		}

		int _size, _pad;
		String [] _command; 
	}
}
