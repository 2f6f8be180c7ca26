/*
 * Runs the application menu's items in the started program, on its UI thread through program.OnUi,
 * and checks what they show, print, write and download. UserAnswers queues the answers for the
 * next dialog, button or menu the program shows, and Dispose clears them after each test. Printed
 * captures what the program writes to the console while an item runs. For the update check,
 * TestServer.Instance.Files maps each requested path to a function building its response.
 * Settings, credentials and files a test changes are put back in finally blocks, because the
 * program and its data are shared by the whole collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using BelviVo.UI;
using Eto.Forms;
using Eto.Mac.Forms;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using LicenceServer;
using Tests.Start;
using Xunit;

namespace Tests.Jobs
{
    // The application menu (MainWindow.CreateMenus): About, account, updates, backup, quit and the
    // help wiki, each run from its menu item in the started program.
    [Collection("Program")]
    public class AppMenuTests : IDisposable
    {
        /// <summary>
        /// One started program shared by every test class in the "Program" collection; xUnit does
        /// not run tests of one collection in parallel, so these tests may change shared state one
        /// at a time.
        /// </summary>
        readonly ProgramFixture program;

        public AppMenuTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// Runs after each test, so an answer that a test queued but no dialog took cannot answer a
        /// dialog in the next test.
        /// </summary>
        public void Dispose() => UserAnswers.Clear();

        static MenuBar Menu => QvxApp.MainWindow.Menu;

        // An application menu item, found by its text as the menu shows it (⛔ while unlicensed).
        static MenuItem AppItem(string text) => Menu.ApplicationItems.First(i => i.Text.Replace(Helper._NoEntrySign, "") == text);

        [Fact]
        public async Task AboutShowsTheProgramItsVersionHomeAndCredits()
        {
            // Both are set inside the dialog answer while the dialog is shown, and read only after
            // OnUi has returned.
            Dialog about = null;
            string text = null;
            await program.OnUi(() =>
            {
                UserAnswers.NextDialog(d =>
                {
                    about = d;
                    text = d.Children.OfType<TextBoxReadonly>().Single().Text;
                    // Closing through the Close button lets the dialog return; the assertions
                    // below then expect it hidden.
                    d.Children.OfType<Button>().Single(b => b.Text == AppResources.CloseButton).PerformClick();
                });
                Menu.AboutItem.PerformClick();
            });

            Assert.IsType<global::BelviVo.AboutDialog>(about);
            Assert.False(about.Visible);
            // The text must carry the name with version, the home folder, the licence name and the
            // credits, where Newtonsoft.Json is one of the libraries named.
            Assert.Contains(QvxApp.NameVersion, text);
            Assert.Contains(QvxApp.HomeDir, text);
            Assert.Contains(QvxApp.ActualVersion.Name, text);
            Assert.Contains("Newtonsoft.Json", text);
        }

        [Fact]
        public async Task HelpWikiOpensTheOnlineManual()
        {
            // The click is expected to print the manual's address after an "[open] " marker, which
            // is what is checked instead of a browser opening.
            var printed = await program.OnUi(() => Task.FromResult(Printed(() => Menu.HelpItems.Single().PerformClick())));

            Assert.Contains("[open] https://docs.example/en/XPlorer/Manual/", printed);
        }

        [Fact]
        public async Task QuitFromTheMenuClosesThroughTheBackupQuestionWhichCanKeepTheProgramOpen()
        {
            var xplorer = QvxApp.Settings.XPlorer;
            // The three backup settings are saved here and written back in finally, since the
            // settings belong to the shared program.
            var (last, days, off) = (xplorer.LastBackup, xplorer.BackupWarningDays, xplorer.NoBackupWarning);
            // Eight days since the last backup against a seven-day warning makes the backup
            // overdue (8 > 7), so quitting must ask about it; the question shows this date in its
            // short form.
            var due = DateTime.Now.AddDays(-8);
            try
            {
                var printed = await program.OnUi(() =>
                {
                    xplorer.NoBackupWarning = false;
                    xplorer.BackupWarningDays = 7;
                    xplorer.LastBackup = due;
                    // Cancel on the backup question stops the quit: the window stays visible and
                    // no shutdown begins.
                    UserAnswers.NextButton(DialogResult.Cancel);
                    return Task.FromResult(Printed(() => Menu.QuitItem.PerformClick()));
                });

                Assert.Contains(string.Format(QvLoc.Resources.Resources7.r6180, due.ToShortDateString()), printed);
                Assert.True(QvxApp.MainWindow.Visible);
                Assert.False(QvxApp.ShutDownInProgress);
            }
            finally
            {
                await program.OnUi(() =>
                {
                    (xplorer.LastBackup, xplorer.BackupWarningDays, xplorer.NoBackupWarning) = (last, days, off);
                });
            }
        }

        [Fact]
        public async Task AccountShowsItsPagesAndWithTheRefusingLicenceServerNothingIsUnlocked()
        {
            string[] pages = null;
            Control licences = null;
            var printed = await program.OnUi(() =>
            {
                UserAnswers.NextDialog(d =>
                {
                    var tabs = d.Children.OfType<LazyTabControl>().Single();
                    pages = tabs.Pages.Select(p => p.Text).ToArray();
                    // The second page is selected before its content is read, as a user would open
                    // it, and the content must then be the licence list.
                    tabs.SelectedIndex = 1;
                    licences = tabs.Pages[1].Content;
                    // Closing without a licence is expected to print the shop hint and open an
                    // address.
                    d.AbortButton.PerformClick();
                });
                return Task.FromResult(Printed(() => AppItem(AppResources.TextAccount + AppResources.More).PerformClick()));
            });

            Assert.Equal(new[] { AppResources.TextAccount, AppResources.AccountMyLicenses, AppResources.AccountManualImport }, pages.Take(3));
            Assert.IsType<QvEx.ModulesPresenter>(licences);
            // Closed without a licence: the shop is offered.
            Assert.Contains(string.Format(AppResources.NoLicenceViewerHint, QvxApp.OemConfig.AppName, QvxApp.OemConfig.ShopName), printed);
            Assert.Contains("[open] ", printed);

            // The account page's verify and demo buttons: their requests fail (the licence server's
            // media type is a hidden string here; the server's stand-in would refuse them).
            var account = QvxApp.AccountManager;
            // The stored credential is kept and put back in finally, so the made-up username and
            // password do not outlive this test.
            var login = account.DXG().UserPassword64;
            try
            {
                account.DXG().Username = "someone@example.org";
                account.DXG().Password = "secret";
                await program.OnUi(async () =>
                {
                    // Both requests must fail; they run on the UI thread inside an async OnUi.
                    await Assert.ThrowsAnyAsync<Exception>(() => account.rX6());
                    await Assert.ThrowsAnyAsync<Exception>(() => account.yXX());
                });
            }
            finally
            {
                account.DXG().UserPassword64 = login;
            }
            // After the failed requests nothing is unlocked: the current version stays the OEM
            // configuration's None, Basic is allowed, Projects is not, and Backup stays disabled.
            Assert.False(account.GXT().Verified);
            Assert.Empty(account.GXT().Modules);
            Assert.False(account.EmH());
            Assert.Same(QvxApp.OemConfig.None, QvxApp.ActualVersion);
            Assert.False(QvxApp.ActualVersion.tBxI(Feature.Projects));
            Assert.True(QvxApp.ActualVersion.tBxI(Feature.Basic));
            Assert.False(AppItem(AppResources.TextBackup + AppResources.More).Enabled);
        }

        // A change in the account dialog (here: its licences returned from this device, of which
        // there are none) is kept when the dialog closes, also after the new-module prompt has
        // called the dialog up again while it was open.
        [Fact]
        public async Task AccountChangesAreSavedAfterTheDialogIsCalledUpAgain()
        {
            // The account file is kept and then deleted, so the file existing afterwards proves
            // that closing the dialog wrote it; finally restores the old text or removes the new
            // file.
            var file = Path.Combine(PlatformDependant.AppDataRootFolder, "Account.json");
            var stored = File.Exists(file) ? File.ReadAllText(file) : null;
            File.Delete(file);
            try
            {
                await program.OnUi(() =>
                {
                    UserAnswers.NextDialog(d =>
                    {
                        var tabs = d.Children.OfType<LazyTabControl>().Single();
                        tabs.SelectedIndex = 1;
                        // Both answers are queued before the click, in the order the program asks:
                        // first the menu, where the item for this device is picked, then Yes to
                        // confirm.
                        UserAnswers.NextMenu(menu => menu.Items.OfType<ButtonMenuItem>().Single(i => i.Text == AppResources.LicDeactivateMenuThis).PerformClick());
                        UserAnswers.NextButton(DialogResult.Yes);
                        ((Container)tabs.Pages[1].Content).Children.OfType<global::BelviVo.UI.Controls.ButtonWithProgress>().Single().Children.OfType<Button>().Single().PerformClick();
                        P7p.JmA();
                        d.AbortButton.PerformClick();
                    });
                    AppItem(AppResources.TextAccount + AppResources.More).PerformClick();
                });
                Assert.True(File.Exists(file));
            }
            finally
            {
                if (stored != null)
                    File.WriteAllText(file, stored);
                else
                    File.Delete(file);
            }
        }

        [Fact]
        public async Task BackupZipsTheDatabasesAndSettingsAndADatabaseComesBackFromIt()
        {
            // A fresh name for each run, so the database cannot clash with one from an earlier
            // run.
            var name = "AppMenu backup " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string results = null;
            // One second back, leaving a margin when LastBackup is compared with it afterwards.
            var started = DateTime.Now.AddSeconds(-1);
            await program.OnUi(async () =>
            {
                var db = QvxApp.DatabaseFactory.OpenDatabase(Path.Combine(QvxApp.DbRoot, name + ".qvf"));
                // A waypoint saved in the new database gives the backup content that can be
                // checked after the restore.
                await DbHelper.NewMarkEx(new Waypoint { Name = "Backup hut", IdCat = db.GetOrCreateCategorieId("Huts", EnumsConsts.eDatatypes.Waypoint), Lat = 47.1, Lon = 11.2 }, db).Save(true);
                // The settings as the settings dialog saves them.
                QvxApp.SaveSettings();
                UserAnswers.NextDialog(d =>
                {
                    // The dialog shows the archive's entries once it is written and its close
                    // button is enabled again.
                    var until = DateTime.UtcNow.AddMinutes(1);
                    // This answer runs on the UI thread, so it pumps events with RunIteration
                    // while it waits, for at most a minute, for the close button to be enabled
                    // again.
                    while (!d.AbortButton.Enabled && DateTime.UtcNow < until)
                    {
                        Application.Instance.RunIteration();
                        Thread.Sleep(10);
                    }
                    results = d.Children.OfType<TextBoxReadonly>().Single().Text;
                    d.AbortButton.PerformClick();
                });
                // The menu item stays disabled in the unlicensed tier; its command runs as it would once allowed.
                AppItem(AppResources.TextBackup + AppResources.More).Command.Execute(null);
            });

            // Earlier runs may have left other archives, so the newest by last write time is the
            // one just made.
            var zip = Directory.GetFiles(Path.Combine(QvxApp.HomeDir, AppResources.SubFolderName), "Backup_*.zip").OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.Contains("Backup done to:" + zip, results);
            Assert.True(QvxApp.Settings.XPlorer.LastBackup >= started);
            var restored = Path.Combine(QvxApp.TempDir, name + " restored.qvf");
            using (var archive = ZipFile.OpenRead(zip))
            {
                // The archive's Settings.json must match the settings file byte for byte as
                // SaveSettings wrote it.
                Assert.Equal(File.ReadAllText(QvxApp.QvxIni), new StreamReader(archive.GetEntry("Settings.json").Open()).ReadToEnd());
                Assert.Contains(archive.Entries, e => e.FullName == "DB/DB my data.qvf");
                archive.GetEntry("DB/" + name + ".qvf").ExtractToFile(restored);
            }

            // The database taken from the archive comes back as the import of databases (the tools
            // menu's Import packages) brings a chosen database into the root folder.
            var imported = await program.OnUi(() => new global::BelviVo.Import.ImportManager((m, st, pc) => true).ImportPackages(new List<string> { restored }, QvxApp.DbRoot));
            // Exactly one package is imported; it lands in the root folder under the restored file
            // name, and its single waypoint must come back with its name.
            Assert.Equal(1, imported);
            var back = Path.Combine(QvxApp.DbRoot, Path.GetFileName(restored));
            await program.OnUi(() => Assert.Equal("Backup hut", Assert.Single(QvxApp.DatabaseFactory.OpenDatabase(back).GetWaypoints()).Name));
        }

        [Fact]
        public async Task CheckForUpdatesAsksTheUpdateServerAndDownloadsTheNewerVersion()
        {
            // A unique installer name, so the file found in the downloads folder can only come
            // from this run.
            var setup = "setup-" + Guid.NewGuid().ToString("N") + ".dmg";
            // The update list offers a newer version for this platform and product, next to a
            // readme and the installer itself.
            TestServer.Instance.Files[QvxApp.OemConfig.UpdateXml] = () => Answer(UpdateInfo("MacOS", "QVX", "200.1.0.0", setup));
            TestServer.Instance.Files[QvxApp.OemConfig.UpdateTxt] = () => Answer("Readme of 200.1");
            TestServer.Instance.Files[setup] = () => Answer("the new version's installer");
            var dialog = await CheckForUpdates();
            var (readme, download) = await Shown(dialog);

            Assert.Contains("Maps draw faster", readme);
            Assert.Contains("https://server.test/" + setup, readme);
            Assert.Contains("Readme of 200.1", readme);
            Assert.True(download);
            Assert.Contains("GET " + QvxApp.OemConfig.UpdateXml, TestServer.Instance.Requests);

            var update = dialog.Children.OfType<Button>().Single(b => b.Text == "Update");
            // Clicking the download button disables Update until the download ends; its becoming
            // enabled again is the signal to compare the saved file's text.
            await program.OnUi(() => dialog.Children.OfType<Button>().Single(b => b.Text == HelperX.EasySystem).PerformClick());
            Assert.True(await Until(() => update.Enabled));
            Assert.Equal("the new version's installer", File.ReadAllText(Path.Combine(QvxApp.DownloadsDir, setup)));
        }

        // What the update dialog shows when there is nothing to download.
        [Theory]
        [InlineData("MacOS", "QVX", "0.0.0.1", HttpStatusCode.OK, "r4043")]
        [InlineData("MacOS", "QVX DEVEL", "200.1.0.0", HttpStatusCode.OK, "r4044")]
        [InlineData("WindowsQv7", "QVX", "200.1.0.0", HttpStatusCode.OK, "r4044")]
        [InlineData("MacOS", "QVX", "200.1.0.0", HttpStatusCode.NotFound, "404 Not Found")]
        public async Task CheckForUpdatesWithoutANewerVersionForThisPlatformOffersNoDownload(string platform, string name, string version, HttpStatusCode status, string shown)
        {
            // The cases are an older version, another product name, another platform, and a 404
            // answer; in each the dialog must show the given text and keep the download disabled.
            TestServer.Instance.Files[QvxApp.OemConfig.UpdateXml] = () => Answer(UpdateInfo(platform, name, version, "setup.dmg"), status);
            var (readme, download) = await Shown(await CheckForUpdates());

            Assert.Contains(shown, readme);
            Assert.False(download);
        }

        // The update dialog from its menu item.
        async Task<Dialog> CheckForUpdates()
        {
            Dialog dialog = null;
            await program.OnUi(() =>
            {
                // The answer only keeps the dialog, so the tests can read it while the check is
                // running.
                UserAnswers.NextDialog(d => dialog = d);
                AppItem(QvLoc.Resources.Resources7.r0079 + AppResources.More).PerformClick();
            });
            return dialog;
        }

        // The update dialog's text once the check has answered, and whether it offers the download.
        async Task<(string, bool)> Shown(Dialog dialog)
        {
            var readme = dialog.Children.OfType<TextArea>().Single();
            var download = dialog.Children.OfType<Button>().Single(b => b.Text == HelperX.EasySystem);
            // The readme starts empty and is filled once the server has answered, so the test
            // waits for any text before reading both values on the UI thread.
            await Until(() => readme.Text != "");
            return await program.OnUi(() => Task.FromResult((readme.Text, download.Enabled)));
        }

        // Waits, for at most a minute, until the program's UI thread sees the condition hold.
        async Task<bool> Until(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddMinutes(1);
            // Each check runs on the UI thread, with 50 ms between checks; after a minute the
            // result is false, which the caller asserts on.
            while (!await program.OnUi(() => Task.FromResult(condition())))
            {
                if (DateTime.UtcNow > until)
                    return false;
                await Task.Delay(50);
            }
            return true;
        }

        static string UpdateInfo(string platform, string name, string version, string setup)
        {
            var v = Version.Parse(version);
            return $@"<UpdateInfo><Apps><UpdateInfoApp>
                <Platform>{platform}</Platform><Name>{name}</Name><Date>2030-05-01T00:00:00</Date>
                <Major>{v.Major}</Major><Minor>{v.Minor}</Minor><Build>{v.Build}</Build><Revision>{v.Revision}</Revision>
                <Comment_de>Karten zeichnen schneller</Comment_de><Comment_en>Maps draw faster</Comment_en>
                <Filesize>123456</Filesize><Download>https://server.test/{setup}</Download>
                </UpdateInfoApp></Apps></UpdateInfo>";
        }

        /// <summary>
        /// Each call builds a new response, because the server's entries are functions called on
        /// every request.
        /// </summary>
        static HttpResponseMessage Answer(string content, HttpStatusCode status = HttpStatusCode.OK) => new HttpResponseMessage(status) { Content = new StringContent(content) };

        static string Printed(Action action)
        {
            // Console.Out is swapped for a StringWriter and restored in finally, so output goes
            // back to the console even when the action throws.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }
    }
}
