/*
 * Wraps a Route mark with its ordered list of route waypoints and a routing engine that is built
 * on demand, so callers can edit stations, recalculate the path and store the result through a
 * ViewModel. Edits such as add, move, insert, delete, reverse and reorder usually snapshot state
 * into the Undo helper, change RWPs, then set NeedRecalc, which empties the mark's Summary. An
 * empty Summary together with existing points is what marks the route as stale. Calculate and
 * CalculateAsync pass RWPs and the Profile to the engine from Navi; on success they restyle and
 * renumber the points, replace RWPs with the engine's directions and copy the summary and
 * statistics onto the Route. Save writes the mark and, on a full save, deletes and re-adds every
 * waypoint under the mark's Id. Changing Profile or QmrFile drops the engine, so the next Navi
 * read builds one that matches the new flags.
 */
using Newtonsoft.Json;
using LanraVia.Db.Style;
using LanraVia.Db.Statistic;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Maps;
using LanraVia.Navi;
using LanraVia.Navi.Profiles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LanraVia.Db
{
  public class RouteEx : IMarkWithPointsEx, IMarkEx, INotifyPropertyChanged
  {
    /// <summary>
    /// Engine field, built on the first Navi read from the profile flags and cleared when Profile
    /// or QmrFile changes. Save and HasAlternatives read this field directly, so those checks never
    /// construct an engine.
    /// </summary>
    private LanraVia.Navi.INavi _navi;
    /// <summary>
    /// Set only by the navigation-destination constructor. After a Save that has engine results,
    /// this source mark gets flag bit 2048 and is saved through its own view model.
    /// </summary>
    private IMark _navidestMark;
    private ViewModel _navidestVm;
    /// <summary>
    /// The first waypoint, captured once by GetRecalcRoute or GetBackRoute and passed on to
    /// recalculated routes, so a later back route still leads to the original start.
    /// </summary>
    private RouteWaypoint _startPoint;
    public string Destination;
    /// <summary>
    /// Backing list for RWPs. Null means not loaded yet; ReloadAfterChange sets it back to null to
    /// force a fresh read.
    /// </summary>
    internal List<RouteWaypoint> _rwps;
    private IMark _route;
    private ViewModel _viewmodel;
    private bool _hidden;
    private string _name2;
    private Action<LanraVia.Navi.NaviStatus> _resultaction2;
    private bool _needfullsave;
    private bool _roundtrip;
    private MouseHit _mouseHit;
    private string _summarybak;
    private long _id;
    private LanraVia.Geo.Segments _track;
    private LocationVector _vector;
    /// <summary>
    /// These statics form a one-entry cache for Distance, shared by every instance: the last option
    /// values, both endpoints and the resulting metres.
    /// </summary>
    private static double _last_d = 0.0;
    private static int _last_navioptions = 0;
    private static int _last_moreoptions = 0;
    private static Coordinate _last_coo1;
    private static Coordinate _last_coo2;
    private UndoEdit _undoEdit;
    /// <summary>
    /// True while an engine run is in progress. Both Calculate and CalculateAsync return at once
    /// while it is set.
    /// </summary>
    private bool _IsBusyRecalc;
    private TrackEx _trackAlternatives;
    private object _alternativeTrackInMap;
    private object _tag;
    /// <summary>
    /// Handler list behind PropertyChanged, updated by the compare-exchange loops in the event
    /// accessors.
    /// </summary>
    private PropertyChangedEventHandler _pch;
    private MoreData _moreData;
    private ITourPlanner _tourplanner;

    /// <summary>
    /// Typed view of Mark. Any code path that stores a non-Route mark makes this cast throw.
    /// </summary>
    private Route Route => (Route) this.Mark;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
      return "RouteEx: " + this.Mark?.Name;
    }

    public List<RouteWaypoint> RWPs
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Loaded lazily and then cached. A mark with Id 0 or a missing view model gets a new empty
        // list; otherwise the stored waypoints of this route are read once from the view model.
        if (this._rwps == null)
          this._rwps = this.Mark?.Id == 0 || this.Viewmodel == null ? new List<RouteWaypoint>() : this.Viewmodel.GetRouteWaypoints(this.Route).ToList<RouteWaypoint>();
        return this._rwps;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._rwps = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ContainsRwp(RouteWaypoint rwp)
    {
      // Counts a waypoint as contained either by reference or, through FindRwp, by its Id/IdParent
      // pair, so a copy of a stored waypoint also matches.
      return this.RWPs.Contains(rwp) || this.FindRwp(rwp) != null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteWaypoint FindRwp(RouteWaypoint rwp)
    {
      if (this.RWPs.Contains(rwp))
        return rwp;
      // Fallback for copies: the first waypoint with the same Id and IdParent. RenameStations sets
      // every Id to 0 and IdParent to the mark's Id, so after a renumbering any copy from this
      // route matches the first waypoint in the list.
      return this.RWPs.Find((Predicate<RouteWaypoint>) (r => r.Id == rwp.Id && r.IdParent == rwp.IdParent));
    }

    public IMark Mark
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._route;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._route = value;
    }

    [JsonIgnore]
    public ViewModel Viewmodel
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._viewmodel;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._viewmodel = value;
    }

    public bool IsReadOnly
    {
      // Follows the view model; a route without a view model is editable.
      [MethodImpl(MethodImplOptions.NoInlining)] get => this.Viewmodel != null && this.Viewmodel.IsReadOnly;
    }

    public EnumsConsts.eDatatypes Datatype
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => EnumsConsts.eDatatypes.Route;
    }

    public bool Hidden
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._hidden;
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        // PropertyChanged is raised only when the value actually changes.
        if (value == this._hidden)
          return;
        this._hidden = value;
        this.NotifyPropertyChanged(nameof (Hidden));
      }
    }

    [JsonIgnore]
    public string Name2
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._name2;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._name2 = value;
    }

    [JsonIgnore]
    public Action<LanraVia.Navi.NaviStatus> ResultAction2
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._resultaction2;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._resultaction2 = value;
    }

    [JsonIgnore]
    public bool NeedFullsave
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._needfullsave;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._needfullsave = value;
    }

    [JsonIgnore]
    public bool Roundtrip
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._roundtrip;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._roundtrip = value;
    }

    public bool AutoCalcRoute
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // True when flag bit 1048576 is clear on the mark, and always true for an offroad profile.
        return HelperX.IsFlagNotSet(this.Mark.Flags, 1048576) || this.Profile.IsOffroad;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        // Offroad profiles ignore writes. Otherwise the inverted value is stored in bit 1048576:
        // assigning false sets the bit and assigning true clears it.
        if (this.Profile.IsOffroad)
          return;
        int flags = this.Mark.Flags;
        HelperX.FlagSet(ref flags, 1048576, !value);
        this.Mark.Flags = flags;
      }
    }

    [JsonIgnore]
    public MouseHit MouseHit
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._mouseHit;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._mouseHit = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string PointInfo(int segmentidx)
    {
      string str = "";
      StatsManager.MakeSure(this.Track);
      // Track builds a new Segments on each read, so the engine's current result is used. An index
      // that does not yield a Trackpoint gives an empty string. Otherwise the text is the distance
      // so far, a slash, then LengthMeter, plus local time only when the point's year is after
      // 2000, which leaves out default (year 1) timestamps.
      if (this.Track.GetPoint(segmentidx) is Trackpoint point)
        str = Units.ToStringDist(point.TotalMeters, false, false, false, false) + " / " + Units.ToStringDist(this.LengthMeter, false, false, false, false) + (point.Datetime.Year > 2000 ? " " + point.DatetimeLocal.ToString() : "");
      return str;
    }

    public string Summary
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Three cases. No waypoints gives the empty text. A stale route gives the recalc notice
        // plus a count of waypoints. Otherwise it gives the summary the last calculation stored on
        // the mark.
        return this.RWPs.Count != 0 ? (!this.NeedRecalc ? this.Mark?.Summary : AppResources.RouteNeedRecalc + " - " + DbHelper.CountRecords(EnumsConsts.eDatatypes.RouteWP, this.RWPs.Count)) : AppResources.TextEmpty;
      }
    }

    [JsonIgnore]
    public string SummaryBak
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._summarybak;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._summarybak = value;
    }

    public long ID
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._id;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._id = value;
    }

    public LanraVia.Geo.Segments Track
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Rebuilt on every read around the engine's ResultTrack, replacing _track, and reading
        // Navi here may create the engine. CountPoints is read, and its value discarded, only when
        // waypoints exist.
        this._track = new LanraVia.Geo.Segments() { this.Navi.ResultTrack };
        if (this.RWPs.Count > 0)
          _ = this._track.CountPoints;
        return this._track;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
      }
    }

    public Coordinate Startpoint
    {
      // Null when the route has no waypoints.
      [MethodImpl(MethodImplOptions.NoInlining)] get => this.RWPs.FirstOrDefault<RouteWaypoint>()?.Coordinate;
    }

    public LocationArea BoundingBox
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Before any track has been calculated, the box spans the raw waypoints. Once the engine
        // has a track, the track's own box is used.
        return this.Track.IsEmpty ? new LocationArea(this.RWPs.Cast<IMarkPoint>().ToList<IMarkPoint>()) : this.Track.BoundingBox;
      }
    }

    [JsonIgnore]
    public LocationVector Vector
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._vector;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._vector = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetVectorStart(Coordinate coo)
    {
      // Does nothing when there are no waypoints. Otherwise the vector runs from the given
      // coordinate to the first waypoint.
      if (this.RWPs == null || this.RWPs.Count <= 0)
        return;
      this.Vector = new LocationVector(coo, this.RWPs[0].Coordinate);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static async Task<double> Distance(
      int navioptions,
      int moreoptions,
      string name,
      Coordinate coo1,
      Coordinate coo2)
    {
      // Invalid endpoints give 0 and leave the cache unchanged.
      if (!Coordinate.IsCoordinateOk(coo1) || !Coordinate.IsCoordinateOk(coo2))
        return 0.0;
      int last_navioptions = RouteEx._last_navioptions;
      int navioptions1 = navioptions;
      // A cache hit needs the same option values and both endpoints within the closeness
      // tolerances of the previous call. The stored distance is then returned without routing. The
      // cache is static, so the previous call may have come from anywhere.
      if (last_navioptions == navioptions1)
      {
        int last_moreoptions = RouteEx._last_moreoptions;
        int moreoptions1 = moreoptions;
        if (last_moreoptions == moreoptions1 && Coordinate.IsCoordinatesClose(RouteEx._last_coo1, coo1, 0.000001, 1.0) && Coordinate.IsCoordinatesClose(RouteEx._last_coo2, coo2, 0.000001, 1.0))
          return RouteEx._last_d;
      }
      // The straight-line distance is the fallback result.
      double distanceMeter = Calculations.CalcDistanceMeter(coo1, coo2);
      Calculations.CalcCourse(coo1, coo2);
      // Only pairs under 1,000,000 m are routed, using a throwaway measurement route with the two
      // points. Its length replaces the straight line only when it is positive, so a failed
      // calculation keeps the straight-line value. For example, 850 km apart is routed, while 1200
      // km returns the straight line at once.
      if (distanceMeter < 1000000.0)
      {
        RouteEx measureRoute = RouteEx.CreateMeasureRoute(navioptions, moreoptions, name, new Coordinate[2]
        {
          coo1,
          coo2
        });
        await measureRoute.CalculateAsync((ReportProgressDelegate) null);
        if (measureRoute.LengthMeter > 0.0)
          distanceMeter = measureRoute.LengthMeter;
      }
      // The cache is written even when routing was skipped or failed.
      RouteEx._last_navioptions = navioptions;
      RouteEx._last_moreoptions = moreoptions;
      RouteEx._last_coo1 = coo1;
      RouteEx._last_coo2 = coo2;
      RouteEx._last_d = distanceMeter;
      return distanceMeter;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static RouteEx CreateMeasureRoute(
      int navioptions,
      int moreoptions,
      string name,
      params Coordinate[] coordinates)
    {
      // The parameterless constructor creates a fresh Route, and this casts to that object.
      RouteEx measureRoute = new RouteEx();
      Route mark = (Route) measureRoute.Mark;
      mark.Flags = -2146959360;
      mark.Layer = 41000;
      mark.Visible = true;
      mark.Name = name;
      // Bit 2048 is cleared from the caller's options before they become the profile, so the
      // measurement route never carries that bit.
      HelperX.FlagClear(ref navioptions, 2048);
      mark.Profile = new Profile((OptionFlags) navioptions, "") { MoreOptions = (MoreOptionFlags) moreoptions };
      DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.MeasureRouteStyle, (IMark) mark);
      // Points are added without undo snapshots. AddRouteWp gives unnamed points a padded position
      // name and sets Pos when it is 0. Each add marks the route stale.
      foreach (Coordinate point in coordinates)
        measureRoute.AddRouteWp(RouteEx.CreateMeasureRouteWp(point), false);
      return measureRoute;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static RouteWaypoint CreateMeasureRouteWp(Coordinate point)
    {
      RouteWaypoint measureRouteWp = new RouteWaypoint()
      {
        Coordinate = point,
        Flags = -2146959360
      };
      DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.MeasureRouteWpStyle, (IMark) measureRouteWp);
      return measureRouteWp;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx()
    {
      // While the mark's Id is still 0, ID gets a random value. Save resets ID to 0 once the mark
      // has been stored.
      this.Mark = (IMark) new Route();
      if ((long) this.Mark.Id != 0L)
        return;
      this.ID = DbExtensions.NewRandomID;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx(Route route, ViewModel viewmodel = null)
    {
      // Waypoints are not read here. RWPs loads them through the view model on first access.
      this.Viewmodel = viewmodel;
      this.Mark = (IMark) route;
      this.Destination = route.Name;
      if ((long) this.Mark.Id != 0L)
        return;
      this.ID = DbExtensions.NewRandomID;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx(
      IMark navi_dest,
      ViewModel dest_viewmodel,
      int navi_options,
      int moreoptions,
      string qmrfile,
      Truck truck)
    {
      this._navidestMark = navi_dest;
      this._navidestVm = dest_viewmodel;
      // Builds a route to navigate to, based on the target's data type. A route is cloned and
      // keeps its waypoints, with its own profile kept when present. A waypoint, POI or route
      // waypoint becomes a one-station route. A track becomes offroad follow-track waypoints. Any
      // other type leaves Mark null.
      switch (DbHelper.Datatype(navi_dest))
      {
        case EnumsConsts.eDatatypes.Route:
          this.Mark = navi_dest.Clone;
          if (this.Route.Profile == null)
            this.Route.Profile = new Profile((OptionFlags) navi_options, qmrfile) { MoreOptions = (MoreOptionFlags) moreoptions, Truck = truck };
          // The route and track cases need a non-null dest_viewmodel.
          this.RWPs = dest_viewmodel.GetRouteWaypoints(navi_dest).ToList<RouteWaypoint>();
          break;
        case EnumsConsts.eDatatypes.Waypoint:
        case EnumsConsts.eDatatypes.Poi:
          this.Mark = (IMark) new Route()
          {
            Name = navi_dest.Name,
            Profile = new Profile((OptionFlags) navi_options, qmrfile)
            {
              MoreOptions = (MoreOptionFlags) moreoptions,
              Truck = truck
            }
          };
          this.RWPs = new List<RouteWaypoint>();
          // Both the waypoint and the POI type are cast to Waypoint here.
          this.RwpAdd(((Waypoint) navi_dest).ToRwp);
          break;
        case EnumsConsts.eDatatypes.RouteWP:
          this.Mark = (IMark) new Route()
          {
            Name = navi_dest.Name,
            Profile = new Profile((OptionFlags) navi_options, qmrfile)
            {
              MoreOptions = (MoreOptionFlags) moreoptions,
              Truck = truck
            }
          };
          this.RWPs = new List<RouteWaypoint>();
          this.RwpAdd((RouteWaypoint) navi_dest);
          break;
        case EnumsConsts.eDatatypes.Track:
          this.Mark = (IMark) new Route()
          {
            Name = navi_dest.Name,
            Profile = new Profile(OptionFlags.EngineOffroad | OptionFlags.VehicleShortest)
            {
              MoreOptions = MoreOptionFlags.TempFollowTrack
            }
          };
          this.RWPs = new List<RouteWaypoint>();
          foreach (Trackpoint trackPoint in dest_viewmodel.GetTrackPoints(navi_dest))
          {
            // Only track points accepted by TracklogResolutionNewPosition with 60 become
            // waypoints. Each kept point carries flag 262144.
            if (Calculations.TracklogResolutionNewPosition(trackPoint.Coordinate, 60))
              this.RwpAdd(new RouteWaypoint()
              {
                Coordinate = trackPoint.Coordinate,
                Flags = 262144
              });
          }
          // The last kept point becomes the named destination: its flags are cleared to 0 and it
          // takes the track's name. A track that yields no points leaves RWPs empty.
          RouteWaypoint routeWaypoint = this.RWPs.LastOrDefault<RouteWaypoint>();
          if (routeWaypoint == null)
            break;
          routeWaypoint.Flags = 0;
          routeWaypoint.Name = navi_dest.Name;
          break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrepareNavi(Waypoint start, ViewModel gpsonline_viewmodel, bool restart, bool hasinternet)
    {
      // Turns this route into the live active route on the given view model. The real name moves
      // to Destination, the style becomes a translucent blue line, the mark moves into the
      // active-routes category with Id 0, and flag bit 4096 is set.
      this.Viewmodel = gpsonline_viewmodel;
      this.Destination = this.Mark.Name;
      IMarkStyle style = (IMarkStyle) this.Mark;
      style.Color1 = HelperX.Argb2Color(60, (byte) 0, (byte) 0, byte.MaxValue);
      style.Color2 = 0;
      style.Size1 = 300;
      style.Flagstyle = (byte) 2;
      this.Mark.Name = "Active Route";
      this.Mark.Visible = true;
      this.Mark.IdCat = this.Viewmodel.ActiveRoutesCategorieId;
      this.Mark.Id = 0;
      this.Mark.Flags |= 4096;
      RouteWaypoint startWaypoint = start.ToRwp;
      // On a restart, the start waypoint built from the current position is named "Restart" and
      // gets its own small style.
      if (restart)
      {
        startWaypoint.Name = "Restart";
        startWaypoint.Size1 = 10;
        startWaypoint.Flagstyle = (byte) 2;
      }
      // When the engine needs internet and none is available, the start point is not inserted.
      // Setting NeedRecalc to false is a no-op in its setter, so the existing calculation stays as
      // it is. Otherwise the position becomes the first waypoint and a recalculation is requested.
      if (this.Profile.NeedInternetForRecalc && !hasinternet)
      {
        this.NeedRecalc = false;
      }
      else
      {
        this.RWPs.Insert(0, startWaypoint);
        this.NeedRecalc = true;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx CloneReverted()
    {
      // Clone copies every waypoint, so reversing the copy leaves this route unchanged, and the
      // undo snapshot goes into the copy's own history.
      RouteEx cloneReverted = this.Clone as RouteEx;
      cloneReverted.RevertPoints();
      return cloneReverted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyStartIfAlreadyHalfway(
      IMarkEx originalroute,
      Coordinate mylocation,
      bool hasinternet)
    {
      // Applies only when the route being followed is a RouteEx and its engine can run now.
      if (!(originalroute is RouteEx))
        return;
      if (this.Profile.NeedInternetForRecalc && !hasinternet)
        return;
      // Works on a clone of the first calculated segment of the followed route. Without a track,
      // nothing changes.
      LanraVia.Geo.Segment segment = originalroute.Track?.FirstOrDefault<LanraVia.Geo.Segment>()?.Clone;
      if (segment == null)
        return;
      // Maps the segment's track point indices to indices in this route's waypoints before the
      // search.
      segment.RecalcTrpIdx2RwpIdx(this.RWPs);
      int segmentidx1 = segment.FirstClosestPoint(mylocation, out double _);
      // A closest index of 0 is treated as 1.
      if (segmentidx1 == 0)
        segmentidx1 = 1;
      int nextRwpIdx = segment.GetNextRwpIdx(segmentidx1);
      // A result of 0 or less leaves the route unchanged. Otherwise waypoints 0 up to the next
      // index are dropped; for example, a next index of 3 removes the first three waypoints, so
      // the route starts at the station that comes next.
      if (nextRwpIdx <= 0)
        return;
      this.NeedRecalc = true;
      this.RWPs.RemoveRange(0, nextRwpIdx);
      segment.RemoveRange(0, segmentidx1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx GetRecalcRoute(IMarkEx insertnewnextpoint = null)
    {
      // Builds a fresh route for recalculation during navigation: first an optional new next stop,
      // then clones of every waypoint after index 0 whose Pos is past the engine's last passed
      // position and that IsRelevant. Index 0 is never copied.
      RouteEx route = new RouteEx((Route) this.Mark.Clone, (ViewModel) null);
      route.RWPs = new List<RouteWaypoint>();
      if (insertnewnextpoint != null)
        route.AddPoint(insertnewnextpoint.Mark as IMarkPoint);
      for (int index = 1; index < this.PointsCount; ++index)
      {
        if (this.RWPs[index].Pos > this.Navi.Status.LastRwpPosPassed && this.RWPs[index].IsRelevant)
          route.RwpAdd(this.RWPs[index].Clone as RouteWaypoint);
      }
      // The start is captured on the first call and copied into each new route, so repeated
      // recalculations keep the original start for GetBackRoute.
      if (this._startPoint == null)
        this._startPoint = this.RWPs.FirstOrDefault<RouteWaypoint>();
      route._startPoint = this._startPoint.Clone as RouteWaypoint;
      route.NeedRecalc = true;
      return route;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteEx GetBackRoute(bool useall)
    {
      RouteEx backRoute = new RouteEx((Route) this.Mark.Clone, (ViewModel) null);
      backRoute.RWPs = new List<RouteWaypoint>();
      // With useall, every waypoint is copied and the list is reversed. Otherwise the back route
      // holds only the remembered start, or the first waypoint if no start was captured.
      if (useall)
      {
        for (int index = 0; index < this.PointsCount; ++index)
          backRoute.RwpAdd(this.RWPs[index].Clone as RouteWaypoint);
      }
      else
      {
        if (this._startPoint == null)
          this._startPoint = this.RWPs[0];
        backRoute.RwpAdd(this._startPoint.Clone as RouteWaypoint);
      }
      if (backRoute.RWPs.Count > 0)
      {
        // The destination text uses the first waypoint before the reversal, and that waypoint
        // becomes the final stop. For example, A,B,C gives a text naming A and the order C,B,A.
        backRoute.Destination = string.Format(AppResources.NaviRouteBack, (object) backRoute.RWPs[0].Name);
        backRoute.RWPs.Reverse();
      }
      return backRoute;
    }

    public bool NeedRecalc
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Stale means the route has points but no Summary. Successful calculations write the
        // summary, so an empty summary doubles as the "not calculated" marker.
        return this.PointsCount > 0 && string.IsNullOrEmpty(this.Mark.Summary);
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        // Assigning false does nothing. Assigning true clears Summary and sets the engine status
        // to not OK when a view model is attached or the route is a measurement. Reading Navi here
        // can create the engine.
        if (!value)
          return;
        this.Mark.Summary = string.Empty;
        if (value && this.Viewmodel != null)
          this.Navi.Status.ResultOk = false;
        if (!this.IsMeasurement())
          return;
        this.Navi.Status.ResultOk = false;
      }
    }

    public double LengthMeter
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // The TotalMeters of the last waypoint. It reflects the route length once a calculation
        // has put the engine's directions into RWPs.
        return this.PointsCount <= 0 ? 0.0 : this.RWPs[this.PointsCount - 1].TotalMeters;
      }
    }

    public int PointsCount
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.RWPs == null ? 0 : this.RWPs.Count;
      }
    }

    public int LengthQuickMeter
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // The straight-line distance from the first to the last waypoint, truncated to int. Stops
        // in between are ignored, so a round trip gives a value near 0. Fewer than two points give
        // 0.
        return this.RWPs.Count >= 2 ? (int) Calculations.CalcDistanceMeter(this.RWPs[0].Coordinate, this.RWPs[this.RWPs.Count - 1].Coordinate) : 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddRouteWp(RouteWaypoint new_rwp, bool undo = true)
    {
      // The snapshot is taken before the change so UndoLast can restore it. Callers that build
      // routes in bulk pass false.
      if (undo)
        this.Undo.SaveState(this);
      // The default name is the 1-based position padded to three digits; with 4 existing points it
      // becomes "005". A Pos of 0 is replaced by the count plus one in the same way. Both values
      // are computed before the point is added.
      if (string.IsNullOrEmpty(new_rwp.Name))
        new_rwp.Name = (this.RWPs.Count + 1).ToString("000");
      if (new_rwp.Pos == 0)
        new_rwp.Pos = this.PointsCount + 1;
      this.RwpAdd(new_rwp);
      this.NeedRecalc = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MoveRouteWp(RouteWaypoint rwp, Coordinate coo)
    {
      foreach (RouteWaypoint rwp1 in this.RWPs)
      {
        // Matches with Equals. The snapshot is taken only once a match is found, so a miss leaves
        // the undo history untouched.
        if (rwp1.Equals((object) rwp))
        {
          this.Undo.SaveState(this);
          rwp1.Coordinate = coo;
          // A stored point (Id not 0) is written through the view model at once, which requires a
          // view model to be attached.
          if ((long) rwp.Id != 0L)
            this.Viewmodel.SavePoint((IMarkPoint) rwp);
          this.NeedRecalc = true;
          return true;
        }
      }
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetStartInstruction()
    {
      // Needs two points to get a heading. For example, a second point due east gives a course
      // near 90 degrees. It is shown as a compass direction inside the walking or driving start
      // text, which goes into the first waypoint's Info.
      if (this.RWPs.Count < 2)
        return;
      RouteWaypoint rwP1 = this.RWPs[0];
      double course = Calculations.CalcCourse(rwP1.Coordinate, this.RWPs[1].Coordinate);
      string format = this.Profile.IsWalking ? AppResources.NaviStartWalking : AppResources.NaviStartDriving;
      rwP1.Info = string.Format(format, (object) Units.ToStringCourseWindrose(course));
      rwP1.ManeuverType = eManeuver.Start;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RevertPoints()
    {
      // With fewer than two points there is nothing to reverse and no undo entry. After the
      // reversal, the new first and last points get the Start and Destination maneuvers; points in
      // between keep theirs until the next calculation restyles them.
      if (this.RWPs.Count < 2)
        return;
      this.Undo.SaveState(this);
      this.RWPs.Reverse();
      this.RWPs.First<RouteWaypoint>().ManeuverType = eManeuver.Start;
      this.RWPs.Last<RouteWaypoint>().ManeuverType = eManeuver.Destination;
      this.NeedRecalc = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<bool> OptimizeStationOrder(ReportProgressDelegate progress)
    {
      // The temporary route keeps this profile's vehicle bits and extra options, adds the optimize
      // option and uses the EngineGraphhopper flag.
      Route route = new Route()
      {
        Profile = new Profile(OptionFlags.NoFlags, "")
        {
          MoreOptions = this.Profile.MoreOptions | MoreOptionFlags.OptionOptimize,
          Flags = this.Profile.Flags & OptionFlags.VehicleMask | OptionFlags.EngineGraphhopper
        }
      };
      RouteEx optimizer = new RouteEx(route, (ViewModel) null);
      // Only relevant stations are sent, so computed direction points are left out. With fewer
      // than four stations the method reports that, returns false and takes no undo snapshot.
      optimizer.RWPs = RouteEx.JustStations(this.RWPs);
      if (optimizer.RWPs.Count < 4)
      {
        progress("Need at least 4 station for optimization", eReportStatus.Done);
        return false;
      }
      // The snapshot is taken before the calculation. On failure RWPs stay unchanged and the
      // method returns false.
      this.Undo.SaveState(this);
      LanraVia.Navi.NaviStatus result = await optimizer.CalculateAsync(progress);
      if (!result.ResultOk)
        return false;
      // The optimizer's order replaces RWPs, again filtered to stations. The route is then marked
      // stale, so its own engine later builds the actual path.
      this.RWPs = RouteEx.JustStations(optimizer.Navi.ResultDirectons);
      this.NeedRecalc = true;
      progress("", eReportStatus.Done);
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool InsertOrMove(IMark point, int insertindex, bool movepoint, out bool deletesource)
    {
      // deletesource tells the caller whether to remove the source mark. It starts equal to
      // movepoint and is cleared when the moved point already belongs to this route.
      deletesource = movepoint;
      RouteWaypoint rwp = (RouteWaypoint) null;
      if (movepoint)
      {
        RouteWaypoint rwp1 = point as RouteWaypoint;
        RouteWaypoint routeWaypoint = rwp1 == null ? (RouteWaypoint) null : (this.JustStations().Contains(rwp1) ? rwp1 : this.JustStations().Find((Predicate<RouteWaypoint>) (r => r.Id == rwp1.Id && r.IdParent == rwp1.IdParent)));
        if (routeWaypoint != null)
        {
          // Removing the point shifts later stations down by one, so a later target index is
          // decremented first. Moving station 1 to index 2 gives 1, which equals its own index, so
          // nothing moves and the method returns false.
          int num = this.JustStations().IndexOf(routeWaypoint);
          if (num < insertindex)
            --insertindex;
          if (num == insertindex)
            return false;
          // The point is removed from RWPs, while the index counted stations only.
          this.RWPs.Remove(routeWaypoint);
          rwp = rwp1;
          deletesource = false;
        }
      }
      // A point from elsewhere is converted with ToRwp. A mark that cannot be converted gives
      // false.
      if (rwp == null)
        rwp = point.ToRwp();
      if (rwp == null)
        return false;
      // The point is appended when there are no stations, when insertindex is -1, or when it is
      // past the last station. Otherwise it goes in before the station at insertindex. Neither
      // path records undo here.
      if (this.JustStations().Count == 0 || insertindex == -1 || insertindex >= this.JustStations().Count)
        this.AddRouteWp(rwp, false);
      else
        this.InsertNewStation(rwp, insertindex, false);
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteWaypoint InsertNewStation(
      RouteWaypoint rwp,
      int insert_at_station_idx,
      bool undo = true)
    {
      // Turns a station index into an RWPs index, so the new point lands just before that station
      // even when direction points lie in between. An index outside the station range throws.
      RouteWaypoint route_wp = this.JustStations()[insert_at_station_idx];
      int insert_at = this.RWPs.IndexOf(route_wp);
      return this.InsertRouteWp(rwp, insert_at, undo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RouteWaypoint InsertRouteWp(RouteWaypoint rwp, int insert_at, bool undo = true)
    {
      if (undo)
        this.Undo.SaveState(this);
      // A clone is inserted and returned; the passed object itself is never added.
      RouteWaypoint routeWaypoint = (RouteWaypoint) rwp.Clone;
      if (insert_at >= this.PointsCount)
        this.RwpAdd(routeWaypoint);
      else
        this.RWPs.Insert(insert_at, routeWaypoint);
      // Saving and renumbering happen only on the undo path. InsertOrMove passes false and skips
      // both.
      if (undo)
        this.SaveAndRenumberPoints();
      this.NeedRecalc = true;
      return routeWaypoint;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MovePositionX(RouteWaypoint rwp, int delta_pos)
    {
      // Moves among stations only. RWPs is rebuilt from the station list, so non-station direction
      // points are dropped. For example, stations A,B,C with C moved by -1 give A,C,B. A target
      // out of range returns after the undo snapshot and leaves RWPs unchanged.
      if (!this.RWPs.Contains(rwp))
        return;
      this.Undo.SaveState(this);
      List<RouteWaypoint> rwPs = RouteEx.JustStations(this.RWPs);
      int index = rwPs.IndexOf(rwp) + delta_pos;
      if (index < 0 || index >= rwPs.Count)
        return;
      rwPs.Remove(rwp);
      rwPs.Insert(index, rwp);
      this.RWPs = rwPs;
      this.NeedRecalc = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MovePosition(RouteWaypoint rwp, int delta_pos)
    {
      // Uses the 1-based Pos of the passed point over all waypoints, and the new position must be
      // in 1..Count. For example, Pos 2 with delta +1 lands at list index 2, the third place.
      // Saving and renumbering then make Pos match the new order.
      int new_pos = rwp.Pos + delta_pos;
      if (!this.ContainsRwp(rwp) || new_pos <= 0 || new_pos > this.RWPs.Count)
        return;
      rwp = this.FindRwp(rwp);
      this.Undo.SaveState(this);
      this.RWPs.Remove(rwp);
      this.RWPs.Insert(new_pos - 1, rwp);
      this.NeedRecalc = true;
      this.SaveAndRenumberPoints();
    }

    public UndoEdit Undo
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Created on first use and bound to this route.
        if (this._undoEdit == null)
          this._undoEdit = new UndoEdit(this);
        return this._undoEdit;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UndoLast()
    {
      // The route is marked stale and rewritten only when a state was actually restored.
      if (!this.Undo.UndoLast())
        return;
      this.NeedRecalc = true;
      this.SaveAndRenumberPoints();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DeleteRouteWp(RouteWaypoint rwp)
    {
      if (!this.ContainsRwp(rwp))
        return false;
      // The stored copy found by FindRwp is removed, not necessarily the passed object. Points are
      // then renumbered and saved.
      this.Undo.SaveState(this);
      this.RWPs.Remove(this.FindRwp(rwp));
      this.SaveAndRenumberPoints();
      this.NeedRecalc = true;
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<bool> DeletePoints(Selection selection)
    {
      int count = this.RWPs.Count;
      // Each selected mark is looked up by reference, or by Id/IdParent, and removed when found.
      // No undo snapshot is taken.
      foreach (IMarkEx markEx in (List<IMarkEx>) selection)
      {
        RouteWaypoint rwp = this.FindRwp(markEx.Mark as RouteWaypoint);
        if (rwp != null)
          this.RWPs.Remove(rwp);
      }
      // Success is judged only by whether the list got shorter.
      if (count <= this.RWPs.Count)
        return false;
      this.SaveAndRenumberPoints();
      this.NeedRecalc = true;
      return true;
    }

    public bool IsBusyRecalc
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._IsBusyRecalc;
      [MethodImpl(MethodImplOptions.NoInlining)] private set => this._IsBusyRecalc = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Calculate(Action<LanraVia.Navi.NaviStatus> resultaction, bool async)
    {
      // Ignored while a calculation is running.
      if (this.IsBusyRecalc)
        return;
      // The status callback is installed before deciding whether to calculate. On an OK result it
      // restyles and renames the points, takes the engine's directions for measurement routes,
      // stores the summary and statistics, and saves. Then both callbacks get the status.
      // IsBusyRecalc follows each reported status.
      this.Navi.StatusAction = (Action<LanraVia.Navi.NaviStatus>) (async result =>
      {
        this.IsBusyRecalc = result.IsBusy;
        if (result.ResultOk)
        {
          this.SymbolsFromManeuver();
          this.RenameStations();
          if (this.IsMeasurement())
            this.RWPs = this.Navi.ResultDirectons;
          this.Route.Summary = result.ResultSummary;
          result.CopyStatistics(this.Route);
          await this.Save(true);
        }
        resultaction?.Invoke(result);
        this.ResultAction2?.Invoke(result);
      });
      // No engine run happens when the status is already OK, the route is not stale, or it has no
      // points. In that case both callbacks get the current status at once.
      if (this.Navi.Status.ResultOk || !this.NeedRecalc || this.PointsCount == 0)
      {
        resultaction?.Invoke(this.Navi.Status);
        this.ResultAction2?.Invoke(this.Navi.Status);
      }
      else
      {
        this.IsBusyRecalc = true;
        this.Navi.CalcRoute(this.RWPs, this.Profile);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task<LanraVia.Navi.NaviStatus> CalculateAsync(ReportProgressDelegate progress, bool quickcalc = false)
    {
      // Returns the empty status when a calculation is already busy.
      if (this.IsBusyRecalc)
        return LanraVia.Navi.NaviStatus.Empty;
      LanraVia.Navi.NaviStatus result = (LanraVia.Navi.NaviStatus) null;
      this.IsBusyRecalc = true;
      // Removes any callback that Calculate installed before this run starts.
      this.Navi.StatusAction = (Action<LanraVia.Navi.NaviStatus>) null;
      if (progress == null)
        progress = new ReportProgressDelegate(ReportProgressHelper.NoProgress);
      // The engine call runs on a worker task. An exception becomes an error status and an error
      // report instead of being thrown to the caller.
      await Task.Run((Func<Task>) (async () =>
      {
        try
        {
          Profile profile = this.Profile;
          profile.QuickCalc = quickcalc;
          result = await this.Navi.CalcRouteAsync(this.RWPs, profile, progress);
          if (result.ResultOk)
          {
            this.SymbolsFromManeuver();
            this.RenameStations();
            this.RWPs = this.Navi.ResultDirectons;
            this.Route.Summary = result.ResultSummary;
            result.CopyStatistics(this.Route);
            // NeedFullsave makes the next Save rewrite every waypoint, even if the caller asks for
            // a partial save.
            this.NeedFullsave = true;
            progress?.Invoke(result.ResultSummary, eReportStatus.AutoClose10);
          }
          else
          {
            string message = result.IsError ? result.Error.Message : "Could not recalc route " + result.ResultSummary;
            progress?.Invoke(message, eReportStatus.AutoClose10);
          }
        }
        catch (Exception ex)
        {
          result = new LanraVia.Navi.NaviStatus() { Error = ex };
          progress?.Invoke("", eReportStatus.Error);
        }
      }));
      // The busy flag is cleared after the worker finishes, whatever the outcome.
      this.IsBusyRecalc = false;
      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async Task MoreIfTraffic(LanraVia.Navi.NaviStatus result)
    {
      if (!this.Profile.HasOption(MoreOptionFlags.OptionAvoidTraffic))
        return;
      RouteEx clone = this.FullCloneWithPoints() as RouteEx;
      Profile profile = clone.Profile;
      profile.MoreOptions = profile.MoreOptions ^ MoreOptionFlags.OptionAvoidTraffic;
      LanraVia.Navi.NaviStatus noTimeoutNoTraffic = await clone.Navi.CalcRouteAsync(clone.RWPs, profile, (ReportProgressDelegate) null);
      if (!noTimeoutNoTraffic.ResultOk)
        return;
      double d1 = result.DurationSeconds - noTimeoutNoTraffic.DurationSeconds;
      double d2 = result.LengthMeters - noTimeoutNoTraffic.LengthMeters;
      if (Math.Abs(d2) > 10.0)
        this.Route.Summary = this.Route.Summary + ", " + string.Format("{0}: {1}, {2}", (object) AppResources.TrafficDetour, (object) Units.ToStringDist(d2, false, false, false, false), (object) Units.ToStringDuration(d1, true));
      else if (d1 > 60.0)
        this.Route.Summary = this.Route.Summary + ", " + string.Format("{0}: {1}", (object) AppResources.TrafficDelay, (object) Units.ToStringDuration(d1, true));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAlternativeRoute(int index)
    {
      // The cached alternatives track is dropped, so it is rebuilt on the next read. The index
      // must be valid for ResultSummaries.
      this._trackAlternatives = (TrackEx) null;
      this.Navi.SetAlternativeRoute(index);
      this.Mark.Summary = this.Navi.Status.ResultSummaries[index];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClearAlternatives()
    {
      // Resets to a single route, so HasAlternatives becomes false.
      this.TrackAlternatives = (TrackEx) null;
      this.Navi.Status.RoutesCount = 1;
      this.Navi.Status.MoreData?.ClearAlternatives();
    }

    public bool HasAlternatives
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Uses the field instead of Navi, so checking never creates an engine. A null engine or
        // status gives false.
        return this._navi?.Status?.RoutesCount > 1;
      }
    }

    [JsonIgnore]
    public TrackEx TrackAlternatives
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Built once from the engine's alternative segments, with its own default style and flag
        // bit 2097152, and tagged with this route. It is cleared by SetAlternativeRoute and
        // ClearAlternatives.
        if (this._trackAlternatives == null)
        {
          Track route = new Track()
          {
            Flags = 2097152
          };
          DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.AlternativeRoute, (IMark) route);
          this._trackAlternatives = new TrackEx(route, (ViewModel) null)
          {
            Track = this.Navi.AlternativeSegments,
            Tag = (object) this
          };
        }
        return this._trackAlternatives;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._trackAlternatives = value;
    }

    [JsonIgnore]
    public object AlternativeTrackInMap
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._alternativeTrackInMap;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._alternativeTrackInMap = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task ApplyAndCalcOffroadProfile(string profile_xml = null)
    {
      Exception err = (Exception) null;
      // An XML profile is applied only if it deserialises without error. A bad XML, a missing
      // profile, or a profile with no engine flags falls back to the default offroad profile. A
      // changed Profile drops the engine, so the following calculation uses a matching one.
      if (!string.IsNullOrEmpty(profile_xml))
      {
        Profile profile = HelperX.DeserialiseXmlString<Profile>(profile_xml, out err);
        if (profile != null && err == null)
          this.Profile = profile;
      }
      if (this.Profile == null || err != null || this.Profile.Flags == OptionFlags.EngineNone || this.Profile.Flags == 0)
        this.Profile = Profile.CreateOffroadProfile;
      await this.CalculateAsync(new ReportProgressDelegate(ReportProgressHelper.DummyReportProgress));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SymbolsFromManeuver()
    {
      List<RouteWaypoint> resultDirectons = this.Navi.ResultDirectons;
      // Measurement routes keep their own style, and an empty result changes nothing.
      if (resultDirectons.Count == 0 || this.IsMeasurement())
        return;
      resultDirectons.First<RouteWaypoint>().ManeuverType = eManeuver.Start;
      resultDirectons.Last<RouteWaypoint>().ManeuverType = eManeuver.Destination;
      IMarkStyle startStyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteStartWpStyle);
      IMarkStyle pointStyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyle);
      IMarkStyle shapingStyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteWpStyleGarminShp);
      IMarkStyle destinationStyle = DefaultStyles.GetDefaultStyle(DefaultStyles.StyleTypes.RouteDestinationWpStyle);
      // Only points with no symbol, or still wearing one of the four default styles, are restyled,
      // so styles chosen elsewhere survive recalculation. Start and destination get their own
      // styles. Intermediate destinations and points with flags 0 get the shaping style if
      // IsIntermediatePoint holds, else the point style. Any other maneuver gets the point style
      // plus that maneuver's symbol.
      foreach (RouteWaypoint route_wp in resultDirectons)
      {
        bool flag1 = route_wp.HasNoSymbol();
        bool flag2 = route_wp.IsSame(startStyle);
        bool flag3 = route_wp.IsSame(pointStyle);
        bool flag4 = route_wp.IsSame(shapingStyle);
        bool flag5 = route_wp.IsSame(destinationStyle);
        if (flag1 | flag2 | flag3 | flag5 | flag4)
        {
          if (route_wp.ManeuverType == eManeuver.Start)
            startStyle.CopyStyleToMark(route_wp);
          else if (route_wp.ManeuverType == eManeuver.Destination)
            destinationStyle.CopyStyleToMark(route_wp);
          else if (route_wp.ManeuverType == eManeuver.IntermidiateDest || route_wp.Flags == 0)
          {
            if (route_wp.IsIntermediatePoint)
              shapingStyle.CopyStyleToMark(route_wp);
            else
              pointStyle.CopyStyleToMark(route_wp);
          }
          else
          {
            pointStyle.CopyStyleToMark(route_wp);
            route_wp.Symbol = ManeuverSymbols.GetSymbol(route_wp.ManeuverType);
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RenameStations_new_not_so_good()
    {
      for (int index = 0; index < this.RWPs.Count; ++index)
      {
        RouteWaypoint rwp = this.RWPs[index];
        rwp.Pos = index + 1;
        if (PlatformDependant.IsQvX)
        {
          if (string.IsNullOrEmpty(rwp.Name))
          {
            string newname = "";
            if (index == 0)
              newname = "001";
            else if (index == this.RWPs.Count - 1)
              newname = rwp.Pos.ToString("000");
            else
              newname = this.RWPs[index - 1].Name;
            while (this.RWPs.FirstOrDefault<RouteWaypoint>((Func<RouteWaypoint, bool>) (w => w.Name == newname)) != null)
              newname += "_1";
            rwp.Name = newname;
          }
        }
        else
        {
          int result;
          if (string.IsNullOrEmpty(rwp.Name) || rwp.Name.EndsWith("000") || int.TryParse(rwp.Name, out result))
            rwp.Name = rwp.Pos.ToString("000");
        }
        rwp.IdParent = this.Mark.Id;
        rwp.Id = 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RenameStations()
    {
      int num1 = 0;
      // For every waypoint, Summary falls back to Info, Pos becomes the 1-based order, and the
      // sign bit (int.MinValue) is cleared from Flags. Names that are empty, end in "000", parse
      // as integers, or start with the map page title and a space are replaced by the padded Pos.
      // For example, a third point named "7" becomes "003", while "Home" stays.
      foreach (RouteWaypoint rwp in this.RWPs)
      {
        if (string.IsNullOrEmpty(rwp.Summary))
          rwp.Summary = rwp.Info;
        rwp.Pos = ++num1;
        rwp.Flags = HelperX.FlagClear(rwp.Flags, int.MinValue);
        int result;
        if (string.IsNullOrEmpty(rwp.Name) || rwp.Name.EndsWith("000") || int.TryParse(rwp.Name, out result) || rwp.Name.StartsWith(AppResources.MapPageTitle + " "))
          rwp.Name = rwp.Pos.ToString("000");
        // Every point is bound to this mark and given Id 0, ready to be added again by
        // SaveAndRenumberPoints.
        rwp.IdParent = this.Mark.Id;
        rwp.Id = 0;
      }
    }

    public Profile Profile
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this.Route.Profile;
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        // Assigning a profile that EqualsFull the current one is ignored. Any other value marks
        // the route stale and drops the engine.
        if (this.Route.Profile != null && this.Route.Profile.EqualsFull(value))
          return;
        this.Route.Profile = value;
        this.NeedRecalc = true;
        this.Navi = (LanraVia.Navi.INavi) null;
      }
    }

    public string QmrFile
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this.Route.Profile?.RouterDb;
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        // Takes effect only when a profile exists and its router file differs; then it acts like a
        // profile change.
        if (this.Route.Profile == null || !(this.Route.Profile.RouterDb != value))
          return;
        Profile profile = this.Route.Profile;
        profile.RouterDb = value;
        this.Route.Profile = profile;
        this.NeedRecalc = true;
        this.Navi = (LanraVia.Navi.INavi) null;
      }
    }

    [JsonIgnore]
    public LanraVia.Navi.INavi Navi
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Built on first read. It starts as the no-op engine, and the first matching profile flag
        // in the order below picks the engine, with offroad checked first. The engine gets the
        // Route and the current RWPs list. A profile with none of these flags keeps the no-op
        // engine, and a null Profile throws here.
        if (this._navi == null)
        {
          this._navi = (LanraVia.Navi.INavi) new NaviNone();
          if (this.Profile.IsOffroad)
            this._navi = (LanraVia.Navi.INavi) new NaviOffroad(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineOnroadGoogle))
            this._navi = (LanraVia.Navi.INavi) new NaviGoogle(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineGraphhopper))
            this._navi = (LanraVia.Navi.INavi) new NaviGraphhopper(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineTomTom))
            this._navi = (LanraVia.Navi.INavi) new NaviTomTom(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineOnroadBing))
            this._navi = (LanraVia.Navi.INavi) new NaviBing(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineOSRM))
            this._navi = (LanraVia.Navi.INavi) new NaviOsrm(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineOnroadQMR))
            this._navi = PlatformDependant.CreateQmrNavi(this.Route, this.RWPs, this.QmrFile);
          else if (this.Profile.HasFlag(OptionFlags.EngineOnroadMicrosoft))
            this._navi = PlatformDependant.CreateHereNavi(this.Route, this.RWPs);
          else if (this.Profile.HasFlag(OptionFlags.EngineOnroadTelogis))
            this._navi = PlatformDependant.CreateTelogisNavi(this.Route, this.RWPs);
        }
        return this._navi;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._navi = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public async Task Save(bool full_save)
    {
      // Skips measurement routes, routes being calculated, routes without a view model and marks
      // with category 0.
      if (!this.IsMeasurement() && !this.IsBusyRecalc && this.Viewmodel != null && this.Mark.IdCat != 0)
      {
        if (this.NeedFullsave)
          full_save = true;
        // This runs only when a real engine exists and has directions. A change in the point count
        // forces a full save. RWPs take the engine's directions, the track is stored on the mark
        // as a blob, and the navigation source mark is flagged and saved.
        if (this._navi != null && this._navi.GetType() != typeof (NaviNone) && this.Navi.ResultDirectons != null && this.Navi.ResultDirectons.Count > 0)
        {
          if (!full_save && this.RWPs.Count != this.Navi.ResultDirectons.Count)
            full_save = true;
          this.RWPs = this.Navi.ResultDirectons;
          ((Route) this.Mark).Navitrack = this.Navi.ResultTrack.ToBlob();
          if (this._navidestMark != null && this._navidestVm != null)
          {
            this._navidestMark.Flags |= 2048;
            this._navidestVm.SetDefaultCategorieIfNull(this._navidestMark);
            this._navidestVm.SaveMark(this._navidestMark);
          }
        }
        // SaveMark returns the stored Id, which the waypoint rows then use. Points are rewritten
        // only on a full save with a nonzero Id. After that, ID is reset to 0 and the full-save
        // request is cleared.
        this.Mark.Id = this.Viewmodel.SaveMark(this.Mark);
        if (full_save && (long) this.Mark.Id != 0L)
          this.SaveAndRenumberPoints();
        if (this.ID != 0L)
          this.ID = 0L;
        this.NeedFullsave = false;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveAndRenumberPoints()
    {
      // Delete-then-add: every stored waypoint of this route is removed, the list is renamed in
      // memory, and then added again. A route with Id 0 is only renamed. Mark.Id must be final
      // before this runs, because RenameStations copies it into IdParent.
      if ((long) this.Mark.Id != 0L)
        this.Viewmodel.DeleteRouteWaypoints(this.Mark.Id, DeleteMode.Delete);
      this.RenameStations();
      if ((long) this.Mark.Id == 0L)
        return;
      this.Viewmodel.SavePointsAdd<RouteWaypoint>((IReadOnlyList<RouteWaypoint>) this.RWPs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetStation_old_notused(int point_idx)
    {
      int num = this.Navi.ResultTrack[point_idx].Pos - 1;
      if (this.Profile.IsOnroad)
      {
        int index = num;
        num = 0;
        for (int index1 = 1; index1 < index; ++index1)
        {
          if (this.Navi.ResultDirectons[index1].Flags == 0)
            ++num;
        }
      }
      return num;
    }

    public object Tag
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._tag;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._tag = value;
    }

    public IMarkEx Clone
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Copies the mark and every waypoint but shares the view model and tour planner. The
        // engine is not copied, so the clone builds its own on the first Navi read.
        RouteEx clone = new RouteEx((Route) this.Mark.Clone, this.Viewmodel);
        clone.RWPs = new List<RouteWaypoint>();
        clone.TourPlanner = this.TourPlanner;
        foreach (RouteWaypoint rwp in this.RWPs)
          clone.RwpAdd(rwp.Clone as RouteWaypoint);
        return (IMarkEx) clone;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void RwpAdd(RouteWaypoint rwp)
    {
      // Plain append: unlike AddRouteWp, it does no undo, naming, Pos numbering or NeedRecalc.
      this.RWPs.Add(rwp);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<RouteWaypoint> JustStations()
    {
      return RouteEx.JustStations(this.RWPs);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<RouteWaypoint> JustStations(List<RouteWaypoint> rwps)
    {
      // Stations are the waypoints with IsRelevant. A new list is returned, so changing it does
      // not change RWPs.
      return rwps.Where<RouteWaypoint>((Func<RouteWaypoint, bool>) (rwp => rwp.IsRelevant)).ToList<RouteWaypoint>();
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)] add
      {
        // Lock-free subscribe that retries the compare-exchange until no other thread has replaced
        // the handler list in between.
        PropertyChangedEventHandler changedEventHandler = this._pch;
        PropertyChangedEventHandler comparand;
        do
        {
          comparand = changedEventHandler;
          PropertyChangedEventHandler a = (PropertyChangedEventHandler) Delegate.Combine((Delegate) comparand, (Delegate) value);
          changedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._pch, a, comparand);
        }
        while (changedEventHandler != comparand);
      }
      [MethodImpl(MethodImplOptions.NoInlining)] remove
      {
        // Unsubscribes with the same retry loop as add.
        PropertyChangedEventHandler changedEventHandler = this._pch;
        PropertyChangedEventHandler comparand;
        do
        {
          comparand = changedEventHandler;
          PropertyChangedEventHandler a = (PropertyChangedEventHandler) Delegate.Remove((Delegate) comparand, (Delegate) value);
          changedEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._pch, a, comparand);
        }
        while (changedEventHandler != comparand);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void NotifyPropertyChanged(string propertyName)
    {
      if (this._pch == null)
        return;
      this._pch((object) this, new PropertyChangedEventArgs(propertyName));
    }

    [JsonIgnore]
    public MoreData MoreData
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._moreData;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._moreData = value;
    }

    [JsonIgnore]
    public ITourPlanner TourPlanner
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this._tourplanner;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this._tourplanner = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AddPoint(IMarkPoint point, int insert_at = 2147483647)
    {
      if (point != null)
        this.AddRouteWp(point.ToRwp(), true);
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemovePoints(List<IMarkPoint> points)
    {
      throw new NotSupportedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClearPoints()
    {
      // No undo snapshot is taken. Because the list is now empty, NeedRecalc reads false
      // afterwards even though Summary was cleared.
      this.RWPs.Clear();
      this.NeedRecalc = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReloadAfterChange()
    {
      // Dropping the cache and then reading Count reloads the waypoints from the view model right
      // away instead of on next use.
      this._rwps = (List<RouteWaypoint>) null;
      int num = this.RWPs.Count;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int CountPoints()
    {
      return this.RWPs == null ? 0 : this.RWPs.Count;
    }

    public string StauButtonImage
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Traffic data is shown only when the avoid-traffic option is set; otherwise the value is
        // null. Reading Navi here may create the engine. TrafficSummary and TrafficDetails follow
        // the same rule.
        return this.Profile.HasOption(MoreOptionFlags.OptionAvoidTraffic) ? this.Navi?.Status?.MoreData?.TrafficButtonIcon : (string) null;
      }
    }

    public string TrafficSummary
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.Profile.HasOption(MoreOptionFlags.OptionAvoidTraffic) ? this.Navi?.Status?.MoreData?.TrafficSummary : (string) null;
      }
    }

    public string TrafficDetails
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.Profile.HasOption(MoreOptionFlags.OptionAvoidTraffic) ? this.Navi?.Status?.MoreData?.TrafficDetails : (string) null;
      }
    }
  }
}
