using AppKit;
using Eto.Drawing;
using Eto.Forms;
using LanraVia;
using LanraVia.Diagnose;
using LanraVia.Localization;
using BelviVo.UI;
using BelviVo.UI.Controls;
using BelviVo.UI.Icons;
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;



namespace BelviVo
{
    /// <summary>
    /// Static helpers shared by the desktop UI: platform checks, resources, dialogs, links and
    /// process start.
    /// </summary>
    public class Helper
    {
        public static void RedrawPlease()
        {

        }


        /// <summary>
        /// Number formats for raw values: two to five decimals, and full precision for degrees.
        /// </summary>
        public const string DisplayformatSignifkant2to5 = "0.00###";
        public const string DisplayformatDouble = "0.0#############";

        /// <summary>
        /// Put before the text of a command the licence does not allow.
        /// </summary>
        public const string _NoEntrySign = "\u26D4 ";

        /// <summary>
        /// Put after the text of a setting that takes effect only after a restart.
        /// </summary>
        public static string _RequireRestart => AppResources.PleaseRestartApp;

        /// <summary>
        /// is the process (currently running) in 64 bit mode?
        /// </summary>
        public static bool Is64 { get { return IntPtr.Size == 8; } }

        /// <summary>
        /// running with WPF
        /// </summary>
        public static bool IsWpf { get { return Application.Instance.Platform.IsWpf; } }

        /// <summary>
        /// running with WinForms
        /// </summary>
        public static bool IsWinForms { get { return Application.Instance.Platform.IsWinForms; } }

        /// <summary>
        /// we are running on some form on Windows (Mono or native)
        /// </summary>
        public static bool IsWindows { get { return IsWpf || IsWinForms; } }

        /// <summary>
        /// we are running on a Mac system
        /// </summary>
        public static bool IsMac { get { return Application.Instance.Platform.IsMac; } }

