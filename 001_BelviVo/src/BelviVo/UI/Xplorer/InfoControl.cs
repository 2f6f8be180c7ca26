/*
 * Builds an info tab for a details view. The tab shows the comment (Info) of the current selection
 * in an editable text box. When the comment is HTML and the HTML box is checked, it shows it
 * instead in a web view that is created on first use. A selection-specific extra panel is picked
 * in the constructor, and Refresh and SaveChanges call it before reading or writing the Info of
 * each selected mark. Alongside sit a grid item wrapping a mark, a tree item with lazy children, a
 * cursor, sorting and a filter, and a word-wrapping label cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using System.IO;
using LanraVia.Db;
using System.Threading.Tasks;
using static LanraVia.HelperX;
using static LanraVia.Extensions;
using LanraVia;
using LanraVia.Diagnose;
using System.Threading;

#pragma warning disable CS1591

namespace BelviVo.UI.Xplorer
{
    public class InfoControl : LazyTabPage, IDetails
    {
        LabelTextbox _txtInfo;
        Label lblComment;
        bool _isHtml;
        CheckBox _htmlCommand;
        Panel _info;
        IDetails _moreInfo;
        DetailsControl _details;

        public InfoControl(DetailsControl det)
        {
            _details = det;

            // Comment
            var selection = _details._selection;
            // Editing is allowed only when the selection is writable or a new basic database mark,
            // and it is not databases, a connection, folders or a cloud, FTP or file item.
            var editable = selection.IsWritable || selection.IsBasicDatabaseMarkNew;
            var editableOnly = !selection.IsDbs && !selection.IsConnection && !selection.IsFolders && !selection.IsCloudOrFtpOrFile;
            var canEdit = editableOnly && editable;

            _txtInfo = new LabelTextbox("", "", 0, 0, true, canEdit, "");
            _txtInfo.OnNewValue += _txtInfo_OnNewValue;

            lblComment = new Label { Text = LanraVia.Localization.AppResources.Comment };
            // The Tag acts as a one-shot flag. While it is non-null, CheckedChanged returns at
            // once. The first Refresh sets Checked from the content and then clears Tag, so that
            // initial assignment never triggers a save.
            _htmlCommand = new CheckBox { Text = "HTML", ToolTip = "HTML", Tag = "hktl_comment" };
            _htmlCommand.CheckedChanged += _htmlCommand_CheckedChanged;
            _info = new Panel();

            // The first matching case wins: a mark-with-points that supplies its own factory, then
            // drawing entities, markpoints, databases that are not cloud, FTP or file, folders,
            // connection, and finally an empty panel.
            if (selection.MarkExFirstItem is IMarkWithPointsEx x && x.MoreData?.DetailsMoreDataFunc != null)
            {
                _moreInfo = (IDetails)x.MoreData.DetailsMoreDataFunc(det);      // <---  this is used for featurecounts selection, where markex is generic
            }
            else if (selection.IsDrawingEntities)
            {
                _moreInfo = new MoreInfoDrawingEntities(det);
            }
            else if (selection.IsMarkpoints)
            {
                _moreInfo = new MoreInfoPoint(det);
            }
            else if (selection.IsDbs && !selection.IsCloudOrFtpOrFile)
            {
                _moreInfo = new MoreInfoDb(det);
            }
            else if (selection.IsFolders)
            {
                _moreInfo = new MoreInfoFolders(det);
            }
            else if (selection.IsConnection)
            {
                _moreInfo = new MoreInfoConnection(det);
            }
            else
            {
                _moreInfo = new MoreInfoNone();
            }

            var layout = StandardLayouts.StdLayoutVLRStd(_moreInfo, lblComment, new StackLayoutItem(_info, HorizontalAlignment.Stretch, true), _htmlCommand);
            Text = LanraVia.Localization.AppResources.Info;
            Content = layout;
        }

        WebView _webView;
        WebView InfoWebView
        {
            get
            {
                if (_webView == null)
                {
                    _webView = new WebView();
                    // Links asking for a new window are cancelled and their URI is handed to
                    // Helper.OpenApp instead.
                    _webView.OpenNewWindow += (s, e) => { e.Cancel = true; Helper.OpenApp(e.Uri.AbsoluteUri); };
                }

                return _webView;
            }
        }

        /// <summary>
        /// A new list is built on each call, filled only with the extra panel's commands.
        /// </summary>
        List<Command> IDetails.ToolbarCommands
        {
            get
            {
                var cmds = new List<Command>();
                cmds.AddRange(_moreInfo.ToolbarCommands);
                return cmds;
            }
        }

        /// <summary>
        /// If the selected text is a web URL, it is replaced by an HTML link. A plain-text comment
        /// is then converted with ToHtml(false) and marked as HTML before the details view is told
        /// of the change.
        /// </summary>
        void _txtInfo_OnNewValue(TextControl tb)
        {
            var s = _txtInfo.SelectedText;
            if (s.IsWebUrl())
            {
                var link = s.HtmlLink();
                _txtInfo.SelectedText = link;
                if (!_txtInfo.Text.IsHtml())
                {
                    _txtInfo.Text = _txtInfo.Text.ToHtml(false);
                    _isHtml = true;
                }
            }

            _details.afterChange(true, false);       // because info tab needs to be refreshed
        }

        /// <summary>
        /// Reloading waits until the tab is actually shown and flagged as stale.
        /// </summary>
        internal override void TabSelected()
        {
            base.TabSelected();
            if (NeedRefresh)
                Refresh();
        }

        public void Refresh()
        {
            NeedRefresh = false;
            _moreInfo.Refresh();

            // Distinct comments are collected. For example, three marks with "a", "a", "b" give
            // ["a", "b"]: that is not HTML mode, and the text box receives both values. A single
            // distinct HTML value turns HTML mode on.
            var infos = _details._selection.Select(s => s.Mark.Info).Distinct().ToList();

            _isHtml = infos.Count == 1 && infos[0].IsHtml();
            if (_htmlCommand.Tag != null)
            {
                _htmlCommand.Checked = _isHtml;
                _htmlCommand.Tag = null;
            }

            if (_isHtml)
            {
                // HTML content with the box unchecked falls through to the text box, which then
                // shows the raw markup.
                if (_htmlCommand.Checked.Value)
                {
                    _info.Content = InfoWebView;
                    InfoWebView.LoadHtml(infos[0]);
                    return;
                }
            }

            _info.Content = _txtInfo;
            _txtInfo.SetListValues(infos);
        }

        /// <summary>
        /// The extra panel saves first. Marks are then skipped while HTML is shown in the web view,
        /// since nothing there is written back. Otherwise the text box value, if it has one, is
        /// written to every selected mark.
        /// </summary>
        public void SaveChanges(ref WhatsChanging whatIsChanging)
        {
            _moreInfo.SaveChanges(ref whatIsChanging);

            for (int i = 0; i < _details._selection.Count; i++)
            {
                if (_isHtml)
                {
                    if (_info.Content == _webView)
                        continue;
                }

                if (_txtInfo.HasValue)
                    _details._selection[i].Mark.Info = _txtInfo.Text;       // overwrites all selected
            }
        }

        /// <summary>
        /// Checking the box saves pending text box edits before Refresh swaps in the web view, so
        /// they are not lost. Unchecking only refreshes.
        /// </summary>
        private void _htmlCommand_CheckedChanged(object sender, EventArgs e)
        {
            if (_htmlCommand.Tag != null)
                return;

            // saves
            if (_htmlCommand.Checked.Value)
            {
                var wdst = WhatsChanging.TabData;
                SaveChanges(ref wdst);      // we don't repaint yet
            }

            Refresh();
        }
    }

    public class ListPresenterGridItem : GridItem, IGridItemMark
    {
        public IMarkEx Original;
        public IMark Mark { get; private set; }

        public ListPresenterGridItem(IMark mark)
        {
            Mark = mark;
            // A project item is resolved through its relative UID to the database it refers to.
            // The name comes from that database, or becomes null if it could not be created. Info
            // gets the database name and Summary is copied from Source.
            if (mark is ProjectItem pi)
            {
                var uid = UID.Create(pi.RelativeUid, QvxApp.DatabaseFactory);
                Original = QvxApp.DatabaseFactory.CreateFromUid(uid, out _);
                Mark.Name = Original?.Mark.Name;
                mark.Info = DbHelper.GetDatabaseName(Original, true);
                mark.Summary = mark.Source;
            }
        }

        public string NameTest => Mark.Name;
        internal int IndexOf { get; set; }

        /// <summary>
        /// Icon priority: the resolved database's state icon, then the standard new-database icon,
        /// then a default based on the mark.
        /// </summary>
        protected virtual Image Icon
        {
            get
            {
                if (Original != null)
                {
                    return GridImages.GetImageFromState(Original.Mark, "icon");
                }

                if (Mark.IsStandardDb())
                {
                    return GridImages.GetImageForFileItem(DbItemState.Closed, Mark, "standarddbnew");
                }

                return GridImages.GetDefaultImageIfNoIconOrExt(Mark);
            }
        }

        protected virtual Image StyleIcon
        {
            get
            {
                // A 16-pixel style bitmap is produced only for these five mark types; every other
                // mark gets no style icon.
                if (Mark is Waypoint || Mark is RouteWaypoint || Mark is Route || Mark is Track || Mark is DrawingEntity)
                    return QvxApp.StyleFactory.GetBitmap(Mark as IMarkStyle, 16);

                return null;
            }
        }
    }

    public class ListPresenterTreeItem : ListPresenterItem
    {
        protected IEnumerable<object> _cursor;
        protected List<GridColumn> _columns;
        protected PresenterExtensions.PresenterGridColumn _sortColumn;

        public ListPresenterTreeItem(IMarkEx markEx) : base(markEx)
        {
        }

        public bool ContentUnknown { get; private set; }
        public virtual bool CanHaveTreeChildren { get; set; }

        /// <summary>
        /// Expanding discards the current children. A node that can have children gets a single
        /// placeholder and is flagged unknown, so LoadUnknownContent fetches the real children
        /// later. Other nodes are left with no children.
        /// </summary>
        public void Expand()
        {
            // refresh
            ContentUnknown = CanHaveTreeChildren;

            // CHILDREN
            Children.Clear();

            if (ContentUnknown)
            {
                Children.Add(PresenterExtensions.Unkown);
                return;
            }
        }

        /// <summary>
        /// The flag is cleared before awaiting, so a repeated call during loading does nothing.
        /// Errors are logged rather than thrown, and the flag stays cleared afterwards.
        /// </summary>
        public async Task LoadUnknownContent()
        {
            try
            {
                if (ContentUnknown)
                {
                    ContentUnknown = false;
                    await AddChildren();
                }
            }
            catch (Exception ex)
            {
                QvxApp.Diagnose.AddEvent("Expanding error", EventType.Error, ex.Message, false);
            }
        }

        /// <summary>
        /// Busy covers the whole refresh and is reset in finally, even on error. Children are
        /// rebuilt and the node reloaded only when it is already expanded (content known).
        /// </summary>
        public async Task Refresh(ListPresenter tree)
        {
            try
            {
                Busy = true;

                CloseCursor();
                await RefreshThis();
                if (CanHaveTreeChildren && !ContentUnknown)         // maybe it's not tree at all, but locations, placemarks etc
                {
                    await AddChildren();
                    tree.ReloadItem(this, true);
                }
            }
            catch(Exception ex)
            {
                QvxApp.Diagnose.AddEvent("Refreshing error", EventType.Error, ex.Message, false);
            }
            finally
            {
                Busy = false;
            }
        }
        public EventHandler<GridCellFormatEventArgs> CellFormattingHandler { get; internal set; }

        /// <summary>
        /// The base versions of RefreshThis and AddChildren do nothing; derived items override them
        /// to reload the node and its children.
        /// </summary>
        protected virtual async Task RefreshThis()
        {
        }
        protected virtual async Task AddChildren()
        {
        }

        /// <summary>
        /// Dropping the cursor forces the next consumer to rebuild it, which is how sorting and
        /// filtering take effect.
        /// </summary>
        public virtual void CloseCursor()
        {
            _cursor = null;
        }

        public virtual bool CursorJobsBusy => false;

        public virtual void RequestSortingFiltering()
        {
            CloseCursor();
        }

        public virtual IMarkEx GetSelectedAsMarkex(IMark mark)
        {
            return DbHelper.NewMarkEx(mark, Viewmodel, QvxApp.DatabaseFactory, MarkEx);
        }

        /// <summary>
        /// The base returns the cached cursor, which is null after CloseCursor, and ignores the
        /// progress callback and token.
        /// </summary>
        public virtual async Task<IEnumerable<object>> GetCursor(ReportProgressDelegate updateStatus, CancellationToken ct)
        {
            return _cursor;
        }

        public virtual List<GridColumn> GetColumns()
        {
            return _columns;
        }

        /// <summary>
        /// The chosen column is marked active and the others inactive, which hides their sort
        /// arrows. The column is then stored and the cursor invalidated.
        /// </summary>
        public void SortingReset(PresenterExtensions.PresenterGridColumn sortColumn)
        {
            // hide sorting arrow from other columms
            foreach (var col in _columns)
            {
                if (col.Equals(sortColumn))
                    (col as PresenterExtensions.PresenterGridColumn).SortingActive();
                else
                    (col as PresenterExtensions.PresenterGridColumn).SortingNotActive();
            }

            _sortColumn = sortColumn;
            RequestSortingFiltering();
        }

        private string _filter;
        /// <summary>
        /// Setting the filter also invalidates the cursor, so the next cursor request applies it.
        /// </summary>
        public string QueryFilter
        {
            get { return _filter; }
            set { _filter = value; RequestSortingFiltering(); }
        }
    }

    /// <summary>
    /// Each cell is an empty label set to wrap at word boundaries.
    /// </summary>
    class TomWrappingTextCell : CustomCell
    {
        protected override Control OnCreateCell(CellEventArgs args)
        {
            var textBox = new Label { Text = "" };
            textBox.Wrap = WrapMode.Word;
            return textBox;
        }
    }

}
