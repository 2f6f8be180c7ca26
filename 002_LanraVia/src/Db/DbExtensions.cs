/*
 * Extension helpers for marks (IMark), their wrappers (IMarkEx), selections and view models:
 * runtime type tests, flag queries, identity comparison, conversion to route and track points,
 * cloning, selection summaries, and on-demand download of tour data. Most members branch on the
 * runtime type of the object and need no state. The only shared state is the static random
 * generator and the incrementing id counter. Several members only forward to DbHelper, RouteEx,
 * UID or OnlinePortal.
 */
using System;
using LanraVia.Geo;
using LanraVia.Db.Statistic;
using LanraVia.Db.Style;
using LanraVia.Localization;
using System.Linq;
using LanraVia.Portal;

namespace LanraVia.Db
{
    public static class DbExtensions
    {
        private static Random _random = new Random();
        /// <summary>
        /// Counter behind NewNextID; it starts at 0, so the first id handed out is 1, and it
        /// restarts with the process.
        /// </summary>
        private static int _nextid = 0;

        /// <summary>
        /// A non-negative value from Random.Next; values are not guaranteed to be unique.
        /// </summary>
        public static int NewRandomID => _random.Next();
        public static int NewNextID { get { _nextid++; return _nextid; } }

        /// <summary>
        /// True only for IMarkSync marks whose KeepDates is set; the created-date variant below
        /// reads the same flag.
        /// </summary>
        public static bool SyncKeepModifiedDate(this IMark mark) { return (mark is IMarkSync) && (mark as IMarkSync).KeepDates; }

        public static bool SyncKeepCreatedDate(this IMark mark) { return (mark is IMarkSync) && (mark as IMarkSync).KeepDates; }

        /// <summary>
        /// Returns the later of the two dates; on a tie, Modified is returned.
        /// </summary>
        public static DateTime LatestModificationTime(this IMark mark)
        {
            if (mark.Created > mark.Modified) return mark.Created;
            return mark.Modified;
        }

        /// <summary>
        /// An altitude of exactly 0 leaves the existing Alt unchanged, while latitude and longitude
        /// are always overwritten.
        /// </summary>
        public static void Move(this IMarkPoint markpoint, Coordinate newlocation)
        {
            markpoint.Lat = newlocation.Latitude;
            markpoint.Lon = newlocation.Longitude;
            if (newlocation.Altitude != 0) markpoint.Alt = newlocation.Altitude;
        }


        /// <summary>
        /// Without a view model or with category id 0 the mark counts as not deleted; otherwise a
        /// missing category or one flagged Deleted counts as deleted.
        /// </summary>
        public static bool IsFromDeletedTable(this IMarkEx markex)
        {
            if (markex.Viewmodel == null || markex.Mark.IdCat == 0) return false;
            var c = markex.Viewmodel.GetCategorie(markex.Mark.IdCat);
            return (c == null || c.Deleted);
        }

        public static RouteWaypoint ToRwp(this IMarkPoint markpoint) { return ToRwp(markpoint as IMark); }

        /// <summary>
        /// Route waypoints are cloned and waypoints use their own conversion; any other point mark
        /// becomes a new RouteWaypoint built from its coordinate, info, links and flags, and marks
        /// without a point give null.
        /// </summary>
        public static RouteWaypoint ToRwp(this IMark mark)
        {
            if (mark is RouteWaypoint) return (RouteWaypoint)mark.Clone;
            if (mark is Waypoint) return (mark as Waypoint).ToRwp;
            var mp = mark as IMarkPoint;
            if (mp == null) return null;
            var rwp = new RouteWaypoint() { Coordinate = mp.Coordinate, Info = mark.Info, Links = mark.Links, Flags = mark.Flags };
            // The Internal flag is cleared, so IsInternal on a wrapper of the new waypoint reports
            // false even when the source was internal.
            rwp.Flags = HelperX.FlagClear(rwp.Flags, EnumsConsts.AppInfoFlags.Internal);
            // we dont clone PoiTags stuff
            if (mark is IMarkStyle) (mark as IMarkStyle).CopyStyleToStyle(rwp);
            return rwp;
        }

        public static Trackpoint ToTrp(this IMarkPoint markpoint) { return ToTrp(markpoint as IMark); }

