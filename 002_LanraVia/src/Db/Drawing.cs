/*
 * Defines a drawing record that SQLite-net maps to a table, with an auto-increment Id and indexed
 * category, deleted, name and visible columns. Complex values are kept in plain string columns.
 * MarkStyleEx and Statistics go through DbHelper's XML read and write helpers, and Links goes
 * through Links.Create and ToXml. The typed properties carry Ignore, so only their XML is stored.
 * Name, Info, Visible, Selected and Summary raise PropertyChanged only when the new value differs,
 * which lets bound views refresh without repeated events.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LanraVia.Db.Statistic;
using SQLite;

namespace LanraVia.Db
{
    public class Drawing : IMark, IMarkStyle, INotifyPropertyChanged, IStatistic
    #region Member Variables
    {

        #region Storage Fields

        public int Color1 { get; set; }

        public int Color2 { get; set; }

        public int Size1 { get; set; }

        public int Size2 { get; set; }

        public string Symbol { get; set; }

        public int Flagstyle { get; set; }

        [Ignore]
        public MarkStyleEx MarkStyleEx
        {
            get
            {
                // Each read passes the stored XML and the cached field by reference to DbHelper,
                // then returns whatever the field holds afterwards.
                DbHelper.GetFromDbXml(MarkStyleExXml, ref _markstyleex);
                return _markstyleex;
            }
            set
            {
                _markstyleex = value;
                // Serializing on every assignment keeps MarkStyleExXml, the column that is
                // actually saved, in step with the object. Changes made to the object after
                // assignment reach the column only on the next set, because the getter passes the
                // XML by value and cannot rewrite it.
                MarkStyleExXml = DbHelper.WriteToDbXml(_markstyleex);
            }
        }
        private MarkStyleEx _markstyleex;

        public string MarkStyleExXml { get; set; }
        
        /// <summary>
        /// Auto-increment lets the database assign this key; Clone resets it to 0 on copies.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }

        [Indexed]
        public int IdCat { get; set; }

        /// <summary>
        /// Set to true to remove from database.
        /// </summary>
        [Indexed]
        public bool Deleted { get; set; }




        private string _name;
        [Indexed]
        public string Name
        {
            get => _name;
            set
            {
                // Comparing first means that assigning an equal value raises no event. Info,
                // Visible, Selected and Summary use the same guard.
                if ( value != _name ) {
                    _name = value;
                    NotifyPropertyChanged( nameof( Name ) );
                }
            }
        }

        private string _info;
        /// <summary>
        /// Additional optional Notes
        /// </summary>
        public string Info
        {
            get => _info;
            set
            {
                if ( value != _info ) {
                    _info = value;
                    NotifyPropertyChanged( nameof( Info ) );
                }
            }
        }

        private bool _visible;
        [Indexed]
        public bool Visible
        {
            get => _visible;
            set
            {
                if ( value != _visible ) {
                    _visible = value;
                    NotifyPropertyChanged( nameof( Visible ) );
                }
            }
        }

        private bool _selected;
        /// <summary>
        /// Ignore keeps selection state out of the table, so it is never saved with the row.
        /// </summary>
        [Ignore]
        public bool Selected
        {
            get => _selected;
            set
            {
                if ( value != _selected ) {
                    _selected = value;
                    NotifyPropertyChanged( nameof( Selected ) );
                }
            }
        }

        private string _summary;
        public string Summary
        {
            get => _summary;
            set
            {
                if ( value != _summary ) {
                    _summary = value;
                    NotifyPropertyChanged( nameof( Summary ) );
                }
            }
        }

        public string Source { get; set; }

        public int Flags { get; set; }

        public int Rating { get; set; }

        public int Layer { get; set; }

        /// <summary>
        /// Date of the event with timezone. This should be used when creating and displaying time/date of the event.
        /// </summary>
        public DateTime Datetime { get; set; }
        /// <summary>
        /// Date of Creation in UTC
        /// </summary>
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }


        #endregion

        [Ignore]
        public DateTime DatetimeLocal
        {
            get
            {
                return new DateTime();
            }
        }


        [Ignore]
        public IMark Clone
        {
            get
            {
                // Shallow copy
                IMark clone = (IMark) MemberwiseClone();
                // MemberwiseClone copied every field, so the clone shares the cached MarkStyleEx
                // and Statistics objects and the PropertyChanged handlers with the original.
                // Zeroing Id and IdCat detaches the copy from the original's key and category.
                clone.Id = 0;
                clone.IdCat = 0;
                return clone;
            }
        }

        #region Links

        [Ignore]
        public Links Links
        {
            // The getter rebuilds the Links from LinksXml through Links.Create on each read. Edits
            // to a returned instance reach LinksXml only when it is assigned back through the
            // setter.
            get => Links.Create(LinksXml);
            // Assigning null stores null XML instead of calling ToXml.
            set => LinksXml = value?.ToXml();
        }

        /// <summary>
        /// A collection of relative paths to media items which are stored in subfolders of the mark folder.
        /// </summary>
        public string LinksXml { get; set; }

        #endregion

        #region Notification

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged( string propertyName )
        {
            // The null-conditional call raises nothing when no handler is subscribed.
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion

        #region Statistics Data

        /// <summary>
        /// Length from first to last measured position
        /// </summary>
        public double LengthMeters { get; set; }

        /// <summary>
        /// Duration from first to last measured position
        /// </summary>
        public double DurationSeconds { get; set; }
        /// <summary>
        /// First measured position's time
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Number of points measured.
        /// </summary>
        public int CountPoints { get; set; }

        [Ignore]
        public Statistics Statistics
        {
            get
            {
                // This works like MarkStyleEx: the cached _moreStats is handed to DbHelper
                // together with StatisticsXml on every read.
                DbHelper.GetFromDbXml(StatisticsXml, ref _moreStats);
                return _moreStats;
            }
            set
            {
                _moreStats = value;
                // StatisticsXml is the persisted form, so it is rewritten on each assignment.
                StatisticsXml = DbHelper.WriteToDbXml(_moreStats);
            }
        }

        private Statistics _moreStats;

        /// <summary>
        /// Stores Statistics as XML.
        /// </summary>
        public string StatisticsXml { get; set; }


        #endregion
    }

    #endregion
}
