using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;
using LanraVia.Geo;
using LanraVia.Maps;
using BelviVo;
using SylaNor.Maps.Dashboard;
using SylaNor.Maps.Export;
using SylaNor.Maps.OTK;
using SylaNor.Maps.Source;
using SylaNor.Maps.World.Draw;
using SylaNor.Maps.World.Shape;
using MapLayer = kG.IMapRenderer;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World
{
	/// <summary>
	/// The map control of a map window: holds the layers and the camera over the world shape, and
	/// runs the render loop on a thread of its own that draws into the native control's GL
	/// context. Requests reach the loop as eRenderLoopFlags; mouse and key events are handled on
	/// the caller's thread and end in a request.
	/// </summary>
	public class WorldGlobeOGL : IMapControlQvx1
	{
		private const int MouseRadiusPixel = 10;
		private const int KeyMovePixel = 50;

		private static int _lastUniqueId;

		private readonly INativeMapControl _native;
		private readonly IWorldShape _worldShape = new Simple();
		private CameraPosition _camera;
		private Worldmodes _worldmode;
		private int _level;
		private bool _active;

		private readonly ObjectsUnderMouse _objectsUnderMouse;
		private readonly MapWindowDashboard _dashboard;
		private readonly WaypointsLayerWorld _waypointsLayer;
		private readonly MapmarksRendererWorld _internalMarks;
		private readonly WaypointEx _cursorMark;
		private readonly WaypointEx _locationMark;
		private Coordinate _geoCursor = Coordinate.Empty;
		private Coordinate _geoMouse;
		private Coordinate _myLocation;
		private string _cursorName;

		private readonly AutoResetEvent _renderTrigger = new AutoResetEvent(false);
		private int _requestedFlags;
		private eRenderLoopFlags _suspendedFlags;
		private bool _suspended;
		private volatile bool _disposed;
		private readonly ConcurrentQueue<IDisposable> _disposables = new ConcurrentQueue<IDisposable>();
		private readonly FpsCounter _fps = new FpsCounter();

		// Render thread only: the textured tiles in view and those left from the previous view,
		// which stay drawn under the new ones until the layers have prepared them.
		private readonly Dictionary<string, GlobeTile> _tiles = new Dictionary<string, GlobeTile>();
		private readonly List<GlobeTile> _retiredTiles = new List<GlobeTile>();

		public WorldGlobeOGL(INativeMapControl native)
		{
			_native = native;
			UniqueId = Interlocked.Increment(ref _lastUniqueId);
			ReportProgress = OnReportProgress;
			Layer = new Layers();
			_camera = new CameraPosition { Center = new Coordinate(0, 0), AltWorld = 180f, Zoom = 0f, ViewDirection = 0f };

			_objectsUnderMouse = new ObjectsUnderMouse(this);
			_objectsUnderMouse.OnFoundObjects += found => RenderLoopController(eRenderLoopFlags.Render);

			_cursorMark = StandardMaps.CursorMarkInMap;
			_cursorMark.Hidden = true;
			_locationMark = StandardMaps.LocationMarkInMap;
			_locationMark.Hidden = true;
			var highlightMark = StandardMaps.HighlightMarkInMap;
			_internalMarks = new MapmarksRendererWorld(this, "internal");
			_internalMarks.AddMark(_cursorMark, true);
			_internalMarks.AddMark(_locationMark, true);
			_internalMarks.AddMark(highlightMark, true);

			DrawInMap = new DrawManager(_objectsUnderMouse, highlightMark, this);
			DrawInMap.WorldShape = _worldShape;

			_dashboard = MapWindowDashboard.GetMapDashboard(QvxApp.Settings.Maps);
			_dashboard.Parent = this;
			_dashboard.SetParameter(DashElement.Tooltip, _objectsUnderMouse, this);

			_waypointsLayer = new WaypointsLayerWorld("waypoints");
			_waypointsLayer.Init(null, this, ReportProgress);
			Layer.AddLayer(_waypointsLayer);

			TilePreparerLoop = new kG.n7C(this);

			_requestedFlags = (int)(eRenderLoopFlags.Resize | eRenderLoopFlags.CamChanged);
			new Thread(RenderLoop) { IsBackground = true, Name = "Map render " + UniqueId }.Start();
		}

		/// <summary>
		/// The loop that runs the layers' pending tile jobs.
		/// </summary>
		public kG.n7C TilePreparerLoop { get; private set; }

		public int UniqueId { get; private set; }

		public Layers Layer { get; private set; }

		public int Level => _level;

		public ReportProgressDelegate ReportProgress { get; private set; }

		public DrawManager DrawInMap { get; private set; }

		public IWorldShape WorldShape => _worldShape;

		public event MapControlContentChangedDelegate OnContentChanged;

		#region Layers and marks

		public void AddLayers(params MapLayer[] layers)
		{
			foreach (var layer in layers)
			{
				// A base map takes the place of the one shown before.
				if (layer.IsBaseLayer() && Layer.Basemap != null)
					RemoveLayers(Layer.Basemap);
				Layer.AddLayer(layer);
			}
			// Tiles are placed by the base map: one of another map keeps no mesh of the one before.
			RenderLoopController(eRenderLoopFlags.UpdateVisibleTiles | eRenderLoopFlags.LayerDirty | eRenderLoopFlags.MeshDirty);
			OnContentChanged?.Invoke();
		}

		/// <summary>
		/// The layers' tile jobs stop at once; the layers themselves are disposed by the render
		/// loop, in the GL context their render objects belong to.
		/// </summary>
		public void RemoveLayers(params MapLayer[] oldlayers)
		{
			foreach (var layer in oldlayers)
			{
				if (Layer.Remove(layer))
				{
					layer.TilePreparer?.Dispose();
					AddDisposable(layer);
				}
			}
			RenderLoopController(eRenderLoopFlags.UpdateVisibleTiles | eRenderLoopFlags.LayerDirty);
			OnContentChanged?.Invoke();
		}

		public void UpdateLayers(WhatsChanging topic, Selection selection)
		{
			foreach (var mark in selection)
			{
				Layer.FindLayer(mark)?.MarkChanged(mark, topic);
			}
			RenderLoopController(eRenderLoopFlags.Render);
			OnContentChanged?.Invoke();
		}

		/// <summary>
		/// The layer picked in the project manager is shown highlighted, all others plain.
		/// </summary>
		public void OnSelectedLayerChanging(MapLayer selectedLayer)
		{
			foreach (var layer in Layer)
			{
				bool selected = layer == selectedLayer;
				if (layer.RenderObjectScreen != null)
				{
					layer.RenderObjectScreen.IsMouseOver = selected;
				}
				RenderObjectTools.SetListMouseOver(layer.RenderObjectsWorld, selected);
			}
			RenderLoopController(eRenderLoopFlags.Render);
		}

		/// <summary>
		/// Point marks go to the waypoints layer; a drawing gets a layer of its own, the one that
		/// DrawingLayerFactory chooses (the grid and the other "more" layers by their flags), in
		/// place of the layer that showed it before.
		/// </summary>
		public void AddPois(params IMarkEx[] pois)
		{
			var marks = new List<IMarkEx>();
			foreach (var poi in pois)
			{
				var layer = DrawingLayerFactory.CreateLayer(poi);
				if (layer == null)
				{
					marks.Add(poi);
					continue;
				}
				var shown = Layer.FindLayer(poi);
				if (shown != null)
					RemoveLayers(shown);
				layer.Init(poi, this, ReportProgress);
				AddLayers(layer);
			}
			_waypointsLayer.MapmarksRenderer.AddMarks(marks.ToArray());
			RenderLoopController(eRenderLoopFlags.Render);
			OnContentChanged?.Invoke();
		}

		/// <summary>
		/// A drawing's layer goes with it.
		/// </summary>
		public void RemovePois(params IMarkEx[] pois)
		{
			RemoveLayers(pois.OfType<DrawingEx>().Select(d => Layer.FindLayer(d)).Where(l => l != null).Distinct().ToArray());
			_waypointsLayer.MapmarksRenderer.RemoveMarks(pois);
			RenderLoopController(eRenderLoopFlags.Render);
			OnContentChanged?.Invoke();
		}

		public void AddMaps(params IMarkEx[] maps)
		{
			var layers = new List<MapLayer>();
			foreach (var map in maps.OfType<MapEx>())
			{
				var layer = MapSourceFactory.CreateMapControl(map, this);
				if (layer != null)
				{
					layer.Visible = !map.Hidden;
					layer.DrawOrder = map.Mark.Layer;
					layers.Add(layer);
				}
			}
			AddLayers(layers.ToArray());
		}

		public void RemoveMaps(params IMarkEx[] maps)
		{
			RemoveLayers(maps.Select(m => Layer.FindLayer(m)).Where(l => l != null).Distinct().ToArray());
		}

		/// <summary>
		/// The marks the layers show and the free waypoints, whose data type is one of the flags
		/// in type; the view's own marks (empty world, cursor) are left out.
		/// </summary>
		public List<IMarkEx> GetLoadedMarks(EnumsConsts.eDatatypes type)
		{
			var marks = Layer.Where(l => l != _waypointsLayer && l.MarkEx != null).Select(l => l.MarkEx).ToList();
			marks.AddRange(_waypointsLayer.MapmarksRenderer.GetUserMarks());
			return marks.Where(m => (m.Datatype & type) != 0 && !m.IsInternal()).ToList();
		}

		public void AddDisposable(IDisposable ball)
		{
			_disposables.Enqueue(ball);
		}

		#endregion

		#region Camera

		public Worldmodes Worldmode
		{
			get { return _worldmode; }
			set
			{
				if (_worldmode == value)
					return;
				_worldmode = value;
				RenderLoopController(eRenderLoopFlags.CaliOrShapeChanged);
			}
		}

		public bool Active
		{
			get { return _active; }
			set
			{
				_active = value;
				// The navigation dashboard shows in the active map and reads its view from it.
				if (_active && QvxApp.MyLocationManager != null)
				{
					QvxApp.MyLocationManager.Dashboard.Parent = this;
				}
				RenderLoopController(eRenderLoopFlags.Resize);
			}
		}

		/// <summary>
		/// The tile level of the view. Set, it takes the toolbar's zoom commands: 1001/999 one step
		/// in/out, 1003/997 two steps, 995 the area the user drags open, 1 the tiles' own pixel
		/// size, 0 the base map, -1 the loaded marks; any other value is a tile level.
		/// </summary>
		public float Zoom
		{
			get { return _camera.Zoom; }
			set
			{
				switch ((int)value)
				{
					case 1001: ZoomBy(0.5f); break;
					case 999: ZoomBy(2f); break;
					case 1003: ZoomBy(0.25f); break;
					case 997: ZoomBy(4f); break;
					case 995: DrawInMap.SelectArea(SetMapView); break;
					case 1: AltWorld = (float)(DegreePerPixelAtLevel(_level) * MinViewportSide); break;
					case 0:
						if (Layer.Basemap != null)
							SetMapView(Layer.Basemap.Boundingbox);
						break;
					case -1:
						var area = new Selection(GetLoadedMarks(EnumsConsts.eDatatypes.AllMarks)).BoundingBox;
						if (LocationArea.IsValid(area))
							SetMapView(area);
						break;
					default: AltWorld = (float)(DegreePerPixelAtLevel((int)value) * MinViewportSide); break;
				}
			}
		}

		public float AltWorld
		{
			get { return _camera.AltWorld; }
			set { SetCamera(_worldShape.Set(CameraProperty.AltWorld, _camera, value)); }
		}

		public Coordinate Center
		{
			get { return _camera.Center; }
			set
			{
				if (Coordinate.IsCoordinateOk(value))
					SetCamera(_worldShape.Set(CameraProperty.Center, _camera, value));
			}
		}

		public float ViewDirection
		{
			get { return _camera.ViewDirection; }
			set
			{
				var camera = _camera.Clone();
				camera.ViewDirection = value;
				SetCamera(camera);
			}
		}

		public LocationArea CurrentMapDetail
		{
			get
			{
				var vp = ViewportSize;
				var corners = new[] { ScreenToWorld(0, 0), ScreenToWorld((int)vp.X, 0), ScreenToWorld(0, (int)vp.Y), ScreenToWorld((int)vp.X, (int)vp.Y) }
					.Select(w => _worldShape.WorldToGeo(w)).ToList();
				return new LocationArea(corners.Max(c => c.Latitude), corners.Min(c => c.Longitude), corners.Min(c => c.Latitude), corners.Max(c => c.Longitude));
			}
			set { SetMapView(value); }
		}

		public void SetMapView(LocationArea la)
		{
			// A point's area (one waypoint) has no size to show: the view centres on it at its level.
			if (LocationArea.IsValid(la))
				SetCamera(la.Width == 0 && la.Height == 0 ? _worldShape.Set(CameraProperty.Center, _camera, la.Center) : _worldShape.Set(CameraProperty.ShowArea, _camera, la));
		}

		public double ResolutionDegreePerPixel => _camera.AltWorld / MinViewportSide;

		/// <summary>
		/// Across the view at its centre: a degree of longitude shrinks with the cosine of the
		/// latitude.
		/// </summary>
		public double ResolutionMeterPerPixel => ResolutionDegreePerPixel * 111320.0 * Math.Cos(_camera.Center.Latitude * Math.PI / 180.0);

		public Vector2 ViewportSize
		{
			get
			{
				var size = _native.ViewportSize;
				return new Vector2(size.Width, size.Height);
			}
		}

		/// <summary>
		/// Window pixels (origin bottom left) of a world position.
		/// </summary>
		public Vector2 WorldToScreen(Vector3 world)
		{
			var vp = ViewportSize;
			var clip = Vector4.Transform(new Vector4(world, 1f), ModelViewProjection(_camera, out _, out _));
			return new Vector2((clip.X / clip.W + 1f) / 2f * vp.X, (clip.Y / clip.W + 1f) / 2f * vp.Y);
		}

		public Vector3 ScreenToWorld(int x, int y)
		{
			var vp = ViewportSize;
			var ndc = new Vector4(2f * x / Math.Max(1f, vp.X) - 1f, 2f * y / Math.Max(1f, vp.Y) - 1f, 0f, 1f);
			var world = Vector4.Transform(ndc, Matrix4.Invert(ModelViewProjection(_camera, out _, out _)));
			return new Vector3(world.X / world.W, world.Y / world.W, world.Z / world.W);
		}

		private float MinViewportSide
		{
			get
			{
				var vp = ViewportSize;
				return Math.Max(1f, Math.Min(vp.X, vp.Y));
			}
		}

		private void ZoomBy(float factor)
		{
			if (QvxApp.Settings.Maps.ZoomCentersCursor && Coordinate.IsCoordinateOk(_geoCursor))
				Center = _geoCursor;
			SetCamera(_worldShape.Set(CameraProperty.Closer, _camera, factor));
		}

		/// <summary>
		/// Zooms by factor so that the world point under the given pixel stays there.
		/// </summary>
		private void ZoomAt(int x, int y, float factor)
		{
			var before = ScreenToWorld(x, y);
			var camera = _worldShape.Set(CameraProperty.Closer, _camera, factor);
			_camera = camera;
			var after = ScreenToWorld(x, y);
			SetCamera(_worldShape.Set(CameraProperty.DragMove, camera, before, after));
		}

		private void SetCamera(CameraPosition camera)
		{
			_camera = camera;
			UpdateLevelAndScale();
			RenderLoopController(eRenderLoopFlags.CamChanged);
		}

		private void UpdateLevelAndScale()
		{
			_level = CalculateLevel();
			_camera.Zoom = _level;
			_dashboard.SetParameter(DashElement.Scale, 0);
			_dashboard.SetParameter(DashElement.Scale, 1, ResolutionMeterPerPixel, (Layer.Basemap?.MarkEx?.Mark as MapItem)?.Scale ?? 0);
		}

		/// <summary>
		/// The level whose tiles of the base map come out at their own pixel size on the screen,
		/// moved by the user's level offset and kept within the base map's levels that hold tiles
		/// (its MaxLevel is one above the last); past that the last level's tiles are drawn larger.
		/// </summary>
		private int CalculateLevel()
		{
			var basemap = Layer.Basemap;
			var root = Degrees(basemap, basemap?.GetTileAreas()?.FirstOrDefault());
			if (root == null || QvxApp.Settings.Maps.TestDebug.NoLevelChange)
				return _level;
			double level = root.Level + Math.Log(root.Width / (TilePixelWidth(basemap) * ResolutionDegreePerPixel), 2) + QvxApp.Settings.Maps.LevelOffset;
			return Math.Max(basemap.MinLevel, Math.Min(basemap.MaxLevel - 1, (int)Math.Round(level)));
		}

		private double DegreePerPixelAtLevel(int level)
		{
			var basemap = Layer.Basemap;
			var root = Degrees(basemap, basemap?.GetTileAreas()?.FirstOrDefault());
			if (root == null)
				return ResolutionDegreePerPixel;
			return root.Width / Math.Pow(2, level - root.Level) / TilePixelWidth(basemap);
		}

		/// <summary>
		/// A tile area of the base map in degrees: tiles in map pixels (tile and raster maps) are
		/// projected by the map itself.
		/// </summary>
		private static LocationArea Degrees(MapLayer basemap, LocationArea area)
		{
			if (area?.Unit != Units.eUnits.PixelMercator)
				return area;
			var northwest = basemap.ProjectCoordinate(area.Northwest);
			var southeast = basemap.ProjectCoordinate(area.Southeast);
			return new LocationArea(northwest.Latitude, northwest.Longitude, southeast.Latitude, southeast.Longitude) { Level = area.Level };
		}

		private static double TilePixelWidth(MapLayer basemap)
		{
			return basemap.OriginalTilePixelSize.Width > 0 ? basemap.OriginalTilePixelSize.Width : 256;
		}

		/// <summary>
		/// Orthographic view straight down on the world, the heading turned to the top.
		/// </summary>
		private Matrix4 ModelViewProjection(CameraPosition camera, out Matrix4 view, out Matrix4 projection)
		{
			var vp = ViewportSize;
			float width = Math.Max(1f, vp.X);
			float height = Math.Max(1f, vp.Y);
			float degreePerPixel = camera.AltWorld / Math.Max(1f, Math.Min(width, height));
			var center = _worldShape.GeoToWorld(camera.Center) - _worldShape.Offset;
			view = _worldShape.UpdateModelMatrix(ViewportRect) * Matrix4.CreateTranslation(-center) * Matrix4.CreateRotationZ(MathHelper.DegreesToRadians(camera.ViewDirection));
			projection = Matrix4.CreateOrthographicOffCenter(-width / 2f * degreePerPixel, width / 2f * degreePerPixel, -height / 2f * degreePerPixel, height / 2f * degreePerPixel, -1f, 1f);
			return view * projection;
		}

		private ScreenVector ViewportRect
		{
			get
			{
				var vp = ViewportSize;
				return new ScreenVector(0, 0, (int)vp.X, (int)vp.Y);
			}
		}

		#endregion

		#region Positions

		public Coordinate GeoCursor
		{
			get { return _geoCursor; }
			set
			{
				_geoCursor = value;
				_cursorMark.Hidden = !Coordinate.IsCoordinateOk(value);
				if (!_cursorMark.Hidden)
					(_cursorMark.Mark as IMarkPoint).Coordinate = value;
				_dashboard.SetParameter(DashElement.Cursor, value, null, _level, _cursorMark.Mark, _myLocation);
				if (!_cursorMark.Hidden)
					MapCursor.InvokeOnCursorChanged(value, ResolutionDegreePerPixel * MouseRadiusPixel);
				RenderLoopController(eRenderLoopFlags.Render);
			}
		}

		public Coordinate GeoMouse
		{
			get { return _geoMouse; }
			set
			{
				_geoMouse = value;
				_dashboard.SetParameter(DashElement.Mouse, _geoCursor, value);
			}
		}

		public Coordinate MyLocation
		{
			set
			{
				_myLocation = value;
				_locationMark.Hidden = !Coordinate.IsCoordinateOk(value);
				if (!_locationMark.Hidden)
					(_locationMark.Mark as IMarkPoint).Coordinate = value;
				RenderLoopController(eRenderLoopFlags.Render);
			}
		}

		#endregion

		#region Render loop requests, mouse and keys

		public void RenderLoopController(eRenderLoopFlags flags)
		{
			int current, updated;
			do
			{
				current = _requestedFlags;
				updated = current | (int)flags;
			}
			while (Interlocked.CompareExchange(ref _requestedFlags, updated, current) != current);
			_renderTrigger.Set();
		}

		public void RenderLoopController(eRenderLoopFlags flags, CurrentMouseKeysStatus mouse)
		{
			if (flags.HasFlag(eRenderLoopFlags.MouseEvent))
				_ = ProcessMouseAsync(mouse);
			if (flags.HasFlag(eRenderLoopFlags.KeyEvent))
				_ = ProcessKeysAsync(mouse);
			RenderLoopController(flags & ~(eRenderLoopFlags.MouseEvent | eRenderLoopFlags.KeyEvent));
		}

		private async Task ProcessMouseAsync(CurrentMouseKeysStatus mouse)
		{
			try
			{
				var geo = _worldShape.WorldToGeo(ScreenToWorld(mouse.x, mouse.y));
				// The height under the mouse, from the first elevation model shown that has one there.
				foreach (var dem in Layer.Dems ?? new List<LanraVia.Dems.IDemReader>())
				{
					geo.Altitude = LanraVia.Dems.DemTools.GetSingleAlt(geo.Latitude, geo.Longitude, dem, out bool valid);
					if (valid)
						break;
				}
				GeoMouse = geo;
				// The native view reports a click by its release only; the drawing tools get the
				// press before it, as DrawManager simulates a click, and then the Drag on which the
				// Move tool picks a point up and drops it.
				bool handled = false;
				if (mouse.state == eMouseStatus.LeftButtonUp)
				{
					handled = await DrawInMap.ProcessMouse(new CurrentMouseKeysStatus { state = eMouseStatus.LeftButtonDown, x = mouse.x, y = mouse.y, button1 = true }, geo);
					handled |= await DrawInMap.ProcessMouse(new CurrentMouseKeysStatus { state = eMouseStatus.Drag, x = mouse.x, y = mouse.y, button1 = true }, geo);
				}
				handled |= await DrawInMap.ProcessMouse(mouse, geo);
				UpdateCursorName();

				switch (mouse.state)
				{
					case eMouseStatus.Move:
						_objectsUnderMouse.Check(geo, MouseRadiusPixel, ScreenObjects(), mouse.x, mouse.y);
						_dashboard.SetParameter(DashElement.Tooltip, mouse, _cursorMark);
						break;
					case eMouseStatus.Dragged:
						if (!handled && !_objectsUnderMouse.IsPanel)
						{
							if (mouse.button2)
								SetCamera(_worldShape.Set(CameraProperty.DragRotate, _camera, mouse.Dx * 0.5f));
							else
								SetCamera(_worldShape.Set(CameraProperty.DragMove, _camera, ScreenToWorld(mouse.prevx, mouse.prevy), ScreenToWorld(mouse.x, mouse.y)));
							mouse.PutPrev();
						}
						break;
					case eMouseStatus.Wheel:
					case eMouseStatus.Pinch2:
						if (mouse.wheelclicks != 0)
						{
							double clicks = QvxApp.Settings.Maps.ReverseMouseWheelZoom ? -mouse.wheelclicks : mouse.wheelclicks;
							ZoomAt(mouse.x, mouse.y, (float)Math.Pow(2, -clicks));
						}
						break;
					case eMouseStatus.DragGesture2:
						if (mouse.deltax != 0 || mouse.deltay != 0)
							SetCamera(_worldShape.Set(CameraProperty.DragMove, _camera, ScreenToWorld(mouse.x, mouse.y), ScreenToWorld(mouse.x + mouse.deltax, mouse.y - mouse.deltay)));
						break;
					case eMouseStatus.LeftButtonUp:
						if (!handled)
						{
							var panel = _objectsUnderMouse._found?.OfType<PanelEx>().FirstOrDefault();
							if (panel != null)
							{
								var dash = panel.GetDashboard();
								dash.PopupFunc?.Invoke(dash.PopupFuncParams);
							}
							else
							{
								GeoCursor = geo;
							}
						}
						break;
					case eMouseStatus.RightButtonUp:
						// A right click (or control-click) on a movable point offers to move it.
						if (!handled && DrawInMap.CanChangeRouting(new Selection(_objectsUnderMouse._found), geo, out var move))
							Eto.Forms.Application.Instance.AsyncInvoke(() => new BelviVo.UI.ContextMenuEx { Items = { move } }.Show());
						break;
				}
				RenderLoopController(eRenderLoopFlags.Render);
			}
			catch (Exception e)
			{
				QvxApp.Diagnose.AddEvent("Map mouse", EventType.Error, e.Message, false);
			}
		}

		/// <summary>
		/// Keys go to the drawing tools first (Escape, their shortcuts); +/- zoom and the arrow
		/// keys move the view.
		/// </summary>
		private async Task ProcessKeysAsync(CurrentMouseKeysStatus keys)
		{
			try
			{
				if (!keys.keypressed)
					return;
				if (await DrawInMap.ProcessMouse(keys, _geoMouse ?? _camera.Center) || DrawInMap.ProcessKeys(keys))
				{
					UpdateCursorName();
					return;
				}
				float move = (float)(ResolutionDegreePerPixel * KeyMovePixel);
				if (keys.Key(107))
					ZoomBy(0.5f);
				else if (keys.Key(109))
					ZoomBy(2f);
				else if (keys.Key(38))
					SetCamera(_worldShape.Set(CameraProperty.MoveNorth, _camera, move));
				else if (keys.Key(40))
					SetCamera(_worldShape.Set(CameraProperty.MoveSouth, _camera, move));
				else if (keys.Key(37))
					SetCamera(_worldShape.Set(CameraProperty.MoveWest, _camera, move));
				else if (keys.Key(39))
					SetCamera(_worldShape.Set(CameraProperty.MoveEast, _camera, move));
			}
			catch (Exception e)
			{
				QvxApp.Diagnose.AddEvent("Map keys", EventType.Error, e.Message, false);
			}
		}

		private void UpdateCursorName()
		{
			DrawInMap.CursorChanged();
			if (_cursorName != DrawInMap.CursorName)
			{
				_cursorName = DrawInMap.CursorName;
				_native.SetCursor(_cursorName);
			}
		}

		/// <summary>
		/// The objects drawn in window pixels, which the mouse can hit before any layer.
		/// </summary>
		private List<IRenderObject> ScreenObjects()
		{
			var list = new List<IRenderObject>();
			foreach (var layer in Layer)
			{
				if (layer.RenderObjectScreen != null)
					list.Add(layer.RenderObjectScreen);
			}
			list.Add(_dashboard);
			var navi = NaviDashboard;
			if (navi != null)
				list.Add(navi);
			return list;
		}

		/// <summary>
		/// The navigation dashboard, while this map is the one it belongs to.
		/// </summary>
		private MapWindowDashboard NaviDashboard
		{
			get
			{
				var navi = _active ? QvxApp.MyLocationManager?.Dashboard : null;
				return navi?.Parent == this ? navi : null;
			}
		}

		private bool OnReportProgress(string message, eReportStatus status, int percent)
		{
			_dashboard.SetParameter(DashElement.Busy, this, message, status);
			RenderLoopController(eRenderLoopFlags.Render);
			return true;
		}

		#endregion

		#region Render thread

		private void RenderLoop()
		{
			_native.MakeCurrentInThread(this);
			while (!_disposed)
			{
				_renderTrigger.WaitOne();
				var flags = (eRenderLoopFlags)Interlocked.Exchange(ref _requestedFlags, 0);
				// Delayed requests (a tile got ready) wait a moment so several arrive as one.
				if (flags.HasFlag(eRenderLoopFlags.Delayed))
				{
					Thread.Sleep(50);
					flags |= (eRenderLoopFlags)Interlocked.Exchange(ref _requestedFlags, 0);
				}
				if (_disposed)
					break;
				if (flags.HasFlag(eRenderLoopFlags.RenderSuspendTillNextResize))
					_suspended = true;
				if (flags.HasFlag(eRenderLoopFlags.Resize) || flags.HasFlag(eRenderLoopFlags.RenderResume))
					_suspended = false;
				if (_suspended)
				{
					_suspendedFlags |= flags;
					continue;
				}
				flags |= _suspendedFlags;
				_suspendedFlags = eRenderLoopFlags.None;
				try
				{
					RenderFrame(flags);
				}
				catch (Exception e)
				{
					QvxApp.Diagnose.AddEvent("Map render", EventType.Error, e.Message, false);
				}
			}
			CleanUpContext();
		}

		private void RenderFrame(eRenderLoopFlags flags)
		{
			DisposeQueued();

			var vp = ViewportSize;
			if (flags.HasFlag(eRenderLoopFlags.Resize))
			{
				GL.Viewport(0, 0, (int)vp.X, (int)vp.Y);
				_dashboard.Size = new Vector3(vp.X, vp.Y, 0f);
				var navi = NaviDashboard;
				if (navi != null)
					navi.Size = new Vector3(vp.X, vp.Y, 0f);
			}
			if ((flags & (eRenderLoopFlags.Resize | eRenderLoopFlags.CamChanged | eRenderLoopFlags.UpdateVisibleTiles | eRenderLoopFlags.CaliOrShapeChanged | eRenderLoopFlags.QRefresh)) != 0)
			{
				// The level follows the viewport and the base map as well as the camera.
				UpdateLevelAndScale();
				PlaceRenderObjects();
				if (QvxApp.Settings.Maps.TestDebug.AutoCreateTiles)
					UpdateVisibleTiles();
			}
			if ((flags & (eRenderLoopFlags.RedrawAllTiles | eRenderLoopFlags.CaliOrShapeChanged | eRenderLoopFlags.QRefresh | eRenderLoopFlags.CyterixRefresh | eRenderLoopFlags.ScaleFactorChanged)) != 0)
			{
				foreach (var layer in Layer)
					layer.TilePreparer?.yB4P();
			}
			if ((flags & (eRenderLoopFlags.MeshDirty | eRenderLoopFlags.CaliOrShapeChanged | eRenderLoopFlags.QRefresh)) != 0)
			{
				foreach (var tile in _tiles.Values)
					tile.NeedMeshUpdate = true;
			}
			if (flags.HasFlag(eRenderLoopFlags.LayerDirty))
			{
				foreach (var tile in _tiles.Values)
					tile.NeedTextureUpdate = true;
			}
			if (flags.HasFlag(eRenderLoopFlags.ScaleFactorChanged))
			{
				_internalMarks.ResetMarks();
				foreach (var layer in Layer)
					foreach (var marks in layer.RenderObjectsWorld.OfType<MapmarksRendererWorld>())
						marks.ResetMarks();
			}
			if (flags.HasFlag(eRenderLoopFlags.DashSettingsChanged))
				_dashboard.CopySettingsFrom(QvxApp.Settings.Maps.MapDashbord);
			if (flags.HasFlag(eRenderLoopFlags.UnitsChanged))
			{
				_dashboard.RefreshParameters();
				// The scale bar recomputes its text only when marked stale first.
				UpdateLevelAndScale();
			}

			_fps.Start();
			Draw(vp);
			_native.DoneRender();
			_fps.Stop();

			_dashboard.SetParameter(DashElement.Camera, DashPanelUpdateMessage.MapResult, _camera.ViewDirection,
				(int)(ResolutionMeterPerPixel * 96 / 0.0254), _level, PendingTileJobs(), _fps.ToString(), null, _camera.AltWorld);

			// The tiles of the previous view go once every layer has prepared the new ones.
			if (_retiredTiles.Count > 0 && PendingTileJobs() == 0)
			{
				_retiredTiles.ForEach(t => t.Dispose());
				_retiredTiles.Clear();
			}
		}

		private void Draw(Vector2 vp)
		{
			GL.ClearColor(Color4.White);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
			GL.Enable(EnableCap.Blend);
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			GL.Enable(EnableCap.DepthTest);
			GL.DepthFunc(DepthFunction.Lequal);

			var mvp = ModelViewProjection(_camera, out var view, out var projection);
			var worldParams = new List<Tuple<string, object>>
			{
				Tuple.Create<string, object>("ModelViewProjection", mvp),
				Tuple.Create<string, object>("ModelViewProjectionMatrix", mvp),
				Tuple.Create<string, object>("ViewMatrix", view),
				Tuple.Create<string, object>("ProjMatrix", projection),
				Tuple.Create<string, object>("ViewportMatrix", Matrix4.CreateScale(2f / Math.Max(1f, vp.X), 2f / Math.Max(1f, vp.Y), 1f)),
				Tuple.Create<string, object>("pixelsize", vp)
			};

			var tileShader = ShaderCache.GetCachedShader(UniqueId, QvxApp.Settings.Maps.TextureLightShader ? typeof(ShaderTextureLightFog) : typeof(ShaderTextureLight));
			tileShader.SetUniformVariables(worldParams,
				Tuple.Create<string, object>("GlobalMapTile", 1),
				Tuple.Create<string, object>("color", HelperOGL.ToVector4(Color4.White)),
				Tuple.Create<string, object>("LinearFogDistance", Vector2.Zero));
			foreach (var tile in _retiredTiles.Concat(_tiles.Values).OrderByDescending(t => t.RenderOrder).ToList())
				tile.Render(tileShader);

			var layers = Layer.OrderBy(l => l.DrawOrder).ToList();
			foreach (bool renderLast in new[] { false, true })
			{
				foreach (var layer in layers)
					RenderObjectTools.Render(layer.RenderObjectsWorld, new List<Tuple<string, object>>(worldParams), renderLast);
				RenderObjectTools.Render(new List<IRenderObject> { _internalMarks, DrawInMap }, new List<Tuple<string, object>>(worldParams), renderLast);
			}

			GL.Disable(EnableCap.DepthTest);
			var screenParams = new List<Tuple<string, object>>
			{
				Tuple.Create<string, object>("ModelViewProjection", Matrix4.CreateOrthographicOffCenter(0f, Math.Max(1f, vp.X), 0f, Math.Max(1f, vp.Y), -1f, 1f)),
				Tuple.Create<string, object>("pixelsize", vp)
			};
			foreach (var screenObject in ScreenObjects())
				screenObject.Render(new List<Tuple<string, object>>(screenParams));
			GL.Enable(EnableCap.DepthTest);
		}

		/// <summary>
		/// Marks and ways work out which of them are in view against the viewport.
		/// </summary>
		private void PlaceRenderObjects()
		{
			var rect = ViewportRect;
			foreach (var layer in Layer)
				RenderObjectTools.ApplyMapTransformation(layer.RenderObjectsWorld, null, rect, true);
			_internalMarks.Place(null, rect, true);
		}

		/// <summary>
		/// The tiles of the base map's tiling that the view shows at the current level: each layer
		/// is given them to prepare, new ones get a textured mesh, those out of view retire.
		/// </summary>
		private void UpdateVisibleTiles()
		{
			var visible = new Dictionary<string, LocationArea>();
			var basemap = Layer.Basemap;
			if (basemap != null)
			{
				var view = CurrentMapDetail;
				foreach (var root in basemap.GetTileAreas())
					CollectTiles(basemap, root, view, visible);
			}

			foreach (var layer in Layer)
				layer.TilePreparer?.yB4E(visible);

			foreach (var key in _tiles.Keys.Where(k => !visible.ContainsKey(k)).ToList())
			{
				var tile = _tiles[key];
				_tiles.Remove(key);
				tile.DontNeedAnymore = true;
				if (tile.RenderOrder == 2)
					_retiredTiles.Add(tile);
				else
					tile.Dispose();
			}
			foreach (var area in visible)
			{
				if (!_tiles.ContainsKey(area.Key))
					_tiles.Add(area.Key, new GlobeTile(area.Value, QvxApp.Settings.Maps.TileSegmentCount, this));
			}
		}

		private void CollectTiles(MapLayer basemap, LocationArea area, LocationArea view, Dictionary<string, LocationArea> visible)
		{
			if (!Degrees(basemap, area).IsIntersecting(view))
				return;
			if (area.Level >= _level)
			{
				visible[area.LevelKey] = area;
				return;
			}
			foreach (var quad in basemap.GetTileAreas(area))
				CollectTiles(basemap, quad, view, visible);
		}

		private int PendingTileJobs()
		{
			return Layer.Sum(l => l.TilePreparer?.dB4S() ?? 0);
		}

		private void DisposeQueued()
		{
			while (_disposables.TryDequeue(out var disposable))
			{
				try
				{
					disposable.Dispose();
				}
				catch (Exception e)
				{
					QvxApp.Diagnose.AddEvent("Map dispose", EventType.Error, e.Message, false);
				}
			}
		}

		/// <summary>
		/// Frees what the context holds once the loop ends.
		/// </summary>
		private void CleanUpContext()
		{
			foreach (var tile in _tiles.Values.Concat(_retiredTiles))
				tile.Dispose();
			_tiles.Clear();
			_retiredTiles.Clear();
			foreach (var layer in Layer)
				AddDisposable(layer);
			Layer.Clear();
			DisposeQueued();
			_internalMarks.Dispose();
			_dashboard.Dispose();
			DisposeQueued();
			_native.CleanUp();
		}

		#endregion

		public Task ExportMap(MapExportParameter parameter, bool directSave)
		{
			return new ExportWorld(this).PrepareOrExport(parameter, directSave);
		}

		public void SetFocus()
		{
			_native.SetFocus();
		}

		/// <summary>
		/// Stops the tile jobs; the render loop ends and frees the GL objects in its context.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			TilePreparerLoop.rcY();
			foreach (var layer in Layer)
				layer.TilePreparer?.Dispose();
			_renderTrigger.Set();
		}
	}
}
