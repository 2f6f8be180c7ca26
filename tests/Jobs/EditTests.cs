/*
 * Drives the Edit menu of the running program on the UI thread through program.OnUi, one command
 * per test, on a database file each test creates. A test seeds marks, reports a selection to the
 * shared CommandManager with UpdateAfterSelectionChanged as the list or tree would, executes a
 * command, and then polls with Until until the database or the file system shows the result.
 * Dialogs a command raises are answered in advance through UserAnswers (NextButton, NextDialog,
 * NextMenu), and most tests that queue an answer clear it in finally so it cannot answer a later
 * test's dialog. All classes in the "Program" collection share one program, so the selection, the
 * clipboard, the undo stack and the default table are global state between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.Search;
using BelviVo.UI.Controls;
using BelviVo.UI.Xplorer;
using Eto.Forms;
using Eto.Mac.Forms;
using LanraVia.Db;
using LanraVia.Files;
using LanraVia.Localization;
using LanraVia.Portal;
using Tests.Start;
using SQLite;
using Xunit;

namespace Tests.Jobs
{
    // The Edit menu (CommandManager) in the started program, on marks of a database of each test's
    // own, selected as the explorer's list selects them. The commands run as the menu runs them
    // once the licence allows them (Execute calls their handler; the unlicensed tier only greys
    // the menu items).
    [Collection("Program")]
    public class EditTests
    {
        /// <summary>
        /// The started program, handed in by xUnit as the fixture of the "Program" collection;
        /// tests use it to run their bodies on the UI thread.
        /// </summary>
        readonly ProgramFixture program;

        public EditTests(ProgramFixture program) => this.program = program;

        // A new database in the program's database folder, opened through the program's factory,
        // with a waypoint table holding the given waypoints.
        static (ViewModel vm, CatEx table, WaypointEx[] wps) NewDbWithWaypoints(string table, params string[] names)
        {
            // The GUID in "N" form is 32 hex digits with no dashes, so each call opens a database
            // file that no other test or earlier run has used.
            var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Edit" + Guid.NewGuid().ToString("N") + ".qvf"));
            // GetOrCreateCategorie returns the waypoint table of that name and creates it if
            // needed; the out flag is not used here.
            var cat = vm.GetOrCreateCategorie(table, EnumsConsts.eDatatypes.Waypoint, out _);
            var wps = names.Select((n, i) =>
            {
                // Each waypoint lies 0.01 degrees of latitude north of the one before it, starting
                // at 47.25, so the third (i = 2) lies at 47.27 and no two marks share a position.
                var wp = new Waypoint { Name = n, IdCat = cat.Id, Lat = 47.25 + i * 0.01, Lon = 11.4 };
                // Each waypoint is stored before it is wrapped, so Names and the command under
                // test read it back from the database.
                vm.SaveMark(wp);
                return new WaypointEx(wp, vm);
            }).ToArray();
            // The table is returned wrapped in CatEx so that it can be selected in the tree and
            // matched by its Mark.Id in Names.
            return (vm, new CatEx(cat, vm), wps);
        }

        /// <summary>
        /// Adds one more table to an open database, a waypoint table unless a datatype is given,
        /// for example the target of a paste.
        /// </summary>
        static CatEx NewTable(ViewModel vm, string name, EnumsConsts.eDatatypes datatype = EnumsConsts.eDatatypes.Waypoint)
            => new CatEx(vm.GetOrCreateCategorie(name, datatype, out _), vm);

        // Selects marks as the explorer's list reports its selection to the command manager (the
        // list itself cannot show a table's marks here: its queries name tables of another schema).
        static void SelectInList(params IMarkEx[] marks)
            => QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(marks), QvxApp.XplorerManager.Active.ListControl.Children.OfType<GridView>().First(), SelectionCreator.GridView);

        // Selects a table (or any item) as the explorer's tree reports it.
        static void SelectInTree(IMarkEx item)
            => QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(item), null, SelectionCreator.TreegridView);

        /// <summary>
        /// Polls the condition with a 20 ms await between checks, which lets the work a command
        /// queued keep running; when the given seconds (20 by default) run out it throws
        /// TimeoutException so the test does not hang.
        /// </summary>
        static async Task Until(Func<bool> done, int seconds = 20)
        {
            // The deadline is taken in UTC, so a change of local time cannot move it.
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("the program did not get there");
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Reads every waypoint of the database, keeps those whose IdCat matches the table and
        /// returns their names sorted, so asserts do not depend on insertion order.
        /// </summary>
        static string[] Names(ViewModel vm, CatEx table)
            => vm.GetWaypoints().Where(w => w.IdCat == table.Mark.Id).Select(w => w.Name).OrderBy(n => n).ToArray();

        /// <summary>
        /// Properties on one listed waypoint opens a window with its details, and closing that
        /// window takes the details out of the InfoDialogs registry.
        /// </summary>
        [Fact]
        public async Task PropertiesOpenTheSelectedWaypointInADetailsWindow()
        {
            await program.OnUi(async () =>
            {
                var (vm, table, wps) = NewDbWithWaypoints("Huts", "Hut");
                SelectInList(wps[0]);

                Assert.True(QvxApp.CommandManager.InfoCommand.Enabled);
                QvxApp.CommandManager.InfoCommand.Execute();

                // GetInfo returns the open details control for that mark, and null when no window
                // holds the mark; the last assert relies on that.
                var details = QvxApp.XplorerManager.InfoDialogs.GetInfo(wps[0]);
                Assert.NotNull(details);
                var form = Assert.IsAssignableFrom<Form>(details.Parent);
                Assert.True(form.Visible);
                Assert.Contains(AppResources.Properties, form.Title);
                // The name box is found by its text, which shows that the window loaded the stored
                // waypoint.
                Assert.Contains(details.Children.OfType<TextBox>(), t => t.Text == "Hut");
                form.Close();
                Assert.Null(QvxApp.XplorerManager.InfoDialogs.GetInfo(wps[0]));
            });
        }

        // A stored photo of one's own in the details page, More › Open with…: the dialog that lets
        // the user pick a program is handed the photo's file.
        [Fact]
        public async Task OpenWithOfAPhotoInItsDetailsIsHandedThePhotosFile()
        {
            // The photo gets a temporary folder of its own, and the folder is deleted once the UI
            // work has ended.
            var folder = Directory.CreateTempSubdirectory("openwith-").FullName;
            var jpg = Path.Combine(folder, "summit.jpg");
            // SkiaSharp writes a real 64 by 48 JPEG, so the photo's file exists on disk and
            // decodes.
            using (var bitmap = new SkiaSharp.SKBitmap(64, 48))
            {
                bitmap.Erase(SkiaSharp.SKColors.SkyBlue);
                using (var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 90))
                    File.WriteAllBytes(jpg, data.ToArray());
            }
            OpenWithDialog openWith = null;
            // Keeps the latest OpenWithDialog that the platform creates; because of ??, any other
            // widget created in the meantime leaves the captured dialog unchanged.
            EventHandler<Eto.WidgetCreatedEventArgs> created = (s, e) => openWith = e.Instance as OpenWithDialog ?? openWith;
            await program.OnUi(async () =>
            {
                var vm = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, "Edit" + Guid.NewGuid().ToString("N") + ".qvf"));
                // The Photo record stores the folder and the file name separately; the dialog is
                // expected to get the two combined.
                vm.SaveMark(new Photo { Name = "Summit", IdCat = NewTable(vm, "Photos", EnumsConsts.eDatatypes.Photo).Mark.Id, Lat = 47.25, Lon = 11.4, Path = folder, Filename = "summit.jpg" });
                // The photo is read back from the database, so the mark shown is the stored record
                // and not the unsaved object.
                var mark = DbHelper.NewMarkEx(vm.GetMarks<Photo>().Single(), vm);
                var details = QvxApp.XplorerManager.Active.DetailsControl;
                await details.ShowDetails(new Selection(mark));
                // The photo page's toolbar lays its buttons out when it gets its size.
                details.Children.OfType<WrappingGroupedButtonToolbar>().Single().Size = new Eto.Drawing.Size(350, 40);
                var more = details.Children.OfType<Button>().Single(b => b.ToolTip == AppResources.More);
                // Queued before the click on More: the menu that the click opens is answered by
                // clicking the item whose text is the OpenWith resource followed by three dots.
                UserAnswers.NextMenu(menu => menu.Items.Single(i => i.Text == AppResources.OpenWith + "...").PerformClick());
                // The handler is attached only for the click and is detached in finally, so
                // widgets created by later tests cannot replace openWith.
                Eto.Platform.Instance.WidgetCreated += created;
                try
                {
                    more.PerformClick();
                }
                finally
                {
                    Eto.Platform.Instance.WidgetCreated -= created;
                }
            });
            // The folder can be deleted before the asserts because they compare only path strings.
            Directory.Delete(folder, true);

            Assert.NotNull(openWith);
            // The dialog's platform handler keeps the path it was handed; the comparison with jpg
            // checks that the folder and the file name were joined.
            Assert.Equal(jpg, ((OpenWithDialog.IHandler)openWith.Handler).FilePath);
        }

        /// <summary>
        /// Copy on a listed waypoint and Paste with another table selected in the tree: the target
        /// table gains a copy and the source table keeps its waypoint.
        /// </summary>
        [Fact]
        public async Task CopyAndPasteIntoAnotherTableAddsACopy()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                var springs = NewTable(vm, "Springs");
                SelectInList(wps[0]);
                QvxApp.CommandManager.CopyCommand.Execute();

                // Paste goes to the selection current when it runs, so the tree selection replaces
                // the list selection between the two commands.
                SelectInTree(springs);
                QvxApp.CommandManager.PasteCommand.Execute();

                // The paste ends later than Execute returns, so the test waits for the row before
                // it compares names.
                await Until(() => Names(vm, springs).Length == 1);
                Assert.Equal(new[] { "Hut" }, Names(vm, springs));
                Assert.Equal(new[] { "Hut" }, Names(vm, huts));
            });
        }

        [Fact]
        public async Task CutAndPasteMovesTheWaypoint()
        {
            await program.OnUi(async () =>
            {
                // Two waypoints, so the test shows that only the selected one (Cabin) leaves Huts.
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut", "Cabin");
                var springs = NewTable(vm, "Springs");
                SelectInList(wps[1]);
                QvxApp.CommandManager.CutCommand.Execute();

                SelectInTree(springs);
                QvxApp.CommandManager.PasteCommand.Execute();

                // The paste ends by emptying the clipboard, so the cut cannot be pasted twice.
                await Until(() => CopyPasteSelections.SourceSelection.IsEmpty);
                Assert.Equal(new[] { "Cabin" }, Names(vm, springs));
                Assert.Equal(new[] { "Hut" }, Names(vm, huts));
            });
        }

        /// <summary>
        /// Duplicate leaves two marks in the table, both starting with "Hut" and with different
        /// names; the copy's exact name is not fixed.
        /// </summary>
        [Fact]
        public async Task DuplicateAddsACopyBesideTheWaypoint()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                SelectInList(wps[0]);
                QvxApp.CommandManager.DuplicateCommand.Execute();

                await Until(() => Names(vm, huts).Length == 2);
                Assert.All(Names(vm, huts), n => Assert.StartsWith("Hut", n));
                // Two distinct names rule out a copy that carries exactly the same name.
                Assert.Equal(2, Names(vm, huts).Distinct().Count());
            });
        }

        // A database of three tables, shown in the explorer's list as a click on its node in the
        // tree shows it.
        static async Task<(ViewModel, global::BelviVo.UI.Xplorer.ListControl, GridView)> ThreeTablesInTheList()
        {
            // The helper's Huts table plus Springs (waypoints) and Walks (a track), so the list
            // holds three rows of mixed kinds.
            var (vm, _, _) = NewDbWithWaypoints("Huts", "Hut");
            NewTable(vm, "Springs");
            NewTable(vm, "Walks", EnumsConsts.eDatatypes.Track);
            var list = QvxApp.XplorerManager.Active.ListControl;
            // The list is given a Database node built from the file as the tree builds it, with no
            // selection.
            await list.UpdateDisplay(new Database(new FileItem { Name = vm.Name, Source = vm.Path, Properties = new FileProperties(vm.Path) }), null);
            var grid = list.Children.OfType<GridView>().First();
            // DataStore can be null until the list fills; the ?. makes the poll read false instead
            // of throwing.
            await Until(() => grid.DataStore?.Cast<object>().Count() == 3);
            return (vm, list, grid);
        }

        /// <summary>
        /// The list's own Select all button, clicked as a user would click it.
        /// </summary>
        [Fact]
        public async Task SelectAllSelectsEveryRowOfTheList()
        {
            await program.OnUi(async () =>
            {
                var (_, list, grid) = await ThreeTablesInTheList();

                // The button is found by its text, so this holds only while the button shows
                // exactly the SelectAll resource.
                list.Children.OfType<Button>().Single(b => b.Text == AppResources.SelectAll).PerformClick();

                await Until(() => QvxApp.CommandManager.Selection.Count == 3);
                Assert.Equal(new[] { "Huts", "Springs", "Walks" }, QvxApp.CommandManager.Selection.Select(m => m.Mark.Name).OrderBy(n => n));
                // IsCategories holds because every selected row is a table.
                Assert.True(QvxApp.CommandManager.Selection.IsCategories);
                // The explorer takes the list's selection over, as it does for its own grids.
                Assert.Same(QvxApp.CommandManager.Selection, QvxApp.XplorerManager.Active.Selection);
            });
        }

        /// <summary>
        /// Edit › Select all acts on the list that has the focus, and the grid's own rows follow
        /// the command.
        /// </summary>
        [Fact]
        public async Task EditSelectAllSelectsEveryRowOfTheFocusedList()
        {
            await program.OnUi(async () =>
            {
                var (vm, _, grid) = await ThreeTablesInTheList();
                // A click on one row gives the list the focus.
                grid.SelectedRows = new[] { 1 };
                // The test waits until the one-row selection has reached the command manager and
                // comes from this test's database, not from a selection left by an earlier test.
                await Until(() => QvxApp.CommandManager.Selection.Count == 1 && QvxApp.CommandManager.Selection.MarkExFirstItem.Viewmodel == vm);

                QvxApp.CommandManager.SelectAllCommand.Execute();

                await Until(() => QvxApp.CommandManager.Selection.Count == 3);
                // All three row indices, 0, 1 and 2, are now selected in the grid itself.
                Assert.Equal(new[] { 0, 1, 2 }, grid.SelectedRows.OrderBy(r => r));
            });
        }

        [Fact]
        public async Task DeleteAfterConfirmingTakesTheWaypointOutOfItsTable()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut", "Cabin");
                SelectInList(wps[0]);
                // The Yes answer is queued before Execute because the confirmation box appears
                // during the command; finally clears it if it is not used.
                UserAnswers.NextButton(DialogResult.Yes);
                try
                {
                    QvxApp.CommandManager.DeleteCommand.Execute();

                    await Until(() => Names(vm, huts).Length == 1);
                    Assert.Equal(new[] { "Cabin" }, Names(vm, huts));
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        // Properties of two waypoints, named at once with a counter ("[#]"): they are numbered
        // one after the other.
        [Fact]
        public async Task PropertiesNameWithACounterNumbersTheSelectedWaypoints()
        {
            await program.OnUi(async () =>
            {
                // Two waypoints named A and B, both selected, so one details window edits both.
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "A", "B");
                SelectInList(wps);
                QvxApp.CommandManager.InfoCommand.Execute();
                var details = QvxApp.XplorerManager.InfoDialogs.GetInfo(wps[0]);
                // The name field is private, so it is read by reflection from
                // DetailsControl._txtName; renaming that field breaks this test at run time, not
                // at compile time.
                var name = (global::BelviVo.UI.LabelTextbox)typeof(DetailsControl).GetField("_txtName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(details);
                var box = name.Children.OfType<TextBox>().Single();
                box.Text = "Hut [#]";
                // Enter in the name box saves.
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter, KeyEventType.KeyDown) });
                try
                {
                    // The save has run once neither waypoint is still called A.
                    await Until(() => !Names(vm, huts).Contains("A"));
                    // Sorted, the names are "Hut 1" and "Hut 2": the counter gives each selected
                    // waypoint its own number.
                    Assert.Equal(new[] { "Hut 1", "Hut 2" }, Names(vm, huts));
                }
                finally
                {
                    ((Form)details.Parent).Close();
                }
            });
        }

        /// <summary>
        /// Rename shows a dialog filled in with the current name and stores the name typed into it.
        /// </summary>
        [Fact]
        public async Task RenameStoresTheNameTypedIntoItsDialog()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                SelectInList(wps[0]);
                string asked = null;
                // The answer records the text it finds, types the new name and presses the default
                // button, as a user confirming the dialog.
                UserAnswers.NextDialog(d =>
                {
                    var box = d.Children.OfType<TextBox>().Single();
                    asked = box.Text;
                    box.Text = "Mountain hut";
                    d.DefaultButton.PerformClick();
                });
                try
                {
                    QvxApp.CommandManager.RenameCommand.Execute();

                    // The waiting ends only when the table holds the new name alone.
                    await Until(() => Names(vm, huts).SequenceEqual(new[] { "Mountain hut" }));
                    Assert.Equal("Hut", asked);
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        // Edit › Rename of a database, selected as the explorer lists it: its file takes the new
        // name, with its marks, and no file of the old name is left.
        [Fact]
        public async Task RenameOfADatabaseRenamesItsFile()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                var old = vm.Path;
                // The expected file is the database's name with " renamed" and .qvf in the
                // database folder; the dialog is given the name without its extension.
                var renamed = Path.Combine(QvxApp.DbRoot, vm.Name + " renamed.qvf");
                // FileEx describes the database as the explorer lists its file, carrying the open
                // ViewModel and the factory.
                SelectInList(new FileEx(new FileItem { Name = vm.Name, Source = old, Properties = new FileProperties(old) }, vm, QvxApp.DatabaseFactory));
                UserAnswers.NextDialog(d =>
                {
                    d.Children.OfType<TextBox>().Single().Text = vm.Name + " renamed";
                    d.DefaultButton.PerformClick();
                });
                try
                {
                    QvxApp.CommandManager.RenameCommand.Execute();

                    await Until(() => File.Exists(renamed));
                    Assert.False(File.Exists(old));
                    // Opening the renamed file through the factory and reading its waypoints shows
                    // that the marks moved with it.
                    Assert.Equal(new[] { "Hut" }, QvxApp.DatabaseFactory.OpenDatabase(renamed).GetWaypoints().Select(w => w.Name));
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        // Edit › Rename of a database that the explorer's Add dialog has just made in a folder: its
        // file takes the new name.
        [Fact]
        public async Task RenameOfANewDatabaseRenamesItsFile()
        {
            await program.OnUi(async () =>
            {
                // A unique name, so the file that Add creates cannot clash with one from an
                // earlier run.
                var name = "Huts" + Guid.NewGuid().ToString("N");
                var renamed = Path.Combine(QvxApp.DbRoot, name + " renamed.qvf");
                Selection created = null;
                try
                {
                    UserAnswers.NextDialog(d =>
                    {
                        // Answer for the Add dialog: its first text box receives the database
                        // name.
                        d.Children.OfType<TextBox>().First().Text = name;
                        d.DefaultButton.PerformClick();
                    });
                    // Add.ShowDialog is given a folder selection on DbRoot and reports the new
                    // database's selection through the callback.
                    await global::BelviVo.UI.Xplorer.Dialogs.Add.ShowDialog(new Selection(new FolderEx(new FolderItem { Source = QvxApp.DbRoot }, QvxApp.DatabaseFactory)), s => created = s);
                    SelectInList(created.MarkExFirstItem);
                    // The Rename answer is queued only after the Add dialog has used its own
                    // answer.
                    UserAnswers.NextDialog(d =>
                    {
                        d.Children.OfType<TextBox>().Single().Text = name + " renamed";
                        d.DefaultButton.PerformClick();
                    });
                    QvxApp.CommandManager.RenameCommand.Execute();

                    await Until(() => File.Exists(renamed));
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        // Edit › Delete of a folder: its databases go, a database in a folder whose name only
        // starts with the same name stays.
        [Fact]
        public async Task DeleteOfAFolderLeavesTheDatabasesOfItsNamesake()
        {
            await program.OnUi(async () =>
            {
                // A unique folder name, so each run gets its own folder to delete.
                var folder = Path.Combine(QvxApp.DbRoot, "Trips" + Guid.NewGuid().ToString("N"));
                var inside = Path.Combine(Directory.CreateDirectory(folder).FullName, "Alps.qvf");
                // A sibling folder named after the first plus " 2"; its path starts with the same
                // text, so the delete must match the whole folder path and not only its start.
                var beside = Path.Combine(Directory.CreateDirectory(folder + " 2").FullName, "Alps.qvf");
                // Opening each path creates its database file, and the table gives each file
                // content.
                QvxApp.DatabaseFactory.OpenDatabase(inside).GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _);
                QvxApp.DatabaseFactory.OpenDatabase(beside).GetOrCreateCategorie("Huts", EnumsConsts.eDatatypes.Waypoint, out _);
                // The folder is selected as the explorer lists it: Name is its last path segment
                // and Source its full path.
                SelectInList(new FolderEx(new FolderItem { Name = Path.GetFileName(folder), Source = folder }, QvxApp.DatabaseFactory));
                UserAnswers.NextButton(DialogResult.Yes);
                try
                {
                    QvxApp.CommandManager.DeleteCommand.Execute();

                    // The test waits for the folder to disappear, then checks that the sibling's
                    // database file is still there.
                    await Until(() => !Directory.Exists(folder));
                    Assert.True(File.Exists(beside));
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        [Fact]
        public async Task UndoBringsBackADeletedWaypoint()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut", "Cabin");
                SelectInList(wps[0]);
                // No answer is queued for this Delete.
                QvxApp.CommandManager.DeleteCommand.Execute();
                await Until(() => Names(vm, huts).Length == 1);
                // The rows go first and CanUndo may become true later, so the test waits for the
                // two one after the other.
                await Until(() => QvxApp.UndoManager.CanUndo);

                QvxApp.UndoManager.UndoCommand.Execute();

                await Until(() => Names(vm, huts).Length == 2);
                // Both names come back, sorted as Names returns them.
                Assert.Equal(new[] { "Cabin", "Hut" }, Names(vm, huts));
            });
        }

        // A waypoint found by a search, in no database yet, selected in the result list and saved
        // through Save new: its details window opens, its name is edited, and closing the window
        // answers yes to saving it. The table is the active table meanwhile.
        static async Task SaveFoundWaypointAsNew(CatEx table, string name)
        {
            // SetNewDefaultTable returns the previous default table, which finally restores so
            // that later tests see the default they expect.
            var before = DefaultTables.SetNewDefaultTable(table);
            try
            {
                // The ViewModel is null, so the found waypoint belongs to no database.
                var found = new WaypointEx(new Waypoint { Name = "Spring", Lat = 47.3, Lon = 11.5 }, null);
                // The selection is reported as coming from ShowInMap, the source for which the
                // theory below expects Save new to be enabled on a mark with no database.
                QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(found), null, SelectionCreator.ShowInMap);
                Assert.True(QvxApp.CommandManager.SaveNewCommand.Enabled);

                QvxApp.CommandManager.SaveNewCommand.Execute();
                var details = QvxApp.XplorerManager.InfoDialogs.GetInfo(found);
                var form = Assert.IsAssignableFrom<Form>(details.Parent);
                // The window title is the text DbHelper.SaveAsNewString builds for the same
                // selection.
                Assert.Equal(DbHelper.SaveAsNewString(new Selection(found)), form.Title);
                // The name box is the one that still shows the found name "Spring".
                details.Children.OfType<TextBox>().Single(t => t.Text == "Spring").Text = name;
                // Yes answers the question about saving that closing the window asks.
                UserAnswers.NextButton(DialogResult.Yes);
                form.Close();
                // The window lets go of its details once the save has ended.
                await Until(() => QvxApp.XplorerManager.InfoDialogs.GetInfo(found) == null);
            }
            finally
            {
                DefaultTables.SetNewDefaultTable(before);
                UserAnswers.Clear();
            }
        }

        [Fact]
        public async Task SaveNewStoresAFoundWaypointInTheActiveTable()
        {
            await program.OnUi(async () =>
            {
                // The table starts empty, so the saved waypoint is the only name afterwards.
                var (vm, huts, _) = NewDbWithWaypoints("Huts");
                await SaveFoundWaypointAsNew(huts, "Cold spring");
                Assert.Equal(new[] { "Cold spring" }, Names(vm, huts));
            });
        }

        [Fact]
        public async Task UndoTakesBackAWaypointSavedAsNew()
        {
            await program.OnUi(async () =>
            {
                // One stored Hut, so after the undo exactly that waypoint is left.
                var (vm, huts, _) = NewDbWithWaypoints("Huts", "Hut");
                await SaveFoundWaypointAsNew(huts, "Cold spring");
                await Until(() => QvxApp.UndoManager.CanUndo);

                QvxApp.UndoManager.UndoCommand.Execute();

                await Until(() => Names(vm, huts).Length == 1);
                Assert.Equal(new[] { "Hut" }, Names(vm, huts));
            });
        }

        [Fact]
        public async Task BackupOfADatabaseCopiesItsFileWithItsMarks()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                // Backups are looked for in the folder named by SubFolderName under the program's
                // home directory.
                var folder = Path.Combine(QvxApp.HomeDir, AppResources.SubFolderName);
                // The files that are already there are noted, so an older backup is never taken
                // for this one.
                var existing = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
                // The database as the explorer lists it in its folder.
                var db = new FileEx(new FileItem { Name = vm.Name, Source = vm.Path, Properties = new FileProperties(vm.Path) }, vm, QvxApp.DatabaseFactory);
                SelectInList(db);

                QvxApp.CommandManager.BackupDbCommand.Execute();

                string copy = null;
                // The poll assigns copy inside the lambda and ends when exactly one new file
                // starting with the database name appears; SingleOrDefault throws if two such
                // files appear.
                await Until(() => Directory.Exists(folder) && (copy = Directory.GetFiles(folder).Except(existing).SingleOrDefault(f => Path.GetFileName(f).StartsWith(vm.Name))) != null);
                // The copy is opened with a SQLite connection of its own rather than through the
                // factory, and it is disposed after the check.
                var backup = new ViewModel(new SQLiteConnectionEx(copy), copy, Path.GetFileNameWithoutExtension(copy), EnumsConsts.eDatatypes.None);
                Assert.Equal(new[] { "Hut" }, backup.GetWaypoints().Select(w => w.Name));
                backup.Dispose();
            });
        }

        [Fact]
        public async Task PrintListShowsTheSelectedWaypointsAsAList()
        {
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut", "Cabin");
                SelectInList(wps);
                string preview = null;
                // The answer reads the single TextArea of the print preview; preview stays null
                // until that dialog is shown.
                UserAnswers.NextDialog(d => preview = d.Children.OfType<TextArea>().Single().Text);
                try
                {
                    QvxApp.CommandManager.PrintListCommand.Execute();

                    await Until(() => preview != null);
                    Assert.Contains("Hut", preview);
                    Assert.Contains("Cabin", preview);
                }
                finally
                {
                    UserAnswers.Clear();
                }
            });
        }

        [Fact]
        public async Task TrashbinSearchFindsTheDeletedWaypoint()
        {
            await program.OnUi(async () =>
            {
                // Six hex digits of a GUID make the name unique, so the search finds this test's
                // waypoint among the items that earlier tests deleted in the same program.
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Old hut " + Guid.NewGuid().ToString("N").Substring(0, 6));
                SelectInList(wps[0]);
                UserAnswers.NextButton(DialogResult.Yes);
                QvxApp.CommandManager.DeleteCommand.Execute();
                await Until(() => Names(vm, huts).Length == 0);

                Dialog trash = null;
                SearchResults found = null;
                // The answer runs while the Trashbin dialog is shown, so it starts the search and
                // pumps the event loop with RunIteration, for up to 20 seconds, until the results
                // arrive.
                UserAnswers.NextDialog(d =>
                {
                    trash = d;
                    // Its search button, the search for deleted items run with the map window.
                    var search = d.Children.OfType<MultiSearchControl>().Single();
                    search.OnSearchFinished += (sender, results) => found = results;
                    search.Children.OfType<HDButton>().Single().PerformClick();
                    var until = DateTime.UtcNow.AddSeconds(20);
                    while (found == null && DateTime.UtcNow < until)
                        Application.Instance.RunIteration();
                });
                try
                {
                    QvxApp.CommandManager.TrashbinCommand.Execute();
                }
                finally
                {
                    UserAnswers.Clear();
                }

                // trash and found are checked only after Execute has returned from the dialog.
                Assert.Equal(AppResources.TextTrashbin, trash.Title);
                Assert.Contains(found.Marks, m => m.Mark.Name == wps[0].Mark.Name);
                // The results list their names, the day they were deleted and their database.
                var results = trash.Children.OfType<ListPresenter>().Single();
                // The columns in order: name with status, date deleted, and source database.
                Assert.Equal(new[] { "NameStatus", "DateDeleted", "Source" }, results.Columns.Select(c => c.ID));
                var row = ((TreeGridItemCollection)results.DataStore).OfType<ListPresenterItem>().Single(i => i.Mark.Name == wps[0].Mark.Name);
                // Column 1 is DateDeleted; its text for the row holds today's date in the local
                // short format.
                Assert.Contains(DateTime.Now.ToShortDateString(), ((PresenterExtensions.PresenterGridColumn)results.Columns[1]).GetText(row));
            });
        }

        // What the Edit menu offers follows the selection and the control it comes from (the
        // commands the unlicensed tier greys out are left aside).
        [Theory]
        [InlineData("waypoint", SelectionCreator.GridView, true, false, true, true, false, false)]
        [InlineData("waypoint", SelectionCreator.ShowInMap, true, true, true, true, false, false)]
        [InlineData("new waypoint", SelectionCreator.ShowInMap, true, false, true, true, false, true)]
        [InlineData("database", SelectionCreator.GridView, true, false, false, false, true, false)]
        [InlineData("table", SelectionCreator.TreegridView, true, false, true, true, false, false)]
        public async Task EditCommandsFollowTheSelection(string kind, SelectionCreator from, bool info, bool showInExplorer, bool showInMap, bool removeFromMap, bool showOnDisk, bool saveNew)
        {
            // Each row gives the expected Enabled state of Info, ShowInXplorer, ShowInMap,
            // RemoveFromMap, ShowOnDisk and SaveNew in that order; for example, only the mark that
            // has no database enables Save new, and only the database enables Show on disk.
            await program.OnUi(async () =>
            {
                var (vm, huts, wps) = NewDbWithWaypoints("Huts", "Hut");
                // Any kind not named, here "table", falls through to the Huts table.
                IMarkEx item = kind switch
                {
                    "waypoint" => wps[0],
                    "new waypoint" => new WaypointEx(new Waypoint { Name = "Spring" }, null),
                    "database" => new FileEx(new FileItem { Name = vm.Name, Source = vm.Path, Properties = new FileProperties(vm.Path) }, vm, QvxApp.DatabaseFactory),
                    _ => huts,
                };
                // The selection comes with no control, only the creator that reports it.
                QvxApp.CommandManager.UpdateAfterSelectionChanged(new Selection(item), null, from);

                var c = QvxApp.CommandManager;
                // Both sides are arrays, so a failure shows all six flags at once.
                Assert.Equal(new[] { info, showInExplorer, showInMap, removeFromMap, showOnDisk, saveNew },
                    new[] { c.InfoCommand.Enabled, c.ShowInXplorerCommand.Enabled, c.ShowInMapCommand.Enabled, c.RemoveFromMapCommand.Enabled, c.ShowOnDiskCommand.Enabled, c.SaveNewCommand.Enabled });
            });
        }
    }
}
