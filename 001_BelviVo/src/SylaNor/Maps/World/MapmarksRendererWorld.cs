/*
 * Keeps a set of map marks (user waypoints, photos, track labels and styled POIs with one or more
 * labels) and draws their icon and label textures as screen-aligned quads with OpenGL. The add,
 * remove, update and reset methods change the shared `_mapmarks` list and raise
 * `_needVisibleCheck`. The next `Render` call then starts `RefreshVisibleMarks` on a background
 * task. That task projects each mark to screen pixels, drops hidden, off-screen and out-of-zoom
 * textures, tests the rest against an R-tree in draw order, and swaps the result into
 * `_texturesForRender`. `Render` draws whatever list is current at that moment, creating GL
 * texture ids on first use. `ExportMarks` walks the same marks but writes styles into an export
 * scene instead of drawing.
 */
using OpenTK;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Geo.RTree;
using LanraVia.Cyterix;
using BelviVo;
using SylaNor.Maps.OTK;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Export;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using OpenTK.Graphics.OpenGL;
using LanraVia.Db.Style;
using Imaging;
using ScreenProjector = kG.IMapRenderer;
using SceneImage = kG.RasterImage;
using SizeF = Eto.Drawing.SizeF;
using ScreenVector = kG.IntRectangle;

namespace SylaNor.Maps.World
{
	public class MapmarksRendererWorld : IRenderObject
	{
		/// <summary>
		/// Bit mask tested on the mark's `Flags`; when set, the mark icon texture is created with
		/// `Rotate` so it follows the mark's course.
		/// </summary>
		private const int FlagRotateSymbol = -2080374784;
		/// <summary>
		/// Bit tested on `Flagstyle`; when set, `CreateLabelTextures` makes no labels and
		/// `AddTrackLabel` leaves out the track name.
		/// </summary>
		private const int FlagNoLabel = 2;
		/// <summary>
		/// One above the 150000 used for ordinary mark icons, so default labels sort after their
		/// icon in the overlap pass.
		/// </summary>
		private const int DrawOrderMarkLabel = 150001;
		private const int DrawOrderExportIcon = 11998;
		private const int DrawOrderExportLabel = 11999;

		#region Datatypes
		/// <summary>
		/// One drawable piece of a mark, either an icon or a label. `Id` is the GL texture id and
		/// stays 0 until `Render` calls `InitTexture`. `SizePixel` and `OffsetPixel` are screen
		/// pixels relative to the owning mark's `ScreenPixel`.
		/// </summary>
		protected class Texture : IDisposable
		{
			internal int Id;
			internal SizeF SizePixel { get; set; }
			internal SizeF OffsetPixel;
			internal TextureType Flag;
			/// <summary>
			/// Added to the label rotation in `Render` as 90 + Angle minus the view direction.
			/// </summary>
			internal float Angle;
			internal bool Rotate;
			internal int Draworder;
			internal float MinZoom;
			internal float MaxZoom;
			/// <summary>
			/// Back-reference set by `CollectZoomTextures`, `AddTexturesUnchecked` or
			/// `CreateMarkIconTexture`; `ScreenRect`, `InitTexture` and `Render` dereference it, so
			/// it must be set before those run.
			/// </summary>
			internal Mapmark mm;
			/// <summary>
			/// A texture with no mark counts as not hidden.
			/// </summary>
			internal bool IsMmHidden => mm != null && !mm.Visible;
			/// <summary>
			/// Box of `SizePixel` centred on the mark's screen pixel, then shifted by the offset.
			/// Example: pixel (100,200), size 40x20, offset (0,-30) gives left 80, top 160, size
			/// 40x20.
			/// </summary>
			internal Viewport ScreenRect {
				get {
					float width = SizePixel.Width;
					float height = SizePixel.Height;
					return new Viewport(mm.ScreenPixel.X - width / 2 + OffsetPixel.Width, mm.ScreenPixel.Y - height / 2 + OffsetPixel.Height, width, height);
				}
			}

			internal string DebugLabel;
			/// <summary>
			/// Index into the mark's `Labels` and `Labelstyles` when it has label styles.
			/// </summary>
			internal int LabelId;
			private SceneImage _labelBitmap;

			/// <summary>
			/// Renders the label once through Skia and caches it. It then replaces the estimate
			/// from `CreateLabelTextures` with the bitmap's real width and height and recomputes
			/// the vertical offset against the icon with the same formula. The label text is chosen
			/// the same way as in `CreateLabelTextures`.
			/// </summary>
			internal SceneImage GetLabelBitmap() {
				if (_labelBitmap != null)
					return _labelBitmap;

				Action<SingleStyle, string> setSizePixelByText = (lstyle, label) => {
					float fontsize = lstyle.Size * mm.VmsFontfactor * QvxApp.Settings.Maps.RenderScaleFactor;

					_labelBitmap = SkiaRenderer.CreateLabelBitmap(label, fontsize, lstyle);
					int width = _labelBitmap.Width;
					int height = _labelBitmap.Height;

					float offsety = 0;
					var icontexture = mm.IconTexture;
					if (icontexture != null) {
						// Example: icon height 32 with zero offset and label height 14 with Dy 0
						// gives oy 16 and offsety -7 - 16 - 0 - 1 = -24.
						var oy = icontexture.SizePixel.Height / 2 - icontexture.OffsetPixel.Height / 2 * QvxApp.Settings.Maps.RenderScaleFactor;
						offsety = -height / 2f - oy - lstyle.Dy - 1;
					}
					OffsetPixel = new SizeF(0, offsety);
					SizePixel = new SizeF(width, height);
				};
			
				if (mm.HasLabelsStyles) {
					setSizePixelByText(mm.Labelstyles[LabelId], mm.Labels[LabelId]);
				} else {
					SingleStyle style = mm.Markex.Mark.ToLabelStyleExtra(DrawOrderMarkLabel, 1f);
					var labelStr = mm.Markex.IsSharedLocation() ? (mm.Markex as WaypointEx).GetSharedLabel() : mm.Markex.Mark.Name;
					setSizePixelByText(style, labelStr);
				}
				return _labelBitmap;
			}


