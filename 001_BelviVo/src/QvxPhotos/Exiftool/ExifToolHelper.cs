/*
 * Checks for the ExifTool executable at a fixed relative path and returns true if it is there;
 * otherwise it shows a prompt, opens the ExifTool website if the prompt returns true, and returns
 * false.
 */
using Eto.Forms;
using BelviVo;
using System.IO;

namespace QvxPhotos.Exiftool
{
    internal class ExifToolHelper
    {
        private bool ExifToolExe(out string exe)
        {
            exe = @"Exiftool\exiftool(-k).exe";
            if (File.Exists(exe)) return true;

            if (Helper.AskCancel(QvLoc.Resources.Resources7.r6157, null, MessageBoxDefaultButton.Yes))
            {
                Helper.OpenApp(@"https://exiftool.org/");
            }
            return false;
        }
    }
}
