/*
 * Provides a tab control whose pages build their content only when shown and can be hidden and
 * later restored near their former position. Selecting a page, by the user or through
 * SelectTabIndex or SelectTab, calls LazyLoad on a LazyTabPage whose content is missing or a
 * Spinner. LazyLoad runs the page's content factory, wraps the result in a Scrollable when asked,
 * then applies the feature check of QvxApp.ActualVersion. Pages are found by exact runtime type,
 * so only the first page of a type is reached. Hidden pages sit in a private list with the index
 * they had.
 */
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelviVo.UI
{
    public class LazyTabControl : TabControl
    {
        private List<LazyTabPage> _hiddenPages;

        public LazyTabControl()
        {
            _hiddenPages = new List<LazyTabPage>();

            // Every selection change, including those made in code, loads the newly selected page
            // if it still needs it.
            this.SelectedIndexChanged += async (a, b) =>
            {
                await RefreshTab();
            };
        }

        public void SelectTabIndex(int nr)
        {
            // An index out of range or on a hidden page leaves the selection as it is, but the
            // current page is still refreshed.
            if (nr < this.Pages.Count && nr >= 0 && this.Pages[nr].Visible == true)
                this.SelectedIndex = nr;
            _ = RefreshTab();
        }

        /// <summary>
        /// Unlike RefreshTab, this calls LazyLoad without checking NeedLazyLoad, so an already
        /// built page gets fresh content from its factory; an unknown type assigns null to
        /// SelectedPage.
        /// </summary>
        public void SelectTab(Type t)
        {
            LazyTabPage page1 = GetTabPage(t);
            if (page1 != null)
                page1.LazyLoad();

            this.SelectedPage = page1;
        }

        public LazyTabPage GetTabPage(Type t)
        {
            // Matches the exact runtime type, not subclasses; a matching page that is not a
            // LazyTabPage gives null.
            for (int i = 0; i < Pages.Count; i++)
            {
                if (Pages[i].GetType() == t)
                    return (Pages[i] as LazyTabPage);
            }
            return null;
        }

        public void SetNeedRefresh(Type t)
        {
            LazyTabPage page1 = GetTabPage(t);
            if (page1 != null)
                page1.NeedRefresh = true;
        }

        public async Task RefreshTab()
        {
            var page = SelectedPage as LazyTabPage;
            if (page != null && page.NeedLazyLoad)
                page.LazyLoad();
        }

        /// <summary>
        /// Showing puts the page back at its stored index while the page count still reaches past
        /// it, else at the end. For example, a page hidden at index 3 of 5 returns at the end once
        /// only two pages remain. If a page of that type is already visible, the stored one is only
        /// dropped from the hidden list.
        /// </summary>
        public void SetTabpageVisibility(Type type, bool vis)
        {
            var page1 = this.Pages.FirstOrDefault(p => p.GetType() == type) as LazyTabPage;

            var hidpage = _hiddenPages.FirstOrDefault(p => p.GetType() == type);
            if (vis)
            {
                if (hidpage != null)
                {
                    _hiddenPages.Remove(hidpage);
                    if (page1 == null)
                    {
                        if (hidpage._index < Pages.Count)
                            Pages.Insert(hidpage._index, hidpage);
                        else
                            Pages.Add(hidpage);
                    }
                }
            }
            else
            {
                if (page1 != null)
                {
                    page1._index = Pages.IndexOf(page1);
                    Pages.Remove(page1);
                    if (SelectedPage == page1)
                        SelectTabIndex(0);
                    _hiddenPages.Add(page1);
                }
            }
        }
    }


    public class LazyTabPage : TabPage, kG.IFeatureFlags, kG.kJm
    {
        internal int _index { get; set; }
        bool _ok;
        protected bool _isScrollable { get; set; }

        public LazyTabPage()
        {
            _ok = true;
        }

        public static LazyTabPage LazyCreate(Func<Control> createf, string titel, bool isScrollable = true)
        {
            return new LazyTabPage() { Text = titel, CreateContentFunc = createf, _isScrollable = isScrollable };
        }

        internal Func<Control> CreateContentFunc { get; set; }

        internal bool NeedRefresh { get; set; }

        internal bool NeedLazyLoad
        {
            get
            {
                return CreateContentFunc != null && (Content == null || Content is Spinner);
            }
        }

        void CreateScrollableContent()
        {
            var scrlayout = new Scrollable() { ExpandContentWidth = true, Border = BorderType.None };
            Padding = 6;
            Content = scrlayout;
            BackgroundColor = SystemColors.Control;
        }

        internal virtual void LazyUnLoad()
        {
        }

        internal virtual void TabSelected()
        {
        }

        internal virtual bool CheckSelectionAfterMouseDown()
        {
            return false;
        }

        internal virtual void LazyLoad()
        {
            if (_isScrollable)
            {
                CreateScrollableContent();
                (Content as Scrollable).Content = CreateContentFunc();
            }
            else
                Content = CreateContentFunc();
            // Reapplied once the content is replaced so that the new content takes the Enabled
            // state for the current version; an earlier SetAllowed while Content was null could
            // only mark the title.
            SetAllowed(QvxApp.ActualVersion);
        }

        public kG.Feature Allowed { get; set; }

        public kG.Feature AllowedInitially
        {
            set
            {
                Allowed = value;
                SetAllowed(QvxApp.ActualVersion);
                kG.qJp.nEs(this);
            }
        }

        public void SetAllowed(kG.gJ0 ver)
        {
            // Feature.None means no check at all, leaving the content and title untouched;
            // otherwise the result of ver.tBxI(Allowed) sets Enabled and, negated, tells
            // TogglePrefix whether Helper._NoEntrySign goes on the title.
            if (Allowed == kG.Feature.None) return;
                _ok = ver.tBxI(Allowed);

            if (Content != null)
                Content.Enabled = _ok;
            Text = Text?.TogglePrefix(Helper._NoEntrySign, !_ok);
        }
    }


}