			/// <summary>
			/// Only label ids are deleted here; icon ids come from `TextureCache` and are left to
			/// it.
			/// </summary>
			public void Dispose() {
				if (Flag == TextureType.Label) {
					HelperOGL.DeleteTexture(ref Id);
				}
			}

			public override string ToString() {
				return Draworder + "|" + DebugLabel;
			}
		}

		/// <summary>
		/// Orders by draw order, with the texture id as tie-breaker so equal draw orders still
		/// compare deterministically.
		/// </summary>
		private class TextureDraworderComparer : IComparer<Texture>
		{
			public int Compare(Texture x, Texture y) {
				int result = x.Draworder.CompareTo(y.Draworder);
				if (result == 0)
					result = x.Id.CompareTo(y.Id);
				return result;
			}
		}

		/// <summary>
		/// One mark entry. `LocationWorld` equal to `Vector3.Zero` means "not computed yet" and
		/// triggers `UpdateLocationWorld`. `Textures` stays empty until `EnsureTextures` builds it.
		/// </summary>
		protected class Mapmark
		{
			internal IMarkEx Markex;
			internal Vector3 LocationWorld;
			internal List<Texture> Textures = new List<Texture>();
			internal SingleStyle Poistyle;
			internal List<SingleStyle> Labelstyles;
			internal List<string> Labels;
			/// <summary>
			/// Scales the POI icon size; `VmsFontfactor` scales label font size. Both default to 1.
			/// </summary>
			internal float VmsPoifactor = 1f;
			internal float VmsFontfactor = 1f;
			/// <summary>
			/// When true, the textures skip both the zoom filter and the overlap test.
			/// </summary>
			internal bool IgnoreRtree;
			internal Vector2 ScreenPixel;
			/// <summary>
			/// Group key used by `RemoveMarksByKey`.
			/// </summary>
			internal string Key;
			internal bool HasLabelsStyles => Labelstyles != null && Labelstyles.Count > 0;
			internal bool HasIcon => IconTexture != null;
			/// <summary>
			/// The first texture that is not a label, whichever icon type it is.
			/// </summary>
			internal Texture IconTexture => Textures.Find(t => t.Flag != TextureType.Label);
			internal bool Visible { get; set; }

			/// <summary>
			/// Clearing textures and location makes the next visibility pass rebuild both.
			/// </summary>
			internal void Reset() {
				LocationWorld = Vector3.Zero;
				Textures.Clear();
			}
		}
		#endregion

		/// <summary>
		/// The list `Render` draws; the background pass replaces its contents in one `Recreate`
		/// call.
		/// </summary>
		private ConcurrentList<Texture> _texturesForRender = new ConcurrentList<Texture>();
		private RTreeOverlap _rtree;
		private List<Texture> _newTexturesForRender;
		/// <summary>
		/// Serialises background passes, because `_rtree` and `_newTexturesForRender` are fields
		/// that each pass reinitialises and fills.
		/// </summary>
		private readonly object _refreshLock = new object();

		protected ConcurrentList<Mapmark> _mapmarks = new ConcurrentList<Mapmark>();
		/// <summary>
		/// Raised by every change and consumed by `RefreshVisibleMarks` at the next `Render`.
		/// </summary>
		protected internal bool _needVisibleCheck;

		private VertexBuffer<TextureVertex> _vertexBuffer;
		private VertexArray<TextureVertex> _vertexArray;
		private ShaderProgram _shader;
		protected IMapControlQvx1 _mapControl;
		/// <summary>
		/// Ids already added through `AddPoi`, used to skip duplicates; `RemoveMarksByKey` and
		/// `ClearAll` remove entries.
		/// </summary>
		Dictionary<long, bool> _poiIndex = new Dictionary<long, bool>();

		/// <summary>
		/// Does nothing unless a change is pending. It cancels the previous pass's token so a stale
		/// pass quits at its next check. Because the token also goes to `Task.Run`, a pass that has
		/// not started never runs. Internal marks are always added, and the cancellation check
		/// comes after them. A cancelled pass returns before `Recreate`, so the old render list
		/// stays in place.
		/// </summary>
		protected virtual void RefreshVisibleMarks() {
			if (!_needVisibleCheck)
				return;
			_needVisibleCheck = false;
			if (_updateCancelTokenSource != null) {
				_updateCancelTokenSource.Cancel();
				_updateCancelTokenSource.Dispose();
			}

			_updateCancelTokenSource = new CancellationTokenSource();
			var canceltoken = _updateCancelTokenSource.Token;

			System.Threading.Tasks.Task.Run(() => {
				lock (_refreshLock) {
				_rtree = new RTreeOverlap();
				_newTexturesForRender = new List<Texture>();
				var tempTextures = new List<Texture>();

				foreach (var mm in _mapmarks.SaveList()) {
					// Internal marks bypass the hidden, viewport, zoom and overlap checks
					// entirely.
					if (mm.Markex.IsInternal()) {
						if (mm.LocationWorld == Vector3.Zero)
							UpdateLocationWorld(mm);
						AddTexturesUnchecked(mm);
						continue;
					}
					if (canceltoken.IsCancellationRequested)
						return;
					mm.Visible = !mm.Markex.Hidden;
					if (mm.Visible) {
						mm.Visible = IsInViewport(mm);
						if (mm.Visible) {
							if (mm.IgnoreRtree) {
								AddTexturesUnchecked(mm);
							} else {
								var txs = CollectZoomTextures(mm);
								tempTextures.AddRange(txs);
							}
						}
					}
				}

				// Collected textures are tested in ascending draw order, and only those the R-tree
				// reports as not overlapping are kept.
				foreach (var tx in tempTextures.OrderBy(t => t.Draworder)) {
					if (canceltoken.IsCancellationRequested)
						return;

					if (HasNoOverlap(tx))
						_newTexturesForRender.Add(tx);
				}

				// Asks the render loop for another frame so the new list gets drawn.
				_mapControl.RenderLoopController(eRenderLoopFlags.Render);

				_texturesForRender.Recreate(_newTexturesForRender);
				}
			}, canceltoken);
		}
		
