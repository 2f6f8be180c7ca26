/*
 * Runs a portal search against the local database held by the job's view model rather than a
 * remote service. Search branches on the job's datatype, runs the matching view-model query with
 * the job's phrase, and wraps each record in its wrapper type in the result's Marks. Route and
 * track searches can first be narrowed to an area: the ids of parents with points in that area are
 * merged into the phrase. Every return path copies the job's Tag onto the result. The method
 * contains no await, so it runs synchronously and returns an already completed task.
 */
using System;
using System.Threading.Tasks;
using LanraVia.Db;
using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Portal {
    internal class LocalDatabaseSearch : IOnlinePortal {
        public string Description => "Search in my qmvs";

        /// <summary>
        /// These return null rather than empty lists, so callers reading them must handle null.
        /// </summary>
        public System.Collections.Generic.List<Category> Categories => null;

        public System.Collections.Generic.List<Category> Categories2 => null;

        public string Label2 => string.Empty;

        async Task<SearchResults> IOnlinePortal.Search(SearchJob thissearch) {
            var searchres = new SearchResults();
            try {
                if (thissearch.Datatype == eDatatypes.Waypoint) {
                    foreach (Waypoint item in thissearch.Viewmodel.GetWaypoints(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new WaypointEx(item, thissearch.Viewmodel));
                    }
                } else if (thissearch.Datatype == eDatatypes.Route) {
                    // A null PointsInArea means no area filter, and the phrase is used unchanged.
                    if (thissearch.PointsInArea != null) {
                        var s = thissearch.Viewmodel.GetParentsIdInArea<RouteWaypoint>(thissearch.PointsInArea);
                        // An empty id condition means no route has points in the area. An empty
                        // result is returned at once, because querying with the phrase alone would
                        // ignore the area.
                        if (!string.IsNullOrEmpty(s)) {
                            // The merged condition is written back into the job's Phrase, so the
                            // job object itself is changed for anyone reading it afterwards.
                            thissearch.Phrase = HelperSql.CombineWhere(thissearch.Phrase, s);
                        } else {
                            searchres.Tag = thissearch.Tag;
                            return searchres;
                        }
                    }

                    foreach (Route item in thissearch.Viewmodel.GetRoutes(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new RouteEx(item, thissearch.Viewmodel));
                    }

                } else if (thissearch.Datatype == eDatatypes.Track) {
                    if (thissearch.PointsInArea != null) {
                        // This is the same area narrowing as for routes, but parent ids are looked
                        // up through Trackpoint records.
                        var s = thissearch.Viewmodel.GetParentsIdInArea<Trackpoint>(thissearch.PointsInArea);
                        if (!string.IsNullOrEmpty(s)) {
                            thissearch.Phrase = HelperSql.CombineWhere(thissearch.Phrase, s);
                        } else {
                            // Returns early, so Tag is copied here as well.
                            searchres.Tag = thissearch.Tag;
                            return searchres;
                        }
                    }

                    foreach (Track item in thissearch.Viewmodel.GetTracks(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new TrackEx(item, thissearch.Viewmodel));
                    }

                } else if (thissearch.Datatype == eDatatypes.Drawing) {
                    foreach (Drawing item in thissearch.Viewmodel.GetMarks<Drawing>(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new DrawingEx(item, thissearch.Viewmodel));
                    }
                } else if (thissearch.Datatype == eDatatypes.Map) {
                    foreach (MapItem item in thissearch.Viewmodel.GetMaps(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new MapEx(item, thissearch.Viewmodel));
                    }
                } else if (thissearch.Datatype == eDatatypes.Photo) {
                    foreach (Photo item in thissearch.Viewmodel.GetMarks<Photo>(phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new PhotoEx(item, thissearch.Viewmodel));
                    }
                } else if (thissearch.Datatype == eDatatypes.Categorie) {
                    foreach (Categorie item in thissearch.Viewmodel.GetCategories(0, null,
                                 phrase: thissearch.Phrase)) {
                        searchres.Marks.Add(new CatEx(item, thissearch.Viewmodel));
                    }
                } else if (thissearch.Datatype == eDatatypes.Database) {
                    // The database datatype matches on the open database's name only. A hit yields
                    // a single FileItem mark pointing at the database path.
                    if (thissearch.Viewmodel.Name.ContainsCaseInvariant(thissearch.Phrase)) {
                        var fi = new FileItem {
                            Source = thissearch.Viewmodel.Path,
                            Name = thissearch.Viewmodel.Name
                        };
                        searchres.Marks.Add(DbHelper.NewMarkEx(fi, thissearch.Viewmodel));
                    }
                }

                // This runs once over whatever marks the chosen branch collected, including when
                // none were added.
                searchres.RemoveFromDeletedTables();
            } catch (Exception ex) {
                // A message containing "no such table" is swallowed and ErrorMessage stays unset,
                // so a database lacking the queried table yields a plain result. Other messages
                // are passed through, and marks added before the exception remain in Marks.
                if (!ex.Message.ContainsCaseInvariant("no such table")) {
                    searchres.ErrorMessage = ex.Message;
                }
            }

            //Tag!
            searchres.Tag = thissearch.Tag;
            return searchres;
        }
    }
}
