/*
 * WaypointEx wraps a single stored mark so it can act as a one-point map feature, and Meta keeps
 * string key/value pairs in a SQLite table. Save hands the mark to the ViewModel, and a full save
 * of a shared live location also appends its position to a track and may write the coordinate into
 * an image's EXIF data. GetSharedLabel, SharedDestRoute and SetVectorStart build display data from
 * the mark and the optional SharedLocationDest. The point-list members change nothing, since the
 * wrapper always has exactly one point. Meta.SetValue updates or inserts the row for a key, and
 * GetValue reads it back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SQLite;
using LanraVia.Db.Style;
using LanraVia.Geo;
using LanraVia.Live;

namespace LanraVia.Db
{
    public class WaypointEx : IMarkWithPointsEx, INotifyPropertyChanged
    {
        /// <summary>
        /// Display bits of a waypoint's Flags for points that a layer makes up (not stored ones):
        /// its name shown as a callout, the point shown, more data (diagrams) attached. They take
        /// bits that EnumsConsts.eFlags leaves free.
        /// </summary>
        [Flags]
        public enum WaypointOptions
        {
            /// <summary>
            /// These are the values 16, 32 and 64.
            /// </summary>
            CalloutText = 1 << 4,
            Visible = 1 << 5,
            MoreData = 1 << 6
        }

        public IMark Mark { get; set; }
        [JsonIgnore]
        public ViewModel Viewmodel { get; set; }
        /// <summary>
        /// Without a ViewModel the wrapper is treated as editable.
        /// </summary>
        public bool IsReadOnly { get { return Viewmodel == null ? false : Viewmodel.IsReadOnly; } }

        bool _hidden;
        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                // The event fires only on a real change, so setting the same value again raises
                // nothing.
                if (value != _hidden)
                {
                    _hidden = value;
                    NotifyPropertyChanged("Hidden");
                }
            }
        }
        public EnumsConsts.eDatatypes Datatype { get { return EnumsConsts.eDatatypes.Waypoint; } }

        string _legendFile;
        public string LegendFile
        {
            get { return _legendFile; }
            set { _legendFile = value; }
        }

        string _name2;
        public string Name2
        {
            get { return _name2; }
            set { _name2 = value; }
        }

        bool _need_recalc;
        public bool NeedRecalc
        {
            get { return _need_recalc; }
            set { _need_recalc = value; }
        }

        long _ID;
        public long ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [JsonIgnore]
        public Segments Track { get { return new Segments((Mark as Waypoint).Coordinate); } set { } }

        /// <summary>
        /// A single point has no length.
        /// </summary>
        public double LengthMeter { get { return 0; } }

        public LocationArea BoundingBox
        {
            get { return new LocationArea(DbExtensions.Coordinate(Mark)); }
        }

        public Coordinate Startpoint
        {
            get { return DbExtensions.Coordinate(Mark); }
        }

        /// <summary>
        /// Mark must also implement IMarkStyle to supply Symbol.
        /// </summary>
        public override string ToString()
        {
            return Mark.Name + " " + (Mark as IMarkStyle).Symbol;
        }

        public WaypointEx()
        {
        }

        /// <summary>
        /// A mark with Id 0 gets a random wrapper ID. For a mark that already has an Id, ID stays 0
        /// unless it is set later or the three-argument constructor is used.
        /// </summary>
        public WaypointEx(IMark wp, ViewModel viewmodel = null)
        {
            Viewmodel = viewmodel;
            Mark = wp;
            if (Mark.Id == 0)
            {
                ID = DbExtensions.NewRandomID;
            }
        }

        public WaypointEx(IMark wp, ViewModel viewmodel, long id)
        {
            Viewmodel = viewmodel;
            Mark = wp;
            ID = id;
        }

        /// <summary>
        /// Nothing is saved without a ViewModel or when IdCat is 0. There is no await, so all work
        /// finishes before the returned task does.
        /// </summary>
        public async Task Save(bool full_save)
        {
            if (Viewmodel != null && Mark.IdCat != 0)
            {
                // int.MinValue is the top bit. When it is set, a clone with that bit cleared is
                // stored, so the database copy lacks the bit while Mark keeps it. This branch
                // skips the shared-track and EXIF steps.
                if (HelperX.IsFlagSet(Mark.Flags, int.MinValue))
                {
                    IMark wp_clone = Mark.Clone;
                    int flags = wp_clone.Flags;
                    HelperX.FlagClear(ref flags, int.MinValue);
                    wp_clone.Flags = flags;
                    wp_clone.IdCat = Mark.IdCat;
                    Viewmodel.SaveMark(wp_clone);
                }
                else
                {
                    Viewmodel.SaveMark(Mark);
                    // Only full saves extend a shared location's track, so UndoLast's Save(false)
                    // adds no trackpoint.
                    if (full_save && IsSharedLocation)
                    {
                        SaveSharedLocationTrack();
                    }
                    if (Exif.ExifFile.NeedSave(Mark))
                    {
                        Exif.ExifFile.TrySaveCoordinate(Mark);
                    }
                }
            }
        }

        /// <summary>
        /// The Poi's Id becomes the wrapper ID, and ToPoi passes ID back, so a round trip keeps the
        /// identifier.
        /// </summary>
        public static IMarkEx FromSerializedPoi(LanraVia.Cyterix.Poi poi)
        {
            return new WaypointEx(LanraVia.Cyterix.CyterixHelper.ToWP(poi, "", null), null, poi.Id);
        }

        public LanraVia.Cyterix.Poi ToPoi()
        {
            return LanraVia.Cyterix.CyterixHelper.ToPoi(Mark as Waypoint, ID);
        }

        public bool IsSharedLocation
        {
            get
            {
                return (Mark as Waypoint).IsSharedLocation;
            }
        }

        [JsonIgnore]
        public TrackEx SharedLocationTrackEx { get; private set; }
        [JsonIgnore]
        public Track SharedLocationTrack { get; private set; }
        [JsonIgnore]
        public TrackpointEx SharedLocationLastTrackpointSaved { get; private set; }

        [JsonIgnore]
        public Coordinate SharedLocationDest { get; set; }

        /// <summary>
        /// The last saved trackpoint is reset first, so it is non-null only when this call appended
        /// one. While flag bit 4 is set, the track is fetched or created once, named after the mark
        /// and today's date, drawn opaque red on white, and given the shared-tracklog style.
        /// Clearing the bit drops both cached references, so the next enabled save looks the track
        /// up again.
        /// </summary>
        private void SaveSharedLocationTrack()
        {
            SharedLocationLastTrackpointSaved = null;
            if (HelperX.IsFlagSet(Mark.Flags, 4))
            {
                if (SharedLocationTrack == null)
                {
                    SharedLocationTrack = Viewmodel.GetOrCreateTrack(Mark.Name + "_" + HelperX.TodayToString(), true, HelperX.Argb2Color(255, 255, 0, 0), HelperX.Argb2Color(255, 255, 255, 255));

                    SharedLocationTrackEx = new TrackEx(SharedLocationTrack, Viewmodel);
                    DefaultStyles.ApplyDefaultStyle(DefaultStyles.StyleTypes.SharedTracklogStyle, SharedLocationTrack);
                }
                if (SharedLocationTrackEx != null)
                {
                    SharedLocationLastTrackpointSaved = SharedLocationTrackEx.AppendPoint(DbExtensions.Coordinate(Mark), false, 0, true, null);
                }
            }
            else
            {
                SharedLocationTrack = null;
                SharedLocationTrackEx = null;
            }
        }

        [JsonIgnore]
        public object SharedDestRouteLayer { get; set; }
        /// <summary>
        /// A new RouteEx is built on every read, so changes made to the returned object are not
        /// kept. It runs from the mark to SharedLocationDest, and is null without a destination.
        /// </summary>
        public RouteEx SharedDestRoute
        {
            get
            {
                if (SharedLocationDest != null)
                {
                    return new RouteEx()
                    {
                        Mark =
                        {
                            Flags = 8388624,
                            Visible = true,
                            Name = "Dest " + Mark.Name,
                        },
                        RWPs = new List<RouteWaypoint>()
                        {
                            (Mark as Waypoint).ToRwp,
                            new Waypoint(){Coordinate = SharedLocationDest}.ToRwp,
                        },
                    };
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The server is found from the waypoint's Source when none is given. Speed is appended
        /// only when flag 524288 is set and Speed is above -1, so a speed of 0 still shows. The
        /// distance in meters to SharedLocationDest follows a comma. The result is also cached in
        /// SharedLabel.
        /// </summary>
        public string GetSharedLabel(ILiveLocation server = null)
        {
            Waypoint wp = Mark as Waypoint;
            if (server == null)
            {
                server = LiveLocation.GetServer(wp.Source);
            }
            string label = server.GetLabel(wp);
            if (HelperX.IsFlagSet(wp.Flags, 524288) && wp.Speed > -1)
            {
                label = label + " " + Geo.Units.ToStringSpeed(wp.Speed, false, false);
            }
            if (SharedLocationDest != null)
            {
                double dist = Geo.Calculations.CalcDistanceMeter(wp.Coordinate, SharedLocationDest);
                label = label + ", " + Geo.Units.ToStringDist(dist, false, false, false, false);
            }
            SharedLabel = label;
            return label;
        }

        [JsonIgnore]
        public string SharedLabel { get; set; }

        [JsonIgnore]
        public Geo.LocationVector Vector { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
            // The vector runs from the given start to this mark's coordinate.
            Vector = new Geo.LocationVector(coo, DbExtensions.Coordinate(Mark));
        }

        /// <summary>
        /// The copy keeps the same ViewModel, and Mark must be a Waypoint. Because the two-argument
        /// constructor is used, ID is random when the cloned Id is 0 and 0 otherwise.
        /// </summary>
        public IMarkEx Clone
        {
            get
            {
                return new WaypointEx(Mark.Clone as Waypoint, Viewmodel);
            }
        }

        [JsonIgnore]
        public Maps.MouseHit MouseHit { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        UndoEdit _undoEdit;
        /// <summary>
        /// The UndoEdit is created on first access and then reused, so its history persists for the
        /// life of this wrapper.
        /// </summary>
        public UndoEdit Undo
        {
            get
            {
                if (_undoEdit == null)
                {
                    _undoEdit = new UndoEdit(this);
                }
                return _undoEdit;
            }
        }
        /// <summary>
        /// The mark is saved only when a step was actually undone, using a partial save.
        /// </summary>
        public void UndoLast()
        {
            if (Undo.UndoLast())
            {
                Save(false);
            }
        }

        MoreData _MoreData;
        [JsonIgnore]
        public MoreData MoreData { get { return _MoreData; } set { _MoreData = value; } }

        ITourPlanner _TourPlanner;
        [JsonIgnore]
        public ITourPlanner TourPlanner
        {
            get { return _TourPlanner; }
            set { _TourPlanner = value; }
        }
        /// <summary>
        /// A waypoint is always one point: AddPoint reports success without storing anything, and
        /// CountPoints returns 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddPoint(IMarkPoint point, int insert_at = int.MaxValue)
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemovePoints(List<IMarkPoint> points)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearPoints()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReloadAfterChange()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CountPoints()
        {
            return 1;
        }
    }

    /// <summary>
    /// Each key is stored as a row of the Meta table, keyed by an auto-incremented Id.
    /// </summary>
    public class Meta
    {
        int _Id;
        [AutoIncrement, PrimaryKey]
        public int Id { get { return _Id; } set { _Id = value; } }

        string _Key;
        public string Key { get { return _Key; } set { _Key = value; } }

        string _Value;
        public string Value { get { return _Value; } set { _Value = value; } }

        /// <summary>
        /// This is an update-or-insert on the key. If several rows share the key, only the first
        /// one returned is updated.
        /// </summary>
        public static void SetValue(ViewModel vm, string key, string value)
        {
            var Connection = vm.GetConenction();
            Meta Data = Connection.QuerySimple<Meta>("select * from Meta WHERE key=?", key).FirstOrDefault();
            if (Data != null)
            {
                Data.Value = value;
                Connection.Update(Data);
            }
            else
            {
                Data = new Meta() { Key = key, Value = value };
                Connection.Insert(Data);
            }
        }

        /// <summary>
        /// A missing key yields null. With duplicate keys, the first row SQLite returns is used,
        /// and without ORDER BY that order is not defined.
        /// </summary>
        public static string GetValue(ViewModel vm, string key)
        {
            var Connection = vm.GetConenction();
            Meta Data = Connection.QuerySimple<Meta>("select * from Meta WHERE key=?", key).FirstOrDefault();
            if (Data != null)
            {
                return Data.Value;
            }
            else
            {
                return null;
            }
        }
    }
}
