/*
 * Holds one point of a track as a sqlite-net row: the fields every mark has, then its position,
 * time, place along the track and sensor values. IdParent is indexed to find the points of one
 * track, and Fp marks where a new segment begins. Coordinate bundles the position into one object,
 * and Name, Info and Coordinate raise PropertyChanged for bound views.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Geo;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A point of a track (IdParent is the Track), stored in table Trackpoint.
    /// </summary>
    public class Trackpoint : IMark, IMarkPoint, System.ComponentModel.INotifyPropertyChanged
    {
        #region IMark

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

        /// <summary>
        /// Virtual, so a derived class can replace it; a changed value raises PropertyChanged with
        /// the name Name, the same value raises nothing.
        /// </summary>
        private string _name;
        [Indexed]
        public virtual string Name { get { return _name; } set { if (value != _name) { _name = value; NotifyPropertyChanged(); } } }

        private string _info;
        public virtual string Info { get { return _info; } set { if (value != _info) { _info = value; NotifyPropertyChanged(); } } }

        [Indexed]
        public bool Visible { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        public string Summary { get; set; }

        public string Source { get; set; }

        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }

        [Ignore, JsonIgnore]
        public Links Links { get => Links.Create(LinksXml); set => LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        [Ignore]
        public DateTime DatetimeLocal { get { return this.Datetime.ToLocalTime(); } }

        /// <summary>
        /// Shallow copy with Id and IdCat cleared, so an insert gives it a new key; IdParent is
        /// kept, so the copy still belongs to the same track.
        /// </summary>
        [Ignore, JsonIgnore]
        public IMark Clone { get { var x = (IMark)MemberwiseClone(); x.Id = 0; x.IdCat = 0; return x; } }

        #endregion
        #region IMarkPoint

        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }
        public DateTime Datetime { get; set; }
        [Indexed]
        public int IdParent { get; set; }
        public int Pos { get; set; }
        public double Depth { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        /// <summary>
        /// Shown against the track's length as the distance of the point along it.
        /// </summary>
        public double TotalMeters { get; set; }
        public double TotalSeconds { get; set; }
        /// <summary>
        /// First point of a segment: a track is split into segments where this is set.
        /// </summary>
        public bool Fp { get; set; }
        public string Surface { get; set; }
        public float Temperature { get; set; }
        public int HeartBeatsPerMinute { get; set; }
        public int StepsPerMinute { get; set; }
        /// <summary>
        /// Passed while navigating along the track; not stored.
        /// </summary>
        [Ignore]
        public bool Passed { get; set; }
        /// <summary>
        /// The getter builds a new Coordinate from Lat, Lon, Alt, Course, Speed and Datetime on
        /// each read, so changing that object does not move the point. The setter ignores null and
        /// takes only latitude, longitude and altitude; course, speed and time stay as they were,
        /// and it raises PropertyChanged with the name Coordinate even when the position is
        /// unchanged.
        /// </summary>
        [Ignore]
        public Coordinate Coordinate { get => new Coordinate(Lat, Lon, Alt, Course, Speed, Datetime);
            set { if (value == null) return; Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; NotifyPropertyChanged(); } }

        #endregion
        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
