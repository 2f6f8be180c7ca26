/*
 * Supplies platform facts to shared code: a board identifier read from an external process's
 * output, a platform name, an OS version string, and a beep used as vibration. GetBoardIds returns
 * a list with at most one entry, and an empty list when anything fails. GetCurrentLocation returns
 * null, so callers get no location from this class.
 */
using System;
using LanraVia;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Foundation;
using kG;

namespace BelviVo.Native
{
    public class Hardware
    {
        public Hardware()
        {
                        pya.KLDsXz();
        }
        public static void Initialize() { }
        public static List<string> GetBoardIds()
        {
            try
            {
                string boardId;
                string terminal = lyn.QeBC(155800);
                using (Process process = new Process())
                {
                    // The first capture of group 1 in the pattern's first match becomes the board
                    // id; if nothing matches, Captures[0] throws and the catch returns an empty
                    // list.
                    Regex regex = new Regex(terminal);
                    process.StartInfo = new ProcessStartInfo(lyn.QeBC(155872), lyn.QeBC(155906));
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();
                    // Output is read to the end before WaitForExit, so the child cannot block on a
                    // full output pipe while the parent waits.
                    string output = process.StandardOutput.ReadToEnd();
                    boardId = regex.Match(output).Groups[1].Captures[0].Value;
                    process.WaitForExit();
                }
                if (!string.IsNullOrEmpty(boardId))
                {
                    return new List<string> { boardId };
                }
            }
            catch (Exception)
            {
            }
            return new List<string>();
        }
        /// <summary>
        /// A Mac has no vibration motor; the terminal bell stands in for it.
        /// </summary>
        public static void Vibrate()
        {
            Console.Beep();
        }

        public static string GetPlatformName()
        {
            return lyn.QeBC(120630);
        }
        public static string GetOsVersion()
        {
            // A fixed prefix followed by the Foundation version text.
            return lyn.QeBC(155960) + NSProcessInfo.ProcessInfo.OperatingSystemVersionString;
        }
        internal static kG.IdGroup GetCurrentLocation()
        {
            return null;
        }
    }
}
