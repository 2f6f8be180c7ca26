/*
 * Holds one track as a sqlite-net row: its style, the fields every mark has, and its statistic
 * values. The extra style and the statistics are objects kept in xml text columns, read through
 * DbHelper when the property is read and written back to the column when it is assigned. Name and
 * Info raise PropertyChanged for bound views, and Clone gives a copy ready to be inserted as a new
 * row.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanraVia.Db.Statistic;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A track (its points are Trackpoints with IdParent = Id), stored in table Track.
    /// </summary>
    public class Track : IMark, IMarkStyle, INotifyPropertyChanged, IStatistic
    {
        #region IMarkStyle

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
                // The xml column and the cached field go to DbHelper by ref, and the getter
                // returns whatever that call leaves in the field. Changing the returned object
                // alone leaves MarkStyleExXml as it was; only assigning the property writes the
                // xml again.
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

        #endregion
        #region IMark

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

        /// <summary>
        /// Setting the same text again raises nothing; a changed value raises PropertyChanged with
        /// the name Name, as Info does below with its own name.
        /// </summary>
        private string _name;
        [Indexed]
        public string Name { get { return _name; } set { if (value != _name) { _name = value; NotifyPropertyChanged(); } } }

        private string _info;
        public string Info { get { return _info; } set { if (value != _info) { _info = value; NotifyPropertyChanged(); } } }

        [Indexed]
        public bool Visible { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        public string Summary { get; set; }

        public string Source { get; set; }

        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        /// <summary>
        /// Time of the track (of its first point).
        /// </summary>
        public DateTime Datetime { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// ToLocalTime takes a Datetime whose Kind is Unspecified as UTC.
        /// </summary>
        [Ignore]
        public DateTime DatetimeLocal { get { return this.Datetime.ToLocalTime(); } }

        /// <summary>
        /// Built anew from LinksXml on each read, so changes to it stay only if it is assigned
        /// back; assigning null clears LinksXml.
        /// </summary>
        [Ignore, JsonIgnore]
        public Links Links { get => Links.Create(LinksXml); set => LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        /// <summary>
        /// MemberwiseClone copies shallowly, so the cached style and statistic objects are shared
        /// with the original. Id 0 lets an insert give the copy a new AutoIncrement key, and IdCat
        /// is cleared too.
        /// </summary>
        [Ignore, JsonIgnore]
        public IMark Clone { get { var x = (IMark)MemberwiseClone(); x.Id = 0; x.IdCat = 0; return x; } }

        #endregion
        #region Statistics Data

        public double LengthMeters { get; set; }
        public double DurationSeconds { get; set; }
        public DateTime StartTime { get; set; }
        public int CountPoints { get; set; }

        private Statistics _moreStats;
        [Ignore]
        public Statistics Statistics
        {
            get
            {
                // Same pattern as MarkStyleEx: changes made on the returned Statistics reach
                // StatisticsXml only when the property is assigned again.
                DbHelper.GetFromDbXml(StatisticsXml, ref _moreStats);
                return _moreStats;
            }
            set
            {
                _moreStats = value;
                StatisticsXml = DbHelper.WriteToDbXml(_moreStats);
            }
        }
        public string StatisticsXml { get; set; }

        /// <summary>
        /// The values the recording device gave for the track (GPX track statistics).
        /// </summary>
        public int AscentMeters { get; set; }
        public int DescentMeters { get; set; }
        public int Calories { get; set; }
        public int AvgCadence { get; set; }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no handler attached the null-conditional call raises nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
