/*
 * Shows the signed-in account's modules in a sortable, color-coded grid, with a reload button, a
 * caller-supplied activation button and a context menu that passes activate or deactivate requests
 * to the caller's callback. Each Refresh reads the module list from the account manager, sorts it
 * by the remembered column and rebuilds the grid items, which hold display snapshots of each
 * module. Refresh runs when the account manager raises its module list change event and when the
 * sort column changes. The subscription made in the constructor is removed on unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using LanraVia.DragDrop;
using LanraVia.Db;
using LanraVia.Localization;
using BelviVo.UI.Xplorer;
using static BelviVo.UI.Xplorer.PresenterExtensions;
using BelviVo.UI;
using BelviVo;
using QvxUserShared.User;
using kG;


namespace QvEx
{
    /// <summary>
    /// Lists the user's modules with their activation state
    /// </summary>
    public class ModulesPresenter : TableLayout, IPresenterExtra
    {
        private ListPresenter m_list;
        /// <summary>
        /// Receives the module, plus true for activate or false for deactivate, from the context
        /// menu.
        /// </summary>
        private Action<W7r, bool> m_actionButtonClicked;
        /// <summary>
        /// Sort column kept across refreshes, so event-driven reloads keep the user's last sort.
        /// </summary>
        private GridColumn m_sortColumn;

        [Serializable]
        internal class ModulesTreeGridItem : ListPresenterItem
        {
            /// <summary>
            /// Display copy of the module's values, read by cell formatting; Module keeps the
            /// source object for the menu actions.
            /// </summary>
            public Module1 Module1 { get; private set; }
            public W7r Module { get; private set; }

            public ModulesTreeGridItem(W7r module)
                : base(null)
            {
                Module1 = new Module1(module);
                Module = module;
            }
        }

        [Serializable]
        internal class Module1
        {
            public string Name { get; set; }
            public string QvArticleNo { get; set; }
            public string OrderStatus { get; set; }
            public DateTime Created { get; set; }
            public ModuleActivationStatus Ast { get; set; }
            public string MaxUsage { get; set; }
            public string ActUsage { get; set; }
            public string ExpireInfo { get; set; }
            public string Serial { get; set; }            
            public string DownloadLink { get; set; }
            public bool Isoo { get; set; }
            public bool Iex { get; set; }
            public bool osb { get; set; }
            public bool mna { get; set; }
            public bool rtu { get; set; }

            public string AstToString { get; set; }
            public string OstToString { get; set; }

            /// <summary>
            /// Values and status flags are captured once here, so a changed module only shows up
            /// after Refresh builds new items.
            /// </summary>
            public Module1(W7r m)
            {
                Name = m.Name;
                QvArticleNo = m.QvArticleNo;
                OrderStatus = m.OrderStatus;
                Created = m.Created;
                Ast = m.ActivationStatus;
                MaxUsage = m.MaxUsage.ToString();
                ActUsage = m.ActUsage.ToString();
                ExpireInfo = m.DaysLeftString;                
                Serial = m.Serial;
                DownloadLink = m.DownloadLink;
                Isoo = m.IsSignedOff();
                Iex = m.IsExpired();
                osb = m.IsOfflineSignOffAvailable();
                mna = m.CanOrderActivated();
                rtu = m.IsMayActivateNotExpired();
                
#pragma warning disable CS0618
                // Localized texts for the activation status and for the order status string after
                // conversion through uAF.PVG.
                AstToString = LocalizedStrings.LocalizeEnum(Ast);
                OstToString = LocalizedStrings.LocalizeEnum(uAF.PVG(OrderStatus));
#pragma warning restore CS0618
            }
        }

        public ModulesPresenter(BelviVo.UI.Controls.ButtonWithProgress activationButton, Action<W7r, bool> actionButtonClicked)
        {
            m_actionButtonClicked = actionButtonClicked;

            // Sorting and cell coloring are routed through OnSortingChanged and
            // Helper_GridCellFormatting.
            m_list = new ListPresenter(default(SelectionCreator), this, null, false, false, false, OnSortingChanged, Helper_GridCellFormatting);

            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("Name", "Name", "Name"));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("QvArticleNo", AppResources.ArticleNo, "QvArticleNo"));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("OrderStatus", "OrderStatus", "OrderStatus", TextAlignment.Center));
            m_list.Columns.Add(PresenterExtensions.CreateDateTimeColumn("Created", AppResources.ParameterDate, "Created"));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("Ast", "Ast", "Ast", TextAlignment.Center));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("Usage", AppResources.Usage, "MaxUsage", TextAlignment.Center));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("ActUsage", AppResources.Tried, "ActUsage", TextAlignment.Center));
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("ExpireInfo", AppResources.ExpireDate, "ExpireInfo"));          
            m_list.Columns.Add(PresenterExtensions.CreateTextColumn("Serial", "Serial", "Serial"));

            var buttonReload = new Button { Text = AppResources.Refresh };
            // The button only calls the server package update; the grid itself is rebuilt solely
            // through Refresh.
            buttonReload.Click += async delegate
            {
                await BelviVo.Packages.DownloadControl.UpdatePackagesOnServer();
            };

            Rows.Add(new TableRow(m_list) { ScaleHeight = true });
            Rows.Add(new TableRow(StandardLayouts.StdLayoutV(buttonReload, null, activationButton)) { ScaleHeight = false });

            // Must be undone in OnUnLoad, otherwise the account manager's event would keep a
            // reference to this control and keep calling Refresh on it.
            QvxApp.AccountManager.OnModuleListChanged += HandleModuleListChange;
            Spacing = new Size(6, 6);
        }

        private void HandleModuleListChange()
        {
            Refresh();
        }

        protected override void OnUnLoad(EventArgs e)
        {
            QvxApp.AccountManager.OnModuleListChanged -= HandleModuleListChange;
            base.OnUnLoad(e);
        }       

        private void Helper_GridCellFormatting(object sender, GridCellFormatEventArgs e)
        {
            var item = e.Item as ModulesTreeGridItem;
            // Rows of any other item type keep their default color.
            if (item == null) return;

#pragma warning disable CS0618
            // The first matching rule wins, so order matters: a module that is signed off and
            // expired is magenta even if its status is Useless, and a module matching none of the
            // rules is red.
            var color =
                item.Module1.Isoo && item.Module1.Iex ? Colors.Magenta :
                item.Module1.Ast == ModuleActivationStatus.Useless ? Colors.Gray :
                item.Module1.osb ? Colors.LightBlue :
                item.Module1.mna ? Colors.Blue :
                item.Module1.Ast == ModuleActivationStatus.Available ? Colors.DarkCyan :
                item.Module1.rtu ? Colors.Green :
                Colors.Red;
#pragma warning restore CS0618

            e.ForegroundColor = color;
        }

        /// <summary>
        /// Fill the grid with the user's modules
        /// </summary>
        public void Refresh(GridColumn sortAfter = null)
        {
            var modulesFull = QvxApp.AccountManager.GetUserInformations().Modules;
            // With no module list the grid keeps its current contents.
            if (modulesFull == null) { return; }

            if (sortAfter != null) m_sortColumn = sortAfter;
            // With no column chosen yet, the list's column 4 becomes the default sort and is
            // remembered.
            if (m_sortColumn == null) m_sortColumn = m_list.GetColumn(4);

            IEnumerable<W7r> modules = m_sortColumn == null
                                         ? modulesFull
                                         : (m_sortColumn as PresenterGridColumn).Sort(modulesFull);

            if (modules != null)
            {
                IEnumerable<ModulesTreeGridItem> tgic = modules.Select(m => new ModulesTreeGridItem(m));
                // Replacing the DataStore rebuilds all rows from fresh ModulesTreeGridItem
                // snapshots.
                this.m_list.DataStore = new TreeGridItemCollection(tgic);
            }
        }

        Task<bool> IPresenterExtra.ProcessSelectionChanged(Selection selection)
        {
            // Selection changes trigger nothing here.
            return Task.FromResult(false);
        }

        void IPresenterExtra.ContextmenuOpening(MenuItemCollection menu, ListPresenterItem item)
        {
            // Default entries are dropped so only the two module actions appear.
            menu.Clear();

            var module = (item as ModulesTreeGridItem).Module;

            // Activation is offered only for NotActivated modules, and deactivation only for
            // Activated modules for which uV5 returns false. Both items are always added and are
            // disabled when their rule fails.
            var activateMenuItem = new ButtonMenuItem
            {
                Text = AppResources.ActivateAppTitle + " " + module.Name,
                Enabled = module.ActivationStatus == ModuleActivationStatus.NotActivated
            };

            activateMenuItem.Click += delegate
                {
                    m_actionButtonClicked.Invoke(module, true);
                };

            var deactivateMenuItem = new ButtonMenuItem
            {
                Text = AppResources.DeactivateApp + " " + module.Name,
                Enabled = module.ActivationStatus == ModuleActivationStatus.Activated && !module.uV5()
            };

            deactivateMenuItem.Click += delegate
                {
                    m_actionButtonClicked.Invoke(module, false);
                };

            menu.Add(activateMenuItem);
            menu.Add(deactivateMenuItem);
        }

        private void OnSortingChanged(GridColumn column)
        {
            // Stores the clicked column as the new sort column through Refresh and reloads the
            // grid.
            Refresh(column);
        }

        /// <summary>
        /// Focus changes need no action.
        /// </summary>
        void IPresenterExtra.GotFocus()
        {
        }

        bool IPresenterExtra.ProcessDoubleClick()
        {
            // Double clicks are not handled and return false.
            return false;
        }
    } // end class ModulesPresenter
} // end namespace QvEx