        /// <summary>
        /// Unlike ToRwp, this keeps the flags unchanged, including Internal, and copies no style.
        /// </summary>
        public static Trackpoint ToTrp(this IMark mark)
        {
            if (mark is Trackpoint) return (Trackpoint)mark.Clone;
            var mp = mark as IMarkPoint;
            if (mp == null) return null;
            var trp = new Trackpoint() { Coordinate = mp.Coordinate, Info = mark.Info, Links = mark.Links, Flags = mark.Flags };
            return trp;
        }

        public static EnumsConsts.eDatatypes Datatype(this IMark mark) { return DbHelper.Datatype(mark); }

        public static IMarkEx NewMarkEx(this IMark mark, ViewModel viewmodel = null) { return DbHelper.NewMarkEx(mark, viewmodel); }

        public static bool IsInternalCursor(this IMark mark) { return DbHelper.IsInternalCursor(mark); }

        public static IMarkEx GetParent(this IMarkEx markex) { return DbHelper.GetParent(markex); }

        public static System.Collections.Generic.List<RouteWaypoint> JustStations(this System.Collections.Generic.List<RouteWaypoint> rwps) { return RouteEx.JustStations(rwps); }

        public static Coordinate Coordinate(this IMark mark)
        {
            return (mark as IMarkPoint)?.Coordinate;
        }

        /// <summary>
        /// Point wrappers use the mark's own coordinate and wrappers with points use the first
        /// track point; any other wrapper gives null.
        /// </summary>
        public static Coordinate Coordinate(this IMarkEx markex)
        {
            if (markex is IMarkPointEx) return (markex.Mark as IMarkPoint).Coordinate;
            if (markex is IMarkWithPointsEx) return (markex as IMarkWithPointsEx).Track?.FirstPoint;
            return null;
        }

        public static string UidString(this IMarkEx markex) { return UID.Create(markex).ToString(); }

        /// <summary>
        /// A child point is shown with its parent's name in front, for example "Route A/Start".
        /// </summary>
        public static string ToStringWithName(this IMarkEx markex)
        {
            if (markex.Parent() != null)
                return markex.Parent().Mark.Name + "/" + markex.Mark.Name;
            else
                return markex.Mark.Name;
        }

        public static string ToStringWithNameAndType(this IMarkEx markex)
        {
            var ctype = (markex is RouteEx) ? "Rt: " : (
                         (markex is RouteWaypointEx) ? "Rwp: " : (
                          (markex is TrackEx) ? "Tr: " : (
                           (markex is InfoWaypointEx) ? "Info: " : (
                            (markex is WaypointEx) ? "Wp: " : ""))));
            // A waypoint that is not internal and has no stored Id (0) is labelled as a POI; info
            // waypoints keep their own prefix.
            if (markex is WaypointEx && !markex.IsInternal() && markex.Mark.Id == 0 && !(markex is InfoWaypointEx)) ctype = "Poi: ";
            if (markex.Parent() != null)
                return ctype + markex.Parent().Mark.Name + "/" + markex.Mark.Name;
            else
                return ctype + markex.Mark.Name;
        }

        public static IMarkEx Parent(this IMarkEx markex)
        {
            return (markex as IMarkPointEx)?.Parent;
        }

        /// <summary>
        /// Trim removes the leading space when Name2 is empty.
        /// </summary>
        public static string GetCatName2(this IMarkEx markex) { return $"{markex.Name2} {DbHelper.DatatypesToString(markex.Datatype)}".Trim(); }


        /// <summary>
        /// A route gives a wrapper around its first stored waypoint; a track gives a new Trackpoint
        /// built only from the first coordinate; a waypoint gives itself. Empty routes or tracks,
        /// and any other type, give null.
        /// </summary>
        public static IMarkEx FirstPoint(this IMarkEx markex)
        {
            if (markex is RouteEx)
            {
                var r = (markex as RouteEx).RWPs.FirstOrDefault();
                if (r != null) return new RouteWaypointEx(r, markex as RouteEx);
            }
            else if (markex is TrackEx)
            {
                var c = markex.Track.FirstPoint;
                if (c != null) return new TrackpointEx(new Trackpoint() { Coordinate = c }, markex as TrackEx);
            }
            else if (markex is WaypointEx)
            {
                return markex;
            }
            return null;
        }

        /// <summary>
        /// Mirrors FirstPoint, using the last route waypoint or the last track coordinate.
        /// </summary>
        public static IMarkEx LastPoint(this IMarkEx markex)
        {
            if (markex is RouteEx)
            {
                var r = (markex as RouteEx).RWPs.LastOrDefault();
                if (r != null) return new RouteWaypointEx(r, markex as RouteEx);
            }
            else if (markex is TrackEx)
            {
                var c = markex.Track.LastPoint;
                if (c != null) return new TrackpointEx(new Trackpoint() { Coordinate = c }, markex as TrackEx);
            }
            else if (markex is WaypointEx)
            {
                return markex;
            }
            return null;
        }