		/// <summary>
		/// Builds textures if needed and keeps those whose zoom range contains the map's current
		/// level.
		/// </summary>
		private List<Texture> CollectZoomTextures(Mapmark mm) {
			var txs = new List<Texture>();

			EnsureTextures(mm);

			foreach (var tx in mm.Textures) {
				if (HelperX.IsBetween(_mapControl.Level, tx.MinZoom, tx.MaxZoom)) {
					tx.mm = mm;
					txs.Add(tx);
				}
			}

			return txs;
		}

		/// <summary>
		/// A debug setting turns off overlap testing. The test box starts at the mark's pixel plus
		/// the texture offset. A zero width is replaced by a `SYMBOL100` square so the texture
		/// still occupies space.
		/// </summary>
		private bool HasNoOverlap(Texture tx) {
			if (QvxApp.Settings.Maps.TestDebug.NoRtreeChecks)
				return true;

			float ox = tx.mm.ScreenPixel.X + tx.OffsetPixel.Width;
			float oy = tx.mm.ScreenPixel.Y + tx.OffsetPixel.Height;

			var size = tx.SizePixel;

			if (size.Width == 0) 
				size = new SizeF(StyleExtensions.SYMBOL100, StyleExtensions.SYMBOL100);
			
			return !_rtree.IsOverlapping(ox, oy, size.Width, size.Height, "", RTreeOverlap.eCheckMode.Intersects, true, true);
		}

		/// <summary>
		/// Adds every texture of the mark, with no zoom or overlap filtering.
		/// </summary>
		private void AddTexturesUnchecked(Mapmark mm) {
			EnsureTextures(mm);

			foreach (var tx in mm.Textures) {
				tx.mm = mm;
				_newTexturesForRender.Add(tx);
			}
		}
		
		/// <summary>
		/// Builds only when the list is empty, i.e. the first time or after `Reset`. The icon is
		/// created before the labels because label offsets read `IconTexture`.
		/// </summary>
		private void EnsureTextures(Mapmark mm) {
			if (mm.Textures.Count == 0) {
				if (mm.Poistyle != null)
					CreatePoiIconTexture(mm);
				else
					CreateMarkIconTexture(mm);
				CreateLabelTextures(mm);
			}
		}

		
		/// <summary>
		/// Photos get draw order 140000 and other marks 150000. An icon is made only with a
		/// non-empty symbol and a positive `Size1`; otherwise the mark has labels only. The size
		/// here is provisional, because `InitTexture` replaces it with the cached texture size.
		/// </summary>
		private void CreateMarkIconTexture(Mapmark mm) {
			RemoveTextureOfType(mm, TextureType.IconMarkStyle);
			IMarkStyle mark = mm.Markex.Mark as IMarkStyle;
			int drawOrder = (mm.Markex is PhotoEx) ? 140000 : 150000;

			if (!string.IsNullOrEmpty(mark.Symbol) && mark.Size1 > 0) {
				float renderScale = QvxApp.Settings.Maps.RenderScaleFactor;
				float size = mark.Size1.StyleSizeToSymbolPixel() * renderScale;
				Texture tx = new Texture {
					Flag = TextureType.IconMarkStyle,
					SizePixel = new SizeF(size, size),
					OffsetPixel = SymbolOffsetPixelFromImageFile(mark.Symbol, size),
					Rotate = mm.Markex.Mark.Flags.IsFlagSet(FlagRotateSymbol) || mm.Markex.IsSharedLocation(),
					Draworder = drawOrder,
					MinZoom = 0,
					MaxZoom = 32,
					mm = mm
				};
				mm.Textures.Add(tx);
			}
		}
		
		/// <summary>
		/// Size is `Poistyle.Size`, or `SYMBOL100` when that is 0, times `VmsPoifactor` times the
		/// render scale. Example: 24 × 1 × 1.5 gives 36x36. If the style has an image, the image is
		/// written into the mark style as a base64 symbol.
		/// </summary>
		private void CreatePoiIconTexture(Mapmark mm) {
			RemoveTextureOfType(mm, TextureType.IconSingleStylePoi);

			float adjust = mm.VmsPoifactor * QvxApp.Settings.Maps.RenderScaleFactor;
			var styleSize = (mm.Poistyle.Size != 0 ? mm.Poistyle.Size : StyleExtensions.SYMBOL100) * adjust;
			Texture txm = new Texture {
				Flag = TextureType.IconSingleStylePoi,
				SizePixel = new SizeF(styleSize, styleSize),
				Draworder = mm.Poistyle.Draworder,
				MinZoom = mm.Poistyle.MinZoom,
				MaxZoom = mm.Poistyle.MaxZoom
			};
			mm.Textures.Add(txm);

			if (mm.Poistyle.Image != null) {
				var m = mm.Markex.Mark as IMarkStyle;
				m.Size1 = 100;
				m.Flagstyle = 1;
				m.Symbol = mm.Poistyle.Image.ArrayToBase64String();
			}
		}
		
