using System;
using System.ComponentModel;
using System.IO;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using SkiaSharp;
using kG;
using LanraVia;
using LanraVia.Db;
using LanraVia.Db.Style;
using LanraVia.Diagnose;
using LanraVia.Files;
using LanraVia.NetDrop;
using BelviVo.Database;
using BelviVo.Gps;
using BelviVo.Import;
using BelviVo.Live;
using BelviVo.Oem;
using BelviVo.Renderthemes;
using BelviVo.Settings;
using BelviVo.Skia;
using BelviVo.UI;
using BelviVo.UI.Maps;
using BelviVo.UI.Xplorer;
using ZensaLix.Usb;

namespace BelviVo
{
    /// <summary>
    /// The program: its folders, settings, databases and managers, and the main window. Everything
    /// is created once by the constructor, in the order the parts need each other.
    /// </summary>
    public class QvxApp : Application
    {
        private static gJ0 _actualVersion;
        private static string _exitMessage;

        public QvxApp(Platform platform, string[] args) : base(platform)
        {
            InitQv();

            MainWindow = new MainWindow();
            MainWindow.ApplyToolbarSettings();
            MainWindow.Closed += (s, e) => Instance.Quit();
            MainForm = MainWindow;
        }

        protected override async void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            await MapsManager.InitializeFirstMapWindow();
        }

        private static void InitQv()
        {
            // Without a licence the program runs as the edition's None version; the account
            // manager sets the licensed version once it has verified the account.
            OemConfig = new Qvx();
            ActualVersion = OemConfig.None;

            foreach (var dir in new[] { HomeDir, DbRoot, MapsRoot, RoutingRoot, MapCacheRoot, PackageRoot, SymbolsDir, DownloadsDir, ExportRoot, ImportRoot, TempDir, RenderThemesDir })
                Helper.CreateDirectory(dir);
            PlatformDependant.AppDataRootFolder = HomeDir;
            PlatformDependant.OS_Platform = PlatformDependant.OS.MacOS;
            PlatformDependant.Host = PlatformDependant.HostApp.QvX1;

            Settings = BelviVo.Settings.Settings.Load(ReadIni(QvxIni));
            Settings.InitAfterLoad();
            SettingsUser = SettingsUser.Load(ReadIni(SettingsUserIni));

            Diagnose = new BelviVo.Diagnose();
            FileOperations = new Native.FileOperations();
            DatabaseFactory = new DbOperations(HomeDir, DbRoot, MapCacheRoot, FileOperations, Diagnose);
            RenderThemeFactory.Initialise(Settings.Maps.DefaultRenderThemeName, RenderThemesDir);
            StyleFactory = new MarkStyleFactory<Bitmap>(LoadStyleBitmap, ChangeStyleColors, MergeBitmaps, RenderStyleBitmap, RenderThemeFactory.GetRenderTheme, FileOperations, SymbolsDir);
            AccountManager = new AccountManager();

            DeviceManager = new DeviceManager();
            UndoManager = new UndoManager();
            CommandManager = new CommandManager();
            ConnectionManager = new ConnectionManager();
            MapsManager = new MapsManager { ControlContainer = new MultiControlPanel(Settings.MainWindowLayout.MultiControlPanelMode) };
            XplorerManager = new XplorerManager { ControlContainer = new MultiControlPanel(Settings.MainWindowLayout.MultiControlPanelMode) };
            MyLocationManager = new MyLocationManager();
            LiveManager = new LiveManager();
            if (Settings.General.NetDropSettings == null)
                Settings.General.NetDropSettings = new DropSettings();
            NetDropManager = new DropManager(new NetDropWorkerQvx(Settings.General.NetDropSettings), Diagnose);
        }

        #region Folders

        /// <summary>
        /// The edition's folder in the user's data folder; the environment variable BELVIVO_HOME
        /// puts it elsewhere.
        /// </summary>
        public static string HomeDir => Environment.GetEnvironmentVariable("BELVIVO_HOME") is string home && home != "" ? home : Path.Combine(Native.FileSystem.GetUserDataPath(), OemConfig.RootFolder);

        public static string DbRoot => Path.Combine(HomeDir, "Databases");

        public static string MapsRoot => Path.Combine(HomeDir, "Maps");

        public static string RoutingRoot => Path.Combine(HomeDir, "Routing");

        public static string MapCacheRoot => Path.Combine(HomeDir, "Cache");

        public static string PackageRoot => Path.Combine(HomeDir, "Packages");

