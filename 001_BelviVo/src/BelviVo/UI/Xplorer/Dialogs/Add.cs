/*
 * Shows the explorer's "new" dialog for a selection. A single folder leads to NewDatabase and a
 * single database leads to NewTables; any other selection shows nothing. Each path builds a modal
 * DialogEx whose OK action creates the records and gathers them into a Selection. After the dialog
 * closes, the callback runs only when something was created.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using static LanraVia.Db.EnumsConsts;

namespace BelviVo.UI.Xplorer.Dialogs
{
    /// <summary>
    /// The explorer's general "new" dialog: in a folder a new database with the tables chosen for
    /// it, in a database new tables. The action gets what was made.
    /// </summary>
    public static class Add
    {
        public static async Task ShowDialog(Selection destination, Action<Selection> onNewRecordOK)
        {
            if (destination == null)
                return;
            // A null selection has already returned above, and a selection that is neither a
            // single folder nor a single database falls through here with no dialog.
            if (destination.IsSingleFolder)
                await NewDatabase((destination.MarkFirstItem as FolderItem).Source, onNewRecordOK);
            else if (destination.IsSingleDatabase)
                await NewTables(destination.MarkExFirstItem.Viewmodel, onNewRecordOK);
        }

        static async Task NewDatabase(string folder, Action<Selection> onNewRecordOK)
        {
            var title = DbHelper.NewRecord(eDatatypes.Database);
            var name = new LabelTextbox(AppResources.TextName, title);
            var tables = new LayoutCreateTables(eDatatypes.Waypoint | eDatatypes.Route | eDatatypes.Track);
            // This is set only inside the OK action, so cancelling leaves it null and skips the
            // callback.
            Selection created = null;
            var dialog = new DialogEx(title, folder, StandardLayouts.StdLayoutV(name, tables), null, () =>
            {
                var path = Path.Combine(folder, name.Text + Filetypes.Qvf);
                // The file path is the typed name plus the Qvf extension inside the folder. If a
                // file already exists there, the action returns before creating anything, so no
                // callback follows.
                if (File.Exists(path))
                {
                    Helper.ShowMessageBox(AppResources.MessageFileExists + Environment.NewLine + path);
                    return;
                }
                var viewmodel = QvxApp.DatabaseFactory.OpenDatabase(path);
                foreach (var table in tables.NewTableNames)
                    viewmodel.GetOrCreateCategorie(table.Value, table.Key, out _);
                created = FileEx.Create(viewmodel, QvxApp.DatabaseFactory);
            });
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
            if (created != null)
                onNewRecordOK?.Invoke(created);
        }

        static async Task NewTables(ViewModel viewmodel, Action<Selection> onNewRecordOK)
        {
            if (viewmodel == null)
                return;
            var tables = new LayoutCreateTables(eDatatypes.None);
            // This stays empty when the dialog is cancelled or no table is chosen, and the Count
            // check below then suppresses the callback.
            var created = new Selection();
            var dialog = new DialogEx(DbHelper.NewRecord(eDatatypes.Table), viewmodel.Name, tables, null, () =>
            {
                foreach (var table in tables.NewTableNames)
                    created.Add(new CatEx(viewmodel.GetOrCreateCategorie(table.Value, table.Key, out _), viewmodel));
            });
            dialog.HideKeepOpen();
            await dialog.ShowModalAsync();
            if (created.Count > 0)
                onNewRecordOK?.Invoke(created);
        }
    }
}
