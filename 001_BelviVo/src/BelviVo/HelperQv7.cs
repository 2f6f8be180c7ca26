/*
 * Drives an external legacy program through the paths in QV7Exe and QV7MyData, which every method
 * here reads and only this class can set. ReadParameters runs the program with a query that writes
 * its answer into a temp file, then parses that file into a PostLoadAction. yrk loads the legacy
 * account file and has it checked again. Run passes an output folder and the overlays to the
 * program and relays progress while it works. ReadParameters and yrk report failure as null with
 * an out message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Eto.Forms;
using LanraVia;
using LanraVia.Localization;

namespace BelviVo
{
    public class HelperQv7
    {
        public static string QV7Exe { get; private set; }

        public static string QV7MyData { get; private set; }

        public static bool IsAvailable(out string reason)
        {
            reason = String.Empty;
            reason = StringTable.Get(140726);
            return false;
        }

        internal static PostLoadAction ReadParameters(out string errormessage)
        {
            try
            {
                errormessage = string.Empty;

                string q = StringTable.Get(140804);
                string outfile = Path.Combine(QvxApp.TempDir, StringTable.Get(140864));
                // The old answer file is removed first, so a file found after the run can only
                // come from this run.
                File.Delete(outfile);
                string cmd = StringTable.Get(140886) + q + StringTable.Get(1304) + outfile;

                string stdout;
                string stderr;
                int r = Helper.StartProcessHidden(QV7Exe, out stdout, out stderr, cmd, true, true, null);

                // A missing file takes precedence over the return code: with no file there is
                // nothing to show, so a fixed message is used.
                if (!File.Exists(outfile))
                {
                    errormessage = StringTable.Get(140930);
                    return null;
                }
                // On a negative result the file holds the error text, which becomes the message;
                // the file is removed in this case too.
                if (r < 0)
                {
                    errormessage = File.ReadAllText(outfile);
                    File.Delete(outfile);
                    return null;
                }

                PostLoadAction read = PostLoadAction.Parse(File.ReadAllText(outfile));
                File.Delete(outfile);
                return read;
            }
            catch (Exception e)
            {
                errormessage = e.Message;
            }
            return null;
        }


        /// <summary>
        /// Reads the account of the legacy installation from its data folder. As with the
        /// program's own account, only the login and the customer are taken from the file: the
        /// client, the verified flag and the licences come from the licence server again. Null,
        /// with the reason in message, when no account can be read.
        /// </summary>
        internal static kG.AAI yrk(out string message)
        {
            message = string.Empty;
            try
            {
                string file = Path.Combine(QV7MyData ?? string.Empty, "Account.json");
                if (!File.Exists(file))
                {
                    message = file;
                    return null;
                }
                kG.AAI account = HelperX.DeserialiseJsonString<kG.AAI>(File.ReadAllText(file), false);
                if (account == null)
                {
                    message = file;
                    return null;
                }
                // The modules, client and verified flag read from the file are cleared here, so
                // none of them survive if the check fails or throws.
                account.Modules = new List<kG.W7r>();
                account.ClientId = 0;
                account.Verified = false;
                var login = new LanraVia.User.Authentification { UserPassword64 = account.Auth64 };
                // The async checks are awaited by blocking; any exception they raise lands in the
                // catch and becomes the message.
                account.Verified = kG.h5G.U8t(account, login).GetAwaiter().GetResult();
                if (account.Verified)
                {
                    account.Modules = kG.h5G.W8J(account.ClientId).GetAwaiter().GetResult();
                }
                return account;
            }
            catch (Exception e)
            {
                message = e.Message;
            }
            return null;
        }

        public static int Run(List<string> overlays, string outputpath, ReportProgressDelegate reportprogress)
        {
            int runs = 0;
            // When a process of that name is already running, the user is warned and nothing is
            // started, giving 0 runs.
            if (Process.GetProcessesByName(StringTable.Get(140996)).Length > 0)
            {
                Helper.ShowMessageBox(StringTable.Get(141008), MessageBoxType.Warning);
                return 0;
            }

            // The argument string is a prefix, then, for the output folder and for each overlay in
            // list order, the same opening piece, the value and a closing piece; two overlays give
            // three such groups.
            string tempfile = StringTable.Get(141146)
                + StringTable.Get(141176)
                + outputpath
                + StringTable.Get(141184);
            foreach (string overlay in overlays)
            {
                tempfile += StringTable.Get(141176) + overlay + StringTable.Get(141214);
            }

            string logfile = Path.Combine(outputpath, StringTable.Get(141220));

            // forward logging
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = outputpath;
            watcher.NotifyFilter = (NotifyFilters.LastWrite
                | NotifyFilters.FileName
                | NotifyFilters.LastAccess);
            watcher.EnableRaisingEvents = true;
            watcher.Filter = StringTable.Get(133716);
            // Each file created in the output folder that matches the filter is reported with the
            // Running status while the program works.
            watcher.Created += delegate (object sender, FileSystemEventArgs e)
            {
                reportprogress(e.Name + StringTable.Get(120522), eReportStatus.Running, 0);
            };

            string stdout;
            string stderr;
            int r = Helper.StartProcessHidden(QV7Exe, out stdout, out stderr, tempfile, true, true, null);
            // Only a positive return value is added to runs; zero and negative results leave runs
            // at 0.
            if (r > 0)
            {
                runs += r;
            }

            // The log left in the output folder is passed on whole, with the Deactivated status,
            // after StartProcessHidden returns.
            if (File.Exists(logfile))
            {
                reportprogress(File.ReadAllText(logfile), eReportStatus.Deactivated, 0);
            }

            return runs;
        }
    }
}
