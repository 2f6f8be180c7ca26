using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using Eto.Forms;
using Xunit;

namespace Tests.Start
{
    [CollectionDefinition(nameof(StartTests), DisableParallelization = true)]
    public class StartCollection { }

    // The whole program runs here, on the headless Mac platform, in a home folder of its own.
    [Collection(nameof(StartTests))]
    public class StartTests
    {
        [Fact]
        public void ProgramStartsWithItsMenusAndQuitsSavingItsSettings()
        {
            var home = Path.Combine(Path.GetTempPath(), "belvivo-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("BELVIVO_HOME", home);
            try
            {
                // The console's input ends (Ctrl-D) once the main window is up; after a minute in any
                // case, so a start that hangs fails instead of blocking.
                var stdin = new ConsoleInput();
                Console.SetIn(stdin);
                var quitter = Task.Run(async () =>
                {
                    var until = DateTime.UtcNow.AddMinutes(1);
                    while (!(QvxApp.MainWindow?.Visible ?? false) && DateTime.UtcNow < until)
                        await Task.Delay(50);
                    stdin.End();
                });

                global::BelviVo.Mac.Program.Main(new string[0]);

                Assert.True(quitter.Wait(TimeSpan.FromSeconds(5)));
                Assert.True(QvxApp.ShutDownInProgress);
                Assert.Contains(QvxApp.MainWindow.Menu.Items, m => m.Text.Contains(global::LanraVia.Localization.AppResources.MenuEdit));
                Assert.True(File.Exists(QvxApp.QvxIni));
                Assert.NotEmpty(Directory.GetFiles(QvxApp.DbRoot));
            }
            finally
            {
                Environment.SetEnvironmentVariable("BELVIVO_HOME", null);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }

    // Standard input that stays open until the test ends it.
    class ConsoleInput : TextReader
    {
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        public void End() => ended.Set();

        public override string ReadLine()
        {
            ended.Wait();
            return null;
        }
    }
}
