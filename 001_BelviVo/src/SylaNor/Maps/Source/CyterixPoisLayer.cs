/*
 * Serves POI marks from a local vector map rather than a server, and plugs into the tile loop that
 * PoisLayer drives. The constructor copies settings from the layer item. SetRenderer supplies the
 * render theme that DisplayPois reads, so it must be called before any display unless Init has
 * already set a theme. The overrides tell the loop how to key tiles, how wide to search, when to
 * skip a category, where marks come from and how they are styled.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Pois;
using LanraVia.Portal;
using LanraVia.Cyterix;
using LanraVia.Tiles;
using SylaNor.Maps.World;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SylaNor.Maps.Source
{
	/// <summary>
	/// Loads POIs from server and puts it in cache.
	/// </summary>
	public class CyterixPoisLayer : PoisLayer
	{
		private VectorMap _vecMap;


		public CyterixPoisLayer(VectorMap vmap, IMarkEx layerItem, IMapControlQvx1 mapControl)
		{
			_vecMap = vmap;
			_mapControl = mapControl;

			_poisRenderer = new MapmarksRendererWorld(mapControl, layerItem.Mark.Name);
			RenderObjectTools.AddUnique(RenderObjectsWorld, _poisRenderer);
			this.MarkEx = layerItem;
			_mapex = layerItem as MapEx;
			_mapItem = layerItem.Mark as MapItem;

			_vmapSettings = _mapItem.Vecmapsettings;
			// Fixed minimum scene level for this layer; the base loop suspends the renderer below
			// it.
			_levelMin = 2;
			_loadFromServer = _mapItem.UseServer;
			_useCache = _mapItem.UseCache;
		}


		public void SetRenderer(RenderThemeEx cjRenderTheme)
		{
			this._renderThemeEx = cjRenderTheme;
		}

		protected override string GetSubA(int sceneLevel)
		{
			// Appending the level makes every tile key level-specific: level 14 gives ":14", so
			// the same area is loaded again at each zoom.
			return @":" + sceneLevel.ToString();
		}


		protected override double GetPoiSearchRadius(int sceneLevel)
		{
			// The radius is ten tile widths, capped at 45 degrees: a width of 0.5 gives 5, and a
			// width of 6 gives 60, which is cut to 45.
			var wsize = TileLevel.GetTileWidthDegree(sceneLevel);
			return Math.Min(45.0, wsize * 10);  //so tile is an avg tile 10X10
		}

		protected override async Task<SearchResults> LoadPoisAndAddToCacheAsync(LocationArea tile1, string lockey, int scenelevel, Category cat)
		{
			var cats = _vecMap.GetStylePoiFilter(cat, _mapex.PoiSource);
			var pois = _vecMap.GetPoisInArea(tile1.North, tile1.South, tile1.East, tile1.West, scenelevel, cats);

			var r = new SearchResults
			{
				Marks = pois.Select(p => (IMarkEx)new PoiMarkEx(p)).ToList()
			};

			return r;
		}

		protected override int GetMinLevel(Category cat)
		{
			var cats = _vecMap.GetStylePoiFilter(cat, _mapex.PoiSource);
			
			return _vecMap.GetPoisMinLayer(cats);
		}

		protected override void DisplayPois(IEnumerable<PoiMark> pois, Category cat, int sceneOffset)
		{
			foreach (var p in pois)
			{
				var poi = p.Tag as Poi;

				var style = _renderThemeEx.GetStyleRender(poi);
				if (style.HasNodeStyles && !style.Unknown)
				{
					SingleStyle constStyle = null;
					var styleList = new List<SingleStyle>();
					var txtList = new List<string>();

					foreach (var s in style.Styles)
					{
						// The zoom window starts at the POI's own zoom less the offset, so Z 15
						// with offset 2 gives MinZoom 13. A MaxZoom below that, say 10, is raised
						// to 32 so the window is not empty.
						s.MinZoom = poi.Z - sceneOffset;
						if (s.MaxZoom < s.MinZoom)
							s.MaxZoom = 32;

						s.Draworder += (int)poi.Z;

						if (s.IsPoiOk)
						{
							// If several styles pass IsPoiOk, the last one is used.
							constStyle = s;
							//OK: IsLabel == false also for pois of type text-text or image-text
						}
						else if (s.IsLabel)
						{
							string text = CyterixHelper.GetLabelK(poi, s.K);
							if (!string.IsNullOrEmpty(text))
							{
								styleList.Add(s);
								txtList.Add(text);
							}
						}
					}

					// When no labelled style yields text, the POI's own label is passed with a
					// non-rendering label style, which keeps the style and text lists the same
					// length.
					if (styleList.Count == 0)
					{
						styleList.Add(SingleStyle.LabelDontRender);
						txtList.Add(poi.Label);
					}

					if (constStyle != null || styleList.Count > 0)
					{
						var link = _vecMap.GetUrlItem(poi);
						var tags = _vecMap.IsT4A() ? _vecMap.MakeInfoT4A(poi.Info, link) : new TagsList(poi.Info).ToInfo(link);

						_poisRenderer.AddPoi(
							constStyle,
							styleList,
							txtList,
							new Coordinate(poi.Lat, poi.Lon),
							OpenTK.Vector3.Zero,
							_vmapSettings.IconFactor,
							_vmapSettings.FontFactor,
							tags, cat.Key, false, poi.Id);
					}
				}
			}

			this._poisRenderer._needVisibleCheck = true;
		}

	}
}
