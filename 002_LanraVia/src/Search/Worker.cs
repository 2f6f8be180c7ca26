/*
 * Runs one search request and collects what it finds in Results. The constructor stores the map
 * control, the progress reporter, the candidate databases, the current database, category and
 * table, the user's location and whether portal searches are allowed. Run turns a SearchParameter
 * into jobs on a MultiSearch (portal, database and vector-map jobs), runs them together and maps
 * the outcome to an eSearchResult. Input that parses as a coordinate ends the search at once,
 * after either moving the map cursor or adding one mark. Progress and errors go to the status
 * reporter, and OnSearchFinished is either passed on to the job run or raised directly.
 */
using LanraVia.Db;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Portal;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LanraVia.Search
{
    /// <summary>
    /// One instance can run several times; each Run starts with a new Results, so read Results only
    /// after Run's task has completed.
    /// </summary>
    public class Worker
    {
        private IMapControlQvm3 _mapControlQvm3;
        private ViewModel _currDb;
        /// <summary>
        /// Zero means no current category, so the table restriction and the table-name suffix are
        /// skipped.
        /// </summary>
        private int _currCatid;
        private string _currDbName;
        private string _currTableName;
        /// <summary>
        /// Used as the search centre only when the MyLocation filter is set.
        /// </summary>
        private Coordinate _myLocation;
        private IReportProgressControl _status;
        private List<ViewModel> _searchInDbs;
        /// <summary>
        /// When false, no portal jobs are queued, even if places, tours or POIs are requested.
        /// </summary>
        private bool _allowExtendedSearch;
        private SearchResults _results;
        /// <summary>
        /// Not raised on the early parameter-error returns, only through the job run or after a
        /// coordinate hit.
        /// </summary>
        public event SearchFinishedDelegate OnSearchFinished;

        public SearchResults Results { [MethodImpl(MethodImplOptions.NoInlining)] get => _results; [MethodImpl(MethodImplOptions.NoInlining)] set => _results = value; }

        /// <summary>
        /// Stores the arguments without checking them; a null status makes Run throw, and Run's
        /// catch then returns NoResults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Worker(IMapControlQvm3 mapcontrolqvm3, IReportProgressControl status, List<ViewModel> searchindbs, ViewModel currdb, int currcatid, string currdbname, string currtablename, Coordinate mylocation, bool allowextendedsearch)
        {
            _mapControlQvm3 = mapcontrolqvm3;
            _status = status;
            _searchInDbs = searchindbs;
            _currDb = currdb;
            _currCatid = currcatid;
            _currDbName = currdbname;
            _currTableName = currtablename;
            _myLocation = mylocation;
            _allowExtendedSearch = allowextendedsearch;
        }

        /// <summary>
        /// With cancel set, no jobs are built and an empty MultiSearch is run, so the outcome comes
        /// from the cancelled flag or the zero job count. Any exception is reported by its message
        /// and gives NoResults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<SearchParameter.eSearchResult> Run(SearchParameter parameter, bool cancel = false)
        {
            try
            {
                // Cleared first so that a coordinate hit reports only its own mark.
                Results = new SearchResults();
                var multiSearch = new MultiSearch(null);

                string txtInWhichdb = "";
                // Stays 0 when there is neither a map detail nor a location, which later turns off
                // distance ordering.
                int meterRadiusToSearch = 0;
                if (_mapControlQvm3 == null)
                {
                    _status.ReportProgress("_mapControlQvm3 == null", eReportStatus.Info, 0);
                    return SearchParameter.eSearchResult.InsufficentParameter;
                }

                if (!cancel)
                {
                    string.IsNullOrEmpty(parameter.TextToSearch);

                    // An empty key means no category restriction for portal jobs.
                    string categorieKey = (parameter.Category != null ? parameter.Category.Key : string.Empty);

                    // Quotes around the text turn off coordinate parsing and are stripped, e.g.
                    // "\"Main St\"" gives text Main St. A lone quote character passes both tests
                    // and makes Substring throw, which the catch turns into NoResults.
                    bool quoted = parameter.TextToSearch.StartsWith("\"") && parameter.TextToSearch.EndsWith("\"");
                    string text = quoted ? parameter.TextToSearch.Substring(1, parameter.TextToSearch.Length - 2) : parameter.TextToSearch;

                    // The visible map area is enlarged by a factor of 1.2 before it is used as the
                    // search area.
                    LocationArea mapdetail = ((parameter.Filter & SearchParameter.eFilter.MapDetail) == SearchParameter.eFilter.MapDetail) ? _mapControlQvm3.CurrentVisibleMapDetail.Scale(1.2, false) : null;
                    // Precedence is MyLocation, then Cursor, then the centre of the map detail;
                    // otherwise null, meaning no location.
                    Coordinate location = ((parameter.Filter & SearchParameter.eFilter.MyLocation) == SearchParameter.eFilter.MyLocation) ? _myLocation
                        : ((parameter.Filter & SearchParameter.eFilter.Cursor) == SearchParameter.eFilter.Cursor) ? _mapControlQvm3.CursorLocation
                        : mapdetail != null ? mapdetail.Center : null;
                    // The map detail's radius wins over RadiusMeter. For example, MyLocation alone
                    // with RadiusMeter 5000 gives 5000, while MyLocation together with MapDetail
                    // gives the detail's radius around the user's location.
                    meterRadiusToSearch = (int)(mapdetail != null ? mapdetail.RadiusInMeter : location != null ? parameter.RadiusMeter : 0);

                    if (!string.IsNullOrEmpty(parameter.TextToSearch))
                    {
                        // Text with neither Name nor Info selected searches names by default; this
                        // sets the bit on parameter.Filter itself.
                        if (((parameter.Filter & SearchParameter.eFilter.Name) != SearchParameter.eFilter.Name) && ((parameter.Filter & SearchParameter.eFilter.Info) != SearchParameter.eFilter.Info))
                            parameter.Filter |= SearchParameter.eFilter.Name;
                    }
                    // Each filter flag maps to one bit of eSearchDbFieldsFlags, e.g. Name plus
                    // Ways gives 1|16 = 17.
                    eSearchDbFieldsFlags fieldflags = (eSearchDbFieldsFlags)((((parameter.Filter & SearchParameter.eFilter.Name) == SearchParameter.eFilter.Name) ? 1 : 0)
                        | (((parameter.Filter & SearchParameter.eFilter.Info) == SearchParameter.eFilter.Info) ? 2 : 0)
                        | (((parameter.Filter & SearchParameter.eFilter.Ways) == SearchParameter.eFilter.Ways) ? 16 : 0)
                        | (((parameter.Filter & SearchParameter.eFilter.NoOnlineMaps) == SearchParameter.eFilter.NoOnlineMaps) ? 32 : 0));

                    if ((parameter.What & SearchParameter.eWhat.Coordinates) == SearchParameter.eWhat.Coordinates)  //z.B. cursor auf positon setzen
                    {
                        Coordinate cooo = null;
                        // This check runs even on quoted input, because it tests the text with the
                        // quotes already stripped.
                        if (text.Contains(".") && What3Words.IsWhat3Word(text)) //1"kontakt.lampen.sagen" "12343223.22.33" //32.32,12.33
                        {
                            // Queued like any portal job and run later together with the other
                            // jobs.
                            multiSearch.AddPortalSearch(eSearchWhere.What3WordsForward, text, location, meterRadiusToSearch, (string)null, (string)null, (string)null);
                        }
                        else if (!quoted)
                        {
                            // A successful parse returns at once, so no other requested sources
                            // are searched.
                            if (Coordinatesystems.TryParse(text, out cooo))
                            {
                                var m = new MapCursor();
                                var add = await m.SearchAddress(cooo, 15f).ConfigureAwait(false);
                                // With no address found, the map is centred and the cursor is
                                // placed on the coordinate; otherwise the cursor's waypoint
                                // becomes the single mark.
                                if (add == null)
                                {
                                    _mapControlQvm3.Center = cooo;
                                    _mapControlQvm3.CursorLocation = cooo;
                                    _status.ReportProgress("Cursor set to " + Units.ToStringCoo(cooo), eReportStatus.Info, 0);
                                }
                                else
                                    Results.Marks.Add(new WaypointEx(m.ToWaypoint, null));

                                // Raised here directly, since AsyncSearchAllJobs never runs on
                                // this path.
                                OnSearchFinished?.Invoke(this, Results);
                                return SearchParameter.eSearchResult.Ok;
                            }
                            else
                            {
                                // A failed parse aborts only when Coordinates is the only What
                                // flag; otherwise the search goes on to the other sources.
                                if (parameter.What == SearchParameter.eWhat.Coordinates)
                                {
                                    _status.ReportProgress("Coordinate parsing error, don't understand input", eReportStatus.Info, 0);
                                    return SearchParameter.eSearchResult.InsufficentParameter;
                                }
                            }
                        }
                    }

                    // 3. bereits geladene lokale Datenbanken durchsuchen mit aktueller Position
                    if (parameter.IsLocalMarks)
                    {
                        // Suffix for status messages: the table name when TableCurrent is set with
                        // a nonzero category, otherwise the database name when DbCurrent is set
                        // with a current database, otherwise empty.
                        txtInWhichdb = ((parameter.Where & SearchParameter.eWhere.TableCurrent) == SearchParameter.eWhere.TableCurrent
                            && _currCatid != 0 ? " in " + _currTableName : ((parameter.Where & SearchParameter.eWhere.DbCurrent) == SearchParameter.eWhere.DbCurrent
                            && _currDb != null ? " in " + _currDbName : ""));
                        // All candidate databases are passed; the restriction to the current
                        // category comes only from the filter string.
                        var searchindbs = _searchInDbs;
                        // Each What flag maps to one bit of eSearchInWhichDbs, e.g. Waypoints plus
                        // Tracks gives 4|8 = 12.
                        eSearchInWhichDbs whichdatabases = (eSearchInWhichDbs)((((parameter.What & SearchParameter.eWhat.Maps) == SearchParameter.eWhat.Maps) ? 32 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Waypoints) == SearchParameter.eWhat.Waypoints) ? 4 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Tracks) == SearchParameter.eWhat.Tracks) ? 8 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Routes) == SearchParameter.eWhat.Routes) ? 16 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Tables) == SearchParameter.eWhat.Tables) ? 128 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Dbs) == SearchParameter.eWhat.Dbs) ? 512 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Drawings) == SearchParameter.eWhat.Drawings) ? 1024 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Photos) == SearchParameter.eWhat.Photos) ? 2048 : 0)
                            | (((parameter.What & SearchParameter.eWhat.Projects) == SearchParameter.eWhat.Projects) ? 256 : 0));
                        // DeletedObjects takes precedence, so with both flags set the category is
                        // not restricted. With _currCatid 7 and no DeletedObjects the filter is
                        // "idcat=7".
                        var filterdeleted = ((parameter.Filter & SearchParameter.eFilter.DeletedObjects) == SearchParameter.eFilter.DeletedObjects) ? "deleted=1"
                              : (((parameter.Where & SearchParameter.eWhere.TableCurrent) == SearchParameter.eWhere.TableCurrent && _currCatid != 0) ? "idcat=" + _currCatid : "");
                        multiSearch.AddDatabaseSearch(searchindbs, text, filterdeleted, location, whichdatabases, fieldflags, mapdetail, meterRadiusToSearch);
                    }

                    // Portal jobs need at least one of PlaceOrAddress, Tours or Pois.
                    if (((parameter.What & SearchParameter.eWhat.PlaceOrAddress) == SearchParameter.eWhat.PlaceOrAddress)
                        || ((parameter.What & SearchParameter.eWhat.Tours) == SearchParameter.eWhat.Tours) || ((parameter.What & SearchParameter.eWhat.Pois) == SearchParameter.eWhat.Pois))
                    { // 2. Portalsuche
                        if (_allowExtendedSearch)
                        {
                            bool multiAddressInput = ((parameter.Filter & SearchParameter.eFilter.MultiAddressCommaSep) == SearchParameter.eFilter.MultiAddressCommaSep);
                            // Empty entries are dropped, e.g. "A,,B" gives A and B, and each part
                            // becomes its own job for every portal.
                            string[] parts = multiAddressInput ? text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;

                            foreach (var portal in SearchParameter.GetSearchWhichPortal(parameter.Where))
                            {
                                // The portal user is sent only to this one portal; the others get
                                // an empty string.
                                string userdependent = string.Empty;
                                if (portal == eSearchWhere.easyROUTES)
                                    userdependent = parameter.PortalUser;

                                if (multiAddressInput)
                                {
                                    foreach (var txt in parts)
                                        multiSearch.AddPortalSearch(portal, txt, location, meterRadiusToSearch, categorieKey, userdependent, parameter.Category2?.Key);
                                }
                                else
                                    multiSearch.AddPortalSearch(portal, text, location, meterRadiusToSearch, categorieKey, userdependent, parameter.Category2?.Key);
                            }
                        }
                    }

                    if (((parameter.Where & SearchParameter.eWhere.CyterixCurrent) == SearchParameter.eWhere.CyterixCurrent))
                    {
                        var found = false;
                        // Only loaded maps that are visible and have a vector map get a job.
                        foreach (MapEx map in _mapControlQvm3.GetLoadedMarks(EnumsConsts.eDatatypes.Map))
                        {
                            if (!map.Hidden && map.VectorMap != null)
                            {
                                multiSearch.AddVectormapSearch(map.VectorMap, text, location, meterRadiusToSearch, null, fieldflags);
                                found = true;
                            }
                        }
                        // Aborts only when nothing at all is queued; if other jobs exist, the
                        // search runs without vector maps.
                        if (!found && multiSearch.CountJobs == 0)
                        {
                            _status.ReportProgress("Please load a cyterix-map in mapwindow first.", eReportStatus.Done, 0);
                            return SearchParameter.eSearchResult.InsufficentParameter;
                        }
                    }
                }

                _status.Restart();
                _status.ReportProgress(AppResources.FindBusy + txtInWhichdb, eReportStatus.Busy, 0);
                // Results is replaced by the collected outcome; progress reports and the finish
                // event are passed through to the jobs.
                Results = await multiSearch.AsyncSearchAllJobs(_status.ReportProgress, OnSearchFinished).ConfigureAwait(false);
                if (Results.SearchWasCancelled)
                    return SearchParameter.eSearchResult.Cancelled;
                if (Results.HasResult)
                {
                    // Results are ordered by distance only when a radius was in effect.
                    Results.OrderByDist = meterRadiusToSearch > 0;
                    Results.RadiusMeter = meterRadiusToSearch;
                    _status.ReportProgress(Results.Status + txtInWhichdb, eReportStatus.Done, 0);
                    return SearchParameter.eSearchResult.Ok;
                }
                else if (multiSearch.CountJobs == 0)
                {
                    _status.ReportProgress("No jobs, this combination of search-options is not supported.", eReportStatus.Done, 0);
                    return SearchParameter.eSearchResult.InsufficentParameter;
                }

                // Jobs ran but found nothing: the status text and the trimmed suffix on a new line
                // are shown, then the method returns NoResults.
                _status.ReportProgress(Results.Status + (string.IsNullOrEmpty(Results.Suffix) ? "" : "\n" + Results.Suffix.Trim()) + txtInWhichdb, eReportStatus.Done, 0);
            }
            catch (Exception ex)
            {
                // The null check matters because a null status is itself a cause of exceptions
                // here.
                _status?.ReportProgress(ex.Message, eReportStatus.Done, 0);
            }

            // Reached after a search that found nothing, or after an exception.
            return SearchParameter.eSearchResult.NoResults;
        }
    }
}
