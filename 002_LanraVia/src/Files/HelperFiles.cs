using System;
using System.IO;
using System.Runtime.CompilerServices;
using LanraVia.Db;
using LanraVia.Localization;

namespace LanraVia.Files
{
    public class HelperFiles
    {
        /// <summary>
        /// Checks the needfile for drive or directory:Path for example:
        /// \MyDir\directory\image.png      =path with directory                ->\MyDir\directory\image.png
        /// MapStreets.qmap                 =Filename without path              ->directory of alternativefile\MapStreets.qmap
        /// </summary>
        /// <param name="needfile"></param>
        /// <param name="alternativefile"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FullPath(string needfile, string alternativefile)
        {
            // Null or empty input yields an empty string rather than a path.
            if (String.IsNullOrEmpty(needfile)) 
                return string.Empty;
            // Does the path contains drive or directoryname
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(needfile)))
                return needfile;
            // Example: needfile "MapStreets.qmap", alternativefile "D:\\Maps\\a.cyterix" gives
            // "D:\\Maps\\MapStreets.qmap".
            return  Path.Combine( Path.GetDirectoryName(alternativefile) ,needfile);
        }
        
        /// <summary>
        /// If the file exists, then append _1, _2, ... to the filename until it is unused
        /// If the file is renamed, write a message to renamemessage
        /// </summary>
        /// <param name="file"></param>
        /// <param name="renamemessage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RenumberFileIfExist(string file, out string renamemessage)
        {
            // Stays empty when the name is free and nothing is renamed.
            renamemessage = String.Empty;
            
            if (!File.Exists(file))
                return file;
            
            var filenamenoext = Path.GetFileNameWithoutExtension(file);
            var fileext = Path.GetExtension(file);
            var directory = Path.GetDirectoryName(file);
            // Numbering starts at 1, so "a.gpx" becomes "a_1.gpx", then "a_2.gpx", until a free
            // name is found.
            int i = 0;
            string newfilenamenoext;
            string newfile;
            do
            {
                i++;
                // Despite its name, this holds the extension as well, e.g. "a_1.gpx", which is why
                // the message shows it.
                newfilenamenoext = filenamenoext + $"_{i}{fileext}";
                newfile = Path.Combine(directory, newfilenamenoext);
            } while (File.Exists(newfile));

            renamemessage = $"{filenamenoext} renamed to {newfilenamenoext}, because file exists already.";
            // Another writer can still take this name between the existence check and the caller's
            // use.
            return newfile;
        }
        /// <summary>
        /// Check if a path is a directory or not
        /// If the path not exists, return always false
        /// @"path" may localfile/remote file or http-link
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsDirectory(string path)
        {
            // Any failure, including a missing path, no access or an http link, is reported as not
            // a directory.
            try
            {
                FileAttributes attr = File.GetAttributes(path);
                bool b = false;
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    b = true;
                return b;
            }
            catch
            {
                return false;
            }
        }
    }


}
