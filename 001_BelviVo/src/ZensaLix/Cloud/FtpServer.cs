using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement.Anonymous;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace ZensaLix.Cloud
{
    /// <summary>
    /// An FTP server that devices on the network send files to: anonymous login, one folder for
    /// all files. Each file that arrives there, once written, and each file deleted there is
    /// reported.
    /// </summary>
    public class FtpServer
    {
        ServiceProvider _services;
        IFtpServerHost _host;
        FileSystemWatcher _watcher;

        public event Action<string> OnMessage;
        public event Action<string> OnFileAdded;
        public event Action<string> OnFileDeleted;

        public void Start(int port, string folder)
        {
            Stop();
            try
            {
                Directory.CreateDirectory(folder);
                var services = new ServiceCollection();
                services.Configure<DotNetFileSystemOptions>(o => o.RootPath = folder);
                services.AddFtpServer(builder => builder.UseDotNetFileSystem().EnableAnonymousAuthentication());
                // Anonymous with any password, as the program's FtpClient logs in (an empty one).
                services.AddSingleton<IAnonymousPasswordValidator, NoValidation>();
                services.Configure<FtpServerOptions>(o => o.Port = port);
                _services = services.BuildServiceProvider();
                _host = _services.GetRequiredService<IFtpServerHost>();
                // Started and stopped off the caller's thread: the caller is the UI thread,
                // whose context the server's own awaits would wait for.
                Task.Run(() => _host.StartAsync(CancellationToken.None)).Wait();
            }
            catch (Exception ex)
            {
                OnMessage?.Invoke(ex.GetBaseException().Message);
                Stop();
                return;
            }

            _watcher = new FileSystemWatcher(folder);
            _watcher.Created += (s, e) => Task.Run(() => ReportWhenWritten(e.FullPath));
            _watcher.Renamed += (s, e) => Task.Run(() => ReportWhenWritten(e.FullPath));
            _watcher.Deleted += (s, e) => OnFileDeleted?.Invoke(e.FullPath);
            _watcher.EnableRaisingEvents = true;
            OnMessage?.Invoke("FTP server on port " + port + ": " + folder);
        }

        /// <summary>
        /// A file counts as written once its size has stayed the same for a second.
        /// </summary>
        void ReportWhenWritten(string file)
        {
            long size = -1;
            while (true)
            {
                Thread.Sleep(1000);
                if (!File.Exists(file))
                    return;
                var now = new FileInfo(file).Length;
                if (now == size)
                    break;
                size = now;
            }
            OnFileAdded?.Invoke(file);
        }

        public void Stop()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }
            if (_host != null)
            {
                try
                {
                    var host = _host;
                    Task.Run(() => host.StopAsync(CancellationToken.None)).Wait();
                }
                catch (Exception ex)
                {
                    OnMessage?.Invoke(ex.GetBaseException().Message);
                }
                _host = null;
                OnMessage?.Invoke("FTP server stopped");
            }
            _services?.Dispose();
            _services = null;
        }
    }
}