        public static bool IsPoiSource(this IMarkEx markex) { return (markex as MapEx)?.PoiSource != null; }

        public static bool IsMapCalibrated(this IMarkEx markex)
        {
            return (markex.Mark as MapItem).Calibration.IsCalibrated;
        }

        /// <summary>
        /// Marks from different view models are never related; a file wrapper counts as the parent
        /// of every mark in its view model, and a category matches when the child's IdCat equals
        /// the category Id.
        /// </summary>
        public static bool IsChildOf(this IMarkEx childmarkex, IMarkEx parentmarkex)
        {
            if (childmarkex.Viewmodel != parentmarkex.Viewmodel) return false;
            if (parentmarkex is FileEx) return true;
            if ((parentmarkex is CatEx) && (childmarkex.Mark.IdCat == parentmarkex.Mark.Id)) return true;
            return false;
        }

        public static bool IsStandardDb(this IMark mark) { return (mark is FileItem) && (mark as FileItem).IsStandardDb; }

        /// <summary>
        /// Drawing entities are always editable; other marks must be writable and already stored,
        /// which means an Id above 0.
        /// </summary>
        public static bool IsEditable(this IMarkEx markex)
        {
            if (markex is DrawingEntityEx) return true;
            return (!markex.IsReadOnly && (markex.Mark.Id > 0));
        }

        public static bool IsMeasurement(this IMarkEx markex) { return markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Measurement); }

