/*
 * Loads and displays POI marks for a map layer, tile by tile and category by category. Init and
 * MarkChanged copy settings from the layer item into shared fields. MarkChanged also drops marks
 * and job keys when the categories or the style change. On each zoom, LoadSceneAndRender splits
 * the scene into search tiles and skips categories below their minimum level. For each tile key it
 * reads the local cache, falls back to LoadPoisAndAddToCacheAsync when server loading is on, saves
 * the result and hands it to DisplayPois, whose base version, like those for loading and search
 * radius, throws.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal;
using LanraVia.Pois;
using LanraVia.Cyterix;
using BelviVo;
using BelviVo.Renderthemes;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using File = System.IO.File;

namespace SylaNor.Maps.Source
{
	/// <summary>
	/// Loads POIs from server and puts it in cache.
	/// </summary>
	public class PoisLayer : VectorMapSource
	{
		protected internal MapmarksRendererWorld _poisRenderer;

		protected ViewModel _cache;   //Layer cache
		/// <summary>
		/// Holds one key for each category, tile and level suffix already handled, so no tile is
		/// loaded twice. A failed load or a cancellation removes the key so the tile can be tried
		/// again.
		/// </summary>
		protected ObjectCache<string, bool> _jobCache = new ObjectCache<string, bool>();   //Layer cache
		protected MapItem _mapItem;
		protected MapEx _mapex;
		protected RenderThemeEx _renderThemeEx;
		protected int _levelMin;
		protected bool _useCache;
		protected bool _loadFromServer;

		private List<Category> _currentsCats;
		/// <summary>
		/// Minimum scene level per category key, filled the first time each category is rendered.
		/// </summary>
		private Dictionary<string, int> _catMinLayer = new Dictionary<string, int>();

		/////////////////////////// MAP STUFF ////////////////////////////////
		public override void Init(IMarkEx layerItem, IMapControlQvx1 mapControl, ReportProgressDelegate progress)
		{
			_poisRenderer = new MapmarksRendererWorld(mapControl, layerItem.Mark.Name);
			RenderObjectTools.AddUnique(RenderObjectsWorld, _poisRenderer);

			layerItem.Mark.Layer = 70000;
			_mapex = layerItem as MapEx;
			_mapItem = layerItem.Mark as MapItem;
			_renderThemeEx = RenderThemeFactory.GetRenderTheme(_mapItem);
			_vmapSettings = _mapItem.Vecmapsettings;
			// Query markers in the URL set the minimum level: "?museum2" gives 12, "?poiss" gives
			// 1, and anything else gives 0. Because the museum test comes first, a URL containing
			// both markers gets 12.
			_levelMin = _mapItem.Url.ContainsCaseInvariant(@"?museum2") ? 12 : _mapItem.Url.ContainsCaseInvariant(@"?poiss") ? 1 : 0;

			_loadFromServer = _mapItem.UseServer;
			_useCache = _mapItem.UseCache;
			// The tile cache is opened only when caching is enabled.
			_cache = _useCache ? QvxApp.DatabaseFactory.GetTileCache(_mapItem) : null;

			(layerItem as MapEx).PoiSource = PoiManager.Create(_mapItem, _renderThemeEx);
			base.Init(layerItem, mapControl, progress);
		}

		public override void Dispose()
		{
			base.Dispose();
			_jobCache?.Dispose();
			_cache?.Dispose();
		}

		public override void MarkChanged(IMarkEx markEx, WhatsChanging whatsChanged)
		{
			MarkEx = markEx;  //just for a certainity

			_mapex = markEx as MapEx;
			_mapItem = markEx.Mark as MapItem;
			_vmapSettings = _mapItem.Vecmapsettings;
			_loadFromServer = _mapItem.UseServer;
			_useCache = _mapItem.UseCache;

			_cache = _useCache ? QvxApp.DatabaseFactory.GetTileCache(_mapItem) : null;

			if (whatsChanged == WhatsChanging.Categories) //check cat existence
			{
				var newcats = _mapex.VisiblePoiCategories;

				// _currentsCats is set only during rendering, so before the first render nothing
				// is compared and nothing is removed.
				foreach (var cat in _currentsCats ?? new List<Category>())
				{
					if (newcats.Find(c => c.Key == cat.Key) == null)  //not in lst
					{
						_poisRenderer.RemoveMarksByKey(cat.Key);

						//delete from cache
						foreach (var j in _jobCache.Where(j => j.Key.Contains(cat.Key)))
							_jobCache.RemoveItem(j.Key);
					}
				}
			}
			else if (whatsChanged == WhatsChanging.Style)
			{
				_poisRenderer.ClearAll();
				// Clearing every job key makes all tiles load again under the new style.
				_jobCache?.Clear();

				if (_renderThemeEx?.Name != _mapItem.Vecmapsettings.RenderTheme)
				{
					_renderThemeEx = RenderThemeFactory.GetRenderTheme(_mapItem);
					(markEx as MapEx).PoiSource.RenderthemeEx = _renderThemeEx;
				}
			}

			base.MarkChanged(markEx, whatsChanged);
		}

		public override async Task UpdateMarksAsync(object parameter, List<IMarkEx> hits)
		{
			_poisRenderer.CollectMarksAtPoint(parameter, hits);
		}

		protected virtual async Task<SearchResults> LoadPoisAndAddToCacheAsync(LocationArea tile1, string lockey, int scenelevel, Category cat)
		{
			throw new Exception("Server implementation not available.");
		}

		protected virtual int GetMinLevel(Category cat)
		{
			return _levelMin;
		}

		protected virtual string GetSubA(int sceneLevel)
		{
			return "";
		}
		protected virtual void DisplayPois(IEnumerable<PoiMark> pois, Category cat, int sceneOffset)
		{
			throw new Exception("Server implementation not available.");
		}

		protected override async Task PrepareZoomAsync(CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics)
		{
			await base.PrepareZoomAsync(cancellationtoken, graphics);

			// When printing, the marks already held are exported and no tiles are loaded.
			if (graphics.IsPrinting)
			{
				_poisRenderer.ExportMarks(this._scene, this._tile, graphics.ExportParameter);
				return;
			}
			if (cancellationtoken.IsCancellationRequested)
				return;

			await LoadSceneAndRender(this._tile, cancellationtoken, graphics, this._scene);
		}
		internal async Task LoadSceneAndRender(LocationArea scenetile, CancellationToken cancellationtoken, IGraphicsRendererImg32 graphics, IRenderScene scene)
		{
			if (graphics.IsPrinting)
			{
				_poisRenderer.ExportMarks(scene, this._tile, graphics.ExportParameter);
				return;
			}

			{
				var scenelevel = scenetile.Level + this._mapItem.Vecmapsettings.ZoomOffsetPois;  //NOTE: This zoom is not valid for tiles that cross level boundaries!
				this._poisRenderer.Suspended = (scenelevel < _levelMin);

				if (!this._poisRenderer.Suspended)
				{
					// The search radius and the key suffix use the tile's own level, while the
					// level checks use scenelevel, which includes the offset.
					var size = GetPoiSearchRadius(scenetile.Level);
					var tiles = scenetile.GetTilesAtSize(size);
					var subA = GetSubA(scenetile.Level);

					_currentsCats = _mapex.VisiblePoiCategories;

					foreach (var cat in _currentsCats)
					{
						if (!_catMinLayer.TryGetValue(cat.Key, out int mincatlayer))
						{
							mincatlayer = GetMinLevel(cat);
							_catMinLayer.Add(cat.Key, mincatlayer);
						}

						if (scenelevel < mincatlayer)
							continue;

						foreach (var tile in tiles)
						{
							// The same key serves the job cache and the tile cache. For example,
							// category key "food" at level 14 gives "food:", then the tile's
							// ToStringNWS text, then the GetSubA suffix such as ":14".
							var lockey = cat.Key + @":" + tile.ToStringNWS + subA;

							if (_jobCache != null)
							{
								if (_jobCache.ContainsKey(lockey))
									continue;
								_jobCache.AddItem(lockey, true);
							}

							IEnumerable<PoiMark> pois = _useCache ? _cache?.GetPoiMarks(lockey) : null; //this or _loadFromServer check below

							// The loader is called only when server loading is on and the cache
							// gave nothing, an empty sequence, or a sequence whose first item is
							// null.
							if (_loadFromServer && (pois == null || pois.FirstOrDefault() == null/* if null or 'dummy' - refresh*/))
							{
								var hits =
									await this.LoadPoisAndAddToCacheAsync(tile, lockey, scenelevel, cat);

								if (!hits.HasError)
								{
									pois = hits.Marks.Select(m => m.Mark as PoiMark);
									if (this._useCache)
									{
										var lockeys = (hits.Tag as Tuple<string, string>)?.Item1;  //via server

										// Before saving, each mark gets the tile key taken from
										// the result's Tag and category id 1.
										foreach (var p in pois)
										{
											p.TileKey = lockeys;
											p.IdCat = 1;
										}

										// SavePoiMarks returns the number of marks it stored. When
										// some but not all are stored, only marks with a positive
										// Id are displayed.
										var ns = _cache.SavePoiMarks(pois);
										if (ns == 0) //all already there
										{
											// When nothing new was stored, one placeholder mark is
											// saved under the same tile key, with an empty name,
											// Flags set to int.MinValue and the current ticks as
											// its id.
											var zero = new PoiMark()
											{
												Name = "",
												Flags = int.MinValue,
												OriginalId = DateTime.Now.Ticks,
												IdCat = 1,
												TileKey = lockeys
											};

											ns = _cache.SavePoiMarks(new List<PoiMark> { zero });
										}
										else if (ns < pois.Count())
											pois = pois.Where(p => p.Id > 0);
									}
								}
								else
								{
									// After a failed load nothing is displayed for the tile, and
									// removing its key lets a later pass retry it.
									_jobCache?.RemoveItem(lockey);
									continue;
								}
							}

							if (cancellationtoken.IsCancellationRequested)
							{
								// Cancellation also frees the key and ends the whole pass, so the
								// remaining tiles and categories stay unloaded.
								_jobCache?.RemoveItem(lockey);
								return;
							}

							//displays pois to renderer
							if (pois != null)
								this.DisplayPois(pois, cat, this._vmapSettings.ZoomOffsetPois);
						}
					}
				}
			}
		}

		protected virtual double GetPoiSearchRadius(int sceneLevel)
		{
			throw new NotSupportedException();
		}
	}
}