        public static string SymbolsDir => Path.Combine(HomeDir, "Symbols");

        public static string DownloadsDir => Path.Combine(HomeDir, "Downloads");

        public static string ExportRoot => Path.Combine(HomeDir, "Export");

        public static string ImportRoot => Path.Combine(HomeDir, "Import");

        public static string TempDir => Path.Combine(HomeDir, "Temp");

        public static string RenderThemesDir => Path.Combine(HomeDir, "Renderthemes");

        public static string QvxIni => Path.Combine(HomeDir, "Settings.json");

        private static string SettingsUserIni => Path.Combine(HomeDir, "SettingsUser.json");

        #endregion

        #region Settings

        public static BelviVo.Settings.Settings Settings { get; private set; }

        public static SettingsUser SettingsUser { get; private set; }

        private static string ReadIni(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        /// <summary>
        /// On quitting, the user settings leave out the cloud credentials unless they are to be
        /// kept.
        /// </summary>
        public static void SaveSettings(bool appquit = false)
        {
            Helper.CreateDirectory(HomeDir);
            File.WriteAllText(QvxIni, Settings.Save(appquit));
            File.WriteAllText(SettingsUserIni, SettingsUser.Save(appquit));
        }

        #endregion

        #region Edition and licence

        public static pAz OemConfig { get; private set; }

        public static AccountManager AccountManager { get; private set; }

        /// <summary>
        /// Setting the version applies it to every command whose use depends on the version.
        /// </summary>
        public static gJ0 ActualVersion
        {
            get => _actualVersion;
            set
            {
                _actualVersion = value;
                qJp.SET(value);
            }
        }

        public static string NameVersion => OemConfig?.AppName + " " + HelperAssemblies.AssemblyVersionString;

        public static string AboutInfo => string.Join(Environment.NewLine, NameVersion, Native.Hardware.GetOsVersion(), ActualVersion?.Name, HomeDir);

        #endregion

        #region Managers

        public static IDiagnose Diagnose { get; private set; }

        public static IFileOperations FileOperations { get; private set; }

        public static IDbOperations DatabaseFactory { get; private set; }

        public static MarkStyleFactory<Bitmap> StyleFactory { get; private set; }

        public static DeviceManager DeviceManager { get; private set; }

        public static UndoManager UndoManager { get; private set; }

        public static CommandManager CommandManager { get; private set; }

        public static ConnectionManager ConnectionManager { get; private set; }

        public static MapsManager MapsManager { get; private set; }

        public static XplorerManager XplorerManager { get; private set; }

        public static MyLocationManager MyLocationManager { get; private set; }

        public static LiveManager LiveManager { get; private set; }

        public static DropManager NetDropManager { get; private set; }

        public static MainWindow MainWindow { get; private set; }

        public static MagVar.MagneticVariation MagVarCalculator { get; } = new MagVar.MagneticVariation();

        /// <summary>
        /// Runs once the main window has built its menus and toolbars: their commands get the
        /// state the actual version allows.
        /// </summary>
        public static void FrmmainCreateCmds()
        {
            qJp.SET(ActualVersion);
        }

        #endregion

        #region Quit

        public static bool ShutDownInProgress { get; set; }

        /// <summary>
        /// Set while quitting without asking the user anything.
        /// </summary>
        public static bool ShutDownNoQuestions { get; private set; }

        /// <summary>
        /// The message is reported when the program ends.
        /// </summary>
        public static void SetExitMessage(string message)
        {
            _exitMessage = message;
        }

        /// <summary>
        /// Closes the main window; unless its closing is cancelled, the program shuts down and ends.
        /// </summary>
        public static void Quit(bool noquestions)
        {
            ShutDownNoQuestions = noquestions;
            MainWindow.Close();
        }

        /// <summary>
        /// Quitting the application from outside the main window (the Mac application menu, the end
        /// of the console's input) goes through Quit, so the main window closes and saves first.
        /// </summary>
        protected override void OnTerminating(CancelEventArgs e)
        {
            base.OnTerminating(e);
            if (!ShutDownInProgress && MainWindow != null)
            {
                e.Cancel = true;
                Quit(true);
            }
        }

        /// <summary>
        /// Called by the closing main window, after it saved its layout.
        /// </summary>
        public static void UnInitQv()
        {
            MyLocationManager.AppIsQuiting();
            LiveManager.StopLocationSharing();
            LiveManager.StopPollSharedLocations();
            MapsManager.SaveSettings();
            XplorerManager.SaveSettings();
            MapsManager.Close();
            XplorerManager.Close();
            DeviceManager.Close();
            AccountManager.Save();
            SaveSettings(true);
            if (!string.IsNullOrEmpty(_exitMessage))
                Diagnose.AddEvent("Exit", EventType.Info, _exitMessage, !ShutDownNoQuestions);
        }

        #endregion

        #region Style bitmaps

        private static Bitmap ToBitmap(SKBitmap bitmap)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                return new Bitmap(data.ToArray());
        }

