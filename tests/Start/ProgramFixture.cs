using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BelviVo;
using Eto.Forms;
using Xunit;

namespace Tests.Start
{
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

    // The whole program, started once as BelviVo.Mac.Program.Main starts it, on the headless Mac
    // platform, with a home folder of its own. Its console input stays open until the last test of
    // the collection has run; then it ends (Ctrl-D) and the program must quit through QvxApp.Quit.
    public sealed class ProgramFixture : IAsyncLifetime
    {
        readonly ConsoleInput stdin = new ConsoleInput();
        Thread ui;
        Exception failure;

        public string Home { get; } = Directory.CreateTempSubdirectory("belvivo-home-").FullName;

        public async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("BELVIVO_HOME", Home);
            Console.SetIn(stdin);
            ui = new Thread(() =>
            {
                try
                {
                    global::BelviVo.Mac.Program.Main(new string[0]);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) { IsBackground = true, Name = "program" };
            ui.Start();
            var until = DateTime.UtcNow.AddMinutes(1);
            while (!(QvxApp.MainWindow?.Visible ?? false) && failure == null && DateTime.UtcNow < until)
                await Task.Delay(50);
            if (failure != null)
                throw new Exception("the program did not start", failure);
            // The program's own worker threads (Task.Run) see Eto's first platform, the tests' one
            // (EtoPlatformSetup), which has no application: it gets the program's, so that their
            // Application.Instance.Invoke reaches the program's UI thread as in the program alone.
            ShareApplication(QvxApp.MainWindow.Platform.Invoke(() => Application.Instance));
            // Lets the start's own posted work (post-load actions) run before the tests.
            await OnUi(() => Task.FromResult(0));
        }

        /// <summary>
        /// Runs the action on the program's UI thread, as a menu or button would, and gives its result.
        /// </summary>
        public Task<T> OnUi<T>(Func<Task<T>> action)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The program's application belongs to its own platform, not to the tests' one.
            using (QvxApp.MainWindow.Platform.Context)
                Application.Instance.AsyncInvoke(async () =>
            {
                try
                {
                    done.SetResult(await action());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.WaitAsync(TimeSpan.FromMinutes(2));
        }

        public Task OnUi(Func<Task> action) => OnUi(async () => { await action(); return 0; });

        public Task OnUi(Action action) => OnUi(() => { action(); return Task.FromResult(0); });

        static void ShareApplication(Application application)
        {
            var key = typeof(Application).GetField("ApplicationKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            typeof(Eto.Platform).GetMethod("SetSharedProperty", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Eto.Platform.Detect, new[] { key, application });
        }

        public async Task DisposeAsync()
        {
            stdin.End();
            var quit = await Task.Run(() => ui.Join(TimeSpan.FromMinutes(1)));
            try
            {
                if (!quit || !QvxApp.ShutDownInProgress || !File.Exists(QvxApp.QvxIni))
                    throw new Exception($"the program did not quit through QvxApp.Quit when its input ended (thread ended: {quit}, shutdown: {QvxApp.ShutDownInProgress}, settings: {File.Exists(QvxApp.QvxIni)}, failure: {failure})");
            }
            finally
            {
                ShareApplication(null);
                Environment.SetEnvironmentVariable("BELVIVO_HOME", null);
                if (quit)
                    Directory.Delete(Home, true);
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
