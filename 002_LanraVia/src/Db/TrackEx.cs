/*
 * Wraps a stored track mark with its point list, which is loaded lazily, and a view model that
 * persists changes. Points reach the list either through AppendPoint, which first checks the
 * tracklog resolution and may build the point through the view model, or directly through
 * Track.AddPoint and InsertPoint. Edits clear the mark's Summary so that NeedRecalc reports stale
 * statistics. Save writes the mark through the view model and, on a full save, replaces the stored
 * trackpoints with a renumbered copy of the in-memory list. Undo is created on first use, and
 * UndoLast runs a full save after a successful undo.
 */
using LanraVia.Db.Statistic;
using LanraVia.Geo;
using LanraVia.Maps;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;
using System.Runtime.CompilerServices;

using static LanraVia.Db.EnumsConsts;

namespace LanraVia.Db
{
    /// <summary>
    /// Exposes one track as an IMarkWithPointsEx, so edits, statistics and persistence all go
    /// through one object holding the mark and its segments.
    /// </summary>
    public class TrackEx : IMarkWithPointsEx
    {
        private IMark _Mark;
        private ViewModel _Viewmodel;
        private bool _Hidden;
        private string _Name2;
        private object _Tag;
        /// <summary>
        /// Holds a random ID while the mark has no database id; Save sets it back to 0 once the
        /// mark has been written.
        /// </summary>
        private long _id;
        private MouseHit _mousehit;
        /// <summary>
        /// Raised while stored trackpoints are deleted and rewritten, and lowered afterwards.
        /// </summary>
        private bool _busySavingTrps = false;
        /// <summary>
        /// Null means the segments have not been loaded yet. PointsCount and NeedRecalc read this
        /// field directly so they don't start a load.
        /// </summary>
        private Segments _track;
        private LocationVector _vector;
        private MoreData _moredata;