		/// <summary>
		/// The size is an estimate that `GetLabelBitmap` later replaces: width is characters ×
		/// fontsize / 3 and height is fontsize. Example: "Harbor" at size 12 with both factors 1
		/// gives 24x12. A style with size 0 yields no texture.
		/// </summary>
		private void CreateLabelTextures(Mapmark mm) {
			RemoveTextureOfType(mm, TextureType.Label);

			IMark m = mm.Markex.Mark;
			if ((m as IMarkStyle).Flagstyle.IsFlagSet(FlagNoLabel))
				return;

			Action<SingleStyle, string, int> SetLabel = (style, label, labelid) => {
				if (style.Size == 0)
					return;
				float fontsize = style.Size * mm.VmsFontfactor * QvxApp.Settings.Maps.RenderScaleFactor;
				float width = label.Length * fontsize / 3;
				float height = fontsize;

				float offsety = 0;

				var icontexture = mm.IconTexture;
				if (icontexture != null) {
					var oy = icontexture.SizePixel.Height / 2 - icontexture.OffsetPixel.Height / 2 * QvxApp.Settings.Maps.RenderScaleFactor;
					offsety = -height / 2f - oy - style.Dy - 1;
				}
				var tx = new Texture {
					Flag = TextureType.Label,
					SizePixel = new SizeF(width, height),
					OffsetPixel = new SizeF(0, offsety),
					Draworder = style.Draworder,
					MinZoom = style.MinZoom,
					MaxZoom = style.MaxZoom,
					DebugLabel = label,
					LabelId = labelid
				};
				mm.Textures.Add(tx);
			};

			if (mm.HasLabelsStyles) {
				// The loop runs over `Labels`, so `Labelstyles` must be at least as long. A mark
				// with no name takes its first label as its name.
				for (int i = 0; i < mm.Labels.Count; i++)
					SetLabel(mm.Labelstyles[i], mm.Labels[i], i);
				if (string.IsNullOrEmpty(mm.Markex.Mark.Name))
					mm.Markex.Mark.Name = mm.Labels[0];
			} else {
				var labelStr = mm.Markex.IsSharedLocation() ? (mm.Markex as WaypointEx).GetSharedLabel() : mm.Markex.Mark.Name;
				if (!string.IsNullOrEmpty(labelStr)) {
					var style = mm.Markex.Mark.ToLabelStyleExtra(DrawOrderMarkLabel, 1f);
					SetLabel(style, labelStr, 0);
				}
			}

		}

		/// <summary>
		/// Only SVG data URIs get an offset, scaled from a 128-pixel base. Example: maxsize 64
		/// gives f = 0.5 and an offset of (10,25); everything else gets `SizeF.Empty`.
		/// </summary>
		private SizeF SymbolOffsetPixelFromImageFile(string path, float maxsize) {
			if (path.StartsWith("data:image/svg")) {
				float f = maxsize / 128;
				return new SizeF(20 * f, 50 * f);
			} else {
				return SizeF.Empty;
			}
		}

		#region Visiblecheck
		/// <summary>
		/// Returns false without a world shape. As a side effect it stores `ScreenPixel`, which
		/// `HasNoOverlap` and `ScreenRect` read afterwards.
		/// </summary>
		private bool IsInViewport(Mapmark mm) {
			if (mm.Markex.Hidden)
				return false;
			if (_mapControl.WorldShape == null)
				return false;
			if (mm.LocationWorld == Vector3.Zero)
				UpdateLocationWorld(mm);

			var vec = _mapControl.WorldToScreen(mm.LocationWorld - _mapControl.WorldShape.Offset);
			mm.ScreenPixel = vec;

			return _vpRect.Contains((int)mm.ScreenPixel.X, (int)mm.ScreenPixel.Y);
		}
		
		/// <summary>
		/// The stored location includes `WorldShape.Offset`; `IsInViewport` and `Render` subtract
		/// it again before use.
		/// </summary>
		private void UpdateLocationWorld(Mapmark mm) {
			mm.LocationWorld = _mapControl.WorldShape.GeoToWorld(mm.Markex.Mark.Coordinate()) + _mapControl.WorldShape.Offset;
		}
		
		#endregion
		/// <summary>
		/// The initial viewport comes from the control's size until `Place` supplies one.
		/// </summary>
		public MapmarksRendererWorld(IMapControlQvx1 control, string name) {
			Name = name;
			_mapControl = control;
			var size = _mapControl.ViewportSize;
			_vpRect = new ScreenVector(0, 0, (int)size.X, (int)size.Y);
		}
		~MapmarksRendererWorld() {
		}

		/// <summary>
		/// Hit-tests the textures currently being drawn: each mark whose screen rectangle
		/// intersects the point is added once. The loop stops once more than MAX, i.e. six, marks
		/// are added. The category and file branch adds children without counting, so the return
		/// value reflects only the area branch.
		/// </summary>
		public bool CollectMarksInArea(object obj, List<IMarkEx> pois) {
			if (Hidden || Suspended || Count == 0)
				return false;

			int c = 0;
			int MAX = 5;

			if (obj is LocationArea area) {
				foreach (var tx in _texturesForRender.SaveList()) {
					var m = tx.mm;
					if (m.Markex.Hidden || m.Markex.IsInternal())
						continue;
					if (tx.ScreenRect.Intersects(area.Mx, area.My)) {
						if (!pois.Contains(m.Markex)) {
							pois.Add(m.Markex);
							c++;
							if (c > MAX)
								break;
						}
					}
				}
			} else if (obj is CatEx || obj is FileEx) {
				foreach (var m in _mapmarks) {
					if (m.Markex.IsChildOf(obj as IMarkEx)) {
						pois.Add(m.Markex);
					}
				}
			}
			return c > 0;
		}

