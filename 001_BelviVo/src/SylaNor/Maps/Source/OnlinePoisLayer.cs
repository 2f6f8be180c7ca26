/*
 * Fetches points of interest for one tile and one category through an online search and styles
 * them for the POI renderer. GetPoiSearchRadius picks a query size once from the map item's URL
 * and keeps it. LoadPoisAndAddToCacheAsync turns the item's Source into an eSearchWhere value and
 * runs a SearchJob for the tile and category key. DisplayPois resolves each mark's symbol, sets
 * its sizes and flag style, and passes the whole list to _poisRenderer under the category key.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Geo;
using SylaNor.Maps.Scene;
using SylaNor.Maps.World;
using LanraVia.Portal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Maps;
using LanraVia.Db.Style;
using LanraVia.Cyterix;

namespace SylaNor.Maps.Source
{
  /// <summary>
  /// an online map source like overpass
  /// </summary>
  public class OnlinePoisLayer : PoisLayer
  {
    private double _querySizeDegree;

    public OnlinePoisLayer() : base()
    {
      var x = kG.pya.KLDsXz();
    }

    /// <summary>
    /// The query_size_degree argument is not used; the size comes from the map item URL. Zero means
    /// not yet computed, and every branch sets a nonzero value, so the URL is checked only on the
    /// first call.
    /// </summary>
    protected override double GetPoiSearchRadius(int query_size_degree)
    {
      if (_querySizeDegree == 0)
      {
        // pass a smaller query sie on these
        if (_mapItem.Url.ContainsCaseInvariant(kG.lyn.QeBC(6650))) _querySizeDegree = 1.0f;
        else if (_mapItem.Url.ContainsCaseInvariant(kG.lyn.QeBC(6682))) _querySizeDegree = 4.5f;
        // pass full query size of 10 degrees otherwise
        else _querySizeDegree = 10f;
      }
      return _querySizeDegree;
    }

    protected override async Task<SearchResults> LoadPoisAndAddToCacheAsync(LocationArea tile1, string tilekey, int query_size_degree, Category cat)
    {
      // When Source names no eSearchWhere member, TryParse sets eWhere to the enum's default value
      // and the job runs with that.
      Enum.TryParse(_mapItem.Source, out eSearchWhere eWhere);
      SearchJob job = new SearchJob(eWhere)
      {
        PointsInArea = tile1,
        MaxResults = 0,
        Key = cat.Key,
        Tag = Tuple.Create(tilekey, cat.Icon)
      };
      var r = await MultiSearch.AsyncSearchJob(job, null);
      // The results carry the job's tuple of tile key and category icon.
      r.Tag = job.Tag;
      return r;
    }

    protected override void DisplayPois(IEnumerable<PoiMark> pois, Category cat, int todo)
    {
      // The list is built once so the marks styled below are the same objects handed to the
      // renderer.
      List<PoiMark> values = pois.ToList();
      foreach (PoiMark wp in values)
      {
        // Marks at exactly 0,0 are left unstyled but stay in the list passed to AddPoiMarks.
        if (wp.Lat != 0 || wp.Lon != 0)
        {
          var sty = wp as IMarkStyle;
          var symb = sty.Symbol ?? "";
          // A symbol containing the text returned by QeBC(5022) is replaced with the image the
          // render theme loads for it.
          if (symb.Contains(kG.lyn.QeBC(5022)))
            sty.Symbol = _renderThemeEx.MapsforgeLoadImageBase64(symb);

          // Marks with no symbol fall back to the category icon, which gets the same conversion.
          if (string.IsNullOrEmpty(sty.Symbol))
          {
            sty.Symbol = cat.Icon;
            if (sty.Symbol.Contains(kG.lyn.QeBC(5022)))
              sty.Symbol = _renderThemeEx.MapsforgeLoadImageBase64(sty.Symbol);
          }
          // Sizes scale with the settings factors and the cast truncates, for example IconFactor
          // 1.5 gives 195 and FontFactor 0.8 gives 80.
          sty.Size1 = (int)(130 * _vmapSettings.IconFactor);
          sty.Size2 = (int)(100 * _vmapSettings.FontFactor);
          sty.Flagstyle = (int)EnumsConsts.eFlagsStyle.UseBitmapColors;
          if (wp.Id != 0)
            wp.Id = 0; // 0 auf dem Karton bedeutet an der Basis verankern statt am unteren Ende
        }
      }
      _poisRenderer.AddPoiMarks(values, cat.Key);
    }
  }
}
