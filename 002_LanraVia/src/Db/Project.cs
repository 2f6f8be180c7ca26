/*
 * Maps one project row for SQLite with the IMark columns; links are kept as xml in LinksXml, and
 * Ignore marks the properties that are computed rather than stored. Name and Info raise
 * PropertyChanged only when the new value differs, and the other properties never notify.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// A project: a saved set of map windows with their maps and marks (its ProjectItems with
    /// IdParent = Id), stored in table Project.
    /// </summary>
    public class Project : IMark, INotifyPropertyChanged
    {
        #region IMark

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public int IdCat { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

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

        public DateTime Datetime { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// Not a column; ToLocalTime treats a Datetime of unspecified kind as UTC.
        /// </summary>
        [Ignore]
        public DateTime DatetimeLocal { get { return this.Datetime.ToLocalTime(); } }

        /// <summary>
        /// Each get parses LinksXml anew, so editing the returned list changes nothing until it is
        /// assigned back; assigning null or an empty list stores null.
        /// </summary>
        [Ignore, JsonIgnore]
        public Links Links { get => Links.Create(LinksXml); set => LinksXml = value?.ToXml(); }
        public string LinksXml { get; set; }

        /// <summary>
        /// The shallow copy gets Id and IdCat 0, so inserting it adds a new row; the
        /// PropertyChanged field is copied too, so the clone notifies the original's handlers.
        /// </summary>
        [Ignore, JsonIgnore]
        public IMark Clone { get { var x = (IMark)MemberwiseClone(); x.Id = 0; x.IdCat = 0; return x; } }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
