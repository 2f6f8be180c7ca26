using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Db.Style;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A single point mark, stored in table Waypoint.
    /// </summary>
    public class Waypoint : IMark, IMarkPoint, IMarkStyle, System.ComponentModel.INotifyPropertyChanged
    {
        #region IMark

        public int Color1 { get; set; }
        public int Color2 { get; set; }
        public int Size1 { get; set; }
        public int Size2 { get; set; }
        public string Symbol { get; set; }
        public int Flagstyle { get; set; }

        private MarkStyleEx _markstyleex;
        [Ignore]
        public MarkStyleEx MarkStyleEx
        {
            get
            {
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set
            {
                _markstyleex = value;
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }
        public string MarkStyleExXml { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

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

        [Ignore, JsonIgnore]
        public IMark Clone { get { var x = (IMark)MemberwiseClone(); x.Id = 0; x.IdCat = 0; return x; } }

        #endregion
        #region IMarkPoint

        public double Lat { get; set; }
        public double Lon { get; set; }
        public double Alt { get; set; }
        public DateTime Datetime { get; set; }
        [Ignore]
        public int Pos { get; set; }
        [Ignore]
        public int IdParent { get; set; }
        public double Depth { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        [Ignore]
        public double TotalMeters { get; set; }
        [Ignore]
        public double TotalSeconds { get; set; }
        [Ignore]
        public Coordinate Coordinate { get => new Coordinate(Lat, Lon, Alt, Course, Speed, Datetime);
            set { if (value == null) return; Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; NotifyPropertyChanged(); } }

        #endregion

        #region Waypoint

        /// <summary>
        /// Bits of Flags that a shared location (live waypoint) reads, and the mark of a map's
        /// calibration point. A live server's waypoint is a shared location (Source); a moving one
        /// shows its speed.
        /// </summary>
        public class eWaypointFlags
        {
            public const int CalPoint = (int)EnumsConsts.InternalLayer.Calpoint;
            public const int Source = (int)EnumsConsts.eFlags.SharedLocation;
            public const int Moving = (int)EnumsConsts.eFlags.SharedShowSpeed;
            /// <summary>
            /// A live waypoint that the next update of its server replaces.
            /// </summary>
            public const int GetsDeleted = Source;
            /// <summary>
            /// The waypoint carries its server's record in Tag (bit 14, unassigned in eFlags).
            /// </summary>
            public const int HasTag = 1 << 14;
            public const int ShowOnMap = (int)EnumsConsts.eFlags.CenterLocation;
            public const int Speak = (int)EnumsConsts.eFlags.SharedNewLocationSayName;
        }

        /// <summary>
        /// Data a source keeps with the waypoint at run time (live server fields, vector map poi).
        /// </summary>
        [Ignore, JsonIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// Where a shared location comes from and how old its position is.
        /// </summary>
        [Ignore]
        public string SharedStatus => Source + " " + Units.ToStringAge(Datetime);

        [Ignore]
        public bool IsSharedLocation => HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.SharedLocation);

        /// <summary>
        /// A new route waypoint at this place, with name, info, links and style of this waypoint.
        /// </summary>
        [Ignore, JsonIgnore]
        public RouteWaypoint ToRwp
        {
            get
            {
                var rwp = new RouteWaypoint() { Name = Name, Info = Info, Links = Links, Coordinate = Coordinate, Datetime = Datetime, Flags = Flags };
                this.CopyStyleToStyle(rwp);
                return rwp;
            }
        }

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
