/*
 * Turns the user's search settings into searches queued on a MultiSearch, awaits them and sorts
 * the combined marks. The public methods return early with a SearchResults holding an error
 * message when required input is missing, such as empty text or an invalid centre point. The
 * region filter decides whether a search is worldwide or limited to a radius around the map
 * cursor, the device location or the visible map area. It also steers the sort order that
 * SortResult applies at the end through the nested comparers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Geo;
using LanraVia.Db;
using LanraVia.Localization;
using LanraVia.Cyterix;

namespace LanraVia.Portal
{
    public class SearchTools
    {
        /// <summary>
        /// Queues one geocoding search on use_this_server, which is GoogleGeocode by default. A
        /// worldwide search is sorted by name, and a search within radiusmeter of the cursor or the
        /// device location is sorted by distance.
        /// </summary>
        public static async Task<SearchResults> SeachAddressOnline(
            string searchtext,
            eSearchRegion regionfilter,
            int radiusmeter,
            Coordinate cursorlocation,
            Coordinate mylocation,
            eSearchWhere use_this_server = eSearchWhere.GoogleGeocode)
        {
            // Text made only of whitespace counts as empty here, so no search is queued for it.
            if (string.IsNullOrWhiteSpace(searchtext))
                return new SearchResults { ErrorMessage = AppResources.FindSpecFilter };

            var multisearch = new MultiSearch();
            // The sort starts as None, so a region other than the three handled below queues no
            // job and leaves the results unsorted.
            eSortResult sort = eSortResult.None;

            if (regionfilter == eSearchRegion.All)
            {
                sort = eSortResult.Name;
                multisearch.AddPortalSearch(use_this_server, searchtext);  // World search
            }
            else if (regionfilter == eSearchRegion.RadiusAroundMapCursor)
            {
                // An invalid cursor position ends the search before any job is queued.
                if (!cursorlocation.IsOk)
                    return new SearchResults { ErrorMessage = AppResources.MessageSetCursor };

                sort = eSortResult.Distance;
                multisearch.AddPortalSearch(use_this_server, searchtext, cursorlocation, radiusmeter);
            }
            else if (regionfilter == eSearchRegion.RadiusAroundMyLocation)
            {
                if(!mylocation.IsOk)
                    return new SearchResults { ErrorMessage = AppResources.TextNoGpsPosition };

                sort = eSortResult.Distance;
                multisearch.AddPortalSearch(use_this_server, searchtext, mylocation, radiusmeter);
            }

            // The queued job is awaited, and the marks it returns are reordered in place before
            // the result is handed back.
            var result = await multisearch.AsyncSearchAllJobs();
            SortResult(result, sort);
            return result;
        }

        /// <summary>
        /// Searches the local databases from allmydata, or the vector maps when whichdbs is Qmvs,
        /// with an optional text filter and an optional circular area. Radius regions sort by
        /// distance, and every other region sorts by name.
        /// </summary>
        public static async Task<SearchResults> SeachDatabasesLocal(
            string searchtext,
            eSearchRegion regionfilter,
            int radiusmeter,
            Coordinate cursorlocation,
            Coordinate mylocation,
            eSearchDbFieldsFlags searchdbflags,
            eSearchInWhichDbs whichdbs, 
            IAllDatatabases allmydata)
        {
            var multisearch = new MultiSearch();
            eSortResult sort = eSortResult.None;
            // The filter stays an empty string unless Destinations or Favourites is chosen.
            var filter = "";
            // Only rejects the case where all three are unset together: no database choice, a
            // worldwide region and empty text. Setting any one of them lets the search run.
            if (whichdbs == eSearchInWhichDbs.None && regionfilter == eSearchRegion.All && string.IsNullOrEmpty(searchtext))
                return new SearchResults { ErrorMessage = AppResources.FindSpecFilter };

            if (whichdbs == eSearchInWhichDbs.Destinations)
            {
                // Produces " ([flags]&2048)=2048 ", which keeps only rows whose flags field has
                // every bit of 2048 set.
                filter = string.Format(" ([flags]&{0})={0} ", 2048);
                sort = eSortResult.LastUsed;
            }
            else if (whichdbs == eSearchInWhichDbs.Favourites)
            {
                // Appending to the empty filter gives " [rating]>0 ", which keeps rows with a
                // positive rating.
                filter += " [rating]>0 ";
                sort = eSortResult.Rating;
            }

            // area and center stay null unless a radius region is chosen, and they are passed on
            // as they are.
            LocationArea area = null;
            Coordinate center = null;
            if (regionfilter == eSearchRegion.RadiusAroundMapCursor)
            {
                if (!cursorlocation.IsOk)
                    return new SearchResults { ErrorMessage = AppResources.MessageSetCursor };

                // The circle is built from the chosen point and radiusmeter, and its Center
                // becomes the reference point handed to the searches.
                area = new LocationArea(cursorlocation, radiusmeter);
                center = area.Center;
                sort = eSortResult.Distance; // or LastUsed
            }
            else if (regionfilter == eSearchRegion.RadiusAroundMyLocation)
            {
                if (!mylocation.IsOk)
                    return new SearchResults { ErrorMessage = AppResources.TextNoGpsPosition };

                area = new LocationArea(mylocation, radiusmeter);
                sort = eSortResult.Distance; // or LastUsed
                center = area.Center;
            }
            else
                sort = eSortResult.Name;

            // The jobs below are queued on a MultiSearch constructed with allmydata.
            multisearch = new MultiSearch(allmydata);
            if (whichdbs == eSearchInWhichDbs.Qmvs)
            {
                // For Qmvs, a single vector map job is queued with a null map and no database
                // search, using center, radiusmeter and the field flags.
                multisearch.AddVectormapSearch(null, searchtext, center, radiusmeter, null, searchdbflags);
            }
            else
            {
                // Every database in allmydata.AllDBs is handed over as a list, together with the
                // filter, the area and the radius.
                multisearch.AddDatabaseSearch(allmydata.AllDBs.ToList(), searchtext, filter, center, 
                    whichdbs, searchdbflags, area, radiusmeter);
            }

            var result = await multisearch.AsyncSearchAllJobs();
            SortResult(result, sort);
            return result;
        }

        // map style search
        public static async Task<SearchResults> SeachMap(string searchtext, 
            eSearchRegion regionfilter,
            int radiusmeter,
            Coordinate cursorlocation,
            Coordinate mylocation,
            eSearchInWhichDbsMappage whichdbsmap,
            eSearchDbFieldsFlags searchdbflags,
            eSearchInWhichDbs whichdbs,
            LocationArea visarea,
            List<ViewModel> searchindbs, // visible dbs
            List<IMarkEx> loadedqmvs // visible qmvs
            )
        {
            // Empty text stops the map search at once. In every other case the visible area's
            // centre is the reference point for all queued jobs, and the results are sorted by
            // distance.
            if (string.IsNullOrEmpty(searchtext))
                return new SearchResults { ErrorMessage = AppResources.FindAddressHint1 };

            var multisearch = new MultiSearch();
            eSortResult sort = eSortResult.Distance;

            if (regionfilter == eSearchRegion.All)
            {
                // A worldwide search passes a radius of 0.
                radiusmeter = 0;
            }
            else if (regionfilter == eSearchRegion.CurrentMapDetail)
            {
                // Half the visible width becomes the radius; for example, a view 3000 m wide gives
                // 1500. For other regions the caller's radiusmeter is kept.
                radiusmeter = (int)(visarea.WidthInMeter / 2);
            }

            // What3Words search?
            if (searchtext.Contains(".") && What3Words.IsWhat3Word(searchtext))
            {
                multisearch.AddPortalSearch(eSearchWhere.What3WordsForward, searchtext, visarea.Center, radiusmeter);
            }
            else
            {
                // Search in all maps?
                if (whichdbsmap.HasFlag(eSearchInWhichDbsMappage.CurrentMap))
                {
                    var loaded = loadedqmvs;
                    // The foreach casts each item of loadedqmvs to MapEx. Hidden maps and maps
                    // without a VectorMap queue no job.
                    foreach (MapEx qmap in loaded)
                    {
                        if (qmap.Hidden || qmap.VectorMap == null)
                            continue;

                        multisearch.AddVectormapSearch(qmap.VectorMap, searchtext, 
                            visarea.Center, radiusmeter, null, searchdbflags);
                    }
                }

                // Search in all adressdbs?
                if (whichdbsmap.HasFlag(eSearchInWhichDbsMappage.LocalDbs))
                {
                    // The visible databases are searched with an empty filter around the map
                    // centre, without passing an area or a radius.
                    multisearch.AddDatabaseSearch(searchindbs, searchtext, "",
                        visarea.Center, whichdbs, searchdbflags);
                }

                // Search map region online
                if (whichdbsmap.HasFlag(eSearchInWhichDbsMappage.OnlinePortal))
                    multisearch.AddPortalSearch(eSearchWhere.GoogleGeocode, searchtext, visarea.Center, radiusmeter);
            }

            var result = await multisearch.AsyncSearchAllJobs();
            SortResult(result, sort);

            // The suffix names the device location when mylocation is set, valid and close to the
            // visible centre by IsCoordinatesClose. Otherwise it names the map centre.
            if (mylocation != null && mylocation.IsOk && 
                Coordinate.IsCoordinatesClose(mylocation, visarea.Center, 0.0001, 1.0))
            {
                result.Suffix = $" {AppResources.FindAreaLocation}";
            }
            else
            {
                result.Suffix = $" {AppResources.AroundMapCenter}";
            }
            return result;
        }

        /// <summary>
        /// Queues one search on portalwhere, carrying the category and user id, and sorts the
        /// results by distance. All is treated like RadiusAroundMapCursor and needs a valid cursor.
        /// Any other region queues no job, though the search is still awaited.
        /// </summary>
        public static async Task<SearchResults> SeachPortalOnline(
            string searchtext,
            eSearchRegion regionfilter,
            int radiusmeter,
            Coordinate cursorlocation,
            Coordinate mylocation,
            string portaluserid, string portalcategorie,
            eSearchWhere portalwhere)
        {
            var multisearch = new MultiSearch();
            eSortResult sort = eSortResult.Distance;
            if (regionfilter == eSearchRegion.All || regionfilter == eSearchRegion.RadiusAroundMapCursor)
            {
                if(cursorlocation.IsOk) // Set in description box?
                    multisearch.AddPortalSearch(portalwhere, 
                        searchtext, cursorlocation, radiusmeter, portalcategorie, portaluserid, null);
                else
                    return new SearchResults { ErrorMessage = AppResources.MessageSetCursor };
            }
            else if (regionfilter == eSearchRegion.RadiusAroundMyLocation)
            {
                if (mylocation.IsOk)
                    multisearch.AddPortalSearch(portalwhere, searchtext, 
                        mylocation, radiusmeter, portalcategorie, portaluserid);
                else
                    return new SearchResults { ErrorMessage = AppResources.TextNoGpsPosition };
            }

            var result = await multisearch.AsyncSearchAllJobs();
            SortResult(result, sort);
            return result;
        }

        /// <summary>
        /// Orders marks by ascending Vector.Distance. A pair where either mark has no Vector
        /// compares as equal.
        /// </summary>
        class SortDist : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y)
            {
                if (x.Vector != null && y.Vector != null)
                {
                    return x.Vector.Distance.CompareTo(y.Vector.Distance);
                }
                return 0;
            }
        }

        /// <summary>
        /// The arguments are swapped so the most recently modified mark comes first.
        /// </summary>
        class SortLastUsed : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y) => y.Mark.Modified.CompareTo(x.Mark.Modified);
        }
        /// <summary>
        /// The arguments are swapped so the newest created mark comes first.
        /// </summary>
        class SortCreated : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y) => y.Mark.Created.CompareTo(x.Mark.Created);
        }
        /// <summary>
        /// The arguments are swapped so the highest rating comes first.
        /// </summary>
        class SortRating : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y) => y.Mark.Rating.CompareTo(x.Mark.Rating);
        }
        /// <summary>
        /// Orders by ascending Scale after treating each Mark as a MapItem.
        /// </summary>
        class SortScale : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y) => (x.Mark as MapItem).Scale.CompareTo((y.Mark as MapItem).Scale);
        }
        /// <summary>
        /// String.Compare with two strings uses the current culture and is case-sensitive, and a
        /// null name sorts before any text.
        /// </summary>
        class SortName : Comparer<IMarkEx>
        {
            public override int Compare(IMarkEx x, IMarkEx y) => String.Compare(x.Mark.Name, y.Mark.Name);
        }

        /// <summary>
        /// Sorts result.Marks in place with the comparer that matches sort. None, or any value
        /// without a branch, leaves the order as it is, and a result with no hits is returned
        /// untouched.
        /// </summary>
        public static void SortResult(SearchResults result, eSortResult sort)
        {
            if (!result.HasResult)
                return;

            if (sort == eSortResult.Distance)
                result.Marks.Sort(new SortDist());
            else if (sort == eSortResult.LastUsed)
                result.Marks.Sort(new SortLastUsed());
            else if (sort == eSortResult.Rating)
                result.Marks.Sort(new SortRating());
            else if (sort == eSortResult.Name)
                result.Marks.Sort(new SortName());
            else if (sort == eSortResult.Scale)
                result.Marks.Sort(new SortScale());
        }
    }
}
