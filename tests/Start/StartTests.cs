/*
 * Checks that the started program shows its main window with the edit and planning menus, finds
 * .qvf databases under QvxApp.DbRoot, keeps QvxIni under the fixture's home and has an active map.
 */
using System.IO;
using System.Linq;
using BelviVo;
using Xunit;

namespace Tests.Start
{
    [Collection("Program")]
    public class StartTests
    {
        readonly ProgramFixture program;

        public StartTests(ProgramFixture program) => this.program = program;

        [Fact]
        public void ProgramStartsWithItsMenusDatabasesAndSettings()
        {
            Assert.True(QvxApp.MainWindow.Visible);
            var menus = QvxApp.MainWindow.Menu.Items.Select(m => m.Text).ToList();
            // Contains rather than equality, so a menu text with extra characters around the
            // localized word still matches.
            Assert.Contains(menus, m => m.Contains(global::LanraVia.Localization.AppResources.MenuEdit));
            Assert.Contains(menus, m => m.Contains(global::LanraVia.Localization.AppResources.TextPlanning));
            Assert.NotEmpty(Directory.GetFiles(QvxApp.DbRoot, "*.qvf"));
            Assert.StartsWith(program.Home, QvxApp.QvxIni);
            // Its map window, on OpenGL (Mesa behind the Mac stand-ins).
            Assert.NotNull(QvxApp.MapsManager.Active);
        }
    }
}
