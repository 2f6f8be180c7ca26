/*
 * Runs an external converter executable to turn the input file into a temporary GeoJSON file, then
 * imports that file through ImportManager and returns the imported marks. Error receives the
 * converter's stderr or the import error, and Result receives its stdout. Every failure path
 * returns an empty list. When the executable is missing, the user is asked whether to open a web
 * page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eto.Forms;
using LanraVia;
using LanraVia.Db;
using BelviVo;
using BelviVo.Import;

namespace BelviVo.Import
{
    class GpsBabelManager
    {
        public async Task<List<IMarkEx>> ImportFileThroughGpsBabel(string file, EnumsConsts.eDatatypes datatype)
        {
            var al = new List<IMarkEx>();
            if (!GetGpsBabelFullname(out var fn)) return al;
            var tmp1 = System.IO.Path.GetTempFileName() + ".geojson";

            var args = @"-t -i DL300AR -f """ + file + @""" -o GeoJSON -F """ + tmp1 + @""" ";
            // Because && binds tighter than ||, a nonzero exit code is accepted when stderr
            // contains "wrote", but a missing output file always counts as failure.
            if (Helper.StartProcessHidden(fn, out var std_out, out var std_err, args, true, true, null) != 0 && !std_err.ContainsCaseInvariant("wrote") ||
                !System.IO.File.Exists(tmp1)) { Error = std_err; return al; }
            Result = std_out;
            var im = new ImportManager(null);
            var newfile1 = false;
            newfile1 = await im.ImportFile(tmp1, datatype, null, null, false);
            if (newfile1) { al = im.ImportedMarks; } else Error = im.Error;
            // Deletion errors are swallowed so that the collected marks are still returned.
            try
            {
                System.IO.File.Delete(tmp1);
            }
            catch (Exception ) { }
            im = null;
            return al;
        }

        public string Error { get; private set; }

        public string Result { get; private set; }

        private bool GetGpsBabelFullname(out string fullname)
        {
            fullname = @"ApkAppxForm4/gpsbabel.exe";
            if (System.IO.File.Exists(fullname)) return true;
            if (Helper.AskYesNo(QvLoc.Resources.Resources7.r6157, null, MessageBoxDefaultButton.OK))
                // Open Update web site to browse for gpsbabel.exe
                Helper.OpenApp("http://www.vendor.example/update.php?add-ons");
            return false;
        }
    }
}
