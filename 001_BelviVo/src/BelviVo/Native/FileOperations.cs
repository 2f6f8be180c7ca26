using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanraVia.Files;

namespace BelviVo.Native
{
    /// <summary>
    /// The program's file system access on the local disk; deleting goes to the trash.
    /// </summary>
    public class FileOperations : IFileOperations
    {
        public string CopyFile(string sourcepathfile, string destpathfile, bool movefile, bool overwrite_if_exists)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destpathfile));
            if (movefile)
                File.Move(sourcepathfile, destpathfile, overwrite_if_exists);
            else
                File.Copy(sourcepathfile, destpathfile, overwrite_if_exists);
            return destpathfile;
        }

        public void DeleteToTrashbin(string pathorfile)
        {
            Recycle.MoveToTrash(pathorfile);
        }

        /// <summary>
        /// The pattern may be a file name, a wildcard pattern, a bare extension (".gpx") or several
        /// of them separated by ';'.
        /// </summary>
        public List<FileProperties> GetFiles(string path, string searchPattern, bool includefileinfo, bool recursivesubdirectories)
        {
            var result = new List<FileProperties>();
            var found = new HashSet<string>();
            if (!Directory.Exists(path))
                return result;

            var option = recursivesubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var patterns = string.IsNullOrEmpty(searchPattern) ? new[] { "*" } : searchPattern.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var pattern in patterns)
            {
                var p = pattern.StartsWith(".") ? "*" + pattern : pattern;
                foreach (var file in Directory.EnumerateFiles(path, p, option))
                {
                    if (found.Add(file))
                        result.Add(includefileinfo ? GetFileProperties(file) : new FileProperties(file));
                }
            }
            return result;
        }

        /// <summary>
        /// A file that does not exist yet (a database about to be created) has size 0 and is
        /// writable.
        /// </summary>
        public FileProperties GetFileProperties(string filename)
        {
            var info = new FileInfo(filename);
            return new FileProperties(filename, info.LastWriteTimeUtc, info.Exists ? info.Length : 0, info.Exists && info.IsReadOnly);
        }

        public Stream OpenRead(string filename)
        {
            return File.OpenRead(filename);
        }

        public bool FileExists(string filename)
        {
            return File.Exists(filename);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// A folder's size is that of all files below it; a missing path has size 0.
        /// </summary>
        public long GetSize(string path)
        {
            if (File.Exists(path))
                return new FileInfo(path).Length;
            if (Directory.Exists(path))
                return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            return 0;
        }

        public bool IsReadonly(string file)
        {
            return new FileInfo(file).IsReadOnly;
        }

        public void SetReadonly(string file, bool read_only)
        {
            new FileInfo(file).IsReadOnly = read_only;
        }
    }
}
