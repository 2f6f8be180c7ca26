/*
 * Holds process-wide settings and factory hooks that the host application fills in, so shared code
 * can read platform and host facts from one place. Every value lives in a static field behind
 * NoInlining accessors, with no locking. The navigation and geocoder factories are public delegate
 * fields that stay null until assigned. The shortcut properties at the end derive platform checks
 * from OS_Platform, Host and the UWP mobile flags, and MyHttpClient uses IsQvX and IsQv7 to choose
 * its User-Agent.
 */
namespace LanraVia
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    ///  in client projekt hinterlegen,
    ///  platform dependant class:
    /// </summary>
    public class PlatformDependant
    {
        /// <summary>
        /// Each navigation factory takes a route and its waypoint list and returns an INavi. The
        /// Qmr variant also receives a default file name.
        /// </summary>
        public delegate LanraVia.Navi.INavi NaviTelogisCreateDelegate(LanraVia.Db.Route route, System.Collections.Generic.List<LanraVia.Db.RouteWaypoint> rwps);

        /// <summary>
        /// Stays null until the host assigns it, so invoking it while unset throws
        /// NullReferenceException.
        /// </summary>
        public static NaviTelogisCreateDelegate CreateTelogisNavi;

        public delegate LanraVia.Navi.INavi NaviQmrCreateDelegate(LanraVia.Db.Route route, System.Collections.Generic.List<LanraVia.Db.RouteWaypoint> rwps, string defaultqmrfile);

        public static NaviQmrCreateDelegate CreateQmrNavi;

        public delegate LanraVia.Navi.INavi NaviHereCreateDelegate(LanraVia.Db.Route route, System.Collections.Generic.List<LanraVia.Db.RouteWaypoint> rwps);

        public static NaviHereCreateDelegate CreateHereNavi;

        public delegate LanraVia.Portal.IOnlinePortal GeocodingHereCreateDelegate();

        public static GeocodingHereCreateDelegate CreateHereGeocoder;

        /// <summary>
        /// will be set somewhere at application startup
        /// </summary>
        private static string _appDataRootFolder;

        /// <summary>
        /// Has no default, so it returns null until it is set.
        /// </summary>
        public static string AppDataRootFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _appDataRootFolder; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _appDataRootFolder = value; }
        }

        public enum HostApp { Qvm3, QvX1 }

        /// <summary>
        /// Defaults to Qvm3, so IsQvX stays false until Host is set to QvX1.
        /// </summary>
        static HostApp _host = HostApp.Qvm3;

        public static HostApp Host
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _host; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _host = value; }
        }

        static bool _offline = false;

        public static bool Offline
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _offline; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _offline = value; }
        }

        static bool _writeableDbs = true;

        public static bool WriteableDbs
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _writeableDbs; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _writeableDbs = value; }
        }

        /// <summary>
        /// The shortcuts below test only WindowsQv7, IOS, AndroidXF and WindowsUwpXF. The other
        /// members are stored here but never compared in this class.
        /// </summary>
        public enum OS
        {
            _WindowsstoreappPhone,
            _Windowsstoreapp,
            _WP8,
            Android,
            IOS,
            AndroidXF,
            _WindowsstoreappPhoneXF,
            WindowsUwpXF,
            dontknow,
            WindowsQv7,
            MacOS,
            Windows
        }

        /// <summary>
        /// Starts as dontknow, so IsQv7, IsIOS, IsAndroid and IsUWP all report false until
        /// OS_Platform is set.
        /// </summary>
        private static OS _os = OS.dontknow;

        public static OS OS_Platform
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _os; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The value is stored before the check, so setting AndroidXF both changes the
                // platform and throws. A caller that catches the exception still sees OS_Platform
                // as AndroidXF and IsAndroid as true.
                _os = value;
                if (_os == OS.AndroidXF) { throw new Exception("QvX.dll, set build-argument ANDROID"); }
            }
        }

        private static string _theme = string.Empty;

        public static string Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _theme; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _theme = value; }
        }

        private static string _applicationTitle;

        public static string ApplicationTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _applicationTitle; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _applicationTitle = value; }
        }

        static string _short = "QV???";

        public static string AppNameShort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _short; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _short = value; }
        }

        static string _readme;

        public static string Readme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _readme; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _readme = value; }
        }

        static string _suffix;

        public static string FileSuffix
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _suffix; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _suffix = value; }
        }

        static string _backcolerhex;

        public static string BackcolorHex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _backcolerhex; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _backcolerhex = value; }
        }

        static bool _iserx = false;

        public static bool IsERX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _iserx; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _iserx = value; }
        }

        static string _debugappmode = string.Empty;

        public static string DebugAppMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _debugappmode; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _debugappmode = value; }
        }

        static bool _isadmintesting = false;

        public static bool IsAdminTesting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isadmintesting; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _isadmintesting = value; }
        }

        #region Some shorcuts goes here

        /// <summary>
        /// True only for WindowsQv7. The plain Windows member does not count.
        /// </summary>
        public static bool IsQv7
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PlatformDependant.OS_Platform == OS.WindowsQv7; }
        }

        public static bool IsIOS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PlatformDependant.OS_Platform == OS.IOS; }
        }

        /// <summary>
        /// Matches AndroidXF, not the Android member.
        /// </summary>
        public static bool IsAndroid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PlatformDependant.OS_Platform == OS.AndroidXF; }
        }

        public static bool IsUWP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PlatformDependant.OS_Platform == OS.WindowsUwpXF; }
        }

        static bool _isUWPmobile = false;

        public static bool IsUWPMobile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isUWPmobile; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _isUWPmobile = value; }
        }

        static bool _isUWPmobiledarktheme = false;

        public static bool IsUWPMobileDarkTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isUWPmobiledarktheme; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _isUWPmobiledarktheme = value; }
        }

        /// <summary>
        /// Depends on Host rather than OS_Platform, so it can be true together with any OS value.
        /// </summary>
        public static bool IsQvX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return PlatformDependant.Host == HostApp.QvX1; }
        }

        public static bool IsQVM
        {
            // True on IOS, AndroidXF or WindowsUwpXF, or when either UWP mobile flag is set,
            // whatever OS_Platform says. WindowsQv7 and Windows give false unless a flag is set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsIOS || IsAndroid || IsUWP || IsUWPMobile || IsUWPMobileDarkTheme; }
        }

        #endregion Some shorcuts goes here
    }
}
