using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanraVia;
using LanraVia.Localization;
using LanraVia.Navi.Profiles;

namespace BelviVo
{
    /// <summary>
    /// The routing files in the routing folder that the file-based engines read: *.qmr for the QMR
    /// engine, *.qgbfs for HERE (Telogis). Profiles name their file by its file name.
    /// </summary>
    public static class RouterDbFactory
    {
        static List<string> _files = new List<string>();

        /// <summary>
        /// Raised after the routing folder was read again.
        /// </summary>
        public static event Action OnRouterDbsChanged;

        static string Extension(OptionFlags engine)
        {
            if (engine.HasFlag(OptionFlags.EngineOnroadQMR))
                return ".qmr";
            if (engine.HasFlag(OptionFlags.EngineOnroadTelogis))
                return ".qgbfs";
            return null;
        }

        /// <summary>
        /// Reads the routing folder, its subfolders included, and tells the listeners.
        /// </summary>
        public static void RefresRoutingFiles()
        {
            var files = Directory.Exists(QvxApp.RoutingRoot)
                ? Directory.GetFiles(QvxApp.RoutingRoot, "*", SearchOption.AllDirectories)
                    .Where(f => f.EndsWithCaseInvariant(".qmr") || f.EndsWithCaseInvariant(".qgbfs"))
                    .OrderBy(f => Path.GetFileName(f), StringComparer.CurrentCultureIgnoreCase).ToList()
                : new List<string>();
            lock (_files)
                _files = files;
            OnRouterDbsChanged?.Invoke();
        }

        static List<string> PathsOf(OptionFlags engine)
        {
            var ext = Extension(engine);
            lock (_files)
                return ext == null ? new List<string>() : _files.Where(f => f.EndsWithCaseInvariant(ext)).ToList();
        }

        /// <summary>
        /// The file names of the engine's routing files.
        /// </summary>
        public static List<string> GetFiles(OptionFlags engine)
        {
            return PathsOf(engine).Select(Path.GetFileName).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// The names the picker shows for GetFiles, in the same order.
        /// </summary>
        public static List<string> GetNames(OptionFlags engine)
        {
            return GetFiles(engine).Select(Path.GetFileNameWithoutExtension).ToList();
        }

        /// <summary>
        /// The file itself when the engine has it, else the engine's first file, else defaultfile.
        /// </summary>
        public static string FindFile(string routerdb, OptionFlags engine, string defaultfile)
        {
            var files = GetFiles(engine);
            var found = files.FirstOrDefault(f => string.Equals(f, routerdb, StringComparison.CurrentCultureIgnoreCase));
            return found ?? files.FirstOrDefault() ?? defaultfile;
        }

        /// <summary>
        /// Older copies of a QMR file: where one file name stands in several folders, all but the
        /// newest one.
        /// </summary>
        static List<string> OldQmrs()
        {
            return PathsOf(OptionFlags.EngineOnroadQMR)
                .GroupBy(f => Path.GetFileName(f), StringComparer.CurrentCultureIgnoreCase)
                .SelectMany(g => g.OrderByDescending(File.GetLastWriteTimeUtc).Skip(1))
                .ToList();
        }

        /// <summary>
        /// Whether there are older copies of QMR files; question asks whether to delete them.
        /// </summary>
        public static bool CheckDeleteOldQmr(out string question)
        {
            var old = OldQmrs();
            question = old.Count == 0 ? string.Empty : AppResources.TextDeleteQuestion + Environment.NewLine + string.Join(Environment.NewLine, old);
            return old.Count > 0;
        }

        /// <summary>
        /// Deletes the older copies of QMR files; errormsg tells which could not be deleted.
        /// </summary>
        public static bool DeleteOldQmr(out string errormsg)
        {
            errormsg = string.Empty;
            foreach (var file in OldQmrs())
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    HelperX.AddLine(ref errormsg, file + ": " + ex.Message);
                }
            }
            RefresRoutingFiles();
            return string.IsNullOrEmpty(errormsg);
        }

        /// <summary>
        /// Whether at least one QMR file is installed; errormsg says where to put one.
        /// </summary>
        public static bool CheckIsThereAnyQmr(out string errormsg)
        {
            var any = PathsOf(OptionFlags.EngineOnroadQMR).Count > 0;
            errormsg = any ? string.Empty : AppResources.MessageRoutingHint + Environment.NewLine + QvxApp.RoutingRoot;
            return any;
        }

        /// <summary>
        /// Copies a routing file into the routing folder, unless it is there already, and reads the
        /// folder again.
        /// </summary>
        public static async Task Import(string file, ReportProgressDelegate progress)
        {
            try
            {
                var dest = Path.Combine(QvxApp.RoutingRoot, Path.GetFileName(file));
                if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(dest), StringComparison.Ordinal))
                {
                    Directory.CreateDirectory(QvxApp.RoutingRoot);
                    progress?.Invoke(Path.GetFileName(file), eReportStatus.Busy);
                    await Task.Run(() => File.Copy(file, dest, true));
                }
                RefresRoutingFiles();
                progress?.Invoke(Path.GetFileName(file), eReportStatus.Finished);
            }
            catch (Exception ex)
            {
                progress?.Invoke(ex.Message, eReportStatus.Error);
            }
        }
    }
}
