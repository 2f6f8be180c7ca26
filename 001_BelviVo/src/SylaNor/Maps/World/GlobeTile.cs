/*
 * Each instance draws one area of the globe as a textured mesh. Render runs once per frame. When
 * NeedMeshUpdate or NeedTextureUpdate is set, it starts a background mesh build or a background
 * composition of the visible layers' tile images. On later frames it turns the finished vertex
 * buffer into a vertex array and the finished image into a GL texture, then draws. The background
 * continuations only store results in fields and ask the map control for another render. GL
 * objects are created and deleted in the render-path helpers and in Dispose. Once DontNeedAnymore
 * is set, the tile starts no new work and draws without depth testing.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using LanraVia.Db;
using LanraVia.Geo;
using BelviVo;
using SylaNor.Maps.Export;
using SylaNor.Maps.OTK;
using SylaNor.Maps.Scene;
using SylaNor.Maps.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TileMap2Maps = kG.IMapRenderer;
using static OpenTK.Graphics.OpenGL.GL;
using Img32 = kG.RasterImage;

namespace SylaNor.Maps.World
{
	public class GlobeTile : IDisposable
	{
		/// <summary>
		/// Passed both to TileMesh.GetMesh and to the image renderer when composing the texture.
		/// </summary>
		private int _segments;
		private IMapControlQvx1 _mapControlQvx1;

		internal LocationArea _area;

		private Dictionary<TileMap2Maps, IGraphicsRendererImg32> _graphicsCache;

		private Img32 _image;
		/// <summary>
		/// Holds the last composed image, and the next field holds the layer images it was built
		/// from. Both are filled only when UseInternalCaches is on, and they are reused when a new
		/// set of layer images matches.
		/// </summary>
		private Img32 _cachedImage;
		private List<Img32> _cachedImages;
		/// <summary>
		/// Zero means no texture exists yet. CheckTexture then builds one from _image on the next
		/// render.
		/// </summary>
		private int _textureId;
		private int _textureIdOld;
		private CancellationTokenSource _createTextureCancelTokenSource;
		private CancellationTokenSource _meshCancelTokenSource;


		private VertexBuffer<TextureVertexNormal> _vertexBuffer;
		private VertexArray<TextureVertexNormal> _vertexArray;

		/// <summary>
		/// Set by the mesh continuation so that CheckVertexArray drops the vertex array built from
		/// the previous buffer.
		/// </summary>
		private bool _hasNewVertexBuffer;

		/// <summary>
		/// Both update flags start true, so the first Render starts the mesh build and the texture
		/// composition.
		/// </summary>
		public GlobeTile(LocationArea a, int b, IMapControlQvx1 c)
		{
			_mapControlQvx1 = c;
			_area = a;
			_segments = b;

			NeedMeshUpdate = true;
			NeedTextureUpdate = true;
			DontNeedAnymore = false;
		}

		public void Dispose()
		{
			HelperOGL.DeleteVertexArray(ref _vertexArray);
			HelperOGL.DeleteTexture(ref _textureId);
			HelperOGL.DeleteTexture(ref _textureIdOld);
		}

		public string Key
		{
			get { return _area.LevelKey; }
		}

		/// <summary>
		/// A retired tile that still has a texture reports 2, and every other tile reports 1. For
		/// example, DontNeedAnymore set with _textureId 5 gives 2, while the same tile with
		/// _textureId 0 gives 1.
		/// </summary>
		public int RenderOrder
		{
			get { return (DontNeedAnymore && _textureId != 0) ? 2 : 1; }
		}

		public bool DontNeedAnymore { get; set; }

		/// <summary>
		/// CreateMesh runs first, and nothing draws until a vertex buffer has arrived. Any
		/// exception is swallowed, so a failing frame just skips this tile.
		/// </summary>
		public void Render(ShaderProgram shaderprogram)
		{
			try
			{
				CreateMesh();

				if (_vertexBuffer == null)
					return;

				CheckVertexArray(shaderprogram);

				CreateTexture();

				CheckTexture();
				// With depth testing off, the tile's fragments are not rejected by depth. It is
				// switched back on after the draw so later objects are unaffected.
				if (DontNeedAnymore)
					GL.Disable(EnableCap.DepthTest);

				_vertexArray.Render();

				if (DontNeedAnymore)
					GL.Enable(EnableCap.DepthTest);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns false before the mesh exists, or when a coordinate is given that lies outside
		/// the area. A null coordinate skips the area check. The ray direction is the normalized
		/// vector from near to far.
		/// </summary>
		public bool FindFirstIntersection(Vector3 near, Vector3 far, Coordinate coord, ref List<object> list)
		{
			if (_vertexBuffer == null)
				return false;

			if (coord != null && !_area.IsPointIn(coord))
				return false;

			var v3 = HelperOGL.NormalizeVector3(far - near);
			if (_vertexBuffer.FindIntersection(near, v3, out var intersection))
			{
				list.Add(intersection);
				return true;
			}

			return false;
		}

		public bool NeedTextureUpdate { get; set; }

		#region Texture

		/// <summary>
		/// Lists match only when both are non-null, have equal length and are equal element by
		/// element in the same order.
		/// </summary>
		private bool CompareTiles(List<Img32> a, List<Img32> b)
		{
			if (a == null || b == null || a.Count != b.Count)
				return false;
			for (var i = 0; i < a.Count; i++)
			{
				if (!a[i].Equals(b[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// The flag is cleared before the work starts. If the work is cancelled, the continuation
		/// sets the flag again, so a later render retries. Any previous composition is cancelled
		/// first, so only the newest result is stored.
		/// </summary>
		private void CreateTexture()
		{
			if (DontNeedAnymore)
				return;

			if (NeedTextureUpdate)
			{
				NeedTextureUpdate = false;

				if (_createTextureCancelTokenSource != null)
				{
					_createTextureCancelTokenSource.Cancel();
					_createTextureCancelTokenSource.Dispose();
				}

				_createTextureCancelTokenSource = new CancellationTokenSource();
				var canceltoken = _createTextureCancelTokenSource.Token;

				Task.Run(() =>
				{
					var tiles = new List<Img32>();
					foreach (var layer in GetLayersNeededForTile(false))
					{
						if (canceltoken.IsCancellationRequested)
							return null;

						var img = layer.TilePreparer.EB47(Key);
						if (img != null)
							tiles.Add(img);
					}

					// When the layer images equal the cached set, the cached composite is returned
					// and nothing is redrawn.
					if (_cachedImage == null || !CompareTiles(tiles, _cachedImages))
					{
						var size =_mapControlQvx1.Layer.Basemap.OriginalTilePixelSize;
						var ir = new GraphicsRendererImg32OpenCv(size.Width, size.Height, _segments);
						// Images are overlaid in list order, which GetLayersNeededForTile gives as
						// ascending draw order.
						foreach (var img in tiles)
						{
							if (ir.Image == null)
								ir.Image = new Img32(size.Width, size.Height, kG.Pixel<byte>.Null());
							ir.Image.DrawOverlay(img);
						}

						if (QvxApp.Settings.Maps.TestDebug.UseInternalCaches)
						{
							_cachedImages = tiles;
							_cachedImage = ir.Image;
						}

						return ir.Image;
					}
					else
						return _cachedImage;
				}, canceltoken).ContinueWith(task =>
				{
					if (canceltoken.IsCancellationRequested)
					{
						NeedTextureUpdate = true;
						return;
					}

					// Resetting _textureId to zero makes CheckTexture build a texture from the new
					// image on the next render.
					if (task.Status == TaskStatus.RanToCompletion)
					{
						_image = task.Result;
						// The old texture id is parked here rather than deleted, because GL calls
						// belong on the render thread; CheckTexture deletes it once the new one
						// exists. An id parked earlier and not yet deleted stays parked.
						if (_textureId != 0)
							_textureIdOld = _textureId;
						_textureId = 0;
						_mapControlQvx1.RenderLoopController(eRenderLoopFlags.Render);
					}
				});
			}
		}

		/// <summary>
		/// Each layer renders into a fresh renderer sized by the export parameters. For raster
		/// sources in any format but JPG, alpha is capped at the map item's overlay alpha. An
		/// exception ends the loop and returns the layers drawn so far.
		/// </summary>
		internal async Task<IGraphicsRendererImg32> GetImageForExport(
			MapExportParameter exportparameter,
			bool onlymainmap = false)
		{
			var ir = new GraphicsRendererImg32OpenCv(exportparameter);
			try
			{
				foreach (var layer in GetLayersNeededForTile(onlymainmap))
				{
					// FullyCovering is reset before each layer, since a layer's RenderAsync may
					// change it.
					_area.FullyCovering = false;
					await layer.RenderAsync(_area, ir, null, CancellationToken.None);

					if (layer is RasterMapSource && exportparameter.Format != MapExportFormat.Raster_Jpg)
					{
						var m = layer.MarkEx.Mark as MapItem;
						var i = m.OverlayAlpha;

						if (i != 255)
							ir.Image.LimitAlpha(i);
					}
				}
			}
			catch (Exception)
			{
			}

			return ir;
		}

		/// <summary>
		/// With onlymainmap set, the result is just the basemap. Otherwise visible layers are
		/// sorted by descending DrawOrder and then reversed, so draw orders 3, 1, 2 come out as 1,
		/// 2, 3. An exception returns whatever was collected.
		/// </summary>
		private List<TileMap2Maps> GetLayersNeededForTile(bool onlymainmap)
		{
			if (onlymainmap)
			{
				var l = new List<TileMap2Maps>();
				l.Add(_mapControlQvx1.Layer.Basemap);
				return l;
			}

			var list = new List<TileMap2Maps>();

			try
			{
				foreach (var layer in _mapControlQvx1.Layer.Where(l => l.Visible).OrderByDescending(l => l.DrawOrder).ToList())
					list.Add(layer);
				list.Reverse();
			}
			catch (Exception)
			{
			}

			return list;
		}

		/// <summary>
		/// Texture 2D
		/// </summary>
		private void CheckTexture()
		{
			// The parked old texture is deleted only after its replacement exists. Without a
			// texture, the shared empty texture is bound instead.
			if (_textureId == 0 && _image != null)
			{
				_textureId = _image.CreateTexture(
					QvxApp.Settings.Maps.TextureQualityLinear);
				HelperOGL.DeleteTexture(ref _textureIdOld);
			}

			if (_textureId != 0)
				GL.BindTexture(TextureTarget.Texture2D, _textureId);
			else
				GL.BindTexture(TextureTarget.Texture2D, HelperOGL.EmptyTexture);
		}

		#endregion Texture

		public bool NeedMeshUpdate { get; set; }

		public void RefreshMesh()
		{
			// This sets the flag and cancels a running build, so the mesh is rebuilt on the next
			// render.
			NeedMeshUpdate = true;
			if(_meshCancelTokenSource != null)
				_meshCancelTokenSource.Cancel();
		}

		/// <summary>
		/// Mirrors CreateTexture. A cancelled build sets the flag again, and a null mesh leaves the
		/// current buffer in place.
		/// </summary>
		private void CreateMesh()
		{
			if (DontNeedAnymore)
				return;

			if (NeedMeshUpdate)
			{
				NeedMeshUpdate = false;
				if (_meshCancelTokenSource != null)
					_meshCancelTokenSource.Cancel();
				_meshCancelTokenSource = new CancellationTokenSource();
				var canceltoken = _meshCancelTokenSource.Token;

				Task.Run(() => TileMesh.GetMesh(_area, _segments, _mapControlQvx1, canceltoken), canceltoken).ContinueWith(task =>
				{
					if (canceltoken.IsCancellationRequested)
					{
						NeedMeshUpdate = true;
						return;
					}

					if (task.Status == TaskStatus.RanToCompletion &&
						task.Result != null)
					{
						_hasNewVertexBuffer = true;
						_vertexBuffer = task.Result;

						_mapControlQvx1.RenderLoopController(eRenderLoopFlags.TileMeshCreated);
					}
				});
			}
		}

		/// <summary>
		/// The layout is 32 bytes per vertex: 3 position floats at offset 0, 3 normal floats at 12
		/// and 2 texture floats at 24.
		/// </summary>
		private void CheckVertexArray(ShaderProgram a)
		{
			if (_hasNewVertexBuffer)
			{
				_hasNewVertexBuffer = false;
				HelperOGL.DeleteVertexArray(ref _vertexArray);
			}

			if (_vertexArray == null)
			{
				_vertexArray = new VertexArray<TextureVertexNormal>(_vertexBuffer, new[]
				{
					new VertexAttribute("vertexPosition", 3, VertexAttribPointerType.Float, 32, 0),
					new VertexAttribute("vertexNormal", 3, VertexAttribPointerType.Float, 32, 12),
					new VertexAttribute("vertexTexture", 2, VertexAttribPointerType.Float, 32, 24)
				});
				_vertexArray.Update(a);
			}
		}
	}
}
