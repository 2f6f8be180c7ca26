/*
 * Collects search jobs of several kinds (online portals, radius searches, local databases and
 * vector maps) in a list, then runs them one after another and merges their hits into one result
 * set. The Add methods only queue SearchJob objects and record the latest center and radius.
 * AsyncSearchAllJobs walks the queue, picks a portal for each job through CreateServer, and
 * reports partial results through callbacks. One static cancellation source is shared by all
 * instances, so starting a search signals any earlier one to stop. The static helpers use the same
 * job dispatch for single reverse-address and nearby-road lookups.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Portal.Geonames;
using LanraVia.Cyterix;
using LanraVia.Search;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Portal
{
  /// <summary>
  /// Add jobs first, then call AsyncSearchAllJobs; the job list is never cleared here, so a second
  /// call reruns every queued job.
  /// </summary>
  public class MultiSearch
  {
    /// <summary>
    /// Needed only when AddVectormapSearch gets no map; it stays null if the constructor is given
    /// none.
    /// </summary>
    IAllDatatabases _allMyData = null;
    List<SearchJob> _jobs;
    /// <summary>
    /// Holds the center of the most recently added job that has one; after each job every hit's
    /// vector start is set from it.
    /// </summary>
    Coordinate _center = null;
    /// <summary>
    /// Set only by AddVectormapSearch and the long AddPortalSearch, and passed to PrepareStatus at
    /// the end.
    /// </summary>
    int _radiusMeter;
    /// <summary>
    /// Copied into MaxResults: 20 for online portals, 50 for local databases and vector maps; a job
    /// returning at least this many hits is flagged as maybe having more.
    /// </summary>
    int _maxHitsOnline = 20;
    int _maxHitsOffline = 50;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MultiSearch(IAllDatatabases allmydata = null)
    {
      _jobs = new List<SearchJob>();
      _center = null;

      _allMyData = allmydata;
    }

    public int CountJobs {[MethodImpl(MethodImplOptions.NoInlining)] get { return _jobs.Count; } }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddRadiusSearch(eSearchWhere where, string query, Coordinate center, int radius_meter, string categorie = null, string userid = null)
    {
      // GeoNames jobs get ten times the radius, e.g. 500 m becomes 5000 m. Radius jobs set no
      // MaxResults and leave _radiusMeter unchanged.
      if (where == eSearchWhere.GeoNamesOrg) { radius_meter *= 10; }
      _center = center;
      _jobs.Add(new SearchJob(where)
      {
        Key = categorie,
        Phrase = query,
        Center = _center,
        Radius_meter = radius_meter,
        UserId = userid
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddVectormapSearch(VectorMap vecmap, string query, Coordinate center, int radius_meter, string where, eSearchDbFieldsFlags flags)
    {
      // With a null map the loop depends on _allMyData; each opened map is passed back into this
      // method, which then takes the else branch.
      if (vecmap == null)
      {
        foreach (var viewmodel in _allMyData.AllDBs)
        {
          if (viewmodel.HasMaps)
          {
            // With no map given, one job is queued for each local .cyterix map in every database, each
            // with its own read-only connection.
            foreach (var map in viewmodel.GetMaps(0, null, " url LIKE \"%.cyterix\"").ToList())
            {
              string path = map.UrlLocal;
              SQLiteConnectionEx Sqlitex = _allMyData.OpenNewSqliteDb(path, true);

              vecmap = new VectorMap(Sqlitex);
              vecmap.OpenForRead(null, null);

              AddVectormapSearch(vecmap, query, center, radius_meter, where, flags);
            }
          }
        }
      }
      else
      {
        string key = "ways";

        List<string> list = new List<string>();
        if (flags.HasFlag(eSearchDbFieldsFlags.Name)) list.Add("pois_name");
        if (flags.HasFlag(eSearchDbFieldsFlags.Info)) list.Add("pois_info");
        if (flags.HasFlag(eSearchDbFieldsFlags.Style)) list.Add("key_value");
        if (flags.HasFlag(eSearchDbFieldsFlags.Ways)) list.Add("ways");
        // Each selected flag adds a table name to Key, e.g. Name and Ways give "pois_name,ways";
        // with none of the four set, only "ways" is searched.
        key = list.Count > 0 ? string.Join(",", list) : "ways";

        _radiusMeter = radius_meter;
        _center = center;
        _jobs.Add(new SearchJob(eSearchWhere.Cyterix)
        {
          Key = key,
          Phrase = query,
          Where = where,
          Center = _center,
          MaxResults = _maxHitsOffline,
          Radius_meter = radius_meter,
          Vectormap = vecmap
        });
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPortalSearch(eSearchWhere where, string query, Coordinate center, int radius_meter, string categorie = null, string userid = null, string categorie2 = null)
    {
      // Vector map jobs need a VectorMap and are added through AddVectormapSearch, so Cyterix and None
      // are ignored here.
      if (where == eSearchWhere.Cyterix || where == eSearchWhere.None) return;

      _radiusMeter = radius_meter;
      _center = center;
      _jobs.Add(new SearchJob(where)
      {
        Key = categorie,
        Key2 = categorie2,
        Phrase = query,
        Center = _center,
        MaxResults = _maxHitsOnline,
        Radius_meter = radius_meter,
        UserId = userid
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPortalSearch(eSearchWhere where, string query)
    {
      // This overload sets no center or radius, so _center and _radiusMeter keep whatever earlier
      // jobs left.
      _jobs.Add(new SearchJob(where)
      {
        Phrase = query,
        MaxResults = _maxHitsOnline
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddDatabaseSearch(List<ViewModel> dbs, string find, string andfilter, Coordinate center, eSearchInWhichDbs whichdbs, eSearchDbFieldsFlags flags, LocationArea area = null, int radius_meter = 0)
    {
      if (dbs == null) return;

      _center = center;
      string wherex = "";
      List<string> list = new List<string>();
      if (!String.IsNullOrWhiteSpace(find))
      {
        // Single quotes are doubled for the SQL literal, e.g. it's becomes it''s. Name is searched
        // when selected or when no flags are set at all; SqlWhere adds the raw text as its own
        // condition.
        string findEscaped = find.Replace("'", "''");
        if (flags.HasFlag(eSearchDbFieldsFlags.Name) || flags == eSearchDbFieldsFlags.None)
          list.Add(string.Format(" [name] LIKE '%{0}%' ", findEscaped));
        if (flags.HasFlag(eSearchDbFieldsFlags.Info))
          list.Add(string.Format(" [info] LIKE '%{0}%' ", findEscaped));
        if (flags.HasFlag(eSearchDbFieldsFlags.SqlWhere))
          list.Add(find);

        if (whichdbs == eSearchInWhichDbs.Photos)
          list.Add(string.Format(Photo.SqlExtraSearch, findEscaped));

        // A non-blank find with no clause to apply queues no jobs at all.
        if (list.Count == 0) return;

        wherex = "(" + string.Join(" OR ", list.ToArray()) + ") ";
      }

      // Drops maps whose url starts with http when online maps are not wanted.
      if (flags.HasFlag(eSearchDbFieldsFlags.NoOnlinemaps) && whichdbs.HasFlag(eSearchInWhichDbs.Maps))
      {
        string filter = string.Format(" [url] NOT LIKE 'http%' ");
        HelperX.AddToString(ref wherex, " AND ", filter);
      }

      if (!String.IsNullOrWhiteSpace(andfilter))
      {
        HelperX.AddToString(ref wherex, " AND ", andfilter);
      }

      // Without an explicit area, a positive radius around a valid center builds one.
      if (area == null && radius_meter > 0 && Coordinate.IsCoordinateOk(center))
        area = new LocationArea(center, radius_meter);
      // Waypoints and photos get a separate copy from maps because their geographic filters use
      // different columns.
      string whereWaypoints = wherex;
      string whereMaps = wherex;

      if (area != null)
      {
        if (whichdbs.HasFlag(eSearchInWhichDbs.Wps) || whichdbs.HasFlag(eSearchInWhichDbs.Photos))
        {
          var filter = string.Format("[Lat] BETWEEN {0} AND {1} AND [Lon] BETWEEN {2} AND {3}", area.South, area.North, area.West, area.East);
          // Numbers written with a decimal comma by the current culture become SQL numbers, e.g.
          // 47,25 becomes 47.25; the template itself contains no commas.
          filter = filter.Replace(",", ".");
          HelperX.AddToString(ref whereWaypoints, " AND ", filter);
        }
        if (whichdbs.HasFlag(eSearchInWhichDbs.Maps))
        {
          // Map rows store their own bounds, so this keeps maps whose rectangle overlaps the area:
          // for an area of 47 to 48 N, a map spanning 47.5 to 49 N passes because 47.5 < 48 and 49
          // > 47.
          var filter = string.Format(" AreaSouth < {0} AND  AreaNorth > {1} AND  AreaWest  < {2} AND  AreaEast  > {3} ", area.North.FormatDouble5US(), area.South.FormatDouble5US(), area.East.FormatDouble5US(), area.West.FormatDouble5US());
          HelperX.AddToString(ref whereMaps, " AND ", filter);
        }
      }

      // If any LIKE condition is present, COLLATE NOCASE is appended to the end of each clause
      // string.
      if (wherex.ContainsCaseInvariant("LIKE"))
      {
        wherex += " COLLATE NOCASE";
        whereMaps += " COLLATE NOCASE";
        whereWaypoints += " COLLATE NOCASE";
      }

      foreach (var db in dbs)
      {
        // Favourites and destinations are queued as waypoint jobs with the same filter; each
        // database gets one job for each selected data type.
        if (whichdbs.HasFlag(eSearchInWhichDbs.Wps) || whichdbs.HasFlag(eSearchInWhichDbs.Favourites) || whichdbs.HasFlag(eSearchInWhichDbs.Destinations))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Waypoint,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            Phrase = whereWaypoints
          });
        }

        if (whichdbs.HasFlag(eSearchInWhichDbs.Photos))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Photo,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            Phrase = whereWaypoints
          });
        }

        // Routes, tracks, drawings and projects use the filter without coordinates and receive the
        // area through PointsInArea instead.
        if (whichdbs.HasFlag(eSearchInWhichDbs.Routes))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Route,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            PointsInArea = area,
            Phrase = wherex
          });
        }

        if (whichdbs.HasFlag(eSearchInWhichDbs.Tracks))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Track,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            PointsInArea = area,
            Phrase = wherex
          });
        }

        if (whichdbs.HasFlag(eSearchInWhichDbs.Drawings))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Drawing,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            PointsInArea = area,
            Phrase = wherex
          });
        }

        if (whichdbs.HasFlag(eSearchInWhichDbs.Projects))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Project,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            PointsInArea = area,
            Phrase = wherex
          });
        }

        if (whichdbs.HasFlag(eSearchInWhichDbs.Maps))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Map,
            MaxResults = _maxHitsOffline,
            Radius_meter = radius_meter,
            Phrase = whereMaps
          });
        }

        // Categories carry no radius or area filter.
        if (whichdbs.HasFlag(eSearchInWhichDbs.Categories))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Categorie,
            MaxResults = _maxHitsOffline,
            Phrase = wherex
          });
        }

        // The database job searches the raw find text rather than the built clause.
        if (whichdbs.HasFlag(eSearchInWhichDbs.Dbs))
        {
          _jobs.Add(new SearchJob(eSearchWhere.Database)
          {
            Viewmodel = db,
            Datatype = eDatatypes.Database,
            MaxResults = _maxHitsOffline,
            Phrase = find
          });
        }
      }
    }

    /// <summary>
    /// Static, so it is shared by every MultiSearch instance.
    /// </summary>
    private static CancellationTokenSource _checkCancelTokenSource = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CancelSearches()
    {
      // Any exception from cancelling or disposing is swallowed; the field is cleared so the next
      // search creates a fresh source.
      try
      {
        if (_checkCancelTokenSource != null)
        {
          _checkCancelTokenSource.Cancel();
          _checkCancelTokenSource.Dispose();
          _checkCancelTokenSource = null;
        }
      }
      catch (Exception) { }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<SearchResults> AsyncSearchAllJobs(ReportProgressDelegate reportprogress = null, SearchFinishedDelegate onsearchfinished = null)
    {
      SearchResults results = null;

      // Cancelling first makes a running search of any instance stop after its current job, since
      // its loop checks the old token.
      CancelSearches(); //abort old search(es)
      _checkCancelTokenSource = new CancellationTokenSource();
      var canceltoken = _checkCancelTokenSource.Token;

      int jobs = _jobs.Count;
      int i = 0;
      var h = "";
      
      // Jobs run in sequence on a pool thread; the token given to Task.Run only stops the start if
      // it is already cancelled.
      await Task.Run(async () =>
      {
        foreach (var job in _jobs)
        {
          i++;
          var newresults = await AsyncSearchJob(job, reportprogress).ConfigureAwait(continueOnCapturedContext: false);
          // Jobs with no portal for their type give null and are skipped.
          if (newresults == null) continue;

          // Cancellation is checked after a job finishes, so that job's results are dropped too.
          if (canceltoken.IsCancellationRequested)
          { 
            break;
          }

          // E.g. an online job limited to 20 that returns 20 marks is flagged; one returning 19 is
          // not.
          newresults.MaybeMoreHits = newresults.Marks.Count >= job.MaxResults; //more hits are avail -> limit setby user reached

          // The first non-null result becomes the shared set and later ones are joined into it, so
          // callbacks receive the growing total.
          if (results == null)
            results = newresults;
          else
            results.Join(newresults);

          if (newresults.HasResult)
          {
            if (_center != null)
            {
              foreach (var mark in newresults.Marks)
              {
                mark.SetVectorStart(_center);
              }
            }

            h = string.Format(" - {0} hit(s)", results.Marks.Count);
          }

          // The per-job callback gets the job as sender and is skipped for the last job, whose
          // results arrive through the continuation instead.
          if (newresults.NoError && job != _jobs.LastOrDefault())
            onsearchfinished?.Invoke(job, results);
        }

      }, canceltoken).ContinueWith((task) =>
      {
        // The continuation runs whether the loop finished, broke or faulted, so results is not
        // null once the await returns; here the callback's sender is this MultiSearch.
        if (results == null) results = new SearchResults();
        results.SearchWasCancelled = canceltoken.IsCancellationRequested;

        onsearchfinished?.Invoke(this, results);
      });

      // Done and the status are set after the final callback has already run.
      results.Done = true;
      results.PrepareStatus(_radiusMeter);
      return results;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<Address> SearchAddress(Coordinate coordinate, int zoomlevel, ReportProgressDelegate progress = null)
    {
      Address ret = null;
      // Invalid coordinates return null before any progress is reported.
      if (!Coordinate.IsCoordinateOk(coordinate)) return ret;

      progress?.Invoke(Localization.AppResources.TextAddress, eReportStatus.Busy, 0);

      {
        // A reverse Nominatim job; progress Done is reported whether or not an address was found.
        var res = await AsyncSearchJob(new SearchJob(eSearchWhere.NominatimReverse) { Center = coordinate, Phrase = null, ZoomLevel = zoomlevel }, null);
        if (res.HasResult)
        {
          ret = res.Address;
        }
      }

      progress?.Invoke("", eReportStatus.Done, 0);

      if (ret != null)
        return ret;

      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<IMark> SearchHighway(Coordinate coordinate, int zoomlevel)
    {
      if (!Coordinate.IsCoordinateOk(coordinate)) return null;

      // Looks within 150 m using the "wayatpoiont" key and returns the first mark as the road.
      var res = await AsyncSearchJob(new SearchJob(eSearchWhere.OsmOverpass) { Center = coordinate, Radius_meter = 150.0, Key = "wayatpoiont", ZoomLevel = zoomlevel}, null);
      if (res.HasResult)
      {
        return res.Marks.First().Mark;
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IOnlinePortal CreateServer(SearchJob job)
    {
      IOnlinePortal server = null;

      // Each supported target gets a new portal for each job, except HERE, built through a
      // platform delegate, and Cyterix, which reuses the job's VectorMap. Any other value gives
      // null.
      if (job.SearchWhere == eSearchWhere.Nominatim) server = new Nominatim(false);
      else if (job.SearchWhere == eSearchWhere.NominatimReverse) server = new Nominatim(true);
      else if (job.SearchWhere == eSearchWhere.Database) server = new LocalDatabaseSearch();
      else if (job.SearchWhere == eSearchWhere.OsmOverpass) server = new OsmPoisOverpass();
      else if (job.SearchWhere == eSearchWhere.GPSies) server = new GPSies();
      else if (job.SearchWhere == eSearchWhere.easyROUTES) server = new EllaRix();
      else if (job.SearchWhere == eSearchWhere.BratetoDB) server = new BratetoDatabase();
      else if (job.SearchWhere == eSearchWhere.Wikidata) server = new Wikidata();
      else if (job.SearchWhere == eSearchWhere.GeoNamesOrg) server = new GeoNamesOrg();
      else if (job.SearchWhere == eSearchWhere.GoogleGeocode) server = new GoogleGeocode();
      else if (job.SearchWhere == eSearchWhere.Wikidata) server = new Wikidata();
      else if (job.SearchWhere == eSearchWhere.GooglePlaces) server = new GooglePlaces();
      else if (job.SearchWhere == eSearchWhere.HERE) server = PlatformDependant.CreateHereGeocoder.Invoke();
      else if (job.SearchWhere == eSearchWhere.Cyterix) server = job.Vectormap;
      else if (job.SearchWhere == eSearchWhere.What3WordsForward) server = new What3Words(false);
      else if (job.SearchWhere == eSearchWhere.What3WordsReverse) server = new What3Words(true);

      return server;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<SearchResults> AsyncSearchJob(SearchJob job, ReportProgressDelegate reportprogress = null)
    {
      // Progress shows the enum name, e.g. "Searching Nominatim", before the search is awaited.
      var server = CreateServer(job);
      if (server != null)
      {
        reportprogress?.Invoke("Searching " + job.SearchWhere.ToString(), eReportStatus.Busy, 0);
        return await server.Search(job).ConfigureAwait(continueOnCapturedContext: false);
      }
      return null;
    }
  }
}