		/// <summary>
		/// Unlike `CollectMarksInArea`, this tests the geographic coordinates of all marks, drawn
		/// or not, and does no duplicate check.
		/// </summary>
		public bool CollectMarksAtPoint(object obj, List<IMarkEx> pois) {
			int c = 0;
			int MAX = 5;

			if (obj is LocationArea area) {
				foreach (var m in _mapmarks.SaveList()) {
					if (m.Markex.Hidden || m.Markex.IsInternal())
						continue;
					if (area.IsPointIn(m.Markex.Coordinate())) {
						pois.Add(m.Markex);
						c++;
						if (c > MAX)
							break;
					}
				}
			} else if (obj is CatEx || obj is FileEx) {
				foreach (var m in _mapmarks) {
					if (m.Markex.IsChildOf(obj as IMarkEx)) {
						pois.Add(m.Markex);
					}
				}
			}
			return c > 0;
		}
		internal bool ContainsMark(IMarkEx poi) {
			foreach (var m in _mapmarks) {
				if (m.Markex.IsSame(poi)) {
					return true;
				}
			}
			return false;
		}

		internal List<IMarkEx> GetUserMarks() {
			List<IMarkEx> l = new List<IMarkEx>();
			foreach (var r in _mapmarks) {
				if (!r.Markex.IsInternal())
					l.Add(r.Markex);
			}
			return l;
		}

		#region New logic
		
		/// <summary>
		/// Works on a copy and swaps it in only if something was removed; each entry in `pois`
		/// removes at most its first match.
		/// </summary>
		public void RemoveMarks(params IMarkEx[] pois) {
			//RTree wird im visible-check neu aufgebaut, also hier nichts in der RTree löschen.
			var mml = _mapmarks.SaveList();
			bool changed = false;
			foreach (var poi in pois) {
				var m = mml.FirstOrDefault(x => x.Markex.IsSame(poi));
				if (m != null) {
					changed = true;
					mml.Remove(m);
				}
			}
			if (changed) {
				_mapmarks.Recreate(mml);
				_needVisibleCheck = true;
			}
		}
		public void RemoveMarksByKey(string key) {
			// "*" clears every mark, not only those with that key.
			if (key == "*") {
				ClearAll();
				_needVisibleCheck = true;
			} else {
				var mmlist = _mapmarks.SaveList();
				var r = mmlist.Where(p => p.Key == key).ToList();
				var hasremoved = r.Count() > 0;
				foreach (var itemm in r) {
					mmlist.Remove(itemm);
					_poiIndex.Remove(itemm.Markex.ID);
				}
				if (hasremoved) {
					_mapmarks.Recreate(mmlist);
					_needVisibleCheck = true;
				}
			}
		}

		/// <summary>
		/// Does no duplicate check, unlike `AddMarks`. With `observe`, a coordinate change
		/// recomputes the world location at once and a `Hidden` change updates `Visible`.
		/// `ignoreRtree` defaults to true, so such marks skip overlap tests.
		/// </summary>
		public void AddMark(IMarkEx markex, bool observe, bool ignoreRtree=true) {
			var mm = new Mapmark {
				Markex = markex,
				Visible = !markex.Hidden,
				IgnoreRtree = ignoreRtree
			};
			_mapmarks.Add(mm);
			
			if (markex.IsSharedLocation()) {
				QvxApp.LiveManager.RegisterSharedLocation(markex);
			}

			if (observe && markex.Mark is INotifyPropertyChanged) {
				(markex.Mark as INotifyPropertyChanged).PropertyChanged += (s, e) => {
					if (e.PropertyName == "Coordinate")
						UpdateLocationWorld(mm);
				};
				(markex as INotifyPropertyChanged).PropertyChanged += (s, e) => {
					if (e.PropertyName == "Hidden")
						mm.Visible = !(s as IMarkEx).Hidden;
				};
			}

			_needVisibleCheck = true;
		}
		
		/// <summary>
		/// Any existing entry matching an incoming mark is removed, and a new entry is appended.
		/// Only shared locations skip the overlap test here. Every incoming mark gets its default
		/// style applied.
		/// </summary>
		public void AddMarks(IMarkEx[] pois) {
			var mmlist = _mapmarks.SaveList();

			//Try remove existing mark
			int counterEx = 0;
			foreach (var p in pois) {
				var m = mmlist.FirstOrDefault(t => t.Markex.IsSame(p));
				if (m != null) {
					mmlist.Remove(m);
					counterEx++;
				}
			}
			List<Mapmark> listmm = new List<Mapmark>();
			foreach (var poi in pois) {
				Mapmark mm = new Mapmark {
					Markex = poi,
					Visible = !poi.Hidden,
					IgnoreRtree = poi.IsSharedLocation()
				};
				(poi.Mark as IMarkStyle).SetDefaultStyle();

				if (poi.IsSharedLocation()) {
					QvxApp.LiveManager.RegisterSharedLocation(poi);
				}
				listmm.Add(mm);
			}
			if (listmm.Count > 0) {
				mmlist.AddRange(listmm);
				_mapmarks.Recreate(mmlist);
			}
			_needVisibleCheck = true;
		}