        public IMark Mark
        {
            get
            {
                return _Mark;
            }
            set
            {
                _Mark = value;
            }
        }
        [JsonIgnore]
        public ViewModel Viewmodel
        {
            get
            {
                return _Viewmodel;
            }
            set
            {
                _Viewmodel = value;
            }
        }
        public bool IsReadOnly
        {
            // A track without a view model counts as writable.
            get
            {
                if (Viewmodel == null)
                    return false;
                return Viewmodel.IsReadOnly;
            }
        }
        public eDatatypes Datatype
        {
            get
            {
                return eDatatypes.Track;
            }
        }
        public bool Hidden
        {
            get
            {
                return _Hidden;
            }
            set
            {
                _Hidden = value;
            }
        }
        public string Name2
        {
            get
            {
                return _Name2;
            }
            set
            {
                _Name2 = value;
            }
        }
        public object Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                _Tag = value;
            }
        }
        public long ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        [JsonIgnore]
        public MouseHit MouseHit
        {
            get
            {
                return _mousehit;
            }
            set
            {
                _mousehit = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "TrackEx: " + Mark?.Name;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TrackEx(Track track, ViewModel viewmodel = null)
        {
            Viewmodel = viewmodel;
            Mark = track;
            // If track is null, Mark?.Id is null, so the comparison is false and no random ID is
            // given.
            if (Mark?.Id == 0)
                ID = DbExtensions.NewRandomID;
        }
        /// <summary>
        /// Both properties read Track, so they can load the segments from the view model.
        /// </summary>
        public LocationArea BoundingBox => Track.BoundingBox;
        public Coordinate Startpoint => Track.FirstPoint;

        [JsonIgnore]
        public bool NeedRecalc
        {
            get
            {
                // An unloaded track reports false even when its summary is empty, because _track
                // is still null.
                return _track?.Count > 0 && string.IsNullOrEmpty(Mark.Summary);
            }
            set
            {
                // The assigned value is not read: setting either true or false clears the summary
                // and marks the segments dirty.
                Mark.Summary = null;
                _track?.SetDirty();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Save(bool full_save)
        {
            // Save does nothing without a view model or when the mark has no category id (IdCat of
            // 0).
            if (Viewmodel != null && Mark.IdCat != 0)
            {
                Mark.Flags = HelperX.FlagClear(Mark.Flags, 16777216);
                // The id returned by SaveMark becomes the mark id, so a new mark has its database
                // id before its points are written with it as parent.
                Mark.Id = Viewmodel.SaveMark(Mark);

                if (full_save && Mark.Id != 0)
                    await SaveAndRenumberPoints();

                // After the mark is stored, the temporary random ID is no longer needed.
                if (this.ID != 0)
                    this.ID = 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task SaveAndRenumberPoints()
        {
            if (Mark.Id != 0)
            {
                // Delete and save trackpoints
                _busySavingTrps = true;
                // Old points are deleted first and the renumbered list is added afterwards, so the
                // stored points are replaced rather than added to. Nothing in this method is
                // awaited, so the whole sequence runs on the caller's thread.
                Viewmodel.DeleteTrackpoints(Mark.Id, DeleteMode.Delete);
                var trps = Track.GetRenumberedList(Mark.Id);
                Viewmodel.SavePointsAdd<Trackpoint>(trps);
                _busySavingTrps = false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveAndRenumberPoints_0()
        {
            if (Mark.Id != 0)
            {
                // Does the same delete-and-rewrite on a thread-pool task that is not awaited, so
                // the method returns before the points are saved.
                Task.Run(() =>
                {                   
                    // Delete and save trackpoints
                    _busySavingTrps = true;
                    Viewmodel.DeleteTrackpoints(Mark.Id, DeleteMode.Delete);
                    var trps = Track.GetRenumberedList(Mark.Id);
                    Viewmodel.SavePointsAdd<Trackpoint>(trps);
                    _busySavingTrps = false;
                });
            }
        }
        public string Summary
        {
            get
            {
                // Needs a view model; Summary is read through it, not from a cached field.
                return Viewmodel.GetSummary(Mark);
            }
        }
        public int PointsCount
        {
            get
            {
                if (_track == null) return 0;
                return _track.CountPoints;
            }
        }


        /// <summary>
        /// The JSON round-trip goes through this property. The setter casts to Segments, so the
        /// deserialized list must be a Segments instance or the cast throws.
        /// </summary>
        public List<Segment> _trackOnlyForJson
        {
            get
            {
                return Track;
            }
            set
            {
                Track = (Segments)value;
            }
        }

        public double LengthMeter
        {
            get
            {
                // Length is the cumulative TotalMeters of the last point. A track with no last
                // point reports 0.
                if (Track?.LastMarkPoint == null) return 0.0;
                return ((Track.LastMarkPoint as Trackpoint).TotalMeters);
            }
        }
        public double DurationSeconds
        {
            get
            {
                if (Track?.LastMarkPoint == null) return 0.0;
                return ((Track.LastMarkPoint as Trackpoint).TotalSeconds);
            }
        }

        [JsonIgnore]
        public Segments Track
        {
            get
            {
                // Loads the segments once: a saved mark (Id > 0) with a view model is fetched, and
                // anything else, such as a new track with Id 0, starts empty. The result is
                // cached, so a later change to the id does not reload it.
                if (_track == null)
                {
                    if (Viewmodel != null && Mark?.Id > 0)
                        _track = Viewmodel.GetSegments(Mark);
                    else
                        _track = new Segments();
                }
                return _track;
            }
            set
            {
                _track = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdaeStatistik()
        {
            StatsManager.UpdateTrackStatistic(Mark, Track);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TrackpointEx AppendPoint(Coordinate point, bool fp, int tracklogresolution, bool recalcstatistic = false, Trackpoint copyinfolinksfrom = null)
        {
            // Points rejected by the resolution check leave the track unchanged and make
            // AppendPoint return null.
            if (Calculations.TracklogResolutionNewPosition(point, tracklogresolution))
            {
                Trackpoint newpoint;
                // Without a view model the point is built here and stays detached. With one, the
                // view model creates it and receives !recalcstatistic.
                if (Viewmodel == null)
                {
                    newpoint = new Trackpoint();
                    newpoint.Coordinate = point;
                    newpoint.Fp = fp;
                }
                else newpoint = Viewmodel.AddTrackPoint(Mark as Track, point, fp, !recalcstatistic);

                if (copyinfolinksfrom != null)
                {
                    // Info, Links and Flags are assigned from the source point, not rebuilt.
                    newpoint.Info = copyinfolinksfrom.Info;
                    newpoint.Links = copyinfolinksfrom.Links;
                    newpoint.Flags = copyinfolinksfrom.Flags;
                }

                Track.AddPoint(newpoint);
                // Save(false) is not awaited, so AppendPoint returns before the mark write
                // finishes. When no recalculation is asked for, an existing summary is cleared and
                // saved to mark it stale.
                if (recalcstatistic)
                {
                    StatsManager.UpdateTrackStatisticAddNewPoint(this);
                    Save(false);
                }
                else if (!string.IsNullOrEmpty(Mark.Summary))
                {
                    Mark.Summary = null;
                    Save(false);
                }
                return new TrackpointEx(newpoint, this);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TrackpointEx InsertPoint(Trackpoint trp, int insert_at)
        {
            // Works on a clone so the caller's point is not placed in this track. The clone's
            // parent is set to this mark before insertion, and NeedRecalc then clears the summary.
            Trackpoint newpoint = (Trackpoint)trp.Clone;
            newpoint.IdParent = Mark.Id;
            Track.InsertPoint(newpoint, insert_at);
            NeedRecalc = true;
            return new TrackpointEx(newpoint, this);
        }

        public LocationVector Vector
        {
            get
            {
                return _vector;
            }
            set
            {
                _vector = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVectorStart(Coordinate coo)
        {
            // The vector is set only when a view model is present, and reading Track.FirstPoint
            // may load the segments.
            if (Viewmodel != null)
                Vector = new LocationVector(coo, Track.FirstPoint);
        }

        public IMarkEx Clone
        {
            get
            {
                // The clone shares the view model and tour planner but gets its own copies of the
                // mark and segments. MoreData and Undo are not carried over. A cloned mark with Id
                // 0 also gets a new random ID.
                var clone = new TrackEx(Mark.Clone as Track, this.Viewmodel);
                clone.Track = this.Track.Clone;
                clone.TourPlanner = this.TourPlanner;
                return clone;
            }
        }

        [JsonIgnore]
        public MoreData MoreData
        {
            get
            {
                return _moredata;
            }

            set
            {
                _moredata = value;
            }
        }

        private ITourPlanner _tourPlanner;
        [JsonIgnore]
        public ITourPlanner TourPlanner
        {
            get
            {
                return _tourPlanner;
            }
            set
            {
                _tourPlanner = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPoint(IMarkPoint point)
        {
            AddPoint(point, int.MaxValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddPoint(IMarkPoint point, int insert_at) 
        {
            if (point != null)
            {
                // Trackpoints go straight into the segments as their ToTrp form. Other point types
                // pass through AppendPoint with resolution 0 and copy Info, Links and Flags from
                // the converted point.
                Trackpoint newpoint = point.ToTrp();
                if (point is Trackpoint)
                    Track.AddPoint(newpoint);        
                else
                    AppendPoint(point.Coordinate, false, 0, false, newpoint);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemovePoints(List<IMarkPoint> points)
        {
            // A null or empty list leaves the track unchanged.
            if (points == null || points.Count == 0) return;
            Track.RemovePoints(points);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearPoints()
        {
            Track.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReloadAfterChange()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CountPoints()
        {
            // Unlike PointsCount, this goes through Track and can start the lazy load.
            if (Track != null) return Track.CountPoints;
            return 0;
        }

        private UndoEdit _undoEdit;
        public UndoEdit Undo
        {
            get
            {
                // Created on first access and bound to this instance, so undo history lasts as
                // long as the wrapper.
                if (_undoEdit == null)
                    _undoEdit = new UndoEdit(this);
                return _undoEdit;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void UndoLast()
        {
            if (this.Undo.UndoLast())
            {
                this.NeedRecalc = true;
                await Save(true);
            }
        }

    }
}