        private static SKBitmap ToSKBitmap(Bitmap bitmap)
        {
            return SKBitmap.Decode(bitmap.ToByteArray(ImageFormat.Png));
        }

        /// <summary>
        /// Reads a symbol from a stream, SVG when the type or file name says so, and scales it so its
        /// longer side is size pixels (0 keeps its own size); with no stream, a blank square of size
        /// pixels.
        /// </summary>
        private static Bitmap LoadStyleBitmap(object source, string type, int size)
        {
            if (!(source is Stream stream))
                return new Bitmap(size, size, PixelFormat.Format32bppRgba);
            if (type != null && type.EndsWith("svg", StringComparison.OrdinalIgnoreCase))
                return SkiaConversions.LoadSvgBitmap(stream, size > 0 ? size : 20);

            using (var bitmap = SKBitmap.Decode(stream))
            {
                if (bitmap == null)
                    return null;
                if (size <= 0 || Math.Max(bitmap.Width, bitmap.Height) == size)
                    return ToBitmap(bitmap);
                var scale = (float)size / Math.Max(bitmap.Width, bitmap.Height);
                var info = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
                using (var scaled = bitmap.Resize(info, SKFilterQuality.High))
                    return ToBitmap(scaled);
            }
        }

        /// <summary>
        /// The light pixels of a symbol take the inner colour, the dark ones the outer colour, each
        /// keeping its shade and transparency; inner colour 0 or no outer colour leaves those pixels
        /// as they are.
        /// </summary>
        private static Bitmap ChangeStyleColors(Bitmap bitmap, int inner, int? outer)
        {
            if (bitmap == null || inner == 0 && outer == null)
                return bitmap;
            using (var sk = ToSKBitmap(bitmap))
            {
                var innercolor = new SKColor((uint)inner);
                var outercolor = new SKColor((uint)(outer ?? 0));
                for (int y = 0; y < sk.Height; y++)
                {
                    for (int x = 0; x < sk.Width; x++)
                    {
                        var p = sk.GetPixel(x, y);
                        if (p.Alpha == 0)
                            continue;
                        var light = (0.299f * p.Red + 0.587f * p.Green + 0.114f * p.Blue) / 255f;
                        if (light >= 0.5f && inner != 0)
                            sk.SetPixel(x, y, new SKColor((byte)(innercolor.Red * light), (byte)(innercolor.Green * light), (byte)(innercolor.Blue * light), p.Alpha));
                        else if (light < 0.5f && outer != null)
                            sk.SetPixel(x, y, new SKColor((byte)(outercolor.Red * (1 - light)), (byte)(outercolor.Green * (1 - light)), (byte)(outercolor.Blue * (1 - light)), p.Alpha));
                    }
                }
                return ToBitmap(sk);
            }
        }

        /// <summary>
        /// Draws the icon over the whole image.
        /// </summary>
        private static Bitmap MergeBitmaps(Bitmap image, Bitmap icon)
        {
            if (image == null || icon == null)
                return image ?? icon;
            using (var sk = ToSKBitmap(image))
            using (var overlay = ToSKBitmap(icon))
            using (var canvas = new SKCanvas(sk))
            {
                canvas.DrawBitmap(overlay, new SKRect(0, 0, sk.Width, sk.Height));
                canvas.Flush();
                return ToBitmap(sk);
            }
        }

        /// <summary>
        /// Routes, tracks and drawings show as a stroke in their colour across a square of size
        /// pixels.
        /// </summary>
        private static Bitmap RenderStyleBitmap(IMarkStyle style, int size)
        {
            using (var sk = new SKBitmap(size, size))
            using (var canvas = new SKCanvas(sk))
            using (var paint = new SKPaint { Color = new SKColor((uint)style.Color1), StrokeWidth = Math.Max(2, size / 5), IsAntialias = true, StrokeCap = SKStrokeCap.Round })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawLine(size * 0.15f, size * 0.85f, size * 0.85f, size * 0.15f, paint);
                canvas.Flush();
                return ToBitmap(sk);
            }
        }

        #endregion
    }
}
