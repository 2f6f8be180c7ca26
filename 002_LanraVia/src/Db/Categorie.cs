/*
 * Category record that sqlite-net maps to a table, where only the properties without the Ignore
 * attribute become columns and the rest hold per-instance display and sync state. Name raises
 * PropertyChanged so bindings can follow renames. Links is rebuilt from the stored LinksXml string
 * on every read. Clone gives a fresh record that carries over only the name, info and data type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;
using Newtonsoft.Json;

namespace LanraVia.Db
{
    /// <summary>
    /// this is a Live Category (not saved in database, memory only!!!!)
    /// </summary>
    public class Categorie : IMark, IMarkSync, INotifyPropertyChanged
    {

        /// <summary>
        /// sqlite-net assigns this on insert; the default 0 marks a record that has not been
        /// inserted yet.
        /// </summary>
        [AutoIncrement, PrimaryKey]        
        public int Id { get; set; } = 0;

        /// <summary>
        /// Ignore keeps this out of the table, so the Indexed attribute creates no index for it.
        /// </summary>
        [Indexed, Ignore]
        public int IdCat { get; set; } = 0;

        [Indexed]
        public bool Deleted { get; set; } = false;

        [Indexed]
        public string Name
        {
            get => this._name;
            set
            {
                // Assigning the same value again raises no event, so bindings are not refreshed
                // without a change.
                if (value != this._name)
                {
                    this._name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        [Indexed]
        public int Flags { get; set; } = 0;
       
        public DateTime Modified { get; set; }

        public DateTime Created { get; set; }

        public string Info { get; set; }

        [Ignore] public DateTime DatetimeLocal => default(DateTime);

        [Ignore] public string Source { get; set; }

        [Ignore] public string Summary { get; set; }

        [Ignore] public bool Visible { get; set; }

        [Ignore] public int Rating { get; set; } = 0;

        [Ignore] public int Layer { get; set; } = 0;

        [Ignore] public DateTime Datetime { get; set; }

        /// <summary>
        /// Id stays 0 and Links, Guid, Container and the dates are not copied, so inserting the
        /// clone creates a new row rather than overwriting this one.
        /// </summary>
        [Ignore]
        public IMark Clone => new Categorie
        {
            Name = this.Name,
            Info = this.Info,
            Datatype = this.Datatype
        };

        /// <summary>
        /// should be a xml string from odb.Links 
        /// </summary>
        [Ignore]
        public Links Links
        {
            // Each read parses LinksXml into a new Links object, so edits made to the returned
            // object are lost unless it is assigned back; assigning null stores null.
            get => Links.Create(this.LinksXml);
            set => this.LinksXml = value?.ToXml();
        }

        /// <summary>
        /// read only for selectet categories
        /// (categories itself allway witout source)
        /// </summary>
        public string LinksXml { get; set; }


        [Ignore] 
        public bool Selected { get; set; } = false;

        new public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        

        public string Guid { get; set; }
        public string Container { get; set; }


        /// <summary>
        /// never saved in db, only for internal use
        /// </summary>
        [Ignore, JsonIgnore]
        new public bool KeepDates { get; set; } = false;

        public DateTime Pulled { get; set; }
        public DateTime Pushed { get; set; }

        public EnumsConsts.eDatatypes Datatype { get; set; }
        [Ignore] new public int CountRecords { get; set; }
        [Ignore] new public bool IsActive { get; set; }
        private string _name;
    }



}
