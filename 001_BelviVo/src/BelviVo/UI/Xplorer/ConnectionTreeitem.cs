/*
 * Shows a cloud connection as a node whose grid rows are the cloud databases reachable through it.
 * The service's file list is fetched once into _cloudFiles; each GetCursor call without a cached
 * _cursor sorts and filters that list and wraps each entry in a ConnectionTreeGridItem.
 * CloseCursor drops both caches so the next call fetches again, while RequestSortingFiltering
 * drops only _cursor so ordering and filtering are reapplied to the files already fetched.
 * AddChildren turns the FileItem rows of that cursor into Database items.
 */
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System;
using LanraVia;
using LanraVia.Db;
using BelviVo.UI.Dialogs;
using LanraVia.Live.Cloud;
using LanraVia.Files;
using BelviVo.UI.Icons;
using System.Threading;

namespace BelviVo.UI.Xplorer
{
    public class ConnectionTreeitem : ListPresenterTreeItem
    {
        // in this case the mark of the underlying list query is a connection, (generic) marks are the database(s) in the connection
        ICloudServices _cloudService;
        public override string SortKey => "2";
        Connection _conn;
        public class ConnectionTreeGridItem : ListPresenterGridItem
        {
            public ConnectionTreeGridItem(IMark a) : base(a) { }
            /// <summary>
            /// Rows here come from _getCloudDbs, which creates only FileItem marks, so the icon is
            /// chosen from the file's properties.
            /// </summary>
            protected override Image Icon => GridImages.GetImageFromExt((Mark as FileItem).Properties);
        }

        public ConnectionTreeitem(ConnectionEx a) : base(a)
        {
            _conn = a.Mark as Connection;
            _cloudService = (ICloudServices)a.ExternalDataProvider;
            CanHaveTreeChildren = false;
            Expand();
        }
        List<IMark> _cloudFiles;
        protected override Image Icon => GridImages.GetImageForLacation((Connected ? DbItemState.Open : DbItemState.Closed), Mark);

        protected override async Task AddChildren()
        {
            var cur = await GetCursor();
            Children.Clear();
            foreach (ListPresenterGridItem i in cur)
            {
                if (i.Mark is FileItem fi)
                    Children.Add(new Database(fi));
            }
        }

        public override void CloseCursor()
        {
            _cursor = null; _cloudFiles = null;
        }

        public override void RequestSortingFiltering()
        {
            _cursor = null;
        }


        public override async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate a = null, CancellationToken b = default(CancellationToken))
        {
            if (_cursor != null)
                return _cursor;

            // A disconnected node yields an empty list and caches nothing, so a call made after
            // reconnecting goes on to fetch.
            if (!Connected)
            {
                return new List<object>();
            }

            try
            {
                Busy = true;
                if (_cloudFiles == null)
                    _cloudFiles = await _getCloudDbs();

                // Sorting and filtering work on a copy, so _cloudFiles keeps the fetched order for
                // later passes.
                var coll = new List<IMark>(_cloudFiles);

                // Sort
                if (_sortColumn != null)
                    coll = _sortColumn.Sort(coll).ToList();

                // Filter
                if (!string.IsNullOrEmpty(QueryFilter))
                    coll = coll.Where(m => m.Name.ContainsCaseInvariant(QueryFilter)).ToList();

                // Only the rows left after the optional sort and the name filter are wrapped, and
                // the result stays cached in _cursor until CloseCursor or RequestSortingFiltering
                // clears it.
                var gridmems = coll.Select(m => new ConnectionTreeGridItem(m));
                _cursor = new ObservableCollection<object>(gridmems);
            }

            catch (Exception exc)
            {
                // On an exception _cursor is not set, so null is returned and the next call tries
                // again.
                Helper.LogException(exc);
            }
            finally
            {
                Busy = false;
            }
            return _cursor;
        }

        async Task<List<IMark>> _getCloudDbs()
        {
            var lst = new List<IMark>();
            // Connect is only attempted when the service is not already connected.
            if (_cloudService.Status == ConnectionStatus.Connected || await _cloudService.Connect())
            {
                var dbs = await _cloudService.GetFiles(Subtype.QvClouddb);
                foreach (var d in dbs)
                {
                    lst.Add(new FileItem(d, _cloudService) { Source = Mark.Name });
                }
            }
            else
            {
                // When the service was not connected and Connect fails, the service's status text
                // is shown and an empty list is returned.
                Helper.ShowFailedNotice(_cloudService.StatusText);
            }
            // This check follows both branches, so a failed connect or a dropped connection marks
            // the node disconnected, and later GetCursor calls return an empty list until
            // Connected is set again.
            if (_cloudService.Status != ConnectionStatus.Connected)
                Connected = false;
            return lst;
        }

        public override List<GridColumn> GetColumns()
        {
            _columns = new List<GridColumn>();
            _columns.Add(PresenterExtensions.ImageTextIconNameColumn);
            _columns.Add(PresenterExtensions.FilePropertiesSizeBytesColumn);
            _columns.Add(PresenterExtensions.ModifiedColumn);
            return _columns;
        }
    }
}
