/*
 * Describes a projection record kept as a SQLite row through sqlite-net attributes: an
 * auto-incremented key, an indexed category id and name, and plain Source, Info, Flags, Number and
 * Deleted columns. The IMark members it has no column for are marked Ignore, so their values last
 * only while the object is in memory. Visible reads false whatever is written to it. Equals
 * matches records by Number first and by Source or Info after, and Clone returns a copy with key
 * and category cleared.
 */
using Newtonsoft.Json;
using LanraVia.Geo;
using SQLite;
using System;
using System.Runtime.CompilerServices;

namespace LanraVia.Db
{
    public class ProjParams : IMark
    {
        int _id;
        /// <summary>
        /// Zero on a new object; sqlite-net fills it from the auto-increment key when the row is
        /// inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _id=value;
            }
        }
        int _idCat;
        /// <summary>
        /// The index lets the projections of one category be queried without a full table scan.
        /// </summary>
        [Indexed]
        public int IdCat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _idCat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _idCat=value;
            }
        }
        string _name;
        /// <summary>
        /// Nazwa to numer EPSG
        /// </summary>
        [Indexed]
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _name=value;
            }
        }

        string _source;
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _source;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _source=value;
            }
        }

        string _info;
        public string Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _info;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _info=value;
            }
        }

        int _flags;
        public int Flags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _flags;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _flags=value;
            }
        }

        int _number;
        public int Number
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _number;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _number=value;
            }
        }

        private bool _deleted;
        public bool Deleted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _deleted;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _deleted=value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Returns null when Info was never set.
            return Info;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            // Null and objects of any other type fail the as-cast and compare unequal.
            var pp = obj as ProjParams;
            if(pp==null)
                return false;
            // A nonzero Number on both sides is decisive. When Number is 0 the fallback
            // comparisons below decide instead.
            if(pp.Number!=0&&pp.Number==this.Number)
                return true;
            // Here both Numbers are nonzero but differ, e.g. 7 and 9, so the records are unequal
            // even when Source or Info match.
            if(pp.Number!=0&&this.Number!=0)
                return false;
            // Reached when either Number is 0, e.g. this 7 and pp 0. One matching string is
            // enough, and two nulls compare equal under ==, so two records with Number 0 and no
            // Source are equal.
            return pp.Source==Source||pp.Info==Info;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        int _layer;
        [SQLite.Ignore]
        public int Layer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _layer;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _layer=value;
            }
        }

        [SQLite.Ignore]
        public bool Visible
        {
            get
            {
                // Fixed at false, and the empty setter discards any value, so setting it has no
                // effect on a projection.
                return false;
            }

            set
            {
            }
        }
    
        /// <summary>
        /// The IMark values a projection has no column for: kept at run time only.
        /// </summary>
        [SQLite.Ignore]
        public string Summary { get; set; }
        [SQLite.Ignore]
        public bool Selected { get; set; }
        [SQLite.Ignore]
        public int Rating { get; set; }
        [SQLite.Ignore]
        public System.DateTime Modified { get; set; }
        [SQLite.Ignore]
        public System.DateTime Created { get; set; }
        /// <summary>
        /// Computed on each read; a Created value of Unspecified kind is treated as UTC by
        /// ToLocalTime.
        /// </summary>
        [SQLite.Ignore]
        public System.DateTime DatetimeLocal => Created.ToLocalTime();
        [SQLite.Ignore]
        public Links Links { get; set; }

        [SQLite.Ignore]
        public IMark Clone
        {
            get
            {
                // Shallow copy: value fields are duplicated, while the strings and the Links
                // object are shared with the original.
                var clone = (ProjParams)MemberwiseClone();
                // Clearing key and category keeps the copy from pointing at the original's row or
                // category.
                clone.Id = 0;
                clone.IdCat = 0;
                return clone;
            }
        }
    }
}