        public static string AppExePath { get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); } }

        /// <summary>
        /// gets the full name of the first resource whose name contains the given text
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetResource(Type type, string name)
        {
            // https://msdn.microsoft.com/en-us/library/ms228996.aspx
            var res = type.Assembly.GetManifestResourceNames();

            // Only the first match is returned; null when no name contains the text.
            var n = res.FirstOrDefault(m => m.ContainsCaseInvariant(name));
            return n;
        }

        public static string ReleaseNotes
        {
            get
            {
                try
                {
                    // Read errors are returned as the text itself rather than thrown.
                    return File.ReadAllText(StringTable.Get(141476), Encoding.Default);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        public static string LicenseText
        {
            get
            {
                try
                {
                    // The license file name is formatted with the resource language, so each
                    // language needs its own file.
                    return File.ReadAllText(string.Format(StringTable.Get(141510), AppResources.ResourceLanguage), Encoding.UTF7);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        /// <summary>
        /// read the containe of a text file in the resource of an assembly
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="resourcename"></param>
        /// <returns></returns>
        public static string GetResourceText(Type obj, string resourcename)
        {
            string res;
            // Throws when the resource name does not exist, since the stream is then null.
            using (Stream stream = obj.Assembly.GetManifestResourceStream(resourcename))
            using (StreamReader reader = new StreamReader(stream))
            {
                res = reader.ReadToEnd();
            }
            return res;
        }

        /// <summary>
        /// the local filter file is optional; if present, the first existing folder
        /// listed in it is returned as filter
        /// </summary>
        /// <param name="sourcefolder"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static bool ReadLocalFilterFile(string sourcefolder, out string filter)
        {
            filter = "";
            try
            {
                string glob = Path.Combine(sourcefolder, StringTable.Get(141556));
                if (!File.Exists(glob))
                {
                    return true;
                }
                filter = "";

                foreach (string dir in File.ReadAllLines(glob))
                {
                    if (Directory.Exists(dir))
                    {
                        filter = dir;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(filter))
                {
                    // A filter file listing no existing folder is an error and includes the file
                    // text in the message.
                    throw new Exception(string.Format(StringTable.Get(141594), glob, File.ReadAllText(glob)));
                }
                return true;
            }
            catch (Exception e)
            {
                QvxApp.SetExitMessage(e.Message);
                return false;
            }
        }


        /// <summary>
        /// ask a confirmation of the user
        /// </summary>
        /// <param name="question"></param>
        /// <param name="title"></param>
        /// <param name="defaultanswer"></param>
        /// <returns></returns>
        public static bool AskYesNo(string question, string title=null, MessageBoxDefaultButton defaultanswer=MessageBoxDefaultButton.Yes)
        {
            // Defaults to "no" so that a shutdown without questions never confirms anything.
            bool answer = false;

            if (QvxApp.ShutDownNoQuestions)
                return answer;

            // Invoke blocks until the dialog closes, so answer is set before it is returned, even
            // when called off the UI thread.
            Application.Instance.Invoke(() =>
            {
                if (title == null)
                    title = QvxApp.ActualVersion.Name;
                answer = MessageBox.Show(question, title, MessageBoxButtons.YesNo, MessageBoxType.Question, defaultanswer) == DialogResult.Yes;
                // The answer is tagged with the question cut to 40 characters, and 1 for yes, 0
                // for no.
                Localytics.TagEvent(Localytics.eCustomEvent.AskDialogAnswer, question.Ellipse(40, false, true), answer ? 1 : 0, "");
            }
            );
            return answer;
        }

        public static bool AskCancel(string question, string title = null, MessageBoxDefaultButton defaultanswer = MessageBoxDefaultButton.OK)
        {
            bool answer = false;

            if (QvxApp.ShutDownNoQuestions)
                return answer;

            Application.Instance.Invoke(() =>
            {
                if (title == null)
                    title = QvxApp.ActualVersion.Name;
                answer = MessageBox.Show(question, title, MessageBoxButtons.OKCancel, MessageBoxType.Question, defaultanswer) == DialogResult.Ok;
                Localytics.TagEvent(Localytics.eCustomEvent.AskDialogAnswer, question.Ellipse(40, false, true), answer ? 1 : 0, "");
            }
            );
            return answer;
        }


        public static DialogResult AskYesNoCancel(string question, string title = null, MessageBoxDefaultButton defaultanswer = MessageBoxDefaultButton.Cancel)
        {
            // Cancel is returned when questions are suppressed during shutdown.
            DialogResult answer = DialogResult.Cancel;

            if (QvxApp.ShutDownNoQuestions)
                return answer;

            Application.Instance.Invoke(() =>
            {
                if (title == null)
                    title = QvxApp.ActualVersion.Name;
                answer = MessageBox.Show(question, title, MessageBoxButtons.YesNoCancel, MessageBoxType.Question, defaultanswer);
                // The tag records the numeric DialogResult value.
                Localytics.TagEvent(Localytics.eCustomEvent.AskDialogAnswer, question.Ellipse(40, false, true), (int)answer, "");
            }
            );
            return answer;
        }

        public static void ExceptionHandler(Exception e, bool stacktrace = false, string title = null)
        {
            // AsyncInvoke returns at once, so callers do not wait for the error box.
            Application.Instance.AsyncInvoke (() =>
                {
                    var text = HelperX.CreateExeptionMessage(e, stacktrace, null);
                    if (!string.IsNullOrEmpty(title))
                    {
                        MessageBox.Show(title + Environment.NewLine + Environment.NewLine + text, MessageBoxType.Error);
                    }
                    else
                    {
                        MessageBox.Show(text, MessageBoxType.Error);
                    }
                });
        }

        /// <summary>
        /// Writes the text into the diagnose log.
        /// </summary>
        public static void Log(string text)
        {
            QvxApp.Diagnose?.AddEvent(nameof(Helper), EventType.Info, text);
        }

        /// <summary>
        /// Writes the exception into the diagnose log; with showmessage it is shown to the user as
        /// well, the info as the title of the box.
        /// </summary>
        public static void LogException(Exception e, bool showmessage = false, string info = null)
        {
            var text = HelperX.CreateExeptionMessage(e, false, null);
            QvxApp.Diagnose?.AddEvent(nameof(Helper), EventType.NonCriticalError, string.IsNullOrEmpty(info) ? text : info + ": " + text);
            if (showmessage)
                ExceptionHandler(e, false, info);
        }

        /// <summary>
        /// Tells the user that something failed.
        /// </summary>
        public static void ShowFailedNotice(string message)
        {
            ShowMessageBox(message, MessageBoxType.Error);
        }

        /// <summary>
        /// Shows a message with the given buttons and waits for the answer; a shutdown without
        /// questions answers Cancel.
        /// </summary>
        public static DialogResult ShowMessage(string message, string title, MessageBoxButtons buttons)
        {
            DialogResult answer = DialogResult.Cancel;

            if (QvxApp.ShutDownNoQuestions)
                return answer;

            Application.Instance.Invoke(() =>
            {
                answer = MessageBox.Show(message, title ?? QvxApp.ActualVersion.Name, buttons, MessageBoxType.Question);
            });
            return answer;
        }

        /// <summary>
        /// The file as a file:// url, for the web view.
        /// </summary>
        public static string GetFileUrl(string path)
        {
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }

        /// <summary>
        /// True for a datatype the program knows as one kind of data.
        /// </summary>
        public static bool IsDatatypeType(LanraVia.Db.EnumsConsts.eDatatypes datatype)
        {
            return Enum.IsDefined(typeof(LanraVia.Db.EnumsConsts.eDatatypes), datatype);
        }

        /// <summary>
        /// shows a message for the user
        /// </summary>
        /// <param name="message"></param>
        public static void ShowMessageBox(string message, MessageBoxType type = MessageBoxType.Information)
        {
            // Empty messages show no box.
            if (string.IsNullOrEmpty(message))
                return;
            Application.Instance.AsyncInvoke(() =>
           MessageBox.Show(message, StringTable.Get(153716), type));
        }


        /// <summary>
        /// send an email request to the email client
        /// </summary>
        public static void BrowseMailTo()
        {
            var body = new[]
            {
                StringTable.Get(141292),
                StringTable.Get(141308),
                StringTable.Get(141324),
                StringTable.Get(141340)
            };
            // Body lines are joined by a string-table separator before being placed in the mailto
            // text.
            string textBody = string.Join(StringTable.Get(5766), body);
            mailto(StringTable.Get(136802), StringTable.Get(141374), textBody);
        }

        /// <summary>
        /// Open the email client using a mailto: URI
        /// </summary>
        /// <param name="mailto"></param>
        /// <param name="subject"></param>
        /// <param name="textBody"></param>
        public static void mailto(string mailto, string subject, string textBody)
        {
            string textSubject = subject;
            // The mailto format fills recipient, subject and body in that order; the text is not
            // escaped here.
            System.Diagnostics.Process.Start(string.Format(StringTable.Get(141410), mailto, textSubject, textBody));

        }

        /// <summary>
        /// browse the easyqlik wiki
        /// Eine bestimmte oder die Hauptseite im WIki aufrufen
        /// </summary>
        /// <param name="page"></param>
        public static void WikiPageBrowse(string page)
        {
            OpenApp(WikiUrl(page));
        }

        public static string WikiUrl(string page)
        {
            // WikiBase is a format string taking the resource language, then the page.
            return string.Format(QvxApp.OemConfig.WikiBase, AppResources.ResourceLanguage, page);
        }

        /// <summary>
        /// Create a directory, if it does not exists.
        /// If a sub directory is given, it's created as well, if not there
        /// </summary>
        /// <param name="folder"></param>
        public static bool CreateDirectory(string folder, string subfolder = "")
        {
            try
            {
                // Directory.CreateDirectory also creates missing parents and succeeds when the
                // folder exists.
                Directory.CreateDirectory(string.IsNullOrEmpty(subfolder) ? folder : Path.Combine(folder, subfolder));
                return true;
            }
            catch (Exception)
            {
                // e.message gibt Auskunft, allerdings sind weitere msgboxen nicht hilfreich
                return false;
            }
        }

        public static int ProcessCount()
        {
            return Process.GetProcessesByName(StringTable.Get(141276)).Length;
        }

        public static int StartProcess(string exe)
        {
            string stdout, stderr;
            return StartProcessHidden(exe, out stdout, out stderr, "", false, false, null);
        }

        public static int StartProcess(string exe, string cmd)
        {
            string stdout, stderr;
            return StartProcessHidden(exe, out stdout, out stderr, cmd, false, false, null);
        }

        /// <summary>
        /// starts a process by opening the file in the workspace
        /// </summary>
        /// <param name="exe"></param>
        /// <returns></returns>
        public static int StartProcessHidden(string exe,
            out string stdout,
            out string stderr,
            string cmd = "",
            bool waitForExit = false,
            bool captureoutput = false,
            string info = null)
        {
            // Output is never captured here; both stay empty whatever the flags are.
            stdout = String.Empty;
            stderr = String.Empty;
            try
            {
#pragma warning disable 618
                // The file is opened through the Mac workspace; cmd, wait and capture arguments
                // are ignored, so 0 means only that opening did not throw.
                AppKit.NSWorkspace.SharedWorkspace.OpenFile(exe);
#pragma warning restore 618
                return 0;
            }
            catch (Exception e)
            {
                ExceptionHandler(e, false, null);
                return -1;
            }
        }

        /// <summary>
        /// open a anything in an external app 
        /// </summary>
        /// <param name="url">url or filename</param>
        /// <returns></returns>
        public static void OpenApp(string url)
        {
            try
            {
                // Xamarin only deals in escaped urls, so we need to convert the orginal uri
                // WPF/Eto and Mono supports http://host/?q=c%23 in the URI
                // however Windows seems to mess up the address before requesting the address from WPF
                String finalUrl = url.IsWebUrl() ? url.EscapeUriStringEx() : url;
                Application.Instance.Open(finalUrl);
            }
            catch (Exception ex)
            {
                // The URL is shown as the title of the error box.
                ExceptionHandler(ex, false, url);
            }
        }


        /// <summary>
        /// Always true; the message is not used.
        /// </summary>
        static public bool ReportUnique(string message)
        {
            return true;
        }

        static public void Todo(string message = "")
        {
            Helper.ShowMessageBox(StringTable.Get(141796) + message);
        }
    }

}
