/*
 * Keeps the list of data connections (folders, cloud and FTP) behind the explorer tree, builds
 * tree items for them, and finds the database files that belong to a folder, a connection or all
 * connections. The constructor creates the toolbar commands and seeds the list with the two
 * internal connections. PopulateTree then turns each connection in the user settings into a tree
 * item through CreateTreeItem, which also registers folder and cloud connections in the list and
 * captures the root folder mark. The add commands save a new connection to the settings and insert
 * it into the active explorer tree, while removal clears it from every explorer tree, the settings
 * and the list. Database searches pick a scope from search flags and fall back to all connections
 * when that scope yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using Imaging;
using LanraVia;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Search;
using BelviVo;
using BelviVo.UI;
using BelviVo.UI.Icons;
using BelviVo.UI.Xplorer;
using BelviVo.UI.Xplorer.Dialogs;
using ZensaLix.Cloud;
using static LanraVia.Db.EnumsConsts;

namespace BelviVo.Database
{
    public class ConnectionManager
    {
        //hidden connections
        public static Connection RootConnection = new Connection { Name = nameof(RootConnection), Source = QvxApp.DbRoot, Connectiontype = ConnectionType.directory, Internal = true };
        /// <summary>
        /// Both hidden connections are marked Internal, so UpdateRemoveButton never offers them for
        /// removal and ExecuteRemoveConnection never drops them from the list.
        /// </summary>
        public static Connection DeviceListConnection = new Connection { Name = nameof(DeviceListConnection), Source = "", Connectiontype = ConnectionType.DeviceManager, Internal = true };

        /// <summary>
        /// Holds the internal connections plus every folder connection (one per Source) and every
        /// cloud or FTP connection passed to CreateTreeItem; database searches and upload-provider
        /// lookup walk it in insertion order.
        /// </summary>
        readonly List<ConnectionEx> _allConnections;
        /// <summary>
        /// Set only when CreateTreeItem meets a directory connection named RootConnection; until
        /// then RootAsSelection and RefreshRootAsync pass a null mark to Selection.
        /// </summary>
        IMarkEx _rootFolder;

        public ConnectionManager()
        {
            SetupCommands();
            var connections = new List<ConnectionEx>();
            // RootConnection is a directory connection with Source QvxApp.DbRoot, so a later
            // folder connection with that same Source gets a tree item but no second list entry.
            connections.Add(new ConnectionEx(RootConnection));
            connections.Add(new ConnectionEx(DeviceListConnection));
            _allConnections = connections;
        }

        public async Task RefreshRootAsync()
        {
            var root = new Selection(_rootFolder);
            await QvxApp.CommandManager.UpdateAfterNew(root, true);
        }

        public Selection RootAsSelection => new Selection(_rootFolder);
        /// <summary>
        /// Built fresh on each read from the database root path, typed as a folder.
        /// </summary>
        public UID RootNodeUid => new UID { Path = QvxApp.DbRoot, Datatype = eDatatypes.Folder,};

        public void PopulateTree(ListPresenter tree, TreeGridItemCollection collection)
        {
            foreach (var connection in QvxApp.SettingsUser.Connections)
            {
                var treeitem = CreateTreeItem(connection);
                collection.Add(treeitem);
            }

            // Sorted once after all items are added, by each item's SortKey with a
            // culture-sensitive string comparison.
            SortTree(collection);
        }


        public ListPresenterTreeItem CreateTreeItem(Connection connection)
        {
            if (connection.Connectiontype == ConnectionType.directory)
            {
                // Matching is by Source only, so two folder connections to the same path share one
                // list entry and their databases are not scanned twice.
                if (_allConnections.FirstOrDefault(c => c.Mark.Source == connection.Source) == null)
                {
                    _allConnections.Add(new ConnectionEx(connection));
                }

                var fi = new FolderItem {Name = connection.Name, Source = connection.Source, Connection = connection};
                var folder = new Folder(fi);
                // The root mark is recognised by connection name, not by Source.
                if (fi.Name == nameof(RootConnection))
                {
                    _rootFolder = folder.MarkEx;
                }
                return folder;
            }

            // A cloud or FTP connection gets a provider built from its cloud provider and source,
            // renamed to the connection name; it is added without a duplicate check, so each call
            // adds another entry.
            if (connection.IsCloudOrFtp)
            {
                var cloudconnection = new ConnectionEx(connection);
                cloudconnection.ExternalDataProvider = CloudTools.CreateCloudServices(connection.Cloudprovider, connection.Source);
                cloudconnection.ExternalDataProvider.Name = connection.Name;

                _allConnections.Add(cloudconnection);
                return new ConnectionTreeitem(cloudconnection);
            }


            // Any other connection type, such as the device manager type of DeviceListConnection,
            // yields null to the caller.
            return null;
        }

        public List<IExternalDataProvider> GetUploadProviders(Selection selection)
        {
            // Keeps the provider of each connection whose CanUpload accepts the selection, in list
            // order.
            return (from c in _allConnections where c.ExternalDataProvider.CanUpload(selection) select c.ExternalDataProvider).ToList();
        }

        public void UpdateRemoveButton(IMarkEx node)
        {
            // Reset first, so the button stays disabled with no parameter unless a removable match
            // is found below.
            RemoveConnectionCommand.Enabled = false;
            RemoveConnectionCommand.CommandParameter = null;
            var connex = node.Connection();
            if (connex != null && !connex.Internal )
            {
                var basicnode = QvxApp.XplorerManager.Active.TreeControl._tree.DataStore as TreeGridItemCollection;
                // Looks only at the top-level items of the active explorer's tree; the item found
                // becomes the parameter that ExecuteRemoveConnection later removes.
                var connetionnode = basicnode.FirstOrDefault(n => (n as ListPresenterTreeItem).MarkEx.Connection() == connex);
                if (connetionnode != null)
                {
                    RemoveConnectionCommand.CommandParameter = connetionnode;
                    RemoveConnectionCommand.Enabled = true;
                }
            }
        }

           
        void SortTree(TreeGridItemCollection data)
        {
            data.Sort((x, y) =>
            {
                Func<Object, String> k = (xy) => (xy as ListPresenterTreeItem).SortKey;
                return String.Compare(k(x), k(y));
            });

        }

        public void RemoveGpsDbsItems()
        {
            var list = QvxApp.XplorerManager.ActiveInstance?.TreeControl._tree;
            if (list != null)
            {
                 var collection = list.DataStore as TreeGridItemCollection;

                //remove old gps
                for (var i = 0; i < collection.Count; i++)
                {
                    // After a removal the index steps back so the item that slid into slot i is
                    // checked too; for [A, G1, G2, B], G1 is removed at i=1, i returns to 1, and
                    // G2, now at 1, is removed.
                    if (collection[i] is GpsDbsGridItem)
                    {
                        collection.Remove(collection[i]);
                        i--;
                    }
                }
            }
        }

        public void AddTreeItem(ListPresenterTreeItem node)
        {
            var treeView = QvxApp.XplorerManager.Active.TreeControl._tree;
            var data = treeView.DataStore as TreeGridItemCollection;

            // The check is on the item itself; sorting and reloading happen only when something
            // was actually added.
            if (!data.Contains(node))
            {
                data.Add(node);
                SortTree(data);
                treeView.ReloadData();
            }
        }

        void AddConnection(Connection connection)
        {
            // The connection is saved to the user settings before its tree item is built and
            // shown.
            QvxApp.SettingsUser.Connections.Add(connection);

            var treeitem = CreateTreeItem(connection);

            AddTreeItem(treeitem);
        }

        public async Task<List<ViewModel>> FindConnectedDatabasesAsync(ViewModel db)
        {
            var alldbs = new List<ViewModel>();

            if (db != null)
            {
                await Task.Run(() =>
                {
                    // Takes the first connection whose Source is contained in the database path,
                    // via ContainsCaseInvariant; RootConnection comes first in the list, so a
                    // database under QvxApp.DbRoot matches it before any user folder.
                    var connex = _allConnections.Find(c => db.Path.ContainsCaseInvariant(c.Mark.Source));
                    if (connex != null)
                    {
                        alldbs.AddRange(GetDatabasesForConnection(connex));
                    }
                });
            }

            return alldbs;
        }

        /// <summary>
        /// There is no await here, so the directory scan runs on the caller's thread before the
        /// returned task completes.
        /// </summary>
        public async Task<List<ViewModel>> GetDirectoryDatabasesAsync(ViewModel db)
        {
            var alldbs = new List<ViewModel>();

            if (db != null)
            {
                // The scope is the folder holding the current database file.
                var path = System.IO.Path.GetDirectoryName(db.Path);

                alldbs.AddRange(GetDatabasesInDirectory(path));
            }

            return alldbs;
        }

        public async Task<List<ViewModel>> GetAllDatabasesAsync()
        {
            var alldbs = new List<ViewModel>();

            await Task.Run(() =>
            {
                // Internal connections are included; non-directory connections add nothing,
                // because GetDatabasesForConnection returns an empty list for them.
                foreach (var connex in _allConnections)
                {
                    alldbs.AddRange(GetDatabasesForConnection(connex));
                }
            });

            return alldbs;
        }

        public async Task<List<ViewModel>> GetDatabasesByWhereAsync(SearchParameter.eWhere where, ViewModel currdb)
        {
            List<ViewModel> dbs = null;
            // With no current database, every connection is searched whatever the flags say.
            if (currdb == null)
            {
                dbs = await QvxApp.ConnectionManager.GetAllDatabasesAsync();
            }
            else
            {
                // Flag order sets priority: DbCurrent or TableCurrent return just the current
                // database, then CurrentFolder, then the current connection, then all connections.
                if (where.HasFlag(SearchParameter.eWhere.DbCurrent))
                    return new List<ViewModel> { currdb };

                if (where.HasFlag(SearchParameter.eWhere.TableCurrent))
                {
                    return new List<ViewModel> { currdb };
                }

                if (where.HasFlag(SearchParameter.eWhere.CurrentFolder))
                {
                    dbs = await GetDirectoryDatabasesAsync(currdb);
                }
                else if (where.HasFlag(SearchParameter.eWhere.DbsCurrentConnection))
                {
                    dbs = await FindConnectedDatabasesAsync(currdb);
                }
                else if (where.HasFlag(SearchParameter.eWhere.DbsAllConnections))
                {
                    dbs = await GetAllDatabasesAsync();
                }
            }

            // An empty result widens the search to all connections; if no scope flag matched, dbs
            // is still null, the check is false and null is returned.
            if (dbs?.Count ==0)
            {
                dbs = await GetAllDatabasesAsync();
            }

            return dbs;
        }

        public List<ViewModel> GetDatabasesForConnection(ConnectionEx connex)
        {
            // Only directory connections are scanned on disk; cloud and FTP connections give an
            // empty list.
            return connex.Connection().Connectiontype == ConnectionType.directory ? GetDatabasesInDirectory(connex.Mark.Source) : new List<ViewModel>();
        }

        public List<ViewModel> GetDatabasesInDirectory(string path)
        {
            var alldbs = new List<ViewModel>();

            if (System.IO.Directory.Exists(path))
            {
                foreach (var fileProp in QvxApp.FileOperations.GetFiles(path, Filetypes.Qvf, false, true))
                {
                    // Each matching file is opened through the database factory, so every database
                    // in the folder is opened to build the list.
                    var db = QvxApp.DatabaseFactory.OpenDatabase(fileProp.LocalPathFile);
                    alldbs.Add(db);
                }
            }

            return alldbs;
        }

        #region commons
        public StatusButtonEx AddFolderConnectionCommand;
        public StatusButtonEx AddCloudConnectionCommand;
        public StatusButtonEx AddFtpConnectionCommand;
        public StatusButtonEx RemoveConnectionCommand;
        public StatusButtonEx FtpServerCommand;

        void SetupCommands()
        {
            // Every command is gated by the same Connections feature.
            AddFolderConnectionCommand = new StatusButtonEx(ExecuteAddFolderConnection)
            {
                Text = AppResources.ConnNewFolder + "...",
                Image = IconFactory.GetToolbarIcon("Folder", 0, 2),
                Allowed = kG.Feature.Connections
            };

            AddCloudConnectionCommand = new StatusButtonEx(ExecuteAddCloudConnection)
            {
                Text = AppResources.ConnNewCloud + "...",
                Image = IconFactory.GetToolbarIcon("Weather", 0, 2),
                Allowed = kG.Feature.Connections
            };

            AddFtpConnectionCommand = new StatusButtonEx(ExecuteAddFtpConnection)
            {
                Text = AppResources.ConnNewQvmFtp+ "...",
                Image = IconFactory.GetToolbarIcon("NetworkServer", 0, 2),
                Allowed = kG.Feature.Connections
            };

            RemoveConnectionCommand = new StatusButtonEx(ExecuteRemoveConnection)
            {
                Text = "Remove connection",
                Allowed = kG.Feature.Connections
            };

            FtpServerCommand = new StatusButtonEx(ExecuteFtpServer)
            {
                Text = "Start FTP server",
                Image = IconFactory.GetToolbarIcon("CloudServer", 0, 2),
                Allowed = kG.Feature.Connections
            };
        }

        void ExecuteAddFolderConnection(object sender, EventArgs e)
        {
            var fld = new SelectFolderDialog {Title = AppResources.ConnSelectFolder};
            // Only on Ok is a connection created, named after the last segment of the chosen
            // folder path.
            if (fld.ShowDialog(sender as Control) == DialogResult.Ok)
            {
                var connection = new Connection
                {
                    Connectiontype = ConnectionType.directory,
                    Source = fld.Directory,
                    Name = System.IO.Path.GetFileName(fld.Directory)
                };

                AddConnection(connection);
            }
        }

        async void ExecuteAddCloudConnection(object sender, EventArgs e)
        {
            // NewConnection.Run calls back with the created connection, and both callbacks hand it
            // to AddConnection.
            await NewConnection.Run(ConnectionType.cloudconnection, OnCloudConnectionCreated);
        }

        async void ExecuteAddFtpConnection(object sender, EventArgs e)
        {
            await NewConnection.Run(ConnectionType.ftpconnection, OnFtpConnectionCreated);
        }


        void ExecuteRemoveConnection(object sender, EventArgs e)
        {
            // The parameter is the top-level tree item stored by UpdateRemoveButton.
            var node = RemoveConnectionCommand.CommandParameter as ListPresenterTreeItem;

            if (Helper.AskCancel(System.String.Format(AppResources.ConnRemove, node.Mark.Name), null, MessageBoxDefaultButton.OK))
            {
                //remove connection from all visible grids
                foreach (XplorerControlWithToolbar xplorer in QvxApp.XplorerManager)
                {
                    var item = xplorer.TreeControl._tree;
                    var tree = item.DataStore as TreeGridItemCollection;

                    tree.Remove(node);
                    item.ReloadData();

                    //remove connection from settings
                    var conn = QvxApp.SettingsUser.Connections.FirstOrDefault(c => c.Source == node.Mark.Source);
                    
                        QvxApp.SettingsUser.Connections.Remove(conn);
                    // Internal connections stay in the list even when they share the removed
                    // Source.
                    _allConnections.RemoveAll(c => !c.Connection().Internal && c.Mark.Source == node.Mark.Source);
                   
                    // After removal, each tree selects its first top-level item.
                    item.SelectedItem = tree[0];
                }
            }
        }

        async void ExecuteFtpServer(object sender, EventArgs e)
        {
            var root = FolderEx.Create(QvxApp.DbRoot, QvxApp.DatabaseFactory);
            // The root folder is refreshed through UpdateAfterNew when the FTP setup reports new
            // items, and UpdateAfterDelete is called with what it reports deleted.
            await FtpImport.FtpSetup(root, async () => { await QvxApp.CommandManager.UpdateAfterNew(root, true); }, async (s) => { await QvxApp.CommandManager.UpdateAfterDelete(s); });
        }

        void OnCloudConnectionCreated(Connection connection)
        {
            AddConnection(connection);
        }

        void OnFtpConnectionCreated(Connection connection)
        {
            AddConnection(connection);
        }
        #endregion
    }
}
