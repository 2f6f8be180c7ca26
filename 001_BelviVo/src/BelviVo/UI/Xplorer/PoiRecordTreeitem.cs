/*
 * Lists the POI records of a map item as a grid-only node with no tree children, backed by a POI
 * source created from the mark's MapItem. GetCursor cancels every pending query tracked in _jobs,
 * then runs a new QueryCursor on a worker thread using the source's query parameters, the current
 * filter and the sort order. CursorJobsBusy reports true while a job is in that list. Selected
 * rows pass through the source's ToWp before the base conversion.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.Pois;

namespace BelviVo.UI.Xplorer
{
    public class PoiRecordTreeitem : ListPresenterTreeItem
    {
        IPoiSource _poiSource;
        ConcurrentList<QueryCursor> _jobs;
        public override ViewModel Viewmodel
        {
            get
            {
                // Without a POI source there is no view model, and GetCursor returns null.
                return _poiSource?.Viewmodel;
            }
        }

        public PoiRecordTreeitem(IMarkEx ix) : base(ix)
        {
            _jobs = new ConcurrentList<QueryCursor>();
            CanHaveTreeChildren = false;
            var dest = ix.Mark as MapItem;
            _poiSource = PoiManager.Create(dest, null, null);
        }

        public override IMarkEx GetSelectedAsMarkex(IMark marks)
        {
            IMark poimark = _poiSource.ToWp(marks);
            return base.GetSelectedAsMarkex(poimark);
        }

        protected override Image Icon
        {
            get
            {
                return GridImages.GetDefaultImageForDataType(DbItemState.Normal, MarkEx.Mark);
            }
        }

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();
            Datatype = EnumsConsts.eDatatypes.POI;
            _columns.AddRange(ListColumns.GetGridColumns(Datatype));
            return _columns;
        }

        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate reportprogress, CancellationToken toke)
        {
            if (_poiSource == null)
                return null;

            QueryCursor job;
            // Every outstanding query is drained and cancelled first, so an older query that is
            // cancelled does not publish over the newest one.
            while (_jobs.TryTake(out job))
                job.Cancel();

            await Task.Run(() =>
            {
                // Exceptions are swallowed, so a failed query leaves _cursor unchanged and the
                // previous result is returned.
                try
                {
                    // The cursor gets CancellationToken.None instead of toke, so it is cancelled
                    // only when the next GetCursor drains _jobs.
                    QueryCursor cursor = new QueryCursor(reportprogress, CancellationToken.None);
                    _jobs.Add(cursor);

                    string sql, viewmodel_name, idlist;
                    _poiSource.GetQueryParams(QueryFilter, out sql, out viewmodel_name, out idlist);

                    cursor.SetQuery<PoiMark>(_poiSource.Viewmodel.GetConenction(), sql, 0, idlist, viewmodel_name, _sortColumn?.GetOrderBy());

                    // A cursor cancelled during its query does not replace _cursor, and the
                    // earlier cursor is returned instead.
                    if (!cursor.Cancelled)
                        _cursor = cursor;

                    _jobs.Remove(cursor);
                }
                catch (Exception)
                { }
            });

            return _cursor;
        }

        public override bool CursorJobsBusy
        {
            get
            {
                // The null-conditional makes the comparison false when _jobs is null.
                return _jobs?.Count > 0;
            }
        }

        public override void CloseCursor()
        {
            //ignore, allow save while still being opened. created new poi, then saved it. 'Cannot access a disposed object. Object name: 'SQLiteDatabase'"
        }
    }
}
