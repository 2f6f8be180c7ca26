/*
 * Holds a set of selected marks, each an IMarkEx pairing a mark with its viewmodel, and answers
 * what kind of selection it is, then acts on all its items at once. Most type questions go through
 * Datatype, which only reports a type when every item shares it, so any mixed selection fails
 * them. Delete, Restore, Reload and Save act on each item through its own viewmodel. Save groups
 * items by distinct viewmodel, runs one transaction for each, and then reloads the parents of any
 * point items. ToJson first runs PrepareSerializing to fill in route points and file bytes, and
 * FromJson resets ids after parsing.
 */
using Newtonsoft.Json;

using LanraVia.Files;
using LanraVia.Geo;
using LanraVia.Gps;
using LanraVia.Maps;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanraVia.Db
{
    /// <summary>
    /// Derives from List so callers can add, remove and enumerate directly. Most members read
    /// this[0] or item properties without null checks, so they expect non-null items.
    /// </summary>
    public class Selection : List<IMarkEx>
    {
        #region old
        /// <summary>
        /// Carried along with the selection. No code in this class reads or writes it.
        /// </summary>
        public Maps.CurrentMouseKeysStatus DropPointInMap { get; set; }
        /// <summary>
        /// Builds a new instance on every read, so a caller that adds to it never changes what
        /// another caller gets.
        /// </summary>
        public static Selection Empty
        {
            get
            {
                return new Selection();
            }
        }

        /// <summary>
        /// A selection holding only null entries also counts as empty. For example, [null, null]
        /// gives true and [null, x] gives false. The single-item constructor never adds a null, but
        /// AddRange of an enumerable can.
        /// </summary>
        public static bool IsNullOrEmpty(Selection selection)
        {
            if (selection == null) return true;
            if (selection.Count == 0) return true;
            return selection.TrueForAll(m => m == null);
        }

        public Selection()
        {
        }

        /// <summary>
        /// A null argument gives an empty selection rather than one holding a null, which keeps
        /// IsEmpty and IsSingle meaningful.
        /// </summary>
        public Selection(IMarkEx markex)
        {
            if (markex != null) Add(markex);
        }

        public Selection(IEnumerable<IMarkEx> markex)
        {
            if (markex != null) AddRange(markex);
        }

        /// <summary>
        /// Each mark is wrapped by DbHelper.NewMarkEx without a viewmodel. The lazy Select is
        /// enumerated once, right away, by AddRange.
        /// </summary>
        public Selection(IEnumerable<IMark> marks)
        {
            if (marks != null)
            {
                var markexs = marks.Select(m => DbHelper.NewMarkEx(m));
                AddRange(markexs);
            }
        }

        /// <summary>
        /// Each mark is wrapped with the given viewmodel. What is stored is the result of
        /// FullCloneWithPoints, not the wrapper that NewMarkEx returns.
        /// </summary>
        public Selection(IEnumerable<IMark> marks, ViewModel viewmodel, bool clone)
        {
            if (marks != null)
            {
                foreach (var mark in marks)
                {
                    var markex = DbHelper.NewMarkEx(mark, viewmodel).FullCloneWithPoints();
                    Add(markex);
                }
            }
        }

        /// <summary>
        /// Copies the list of item references into a new Selection, so the IMarkEx objects are
        /// shared between both lists. Properties such as Creator, SentOk and DropPointInMap are not
        /// carried over.
        /// </summary>
        public Selection Clone
        {
            get
            {
                return new Selection(this);
            }
        }

        /// <summary>
        /// Only the first item is asked for its parent. The result holds one item, or is empty when
        /// the selection is empty or DbHelper finds no parent.
        /// </summary>
        public Selection Parent
        {
            get
            {
                if (IsEmpty) return Selection.Empty;
                var state = this[0];
                var markex = DbHelper.GetParent(state);
                if (markex == null)
                {
                    return Selection.Empty;
                }
                else
                {
                    return new Selection(markex);
                }
            }
        }

        /// <summary>
        /// A single categorie returns its own mark. Any other non-empty selection gets a new
        /// Categorie built from the first item's IdCat and this selection's Datatype. For example,
        /// two waypoints in categorie 5 give Id 5 and Datatype Waypoint, while a mixed selection
        /// gets Datatype None. An empty selection gives null.
        /// </summary>
        public Categorie Categorie
        {
            get
            {
                if (IsSingleCategorie)
                {
                    return this[0].Mark as Categorie;
                }
                else if (!this.IsEmpty)
                {
                    return new Categorie() { Id = this[0].Mark.IdCat, Datatype = Datatype };
                }
                return null;
            }
        }

        /// <summary>
        /// Splits the items into one sub-selection per distinct Datatype, and items keep their
        /// relative order inside each group. For example, [Track A, Waypoint B, Track C] gives a
        /// group [A, C] and a group [B]. An empty selection gives an empty list.
        /// </summary>
        public List<Selection> GroupByDatatype()
        {
            List<Selection> list = new List<Selection>();
            foreach (var dt in this.Select(m => m.Datatype).Distinct())
            {
                list.Add(new Selection(this.Where(m => m.Datatype == dt)));
            }
            return list;
        }

        public SelectionCreator Creator { get; set; }

        public bool SentOk { get; set; }

        /// <summary>
        /// The checks run in order: empty, then single categorie (database name), then a single
        /// non-trackpoint item (its mark name), then a count text for Datatype. For a mixed
        /// selection that count text is built with None. Any exception gives an empty string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                if (IsEmpty) return "nothing selected";
                if (IsSingleCategorie) return DbHelper.GetDatabaseName(this[0], false);
                if (Count == 1 && Datatype != EnumsConsts.eDatatypes.Trackpoint) return this[0]?.Mark.Name;
                return DbHelper.CountRecords(Datatype, Count);
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// A single categorie is its own destination. For basic database marks the categorie is
        /// looked up by the first item's IdCat in the first item's viewmodel. Any other selection,
        /// or a missing viewmodel, gives null.
        /// </summary>
        public Categorie DestCategorie
        {
            get
            {
                if (IsSingleCategorie) return ((Categorie)this[0].Mark);
                if (!IsBasicDatabaseMark) return null;
                var frommapex = DestViewmodel;
                return frommapex?.GetCategorie(this[0].Mark.IdCat);
            }
        }

        /// <summary>
        /// Only the first item's viewmodel is returned. The other items are not checked against it.
        /// </summary>
        public ViewModel DestViewmodel
        {
            get
            {
                return (Count > 0) ? this[0].Viewmodel : null;
            }
        }

        public UID UidFirstItem
        {
            get
            {
                if (IsEmpty) return UID.Empty;
                return UID.Create(this[0]);
            }
        }

        public IMarkEx MarkExFirstItem
        {
            get
            {
                if (IsEmpty) return null;
                return this[0];
            }
        }

        public IMark MarkFirstItem
        {
            get
            {
                if (IsEmpty) return null;
                return this[0].Mark;
            }
        }

        /// <summary>
        /// Returns None both for an empty selection and for mixed datatypes, because
        /// IsAllSameDatatype is false in both cases. Many predicates below compare against this
        /// value.
        /// </summary>
        public EnumsConsts.eDatatypes Datatype
        {
            get
            {
                if (!IsAllSameDatatype) return EnumsConsts.eDatatypes.None;
                return this[0].Datatype;
            }
        }

        /// <summary>
        /// Every item needs a viewmodel that is not null and not temporary. An empty selection
        /// gives false.
        /// </summary>
        public bool HasProperViewmodel
        {
            get
            {
                if (!IsEmpty)
                    return TrueForAll(m => m.Viewmodel != null && !m.Viewmodel.IsTemp);
                else
                    return false;
            }
        }

        public bool HasJpgLinks
        {
            get
            {
                if (!IsEmpty) return this.Any(m => m.Mark.Links.HasJpg());
                return false;
            }
        }

        public bool IsStandardDb
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Mark.IsStandardDb());
                return false;
            }
        }

        public bool IsEmpty { get { return this.Count == 0; } }

        public bool IsSingle { get { return this.Count == 1; } }

        /// <summary>
        /// Can only be set from outside. It skips the per-item checks in IsWritable but not the
        /// platform switch.
        /// </summary>
        public bool ForceWritable { private get; set; }

        /// <summary>
        /// The platform switch is checked first. Items are then checked in order, and the first
        /// decisive one wins: a read-only item, or a missing or read-only viewmodel, gives false,
        /// while a file, folder or connection item gives true right away. For example, [FileEx,
        /// item with read-only viewmodel] gives true, but the reverse order gives false. An empty
        /// selection gives true.
        /// </summary>
        public bool IsWritable
        {
            get
            {
                if (!PlatformDependant.WriteableDbs) return false;
                if (ForceWritable) return true;

                foreach (var item in this)
                {
                    if (item.IsReadOnly) return false;
                    if (item is FileEx || item is FolderEx || item is ConnectionEx) return true;
                    if (item.Viewmodel == null) return false;
                    if (item.Viewmodel.IsReadOnly) return false;
                }

                return true;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return !IsWritable;
            }
        }

        /// <summary>
        /// Deleting is allowed exactly when the selection is writable.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return IsWritable;
            }
        }

        /// <summary>
        /// Compares each item with the first one. An empty selection gives false, so Datatype never
        /// reads this[0] on an empty list.
        /// </summary>
        public bool IsAllSameDatatype
        {
            get
            {
                return !IsEmpty && this.TrueForAll(m => m.Datatype == this[0].Datatype);
            }
        }

        /// <summary>
        /// These IsSingle checks need exactly one item whose datatype matches. They rely on
        /// Datatype, so an empty selection gives None and fails.
        /// </summary>
        public bool IsSingleCategorie { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Categorie; } }

        public bool IsSingleProject { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Project; } }

        public bool IsSingleMap { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Map; } }

        public bool IsSingleDrawing { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Drawing; } }

        /// <summary>
        /// True when at least one item reports a shared location.
        /// </summary>
        public bool IsSharedLocation
        {
            get
            {
                var share = this.FirstOrDefault(m => m.IsSharedLocation());
                return (share != null);
            }
        }

        public bool IsActiveNavi
        {
            get
            {
                return this.Any(m => m.IsActiveRoute());
            }
        }

        /// <summary>
        /// List.TrueForAll returns true on an empty list. So this check and IsPois, IsPhotos,
        /// IsRoutes, IsWaypoints, IsProjects and IsIMarkPoints are true for an empty selection,
        /// unlike the checks that guard with IsEmpty first.
        /// </summary>
        public bool IsTracks
        {
            get
            {
                return TrueForAll(m => m is TrackEx);
            }
        }

        public bool IsPois
        {
            get
            {
                return TrueForAll(m => m.Mark is PoiMark);
            }
        }

        public bool IsPhotos
        {
            get
            {
                return TrueForAll(m => m.Mark is Photo);
            }
        }

        public bool IsRoutes
        {
            get
            {
                return TrueForAll(m => m is RouteEx);
            }
        }

        public bool HasTracksOrRoutesOrWps
        {
            get
            {
                return this.Any(m => m is RouteEx || m is TrackEx || m is WaypointEx || m is DrawingEx);
            }
        }

        public bool IsSingleRoute { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Route; } }

        public bool IsSingleWp { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Waypoint; } }

        /// <summary>
        /// Only the first item is inspected. It must have points and a tour planner set.
        /// </summary>
        public bool IsTourPlanning
        {
            get
            {
                var item = MarkExFirstItem as IMarkWithPointsEx;
                return item?.TourPlanner != null;
            }
        }

        public bool IsSingleTrack { get { return IsSingle && Datatype == EnumsConsts.eDatatypes.Track; } }

        /// <summary>
        /// Same test as IsIMarkPoints, except that an empty selection gives false here.
        /// </summary>
        public bool IsMarkpoints
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Mark is IMarkPoint);
                return false;
            }
        }

        public bool IsDrawingEntities
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Mark is DrawingEntity);
                return false;
            }
        }

        public bool IsCategories
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Mark is Categorie);
                return false;
            }
        }

        /// <summary>
        /// True only for exactly one item that is a CalpointEx.
        /// </summary>
        public bool IsCalpoint
        {
            get
            {
                if (!IsSingle) return false;
                return (this[0] is CalpointEx);
            }
        }

        /// <summary>
        /// Because Datatype is None for mixed selections, this is true only when every item is a
        /// trackpoint or every item is a route waypoint. A mix of the two gives false.
        /// </summary>
        public bool IsTrackpointOrRouteWp
        {
            get { return Datatype == EnumsConsts.eDatatypes.Trackpoint || Datatype == EnumsConsts.eDatatypes.RouteWP; }
        }

        public bool IsWaypoints
        {
            get
            {
                return TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Waypoint);
            }
        }
        public bool IsProjects
        {
            get
            {
                return TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Project);
            }
        }

        public bool IsIMarkPoints
        {
            get
            {
                return TrueForAll(m => m.Mark is IMarkPoint);
            }
        }

        /// <summary>
        /// First requires a basic database datatype, then requires every mark to count as new. If
        /// new and existing marks are mixed, both this and IsBasicDatabaseMarkExisting are false.
        /// </summary>
        public bool IsBasicDatabaseMarkNew
        {
            get
            {
                if (IsBasicDatabaseMark) return TrueForAll(m => DbHelper.IsNewMark(m.Mark));
                return false;
            }
        }

        public bool IsBasicDatabaseMarkExisting
        {
            get
            {
                if (IsBasicDatabaseMark) return TrueForAll(m => !DbHelper.IsNewMark(m.Mark));
                return false;
            }
        }

        /// <summary>
        /// Lists the eight datatypes treated as basic database marks. Categorie, RouteWP,
        /// Trackpoint and DrawingEntity are not among them.
        /// </summary>
        public bool IsBasicDatabaseMark
        {
            get
            {
                return !this.IsEmpty && (Datatype == EnumsConsts.eDatatypes.Track || Datatype == EnumsConsts.eDatatypes.Route ||
                     Datatype == EnumsConsts.eDatatypes.Waypoint || Datatype == EnumsConsts.eDatatypes.Poi ||
                     Datatype == EnumsConsts.eDatatypes.Map || Datatype == EnumsConsts.eDatatypes.Photo ||
                     Datatype == EnumsConsts.eDatatypes.Drawing || Datatype == EnumsConsts.eDatatypes.Project);
            }
        }

        /// <summary>
        /// True if at least one mark is new, unlike IsBasicDatabaseMarkNew, which needs all of
        /// them.
        /// </summary>
        public bool IsNewMark
        {
            get
            {
                return this.Any(m => DbHelper.IsNewMark(m.Mark));
            }
        }

        /// <summary>
        /// True when any point item's parent mark still has Id 0.
        /// </summary>
        public bool IsPointsFromNewParent
        {
            get
            {
                return this.Any(m => m is IMarkPointEx && (m as IMarkPointEx).Parent.Mark.Id == 0);
            }
        }

        /// <summary>
        /// Tries every value defined in eDetailsFlags, cast to int, and returns at the first one
        /// that any item has set.
        /// </summary>
        public Boolean HasAnyDetailsFlag()
        {
            foreach (var f in Enum.GetValues(typeof(EnumsConsts.eDetailsFlags)))
            {
                if (HasFlag((int)f))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when at least one item's mark has the given flag bit set.
        /// </summary>
        public bool HasFlag(int flag)
        {
            return this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, flag));
        }

        /// <summary>
        /// Needs a non-empty selection of one shared datatype from this list. Poi, Database, Folder
        /// and mixed selections give false.
        /// </summary>
        public bool CanHaveLinks
        {
            get
            {
                return !this.IsEmpty &&
                    ((Datatype == EnumsConsts.eDatatypes.Track) ||
                     (Datatype == EnumsConsts.eDatatypes.Route) ||
                     (Datatype == EnumsConsts.eDatatypes.Drawing) ||
                     (Datatype == EnumsConsts.eDatatypes.RouteWP) ||
                     (Datatype == EnumsConsts.eDatatypes.Trackpoint) ||
                     (Datatype == EnumsConsts.eDatatypes.Waypoint) ||
                     (Datatype == EnumsConsts.eDatatypes.Map) ||
                     (Datatype == EnumsConsts.eDatatypes.Categorie) ||
                     (Datatype == EnumsConsts.eDatatypes.Drawing) ||
                     (Datatype == EnumsConsts.eDatatypes.DrawingEntity) ||
                     (Datatype == EnumsConsts.eDatatypes.Photo) ||
                     (Datatype == EnumsConsts.eDatatypes.Project)
                    );
            }
        }

        /// <summary>
        /// Only a single categorie qualifies. The test is on the type of entries that categorie
        /// groups, read from its own Datatype, against the eight basic types.
        /// </summary>
        public bool IsBasicDatabaseMarkCategories
        {
            get
            {
                if (IsSingleCategorie)
                {
                    var catdatatype = (MarkFirstItem as Categorie).Datatype;
                    return (
                       catdatatype == EnumsConsts.eDatatypes.Track || catdatatype == EnumsConsts.eDatatypes.Route ||
                       catdatatype == EnumsConsts.eDatatypes.Waypoint || catdatatype == EnumsConsts.eDatatypes.Drawing ||
                       catdatatype == EnumsConsts.eDatatypes.Photo || catdatatype == EnumsConsts.eDatatypes.Poi ||
                       catdatatype == EnumsConsts.eDatatypes.Map || catdatatype == EnumsConsts.eDatatypes.Project);
                }
                return false;
            }
        }

        public bool IsExifSync
        {
            get
            {
                return this.Any(m => HelperX.IsFlagSet(m.Mark.Flags, (int)EnumsConsts.eFlags.SyncGeoExif));
            }
        }

        /// <summary>
        /// Needs no empty check, because an empty or mixed selection gives None, which matches none
        /// of the four types.
        /// </summary>
        public bool CanExportSend
        {
            get
            {
                return Datatype == EnumsConsts.eDatatypes.Track ||
                       Datatype == EnumsConsts.eDatatypes.Route ||
                       Datatype == EnumsConsts.eDatatypes.Waypoint ||
                       Datatype == EnumsConsts.eDatatypes.Poi;
            }
        }

        /// <summary>
        /// IsSingle is evaluated first, so MarkFirstItem is not null when its flags are read. An
        /// item flagged IsDestination cannot be navigated to.
        /// </summary>
        public bool CanNavigate
        {
            get { return IsSingle && HelperX.IsFlagNotSet(MarkFirstItem.Flags, (int)EnumsConsts.eFlags.IsDestination) &&
                       (Datatype == EnumsConsts.eDatatypes.Track || Datatype == EnumsConsts.eDatatypes.Route ||
                       Datatype == EnumsConsts.eDatatypes.Waypoint || Datatype == EnumsConsts.eDatatypes.Poi); }
        }

        /// <summary>
        /// True when Find locates any item whose mark DbHelper treats as an internal layer.
        /// </summary>
        public bool IsInternalLayer
        {
            get
            {
                return this.Find(m => DbHelper.IsInternalLayer(m.Mark)) != null;
            }
        }

        public bool IsGpsDeviceList
        {
            get
            {
                return IsSingle && (this[0] is GpsDeviceListEx);
            }
        }

        public bool IsGpsDevice
        {
            get
            {
                return Datatype == EnumsConsts.eDatatypes.GpsDevice;
            }
        }

        /// <summary>
        /// IsCloudOrFtpOrFile makes sure the selection is non-empty and every item has a provider.
        /// Only the first item's provider is asked whether it can download.
        /// </summary>
        public bool CanDownload
        {
            get
            {
                return IsCloudOrFtpOrFile && MarkExFirstItem.ExternalDataProvider().CanDownload();
            }
        }

        public bool IsSingleFolder
        {
            get
            {
                return IsSingle && (this[0] is FolderEx);
            }
        }

        public bool IsSingleDatabase
        {
            get
            {
                return IsSingle && Datatype == EnumsConsts.eDatatypes.Database;
            }
        }

        public bool IsFolders
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Folder);
                return false;
            }
        }



        public bool IsDbs
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.Datatype == EnumsConsts.eDatatypes.Database);
                return false;
            }
        }

        /// <summary>
        /// True only for a single item whose Connection() is not null.
        /// </summary>
        public bool IsConnection
        {
            get
            {
                return (IsSingle && this[0].Connection() != null);
            }
        }

        /// <summary>
        /// Calls Connection() a second time on the single item to read IsCloudOrFtp.
        /// </summary>
        public bool IsCloudOrFtp
        {
            get
            {
                if (this.IsConnection && this[0].Connection().IsCloudOrFtp) return true;
                return false;
            }
        }

        /// <summary>
        /// Every item must have an external data provider. An empty selection gives false.
        /// </summary>
        public bool IsCloudOrFtpOrFile
        {
            get
            {
                if (!IsEmpty) return TrueForAll(m => m.ExternalDataProvider() != null);
                return false;
            }
        }

        public bool IsQVMA
        {
            get
            {
                return IsSingle && this[0].IsQvma();
            }
        }

        /// <summary>
        /// True when any item's tour still needs a full download. Save refuses such items.
        /// </summary>
        public bool IsToursNeedFullDownload
        {
            get
            {
                return this.Find(m => DbExtensions.IsTourNeedFullDownload(m)) != null;
            }
        }

        /// <summary>
        /// A plain flag that no code in this class reads.
        /// </summary>
        public bool HasUndoPoint { get; set; }

        /// <summary>
        /// Returns this same instance when there are no project items, so callers must not assume
        /// they get a copy. Otherwise a new selection is built in the same order, with each project
        /// item replaced by its original item.
        /// </summary>
        public Selection ToOriginalIfProject()
        {
            var firstItem = this.FirstOrDefault(m => m is ProjectItemEx);
            if (firstItem == null) return this;
            var selection = new Selection();
            foreach (var item in this)
            {
                if (item is ProjectItemEx)
                {
                    selection.Add((item as ProjectItemEx).GetOriginalItem());
                }
                else
                {
                    selection.Add(item);
                }
            }

            return selection;
        }

        /// <summary>
        /// Same pattern as ToOriginalIfProject. With no POIs this instance is returned. Otherwise
        /// each POI becomes a new WaypointEx built from its ToWp and the item's viewmodel, and
        /// other items pass through unchanged.
        /// </summary>
        public Selection ToWaypointsIfPois()
        {
            var firstItem = this.Any(m => m.Mark is PoiMark);
            if (!firstItem) return this;
            var selection = new Selection();
            foreach (var item in this)
            {
                if (item.Mark is PoiMark)
                {
                    selection.Add(new WaypointEx((item.Mark as PoiMark).ToWp, item.Viewmodel));
                }
                else
                {
                    selection.Add(item);
                }
            }

            return selection;
        }

        /// <summary>
        /// Compares every pair using IsSame, so the cost grows with the product of both counts. An
        /// empty selection on either side gives false.
        /// </summary>
        public bool Intersects(Selection otherselection)
        {
            foreach (var mark1 in this)
            {
                foreach (var mark2 in otherselection)
                {
                    if (mark2.IsSame(mark1)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null mark gives an empty selection, so the answer is false.
        /// </summary>
        public bool Intersects(IMarkEx markex)
        {
            return Intersects(new Selection(markex));
        }

        /// <summary>
        /// The first item must be a route. Every item of sel must be a RouteWaypoint that the route
        /// contains. An empty sel gives true whenever the first item is a route.
        /// </summary>
        public Boolean RouteContainsPoints(Selection sel)
        {
            var route = MarkExFirstItem as RouteEx;
            if (route == null) return false;
            foreach (var markex in sel)
            {
                if (!(markex.Mark is RouteWaypoint) || !route.ContainsRwp(markex.Mark as RouteWaypoint)) return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the mark names of FileEx items only, in selection order. Other items are
        /// skipped.
        /// </summary>
        public string[] Filenames
        {
            get
            {
                List<string> liste = new List<string>();
                foreach (var item in this)
                {
                    if (item is FileEx) liste.Add(item.Mark.Name);
                }
                return liste.ToArray();
            }
        }

        /// <summary>
        /// Only route-waypoint selections can be children. For example, waypoints of route R
        /// checked against R give true, while any trackpoint selection gives false.
        /// </summary>
        public bool IsChildOf(IMarkEx parentmarkex)
        {
            if (Datatype != EnumsConsts.eDatatypes.RouteWP) return false;
            var parentselection = new Selection(parentmarkex);
            return parentselection.RouteContainsPoints(this);
        }

        /// <summary>
        /// The first item must own points. Every item in sel must be a point whose Parent IsSame as
        /// that first item. An empty sel gives true.
        /// </summary>
        public bool IsParentOf(Selection sel)
        {
            if (!(MarkExFirstItem is IMarkWithPointsEx)) return false;
            foreach (var markex in sel)
            {
                if (!(markex is IMarkPointEx)) return false;
                if (!(markex as IMarkPointEx).Parent.IsSame(MarkExFirstItem)) return false;
            }
            return true;
        }

        /// <summary>
        /// Checks every pair across both selections, so every viewmodel on both sides must match.
        /// An empty selection on either side gives true.
        /// </summary>
        public bool IsSameViewmodel(Selection otherselection)
        {
            foreach (var mark1 in this)
            {
                foreach (var mark2 in otherselection)
                {
                    if (!mark1.Viewmodel.IsSame(mark2.Viewmodel)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For a categorie selection this is the type of entries the first categorie groups. Any
        /// other selection gives None.
        /// </summary>
        public EnumsConsts.eDatatypes CategorieDatatype
        {
            get
            {
                if (Datatype == EnumsConsts.eDatatypes.Categorie) return (this[0].Mark as Categorie).Datatype;
                return EnumsConsts.eDatatypes.None;
            }
        }

        /// <summary>
        /// A Poi request is answered as a Waypoint request. For example, CategorieMatch(Poi) on a
        /// waypoint categorie is true, but on a categorie whose datatype is Poi it is false.
        /// </summary>
        public bool CategorieMatch(EnumsConsts.eDatatypes datatype)
        {
            if (datatype == EnumsConsts.eDatatypes.Poi) return CategorieMatch(EnumsConsts.eDatatypes.Waypoint);
            return (CategorieDatatype == datatype);
        }

        /// <summary>
        /// Starts from a new LocationArea and joins each item's box into it. An empty selection
        /// returns that new area untouched.
        /// </summary>
        public LocationArea BoundingBox
        {
            get
            {
                var locArea = new LocationArea();
                foreach (var item in this)
                {
                    locArea.Join(item.BoundingBox);
                }
                return locArea;
            }
        }

        /// <summary>
        /// Returns the first start point that is not null, in selection order. It gives null when
        /// no item has one.
        /// </summary>
        public Geo.Coordinate Startpoint
        {
            get
            {
                foreach (var item in this)
                {
                    var ret = item.Startpoint;
                    if (ret != null) return ret;
                }
                return null;
            }
        }

        /// <summary>
        /// Only point marks whose coordinate is not OK get the given latitude and longitude. Each
        /// changed item is saved right away with Save(false). The return value tells whether at
        /// least one item changed.
        /// </summary>
        public bool ApplyCoordinateIfEmpty(Geo.Coordinate coo)
        {
            bool success = false;
            foreach (var item in this)
            {
                var mark = item.Mark as IMarkPoint;
                if (mark != null)
                {
                    if (!mark.Coordinate.IsOk)
                    {
                        mark.Lat = coo.Latitude;
                        mark.Lon = coo.Longitude;
                        item.Save(false);
                        success = true;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Set only by Delete. It becomes true once any item has been deleted.
        /// </summary>
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// Skips items without a viewmodel and removes duplicates using ViewModel equality. Delete
        /// and Save loop over this list.
        /// </summary>
        public List<ViewModel> DistinctViewmodels
        {
            get
            {
                return this.Where(m1 => m1.Viewmodel != null).Select(m2 => m2.Viewmodel).Distinct().ToList();
            }
        }

        /// <summary>
        /// A categorie item supplies its own mark. Other items look up their categorie by IdCat in
        /// their viewmodel. Items without a viewmodel are skipped, and duplicates are removed using
        /// CatEx equality.
        /// </summary>
        public List<CatEx> DistinctCategories
        {
            get
            {
                return this.Where(m1 => m1.Viewmodel != null).Select(m2 => new CatEx((m2.Mark is Categorie) ? (m2.Mark as Categorie) : m2.Viewmodel.GetCategorie(m2.Mark.IdCat), m2.Viewmodel)).Distinct().ToList();
            }
        }

        /// <summary>
        /// For each distinct viewmodel, every item of that viewmodel is deleted through it with the
        /// given mode and its mark is flagged Deleted. Returns true if anything was deleted.
        /// Exceptions are rethrown to the caller.
        /// </summary>
        public bool Delete(DeleteMode deletemode, Files.IFileOperations fileoperations = null)
        {
            try
            {
                IsDeleted = false;
                foreach (ViewModel viewmodel in DistinctViewmodels)
                {
                    foreach (IMarkEx markx in this)
                    {
                        if (markx.Viewmodel.Equals(viewmodel))
                        {
                            var delcount = 1;
                            if (deletemode == DeleteMode.DontKeepId)
                            {
                                if (markx is RouteEx)
                                {
                                    delcount += (markx as RouteEx).PointsCount;
                                }
                                else if (markx is TrackEx)
                                {
                                    delcount += (markx as TrackEx).PointsCount;
                                }
                            }

                            markx.Viewmodel.DeleteItemKeepId(markx.Mark, deletemode);
                            // Deleting a route waypoint flags its owning route for recalculation.
                            if (markx is RouteWaypointEx)
                            {
                                (markx as IMarkPointEx).Parent.NeedRecalc = true;
                            }

                            IsDeleted = true;
                            markx.Mark.Deleted = true;
                        }
                    }
                }
                return IsDeleted;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reverses Delete through each item's viewmodel and skips items that have none. Route
        /// waypoints again flag their parent for recalculation.
        /// </summary>
        public void Restore()
        {
            foreach (var item in this)
            {
                if (item.Viewmodel != null)
                {
                    item.Viewmodel.RestoreItem(item.Mark);
                    if (item is RouteWaypointEx)
                        (item as IMarkPointEx).Parent.NeedRecalc = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when all items are new basic marks. Otherwise each item with a nonzero Id
        /// gets a fresh copy of its mark from its viewmodel, and any held track or route points are
        /// cleared.
        /// </summary>
        public void Reload()
        {
            if (IsBasicDatabaseMarkNew) return;
            foreach (var item in this)
            {
                if (item.Mark.Id != 0)
                    item.Mark = item.Viewmodel.GetMark(item.Mark.Id, item.Datatype);
                if (item is TrackEx)
                {
                    (item as TrackEx).Track = null;
                }
                else if (item is RouteEx)
                {
                    (item as RouteEx).RWPs = null;
                }
            }
        }

        /// <summary>
        /// Cleared by Save once every step has succeeded. If Save throws, it keeps its old value.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Runs the synchronous Save on the thread pool with no duplicate handler, so duplicate
        /// conflicts are not resolved on this path.
        /// </summary>
        public async Task Save(bool full_save)
        {
            await Task.Run(() => {
            Save(full_save, null);
            });
        }

        /// <summary>
        /// Databases, folders and connections are saved one by one and the method returns early,
        /// with no duplicate handling, transactions or parent reload. For other items, duplicates
        /// are resolved first when a handler is given, and a cancelled resolution throws with its
        /// message. After the transactions, the parents of point items are reloaded.
        /// </summary>
        public void Save(bool full_save, HandleDuplicateDelegate duplicateshandler)
        {
            try
            {
                if (IsDbs || IsFolders || IsConnection)
                {
                    foreach (var item in this)
                    {
                        item.Save(full_save);
                    }
                    Dirty = false;
                    return;
                }

                if (duplicateshandler != null)
                {
                    if (!DuplicateConflicts.Solve(this, duplicateshandler, out var errmsg))
                        throw new Exception("Saving selection was cancelled. " + errmsg);
                }

                // One transaction is opened per distinct viewmodel, and only the items of that
                // viewmodel are saved inside it. A viewmodel with no connection saves nothing
                // here.
                foreach (var viewmodel in DistinctViewmodels)
                {
                    viewmodel?.GetConenction()?.RunInTransaction(() =>
                    {
                        foreach (var item in this)
                        {
                            if (!viewmodel.Equals(item.Viewmodel)) continue;
                            // A tour that still needs a full download stops the whole save with an
                            // exception, which the outer catch passes on to the caller.
                            if (item.IsTourNeedFullDownload()) throw new Exception("Can't save " + item.Mark.Name + ", because IsTourNeedFullDownload.");
                            item.Save(full_save);
                        }
                    });
                }

                // Each parent appears once after Distinct. For example, three edited waypoints of
                // one route cause a single ReloadAfterChange on that route.
                var routeswithmodifiedpoints = this.Where(m => m is IMarkPointEx).Select(m => (m as IMarkPointEx).Parent).Distinct().ToList();
                foreach (var route in routeswithmodifiedpoints)
                {
                    route.ReloadAfterChange();
                }
                Dirty = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Expects every item's mark to be a Photo. When Exif is empty, Info is copied into it if
        /// Info contains "exif" in any letter case, otherwise a fixed placeholder text is stored.
        /// Only photos that changed are saved.
        /// </summary>
        public void MakeSureExif()
        {
            foreach (var markex in this)
            {
                var photo = markex.Mark as Photo;
                if (String.IsNullOrEmpty(photo.Exif))
                {
                    if (photo.Info.ContainsCaseInvariant("exif"))
                        photo.Exif = photo.Info;
                    else
                        photo.Exif = "no exif data found in photo";

                    markex.Save(false);
                }
            }
        }

        /// <summary>
        /// Fills in data the JSON needs but items may not hold yet: the points of routes and the
        /// bytes of files.
        /// </summary>
        public void PrepareSerializing(bool keep_id)
        {
            foreach (var item in this)
            {
                if (item is RouteEx)
                {
                    var routeex = item as RouteEx;
                    // Only an empty, non-null RWPs list is filled in. A null list is left as it
                    // is. The points are read from the route's own viewmodel.
                    if (routeex.RWPs?.Count == 0)
                    {
                        routeex.RWPs = item.Viewmodel.GetRouteWaypoints(item.Mark).ToList();
                    }
                }
                // Loads the file content into the item before serialization.
                if (item is FileEx)
                {
                    (item as FileEx).ReadFileAsBytes();
                }
            }
        }

        /// <summary>
        /// Any exception during parsing or the id reset gives null instead of an exception. The
        /// reset sets Id and IdCat to 0, so the items count as new marks afterwards.
        /// </summary>
        public static Selection FromJson(string json)
        {
            try
            {
                var deserialized = HelperX.DeserialiseJsonString<Selection>(json, false);

                deserialized?.ForEach(s => { s.Mark.Id = 0; s.Mark.IdCat = 0; });  // In case of importing into a different database, id's are often invalid
                return deserialized;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Has side effects: PrepareSerializing may fill route points and read file bytes into the
        /// items first. The output is indented, and properties holding default values are left out.
        /// Any exception gives an empty string.
        /// </summary>
        public string ToJson()
        {
            try
            {
                PrepareSerializing(false);
                var serialized = HelperX.SerialiseJsonString(this, true, Formatting.Indented, DefaultValueHandling.Ignore);
                return serialized;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs a full round trip and discards the result. Both steps catch their own exceptions,
        /// so this never throws from them, and the only lasting effect is the item changes made by
        /// ToJson.
        /// </summary>
        public void Test()
        {
            FromJson(ToJson());
        }
        #endregion old
    }
}
