/*
 * Handles file-system tasks on macOS: it reveals a file or folder in the workspace file viewer,
 * builds a user data path under the home folder, and turns a URL string into a local file path.
 * The methods are static and do not depend on each other.
 */
using System;
using System.IO;
using kG;
using AppKit;
using Foundation;
using LanraVia;
using LanraVia.Localization;
using CoreServices;
using Eto.Forms;
using CoreGraphics;
using ObjCRuntime;

namespace BelviVo.Native
{
    public class FileSystem
    {
        public FileSystem()
        {
                        pya.KLDsXz();
        }
        public static void ShowInFileViewer(string path)
        {
            // Files and folders both pass this check; any other path shows the not-found text with
            // the path on the next line.
            if (File.Exists(path) || Directory.Exists(path))
            {
                var myNSURL = NSUrl.FromFilename(path);
                var array = new NSUrl[] { myNSURL };
                NSWorkspace.SharedWorkspace.ActivateFileViewer(array);
            }
            else
            {
                Helper.ShowMessageBox(AppResources.MessageFileNotFound + Environment.NewLine + path);
            }
        }
        public static string GetUserDataPath()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), lyn.QeBC(155976));
        }
        public static string GetFilePathFromUrl(string p)
        {
            try
            {
                // A fixed prefix is removed before parsing; any exception falls through to the
                // empty-string result.
                p = p.Replace(lyn.QeBC(155998), "");
                var file = new NSUrl(p, false);
                string fileName = file.FilePathUrl.Path;
                return fileName;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
        public static void PlayAlertSound()
        {
        }
    }
}