		/// <summary>
		/// Builds the label text from the track name (unless FlagNoLabel is set) plus an optional
		/// statistics line. It places a waypoint at the track's label point with the track's style
		/// copied. Tracks with no points, or an empty label text, add nothing.
		/// </summary>
		public void AddTrackLabel(IMarkEx markex) {
			if (markex.Track.CountPoints == 0)
				return;

			var txtlabel = string.Empty;
			var mm = markex.Mark as IMarkStyle;
			if (mm.Flagstyle.IsFlagNotSet(FlagNoLabel))
				HelperX.AddLine(ref txtlabel, markex.Mark.Name);

			if (mm.MarkStyleEx.LabelStatsShow) {
				var stats = LanraVia.Db.Statistic.StatsManager.GetLabel(markex);
				HelperX.AddLine(ref txtlabel, stats);
			}
			if (!string.IsNullOrEmpty(txtlabel)) {
				Waypoint wx = new Waypoint {
					Coordinate = markex.Track.LabelPoint(),
					Name = txtlabel
				};
				(markex.Mark as IMarkStyle).CopyStyleToMark(wx);
				AddMark(new WaypointEx(wx), false);
				_needVisibleCheck = true;
			}
		}

		/// <summary>
		/// Entries start invisible with the given key and get placed by the next visibility pass.
		/// </summary>
		public void AddPoiMarks(IEnumerable<PoiMark> pois, string key = "") {
			foreach (var p in pois) {
				var mm = new Mapmark {
					Markex = new WaypointEx(p),
					Visible = false,
					Key = key
				};
				(p as IMarkStyle).SetDefaultStyle();
				mm.Reset();
				_mapmarks.Add(mm);
			}
			_needVisibleCheck = true;
		}
		/// <summary>
		/// Ids above 0 are deduplicated through `_poiIndex`; id 0 never is. The waypoint name is
		/// the first label, or null when there is none.
		/// </summary>
		public void AddPoi(SingleStyle poistyle, List<SingleStyle> labelstyles, List<string> labels, Coordinate at, OpenTK.Vector3 locationworld, float vmspoifactor, float vmsfontfactor, string messg = "", string key = "", bool needvisiblecheck = true, long id = 0) {
			if (id > 0) {
				if (_poiIndex.ContainsKey(id))
					return;
				_poiIndex.Add(id, true);
			}
			var wx = new Waypoint {
				Name = labels.FirstOrDefault(),
				Coordinate = at,
				Info = messg
			};

			var mm = new Mapmark {
				Markex = new WaypointEx(wx) { ID = id},
				Poistyle = poistyle,
				Labelstyles = labelstyles,
				Labels = labels,
				Visible = false,
				Key = key,
				VmsPoifactor = vmspoifactor,
				VmsFontfactor = vmsfontfactor
			};

			//Alle Labels um 1 nach unten verschieben, damit unter der POI Textur sind
			if (poistyle != null && labelstyles != null) {
				// Mutates the passed styles so no label draws before its POI icon. Example: POI
				// 500 with labels 400 and 700 leaves 400 as is and changes 700 to 501.
				foreach (var label in labelstyles) {
					if (label.Draworder >= poistyle.Draworder)
						label.Draworder = poistyle.Draworder + 1;
				}
			}
			
			_mapmarks.Add(mm);

			// This is an assignment, so passing false also clears a pending request from earlier
			// calls.
			_needVisibleCheck = needvisiblecheck;
		}
		public void AddPoiWithLabel(SingleStyle poistyle, SingleStyle labelstyle, string label, Coordinate at, OpenTK.Vector3 locationworld, float vmspoifactor, float vmsfontfactor, string messg = "", string key = "", bool needvisiblecheck = true, long id = 0) {
			// A null label style becomes `LabelDontRender`, so the lists always hold one entry
			// each.
			AddPoi(poistyle, new List<SingleStyle> {labelstyle??SingleStyle.LabelDontRender}, new List<string> {label}, at, locationworld, vmspoifactor, vmsfontfactor, messg, key, needvisiblecheck, id);
		}

