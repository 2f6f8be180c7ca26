using System.Collections;

namespace LanraVia.Db
{
    /// <summary>
    /// Walks the records of a query (Source) one by one, keeping the 1-based position of the
    /// current one; 0 is before the first.
    /// </summary>
    public abstract class Cursor
    {
        public ViewModel Viewmodel { get; set; }
        public IEnumerable Source { get; set; }
        public IEnumerator Iter { get; set; }

        protected int current_position;

        public int CurrentPosition => current_position;

        public object CurrentItem => Iter != null && current_position > 0 ? Iter.Current : null;

        /// <summary>
        /// Starts the enumeration of Source again, before its first record.
        /// </summary>
        public void ReCreate()
        {
            Iter = Source?.GetEnumerator();
            current_position = 0;
        }

        /// <summary>
        /// Saves a record to the database; returns its Id.
        /// </summary>
        public abstract int Save(object item);
    }
}
