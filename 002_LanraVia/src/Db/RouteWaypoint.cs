using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Geo;
using LanraVia.Navi;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A point of a route (IdParent is the Route), stored in table RouteWaypoint.
    /// </summary>
    public class RouteWaypoint : IMark, IMarkPoint, IMarkStyle, System.ComponentModel.INotifyPropertyChanged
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
        [Indexed]
        public int IdParent { get; set; }
        public int Pos { get; set; }
        public double Depth { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        public double TotalMeters { get; set; }
        public double TotalSeconds { get; set; }
        [Ignore]
        public Coordinate Coordinate { get => new Coordinate(Lat, Lon, Alt);
            set { if (value == null) return; Lat = value.Latitude; Lon = value.Longitude; Alt = value.Altitude; NotifyPropertyChanged(); } }

        #endregion
        #region RouteWaypoint

        /// <summary>
        /// Bits of Flags of the points a navigation puts between the stations of a route.
        /// </summary>
        [System.Flags]
        public enum eFlags
        {
            Notvisible = EnumsConsts.eFlags.RouteWPDontShow,
            ShapingPoint = EnumsConsts.eFlags.RouteWPDontShow,
        }

        /// <summary>
        /// The turn (or start, via, destination) at this point.
        /// </summary>
        public eManeuver ManeuverType { get; set; }

        /// <summary>
        /// A station of the route, set by the user; the directions of a navigation are not.
        /// </summary>
        [Ignore]
        public bool IsRelevant => !HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.RouteWPDontShow);

        /// <summary>
        /// A point the route only passes through (Garmin shaping point, via).
        /// </summary>
        [Ignore]
        public bool IsIntermediatePoint
        {
            get { return HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.IntermediatePoint); }
            set { int flags = Flags; HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.IntermediatePoint, value); Flags = flags; }
        }

        /// <summary>
        /// The start of a roundtrip: the route is calculated from this single station back to it.
        /// </summary>
        [Ignore]
        public bool IsStartpointRoundtrip
        {
            get { return HelperX.IsFlagSet(Flags, (int)EnumsConsts.eFlags.StartpointRoundtrip); }
            set { int flags = Flags; HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.StartpointRoundtrip, value); Flags = flags; }
        }

        /// <summary>
        /// The exit to take at a roundabout (0: none).
        /// </summary>
        public int ManeuverRoundaboutExit { get; set; }

        /// <summary>
        /// Makes the point a station of the route, shown and stopped at.
        /// </summary>
        public void MakeStation()
        {
            int flags = Flags;
            HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.RouteWPDontShow, false);
            HelperX.FlagSet(ref flags, (int)EnumsConsts.eFlags.IntermediatePoint, false);
            Flags = flags;
        }

        public void SetIntermediatePoint()
        {
            DbHelper.SetIntermediatePoint(this);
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
