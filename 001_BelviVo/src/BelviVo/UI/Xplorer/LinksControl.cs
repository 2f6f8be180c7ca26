/*
 * Shows and edits the links attached to the first marked item of the details selection, in a tab
 * whose content is built only on first use. CreateContent builds a list with an image column and
 * two text columns, and hands it LoadLinks as a callback. LazyLoad and Refresh fill that list from
 * the mark's Links. Adding, deleting, clearing and dropping files change only the list's item
 * collection and call afterChange. SaveChanges later turns the collection back into a Links object
 * and writes it to the mark only when it differs.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using LanraVia.DragDrop;
using LanraVia.Localization;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer.Dialogs;
using Permissions = kG.Feature;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace BelviVo.UI.Xplorer
{
    /// <summary>
    /// Acts as the list's extra-behaviour and drag-drop handler as well as a tab page, so the list
    /// calls back here for double clicks, context menus and drops.
    /// </summary>
    public class LinksControl : LazyTabPage, IDetails, IPresenterExtra, IDragDrop
    {
        private ListPresenter _list;
        private DetailsControl _details;

        /// <summary>
        /// Null when the selection is empty or the first mark has no Links.
        /// </summary>
        private LanraVia.Db.Links _links;
        public LinksControl(DetailsControl a)
        {
            _details = a;
            _isScrollable = false;
            // Content is built only when CreateContentFunc runs, so _list stays null until then,
            // which is why SaveChanges checks it.
            CreateContentFunc = CreateContent;
            Text = AppResources.Links;
        }

        void OnListKeyDown(object a, KeyEventArgs b)
        {
            // Marking the key handled keeps Delete from being processed again after the item is
            // removed.
            if (b.Key == Keys.Delete) { DeleteItem(_list.SelectedItem as ListPresenterItem); b.Handled = true; }
        }

        /// <summary>
        /// A new empty list is returned on each read, so this tab adds no toolbar commands.
        /// </summary>
        System.Collections.Generic.List<Command> IDetails.ToolbarCommands => new List<Command>();


        void OnTextChanged(TextControl a) => _details.afterChange(true);

             
        internal override void LazyLoad()
        {
            base.LazyLoad();
            // Refresh returns at once while NeedLazyLoad is set, so it is called only after the
            // base load.
            Refresh();
        }

        public void Refresh()
        {
            if (NeedLazyLoad) return;
            // Index 0 is the image column, so column 1 is the Name column; when it is not a
            // PresenterGridColumn the cast gives null and LoadLinks keeps the stored order.
            LoadLinks(_list.Columns[1] as PresenterExtensions.PresenterGridColumn);
        }

        void LoadLinks(PresenterExtensions.PresenterGridColumn inner = null)
        {
            _links = _details._selection.FirstOrDefault()?.Mark.Links;
            if (_links != null)
            {
                var gridItems = (inner != null ? inner.Sort<LanraVia.Db.Link>(_links) : _links)

                    .Select(m => new LinkTreeGridItem(m));
                _list.DataStore = new TreeGridItemCollection(gridItems);
            }
            else
                _list.Clear();
        }

        public void SaveChanges(ref WhatsChanging whatsAlreadyChanging)
        {
            if (_list == null) return;
            Links links = null;
            
            // An empty or missing collection leaves links null, so the mark gets no Links object
            // rather than an empty one.
            if(_list.DataStore is TreeGridItemCollection coll && coll.Count > 0)
            {
                links = Links.Create(coll.Select(l => (l as LinkTreeGridItem).Link));
            }

            // Writes back only on a real difference, then flags the InfoControl tab, which also
            // shows this data, for reloading.
            if (!Links.IsSame(links, _details._selection.MarkExFirstItem.Mark.Links))
            {
                _details._selection.MarkExFirstItem.Mark.Links = links;
                _details._lazyTabControl.SetNeedRefresh(typeof(InfoControl));
            }
        }

        /// <summary>
        /// Always reports the selection change as not handled.
        /// </summary>
        async Task<bool> IPresenterExtra.ProcessSelectionChanged(LanraVia.Db.Selection sel)
        {
            return false;
        }

        void IPresenterExtra.GotFocus()
        {

        }
        bool IPresenterExtra.ProcessDoubleClick()
        {
            // Returns false when nothing is selected, so the double click is treated as unhandled.
            if (_list.SelectedItem is LinkTreeGridItem gi)
            {
                Helper.OpenApp(gi.Link.Address);
                return true;
            }

            return false;
        }

        void DeleteItem(ListPresenterItem a)
        {
            if (a == null) return;
            // Undo history is recorded before the removal so the previous links can be restored.
            QvxApp.UndoManager.AddHistory(_details._selection, WhatsChanging.Links, null);
            (_list.DataStore as TreeGridItemCollection).Remove(a);
            _list.ReloadData();
            _details.afterChange(true);
        }


        async void AddLink(object s, EventArgs e)
        {
           var str = await Ask.AskName(AppResources.LinkEnterAsk, "");
           // A null or empty answer adds nothing.
           if (!string.IsNullOrEmpty(str))
           {
                // The typed text goes in as the second argument with an empty first one, the same
                // order used for a plain dropped file.
                var link = Link.Create("", str);
                (_list.DataStore as TreeGridItemCollection).Add(new LinkTreeGridItem(link));
                _list.ReloadData();
                _details.afterChange(true);
            }
        }

        void OpenLink(ListPresenterItem a)
        {
            if (a is LinkTreeGridItem gi) Helper.OpenApp(gi.Link.Address);
        }
        
        void ShowInFolder(ListPresenterItem a)
        {
            // Only items holding a Link are passed on to ShowOnDisk.
            if (a is LinkTreeGridItem gi && gi.Link != null) QvxApp.CommandManager.ShowOnDisk(gi.Link.Address);
        }

        void DeleteAll(object s, EventArgs e)
        {
            (_list.DataStore as TreeGridItemCollection).Clear();
            _list.ReloadData();
            _details.afterChange(true);
        }

        void IPresenterExtra.ContextmenuOpening(MenuItemCollection a, ListPresenterItem b)
        {
            var addCommand = new PopupMenuCommandEx(new EventHandler<EventArgs>(AddLink)) { MenuText = AppResources.LinkEnter };
            var openCommand = new PopupMenuCommandEx(new EventHandler<EventArgs>((s, e) => OpenLink(b))) { MenuText = AppResources.TextOpen, Enabled = b != null };
            // Open and delete need an item under the cursor, and show-on-disk also needs that
            // item's link to be local.
            var showCommand = new PopupMenuCommandEx(new EventHandler<EventArgs>((s, e) => ShowInFolder(b))) { MenuText = AppResources.TextShowOnDisc, Enabled = b is LinkTreeGridItem linkItem && linkItem.Link.IsLocal };
            var deleteCommand = new PopupMenuCommandEx(new EventHandler<EventArgs>((s, e) => DeleteItem(b))) { MenuText = AppResources.TextDelete, Shortcut = Keys.Delete, Image = IconFactory.GetToolbarIcon(QvxResources.file, 0, 2), Enabled = b != null, AllowedInitially = Permissions.WriteableDbs };

            // Delete-all is enabled only while the list has items.
            var deleteAllCommand = new PopupMenuCommandEx(new EventHandler<EventArgs>(DeleteAll)) { MenuText = AppResources.TextDeleteAll, Image = IconFactory.GetToolbarIcon(QvxResources.file, 0, 2), Enabled = (_list.DataStore as TreeGridItemCollection).Count > 0, AllowedInitially = Permissions.WriteableDbs };


            // The menu is cleared and rebuilt on every opening, so it always reflects the current
            // item.
            a.Clear();
            a.Add(addCommand.CreateMenuItem());
            a.Add(new SeparatorMenuItem());
            a.Add(openCommand.CreateMenuItem());
            a.Add(showCommand.CreateMenuItem());
            a.Add(new SeparatorMenuItem());
            a.Add(deleteCommand.CreateMenuItem());
            a.Add(deleteAllCommand.CreateMenuItem());
        }

        bool IDragDrop.AllowInsert => false;

        /// <summary>
        /// Dropped selections are always refused, and only files are accepted.
        /// </summary>
        DropAction IDragDrop.DropAllowSelection(LanraVia.Db.Selection a, LanraVia.Db.IMarkEx b, DropAction c) => DropAction.None;

        DropAction IDragDrop.DropAllowFiles(string[] files, LanraVia.Db.IMarkEx dropmark)
        {
            // Any non-empty file array is accepted with copy, move or auto.
            if(files != null &&  files.Length != 0)
                return DropAction.Copy | DropAction.Move | DropAction.Auto;
            else
                return DropAction.None;
        }

      
        async Task IDragDrop.DropSelection(LanraVia.Db.Selection selection, LanraVia.Db.IMarkEx dropmark, DropAction action, int newsheetindex)
        {
            Helper.Todo();
        }

        async Task IDragDrop.DropFiles(string[] files, LanraVia.Db.IMarkEx dropmark)
        {
            foreach(var file in files)
            {
                Link link = null;
                // For an entry with a newline, the part after the first newline becomes the first
                // argument and the part before it the second, so "x\ny" gives Link.Create("y",
                // "x"). Text after a second newline is dropped.
                if(file.Contains('\n'))
                {
                    var dd = file.Split('\n', System.StringSplitOptions.None);
                    link = Link.Create(dd[1], dd[0]);
                }
                else
                    link = Link.Create("", file);

                (_list.DataStore as TreeGridItemCollection).Add(new LinkTreeGridItem(link));
            }

            _list.ReloadData();
            _details.afterChange(true);
        }

        private Control CreateContent()
        {
            // LoadLinks is given to the list as its column callback; it is the same method Refresh
            // calls with column 1.
            _list = new ListPresenter(LanraVia.Db.SelectionCreator.NoneOrCurrent, this, this, false, false, true, new Action<PresenterExtensions.PresenterGridColumn>(LoadLinks));
            _list.Columns.Add(PresenterExtensions.ImageColumn);
            // nameof yields the strings "Text" and "Address", which name the columns.
            _list.Columns.Add(PresenterExtensions.rso(nameof(WhatsChanging.Text), AppResources.Name, "kisseldy", TextAlignment.Left));
            _list.Columns.Add(PresenterExtensions.rso(nameof(WhatsChanging.Address), AppResources.Address, "htpps://www.samplehomepage.example/", TextAlignment.Left));
            _list.KeyDown += OnListKeyDown;

            var layout = new TableLayout() { Padding = 6, Spacing = new Size(3, 3) };
            layout.Rows.Add(_list);
            return layout;

        }



    }

    /// <summary>
    /// A list item wrapping a Link with no mark (the base gets null) and no icon.
    /// </summary>
    public class LinkTreeGridItem : ListPresenterItem
    {
        public LinkTreeGridItem(Link a) : base((LanraVia.Db.IMarkEx)null)
        {
            Link = a;
        }

        public Link Link { get; private set; }


        protected override Image Icon => null;


    }
}
