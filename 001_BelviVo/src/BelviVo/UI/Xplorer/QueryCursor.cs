/*
 * Presents the rows of one database table to a grid as a read-only virtual list of
 * ListPresenterGridItem wrappers, kept in a dictionary by overall row index. SetQuery picks one of
 * two modes and stores the matching loader in GetListItemAt. Without a filter or sort, it records
 * the table count and loads fixed-size pages on demand with LIMIT and OFFSET; otherwise it runs
 * the full filtered query at once and fills the dictionary up front. The indexer routes every read
 * through that loader. Cancellation, by token or the obsolete Cancel flag, stops loading and makes
 * the indexer return a blank placeholder row. Mutating members and several IList and ICollection
 * properties throw NotSupportedException, and the change notifications discard their handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using LanraVia;
using LanraVia.Db;
using LanraVia.Diagnose;

namespace BelviVo.UI.Xplorer
{
    public class QueryCursor : IList, IEnumerable<object>, INotifyCollectionChanged,
            INotifyPropertyChanged
    {

        /// <summary>
        /// Shared by all instances and incremented by each constructor.
        /// </summary>
        static int _cursorId;
        /// <summary>
        /// Rows per page in paged mode; filtered mode replaces it with the row count, so one page
        /// holds everything.
        /// </summary>
        private int _pageSize = 100;
        Dictionary<int, ListPresenterGridItem> _cache;
        private Func<int, ListPresenterGridItem> GetListItemAt;
        private SQLite.SQLiteConnectionEx _conn;
        /// <summary>
        /// Returned by the indexer once the cursor is cancelled, so the grid still receives a
        /// non-null row.
        /// </summary>
        private ListPresenterGridItem _emptyRow = new ListPresenterGridItem(new FileItem());
        private ReportProgressDelegate _reportProgress;
        private string _tablename;
        private CancellationToken _cancelToken;
        private int _catId;
        private bool _cancelled;

        public QueryCursor(ReportProgressDelegate report, CancellationToken token)
        {
            _cursorId++;
            _cancelToken = token;
            _reportProgress = report;
        }

        public bool Cancelled { get { return _cancelled || _cancelToken.IsCancellationRequested; } }

        public bool StillBusy { get; set; }

        [Obsolete("use CancellationToken")]
        public void Cancel()
        {
            _cancelled = true;
        }

        public int Count { get; private set; }

        /// <summary>
        /// Replaces the cached wrappers of already-loaded selected marks with fresh ones at the
        /// same index and returns those indexes. Marks not in the cache give index -1, which Remove
        /// rejects, so they are skipped.
        /// </summary>
        public List<int> UpdateCache(Selection sel)
        {
            List<int> list = new List<int>();

            foreach (IMarkEx item in sel)
            {
                int id = IndexOfId(item.Mark.Id);
                if (_cache.Remove(id))
                {
                    _cache.Add(id, new ListPresenterGridItem(item.Mark) { IndexOf = id });

                    list.Add(id);
                }
            }

            return list;
        }
        
        /// <summary>
        /// A selection belongs to this cursor when its first item's parent mark has this cursor's
        /// category id, or when its destination category has that id and its view model's database
        /// path equals this cursor's connection path.
        /// </summary>
        public bool BelongsToMe(Selection destSelection)
        {
            if (destSelection == null || destSelection.Count == 0)
                return false;

            var first = destSelection.MarkExFirstItem;
            int? id = (first as IMarkPointEx)?.Parent?.Mark?.Id;

            // With no parent, id is null and the comparison with _catId is false, so the
            // destination category check decides.
            if (id == _catId)
                return true;

            id = destSelection.DestCategorie?.Id;
            if (id == _catId)
            {
                string dbPath = destSelection.DestViewmodel.GetConenction().DatabasePath;
                if (dbPath != _conn.DatabasePath)
                    return false;
                return true;
            }

            return false;
        }
        public void SetQuery<T>(SQLite.SQLiteConnectionEx conn, string tablename, int catid, string where, string order, PresenterExtensions.PresenterGridColumn sortcolumn = null) where T : IMark, new()
        {
            // Convenience overload that selects all columns of the table and passes that as the
            // base SQL.
            SetQuery<T>(conn, tablename, catid, "SELECT * FROM " + tablename + " ", where, order, sortcolumn);
        }

        public void SetQuery<T>(SQLite.SQLiteConnectionEx conn, string tablename, int catid, string sql, string where, string order, PresenterExtensions.PresenterGridColumn sortcolumn = null) where T : IMark, new()
        {
            if (conn == null)
                return;

            try
            {
                _conn = conn;
                _tablename = tablename;
                _catId = catid;

                // A new dictionary discards rows cached by any earlier query before the mode is
                // chosen.
                _cache = new Dictionary<int, ListPresenterGridItem>();

                if (string.IsNullOrEmpty(where) && string.IsNullOrEmpty(order))
                {
                    Count = _conn.GetCounts(tablename);

                    // Paged mode: the two placeholders are filled on each PageWise call from the
                    // page start and the page size.
                    sql += " LIMIT ? OFFSET ? ";

                    GetListItemAt = index => PageWise<T>(conn, sql, index);
                }
                else
                {
                    GetListItemAt = FromCache;
                    string tmpsql = sql;

                    if (!string.IsNullOrEmpty(where))
                        tmpsql += " WHERE " + where;

                    if (!string.IsNullOrEmpty(order))
                        tmpsql += " ORDER BY " + order;

                    _reportProgress?.Invoke("", eReportStatus.ChangeTitle, 0);
                    Count = conn.GetCounts(tablename, where);

                    // Setting the page size to Count makes the enumerator cover all filtered rows.
                    _pageSize = Count;

                    IEnumerable<T> newlist2 = conn.Query<T>(tmpsql);
                    // An optional sort column reorders the query result in memory before indexes
                    // are assigned, so IndexOf matches the displayed order.
                    if (sortcolumn != null)
                        newlist2 = sortcolumn.Sort(newlist2);

                    int overall_index = 0;

                    foreach (T niewitem in newlist2)
                    {
                        _cache.Add(overall_index, new ListPresenterGridItem(niewitem) { IndexOf = overall_index });
                        overall_index++;

                        // On cancellation the loop stops after the current row, leaving the cache
                        // partly filled and skipping the Finished report.
                        if (Cancelled)
                            break;
                    }

                    if (!Cancelled)
                    {
                        _reportProgress?.Invoke("", eReportStatus.Finished, 0);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged as fatal events with the database path instead of
                // propagating, leaving the cursor with whatever state was set before the error.
                QvxApp.Diagnose.AddEvent("SetQuery", EventType.Fatal, conn?.DatabasePath + ": " + ex.Message, true);
            }
        }

        /// <summary>
        /// Scans the cached rows for the mark id, so only loaded rows can be found; returns -1 when
        /// none matches.
        /// </summary>
        public int IndexOfId(int markid)
        {
            var item = System.Linq.Enumerable.FirstOrDefault<ListPresenterGridItem>(_cache.Values, x => x.Mark.Id == markid);
            if (item != null)
                return IndexOf(item);
            return -1;
        }

        private ListPresenterGridItem PageWise<T>(SQLite.SQLiteConnectionEx conn, string sql, int overall_index) where T : IMark, new()
        {
            if (_cache.ContainsKey(overall_index))
            {
                return _cache[overall_index];
            }

            // Rounds the index down to its page start: with page size 100, index 250 loads the
            // page starting at 200 and caches up to rows 200 to 299 before index 250 is read back.
            int localidx = (overall_index / _pageSize) * _pageSize;

            IEnumerable<T> marks = conn.Query<T>(sql, false, localidx, _pageSize);

            foreach (T niewitem in marks)
            {
                // Rows added here carry their overall index in IndexOf, as in filtered mode.
                _cache.Add(localidx, new ListPresenterGridItem(niewitem) { IndexOf = localidx });
                localidx++;

                // Cancellation mid-page returns null but keeps the rows already added.
                if (Cancelled)
                    return null;
            }

            ListPresenterGridItem page;

            // Null is returned when the page ended before the requested index, for example past
            // the end of the table.
            if (_cache.TryGetValue(overall_index, out page))
                return page;

            return null;
        }

        private ListPresenterGridItem FromCache(int overall_index)
        {
            ListPresenterGridItem page;
            if (_cache.TryGetValue(overall_index, out page))
                return page;

            return null;
        }

        #region IList Member

        public object this[int index]
        {
            get
            {

                // An empty result returns null before the loader is used.
                if (Count == 0)
                    return null;

                if (Cancelled)
                    return _emptyRow;

                try
                {
                    return GetListItemAt.Invoke(index);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            set
            {
                throw new NotSupportedException();
            }

        }

        /// <summary>
        /// Reads the index stored in the wrapper rather than searching the list; null maps to 0.
        /// </summary>
        public int IndexOf(object value)
        {
            if (value == null)
                return 0;

            return (value as ListPresenterGridItem).IndexOf;
        }

        #endregion

        #region IEnumerable Member

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (this as IEnumerable<object>).GetEnumerator();
        }

        #endregion

        #region IEnumerable<object> Member

        IEnumerator<object> IEnumerable<object>.GetEnumerator()
        {

            // In paged mode only the first page is enumerated, at most _pageSize rows; in filtered
            // mode every row is, since _pageSize equals Count. Null rows are skipped.
            int max = Math.Min(_pageSize, Count);

            for (int i = 0; i < max; i++)
            {
                if (Cancelled)
                    yield break;

                object te = this[i];

                if (te != null)
                    yield return te;
            }
        }
        #endregion



        #region INotifyCollectionChanged Member

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            // Handlers are ignored, so subscribers receive no change notifications.
            add { }
            remove { }
        }

        #endregion

        #region INotifyPropertyChanged Member

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { }
            remove { }
        }

        #endregion


        #region IList Member


        bool IList.Contains(object value)
        {
            ListPresenterGridItem igm = value as ListPresenterGridItem;

            if (igm == null)
                return false;

            return _cache.ContainsKey(igm.IndexOf);
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection Member

        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IList Member

        bool IList.IsReadOnly
        {
            get { throw new NotSupportedException(); }
        }

        bool IList.IsFixedSize
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region ICollection Member

        object ICollection.SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        bool ICollection.IsSynchronized
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }

}