        public static bool IsInternalMap(this IMarkEx markex)
        {
            return ((markex is MapEx) && markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Internal));
        }

        public static bool IsInternal(this IMarkEx markex) { return markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Internal); }

        public static bool IsPredefined(this IMarkEx markex) { return markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Predefined); }

        public static bool IsCursor(this IMarkEx markex) { return markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.Cursor); }

        public static bool IsMyLocation(this IMarkEx markex) { return markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.MyLocation); }

        /// <summary>
        /// Accepts any object, so non-wrappers simply give false; only the item and its direct
        /// parent are checked.
        /// </summary>
        public static bool IsHidden(this object markexobject)
        {
            var d = markexobject as IMarkEx;
            if (d == null) return false;
            if (d.Hidden) return true;
            var p = d.Parent();
            if (p != null)
                if (p.Hidden) return true;
            return false;
        }

        /// <summary>
        /// Checks run in order: reference equality, then datatype, then Id. Two stored marks with
        /// Id 5 and the same IdCat match only if their view models have the same name.
        /// </summary>
        public static bool IsSame(this IMarkEx markex, IMarkEx othermarkex)
        {
            if (markex?.Mark == null || othermarkex?.Mark == null) return false;
            if (markex.Equals(othermarkex)) return true;
            if (markex.Datatype != othermarkex.Datatype) return false;
            if (markex.Mark.Id != othermarkex.Mark.Id) return false;
            // The Ids are already equal here, so this branch covers stored marks on both sides.
            if (markex.Mark.Id > 0 && othermarkex.Mark.Id > 0)
            {
                if (markex.Mark.Id == othermarkex.Mark.Id && markex.Mark.IdCat == othermarkex.Mark.IdCat)
                    return (markex.Viewmodel?.Name == othermarkex.Viewmodel?.Name);
                return false;
            }

            // Unstored marks compare by wrapper ID when both have one, then by a non-empty Name,
            // then by a non-empty Source.
            if (markex.ID > 0 && othermarkex.ID > 0) return (markex.ID == othermarkex.ID);

            if (!string.IsNullOrEmpty(markex.Mark.Name) && (markex.Mark.Name == othermarkex.Mark.Name)) return true;
            if (!string.IsNullOrEmpty(markex.Mark.Source) && (markex.Mark.Source == othermarkex.Mark.Source)) return true;
            return false;
        }

        /// <summary>
        /// If either mark has a positive Id, the Id, Name and IdCat must all match. Otherwise only
        /// file items can match, by Source; other unstored marks never match.
        /// </summary>
        public static bool IsSame(this IMark mark, IMark othermark)
        {
            if (mark == null || othermark == null) return false;
            if (mark.Id > 0 || othermark.Id > 0)
                return (mark.Id == othermark.Id && mark.Name == othermark.Name && mark.IdCat == othermark.IdCat);
            if (mark is FileItem) return (mark.Source == othermark.Source);
            return false;
        }

        /// <summary>
        /// Track selections merge the statistics of every track. Route selections sum length,
        /// duration and point count; for example, routes of 1000 m/600 s and 500 m/300 s give 1500
        /// m and 900 s. Any other selection gives an empty string.
        /// </summary>
        public static string JoinedSummary(this Selection selection)
        {
            if (selection.IsTracks)
            {
                StatsManager summary = new StatsManager();
                foreach (var entity in selection) summary.Join(new StatsManager(entity.Track));
                return DbHelper.CountRecords(EnumsConsts.eDatatypes.Track, selection.Count) + ": " + summary.Summary;
            }
            if (selection.IsRoutes)
            {
                IStatistic summary = new Route();
                var countpoints=0;
                foreach (var entity in selection)
                {
                    var stats = entity.Mark as IStatistic;
                    summary.LengthMeters += stats.LengthMeters;
                    summary.DurationSeconds += stats.DurationSeconds;
                    countpoints += (entity as RouteEx).CountPoints();
                }
                // The total duration is truncated to whole seconds before it is formatted.
                return DbHelper.CountRecords(EnumsConsts.eDatatypes.Route, selection.Count) 
                    + ": " + string.Format(AppResources.TextRouteSummary
                    , Units.ToStringDist(summary.LengthMeters,false, true)
                    , Units.ToStringDuration(new TimeSpan(0, 0, (int)summary.DurationSeconds))
                    , countpoints);
            }
            return string.Empty;
        }


        /// <summary>
        /// The comparison depends on order: the same marks in a different order do not match.
        /// </summary>
        public static bool IsSame(this Selection selection, Selection otherselection)
        {
            if (selection == null || otherselection == null) return false;
            if (selection.Count != otherselection.Count) return false;
            for (int i = 0; i < selection.Count; i++) if (!DbExtensions.IsSame(selection[i], otherselection[i])) return false;
            return true;
        }


        public static bool IsSame(this ViewModel viewmodel, ViewModel otherviewmodel)
        {
            if (viewmodel == null || otherviewmodel == null) return false;
            // View models are compared only by Path, using EqualCaseInvariant.
            return viewmodel.Path.EqualCaseInvariant(otherviewmodel.Path);
        }


        /// <summary>
        /// Copies ID, view model and a fully cloned mark onto the clone, so the copy keeps the same
        /// database identity.
        /// </summary>
        public static IMarkEx FullClone(this IMarkEx markex)
        {
            var clone = markex.Clone;
            clone.ID = markex.ID;            
            clone.Mark = markex.Mark.FullClone();
            clone.Viewmodel = markex.Viewmodel;
            return clone;
        }

        /// <summary>
        /// Restores Id and IdCat, plus IdParent for point marks, so the clone refers to the same
        /// stored record and parent.
        /// </summary>
        public static IMark FullClone(this IMark mark)
        {
            var clone = mark.Clone;
            clone.Id = mark.Id;
            clone.IdCat = mark.IdCat;
            if (clone is IMarkPoint) (clone as IMarkPoint).IdParent = (mark as IMarkPoint).IdParent;
            return clone;
        }

        public static IMarkEx FullCloneFromDb(this IMarkEx markex)
        {
            // Reloads the mark from the view model by Id and datatype instead of copying it in
            // memory, and keeps the original parent for point wrappers.
            return DbHelper.NewMarkEx(markex.Viewmodel.GetMark(markex.Mark.Id, markex.Datatype), markex.Viewmodel, null, (markex as IMarkPointEx)?.Parent);
        }

        /// <summary>
        /// Also duplicates child data: route waypoints are each fully cloned and Navitrack is
        /// rebuilt from the first track segment, tracks get a cloned Track, and drawing entities
        /// get cloned segments.
        /// </summary>
        public static IMarkEx FullCloneWithPoints(this IMarkEx markex)
        {
            var clone = markex.FullClone();
            if (clone is RouteEx)
            {
                (clone as RouteEx).RWPs = (markex as RouteEx).RWPs.Select(r => r.FullClone() as RouteWaypoint).ToList();
                (clone.Mark as Route).Navitrack = markex.Track.FirstOrDefault()?.ToBlob();
            }
            else if (clone is TrackEx)
                clone.Track = markex.Track.Clone;
            else if (clone is DrawingEx drawing)
                drawing.DREs.ForEach(d => d.Segment = d.Segment.Clone);
            return clone;
        }


        public static bool IsActiveRoute(this IMarkEx markex) { return (markex is RouteEx) && (markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.ShowOnMap)); }

        public static bool IsActiveTracklog(this IMarkEx markex)
        {
            // Requires a track with the ActiveTracklog flag whose DatetimeLocal passes
            // NotOlderThen(1440).
            return (markex is TrackEx) && (markex.Mark.Flags.IsFlagSet((int)EnumsConsts.eFlags.ActiveTracklog))
                && markex.Mark.DatetimeLocal.NotOlderThen(1440);
        }

        public static bool IsSharedLocation(this IMarkEx markex) { return (markex is WaypointEx) && (markex.Mark as Waypoint).IsSharedLocation; }

        /// <summary>
        /// Only tracks and routes that carry NeedDownloadingFullData and have a non-empty Source,
        /// which is used as the download address, need a full download.
        /// </summary>
        public static bool IsTourNeedFullDownload(this IMarkEx markex)
        {
            if ((markex is TrackEx) || (markex is RouteEx))
                if (markex.Mark.Flags.IsFlagSet(EnumsConsts.AppInfoFlags.NeedDownloadingFullData))
                    return !string.IsNullOrEmpty(markex.Mark.Source);
            return false;
        }

        /// <summary>
        /// Does nothing when no download is needed. Otherwise it reports Busy, downloads Source as
        /// text, and either hands the result to OnlinePortal.FullDataDownloaded or reports the
        /// error message.
        /// </summary>
        public static async System.Threading.Tasks.Task MakeSureTourIsDownloaded(this IMarkEx markex, ReportProgressDelegate progress = null)
        {
            if (markex.IsTourNeedFullDownload())
            {
                progress?.Invoke(AppResources.MessageDownloadFull + " " + markex.Mark.Name, eReportStatus.Busy, 0);
                var res = await HelperWeb.DownloadAsyncResult(markex.Mark.Source, HelperWeb.eWhat.text);
                if (res.IsOk)
                    await OnlinePortal.FullDataDownloaded(markex, res.ResultAsString, progress);
                else
                    progress?.Invoke(res.ErrorMessage, eReportStatus.Error, 0);
            }
        }

        public static Connection Connection(this IMarkEx markex)
        {
            // A Connection mark is returned directly; a folder returns the connection it holds.
            if (markex.Mark is Connection _) return markex.Mark as Connection;
            if (markex.Mark is FolderItem) return (markex.Mark as FolderItem).Connection;
            return null;
        }

        public static bool IsQvma(this IMarkEx markex)
        {
            // Capabilities must equal exactly upload plus download; any extra capability, a mark
            // that is not a GPS device, or a missing provider gives false.
            return (markex.Mark as GpsDevice)?.ExternalDataProvider?.Capabilities
                == (Capabilities.UploadDatabases | Capabilities.DownloadDatabases);
        }

        /// <summary>
        /// Checks run in order: file item, then connection wrapper, then GPS device; anything else
        /// has no provider.
        /// </summary>
        public static IExternalDataProvider ExternalDataProvider(this IMarkEx markex)
        {
            if (markex.Mark is FileItem) return (markex.Mark as FileItem).ExternalDataProvider;
            if (markex is ConnectionEx) return (markex as ConnectionEx).ExternalDataProvider;
            if (markex.Mark is GpsDevice) return (markex.Mark as GpsDevice).ExternalDataProvider;
            return null;
        }

        /// <summary>
        /// Copies counts, start time, length and duration. When both sides have Statistics, the
        /// source's calories and sport are first overwritten with the destination's values, and
        /// then dest takes the source's Statistics object. As a result, dest ends up with the
        /// source object carrying its own former calories and sport.
        /// </summary>
        public static void CopyStatistics(this LanraVia.Db.Statistic.IStatistic source, LanraVia.Db.Statistic.IStatistic dest)
        {
            dest.CountPoints = source.CountPoints;
            dest.StartTime = source.StartTime;
            dest.LengthMeters = source.LengthMeters;
            dest.DurationSeconds = source.DurationSeconds;
            if (source.Statistics != null && dest.Statistics != null)
            {
                source.Statistics.TotalCalories = dest.Statistics.TotalCalories;
                source.Statistics.Sport = dest.Statistics.Sport;
            }
            dest.Statistics = source.Statistics;
        }

    }

}