		/// <summary>
		/// Exports only visible, non-cursor marks, using the textures they already have.
		/// `PoiFactor` is a percentage, so 150 scales icons by 1.5. Label offsets are scaled by the
		/// same factor, with Y negated for the scene.
		/// </summary>
		public void ExportMarks(IRenderScene scene, LocationArea area, MapExportParameter para) {

			ScreenProjector bm = _mapControl.Layer.Basemap;
			float[] x = new float[1];
			float[] y = new float[1];

			float mapmarkicons_factor = (float)para.PoiFactor / 100f;

			scene.StartExportMapmarks(para);

			foreach (var mm in _mapmarks.SaveList()) {
				if (mm.Visible) {
					if (mm.Markex.Mark.IsInternalCursor())
						continue;
					IMark mark = mm.Markex.Mark;
					bm.CoordinateToPixel((mark as IMarkPoint).Coordinate, out x[0], out y[0]);

					foreach (var tx in mm.Textures) {
						if (tx.Flag == TextureType.IconMarkStyle) {
							SceneImage icon = kG.EtoBitmapConverter.ToRasterImage(QvxApp.StyleFactory.GetBitmap(mark as IMarkStyle, 0f, "")).Scale(mapmarkicons_factor);
							var style = mark.ToIconStyle(DrawOrderExportIcon, icon, 1f);
							scene.DrawPolygon(style.Draworder, x, y, style, null);
						} else if (tx.Flag == TextureType.IconSingleStylePoi) {
							scene.DrawPolygon(DrawOrderExportIcon, x, y, mm.Poistyle, null);
						} else if (tx.Flag == TextureType.Label) {
							SingleStyle style = mark.ToLabelStyle(DrawOrderExportLabel, 1f);
							style.Dx = (int)(tx.OffsetPixel.Width * mapmarkicons_factor);
							style.Dy = -(int)(tx.OffsetPixel.Height * mapmarkicons_factor);
							scene.DrawPolygon(style.Draworder, x, y, style, mark.Name);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// `ReimportBase` zeroes every location so it is recomputed against the new world shape. A
		/// changed waypoint, route point or photo replaces the first matching entry's mark and
		/// resets it so textures rebuild.
		/// </summary>
		public void Update(object o, WhatsChanging whatsChanging) {
			if (whatsChanging == WhatsChanging.ReimportBase) {
				foreach (var m in _mapmarks.SaveList()) {
					m.LocationWorld = Vector3.Zero;
				}
			} else if (o is WaypointEx || o is RouteWaypointEx || o is PhotoEx) {
				var w = o as IMarkEx;
				foreach (var m in _mapmarks.SaveList()) {
					if (m.Markex.IsSame(w)) {
						m.Markex = w;
						m.Visible = !w.Hidden;
						m.Reset();
						break;
					}
				}
			}
			_needVisibleCheck = true;
		}

		#region OpenTK
		bool _suspended;

		/// <summary>
		/// Lazily builds the shader and a unit quad centred on the origin, from -0.5 to 0.5, with
		/// texture V flipped. The indices 0,3,1,2 form a triangle strip. Stride 20 is 3 position
		/// floats plus 2 texture floats.
		/// </summary>
		private void InitOTK() {
			if (_shader == null)
				_shader = new ShaderProgram(new ShaderBillboard());

			if (_vertexBuffer == null) {
				float x = -0.5f, y = -0.5f, w = 1, h = 1;
				_vertexBuffer = new VertexBuffer<TextureVertex>(20, 4, 2);
				_vertexBuffer.AddVertex(new TextureVertex(new Vector3(x, y, 0), new Vector2(0, 1)));
				_vertexBuffer.AddVertex(new TextureVertex(new Vector3(x + w, y, 0), new Vector2(1, 1)));
				_vertexBuffer.AddVertex(new TextureVertex(new Vector3(x + w, y + h, 0), new Vector2(1, 0)));
				_vertexBuffer.AddVertex(new TextureVertex(new Vector3(x, y + h, 0), new Vector2(0, 0)));
				var indices = new ushort[] { 0, 3, 1, 2 };
				_vertexBuffer.SetIndices(indices, OpenTK.Graphics.OpenGL.BeginMode.TriangleStrip);

				var attrs = new VertexAttribute[] {
					new VertexAttribute("position", 3, VertexAttribPointerType.Float, 20, 0, false),
					new VertexAttribute("texCoord", 2, VertexAttribPointerType.Float, 20, 3 * sizeof(float), false)
				};
				_vertexArray = new VertexArray<TextureVertex>(_vertexBuffer, attrs);
				_vertexArray.Update(_shader);
			}
		}

		ScreenVector _vpRect;
		/// <summary>
		/// Only stores the new viewport and schedules a visibility pass.
		/// </summary>
		public void Place(IRenderObject l, ScreenVector vp, bool islayerchange) {
			_vpRect = vp;
			_needVisibleCheck = true;
		}
		CancellationTokenSource _updateCancelTokenSource;

		/// <summary>
		/// Labels are rendered and uploaded. Icon ids come from `TextureCache`, keyed by the
		/// control's `UniqueId`, and `SizePixel` becomes the cached size × `VmsPoifactor` × render
		/// scale, e.g. 32x32 at 1 × 2 gives 64x64. SVG POIs are requested at the current pixel
		/// width and keep that size.
		/// </summary>
		private void InitTexture(Texture tx) {
			float adjust = tx.mm.VmsPoifactor * QvxApp.Settings.Maps.RenderScaleFactor;
			if (tx.Flag == TextureType.Label) {
				tx.Id = tx.GetLabelBitmap().CreateTexture(true, tx.Rotate);
			} else if (tx.Flag == TextureType.IconMarkStyle) {
				Eto.Drawing.SizeF size;
				var markstyle = tx.mm.Markex.Mark as IMarkStyle;
				tx.Id = TextureCache.GetCachedMarkStyle(markstyle, _mapControl.UniqueId, out size);
				tx.SizePixel = new SizeF(size.Width * adjust, size.Height * adjust);
			} else if (tx.Flag == TextureType.IconSingleStylePoi) {
				Eto.Drawing.SizeF size;
				if (tx.mm.Poistyle.ImageSrc.IsSvgFile()) {
					tx.Id = TextureCache.GetCachedCYTERIXStyle(tx.mm.Poistyle, _mapControl.UniqueId, (int)tx.SizePixel.Width, out size);
				} else {
					if (tx.mm.Poistyle.Size == 0) {
						tx.Id = TextureCache.GetCachedCYTERIXStyle(tx.mm.Poistyle, _mapControl.UniqueId, 0, out size);
						tx.SizePixel = new SizeF(size.Width * adjust, size.Height * adjust);
					} else {
						Eto.Drawing.SizeF requestsize;
						tx.Id = TextureCache.GetCachedCYTERIXStyle(tx.mm.Poistyle, _mapControl.UniqueId, (int)tx.mm.Poistyle.Size, out requestsize);
						tx.SizePixel = new SizeF(requestsize.Width * adjust, requestsize.Height * adjust);
					}
				}
			}
		}

		/// <summary>
		/// Draws the list left by the most recent finished pass; the refresh it starts runs in the
		/// background and shows up on a later frame. The three placeholder uniforms are registered
		/// before `SetUniformVariables`, then set per texture. Depth testing is off while the quads
		/// draw.
		/// </summary>
		public void Render(List<Tuple<string, object>> shader_params) {
			if (Hidden || Suspended || Count == 0)
				return;
			InitOTK();

			shader_params.Add(Tuple.Create<string, object>("position", Vector3.Zero));
			shader_params.Add(Tuple.Create<string, object>("sizePx", Vector2.Zero));
			shader_params.Add(Tuple.Create<string, object>("offsetPx", Vector2.Zero));

			_shader.SetUniformVariables(shader_params);

			GL.Disable(EnableCap.DepthTest);
			_vertexArray.Enable();

			RefreshVisibleMarks();

			int vertexcounter = 0;
			int lastTextureId = 0;

			SizeF lastSizePixel = SizeF.Empty;
			SizeF lastOffsetPixel = SizeF.Empty;
			foreach (var tx in _texturesForRender.SaveList()) {
				if (tx.IsMmHidden)
					continue;

				// GL textures are created lazily here, inside the render call.
				if (tx.Id == 0)
					InitTexture(tx);

				// Rebinds only when the id differs from the last bound one.
				HelperOGL.GetOrBindTexture(tx.Id, ref lastTextureId);

				_shader.SetUniform("position", tx.mm.LocationWorld - _mapControl.WorldShape.Offset);

				if (tx.Rotate) {
					// Mark icons turn by course minus view direction and labels by 90 + Angle
					// minus view direction; any other rotating texture gets 0.
					var mat = HelperOGL.GetRotationMatrix2(tx.Flag == TextureType.IconMarkStyle ? (tx.mm.Markex.Mark as IMarkPoint).Course - _mapControl.ViewDirection : tx.Flag == TextureType.Label ? 90 + tx.Angle - _mapControl.ViewDirection : 0, tx.SizePixel);
					_shader.SetUniform("rotMat", mat);
				} else
					_shader.SetUniform("rotMat", new Matrix2(1, 0, 0, 1));

				// Pixels are converted to normalised device units, which span 2 across the
				// viewport. Example: 64 px on a 1280-wide viewport gives 0.1. The uniform is sent
				// only when the value changes.
				var scale = 2;
				if (!lastSizePixel.Equals(tx.SizePixel)) {
					_shader.SetUniform("sizePx", new Vector2(tx.SizePixel.Width / _vpRect.Width * scale, tx.SizePixel.Height / _vpRect.GetHeight() * scale));
					lastSizePixel = tx.SizePixel;
				}

				if (!lastOffsetPixel.Equals(tx.OffsetPixel)) {
					_shader.SetUniform("offsetPx", new Vector2(tx.OffsetPixel.Width / _vpRect.Width * scale, tx.OffsetPixel.Height / _vpRect.GetHeight() * scale));
					lastOffsetPixel = tx.OffsetPixel;
				}
				vertexcounter++;
				_vertexBuffer.Render();
			}
			_vertexArray.Disable();

			// Unbinds the texture and restores depth testing for the rest of the scene.
			GL.BindTexture(TextureTarget.Texture2D, 0);
			GL.Enable(EnableCap.DepthTest);
		}
		/// <summary>
		/// Textures are handed to the control's disposable list rather than deleted here. The
		/// `Hidden` flag is reset as well.
		/// </summary>
		public void ClearAll() {
			foreach (var mm in _mapmarks) {
				foreach (var tx in mm.Textures) {
					_mapControl.AddDisposable(tx);
				}
			}
			_mapmarks.Clear();
			_poiIndex.Clear();
			_texturesForRender.Clear();
			Hidden = false;
		}
		#endregion

		public int Count => _mapmarks.Count;
		public int CountTexturesForRender => _texturesForRender.Count;
		/// <summary>
		/// Forces every mark to rebuild its textures and world location on the next pass.
		/// </summary>
		public void ResetMarks() {
			foreach (var m in _mapmarks) {
				m.Reset();
			}
			_needVisibleCheck = true;
		}

		/// <summary>
		/// Removes only the first texture of that type; when there is none, `Remove(null)` removes
		/// nothing.
		/// </summary>
		protected void RemoveTextureOfType(Mapmark mm, TextureType flag) {
			var tx = mm.Textures.Find(t => t.Flag == flag);
			mm.Textures.Remove(tx);
		}
		protected enum TextureType
		{
			IconMarkStyle,
			Label,
			IconSingleStylePoi
		}
		/// <summary>
		/// Clears all marks and hands the vertex array to the control for disposal.
		/// </summary>
		public void Dispose() {
			ClearAll();
			if (_vertexArray != null)
				_mapControl.AddDisposable(_vertexArray);
		}

		public OpenTK.Vector3 Location { get; set; }
		public OpenTK.Vector4 Rotation { get; set; }
		public OpenTK.Vector3 Size { get; set; }
		/// <summary>
		/// Drawing happens in the other `Render` overload; this one, `HandleRenderLoopFlags` and
		/// `CanInteract` do nothing here.
		/// </summary>
		public void Render(Matrix4 projection_matrix, Matrix4 view_matrix) {
		}
		public int GetRenderPriority() {
			return 0;
		}
		public bool IsMouseOver { get; set; }
		public void HandleRenderLoopFlags(eRenderLoopFlags renderloopflags) {
		}
		public bool CanInteract(Vector3 rayloc, Coordinate coordinate, ref List<object> picked) {
			return false;
		}

		#region IRenderObject
		public bool IsChanging { get; set; }
		public bool Selected { get; set; }
		public bool Hidden { get; set; }
		public bool RenderLast { get; set; }
		public string Key { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// A change requests a render so suspending or resuming shows on the next frame.
		/// </summary>
		public bool Suspended { get => _suspended; set {
				if (_suspended != value) {
					_suspended = value;
					_mapControl.RenderLoopController(eRenderLoopFlags.Render);
				}
				} }
		#endregion
	}
}
