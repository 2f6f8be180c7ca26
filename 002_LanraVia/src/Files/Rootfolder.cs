/*
 * Converts between real paths under the app data root folder and portable paths that start with
 * the placeholder "{qvdata}", and searches for files that may have moved. ToRealPath and ToQvmPath
 * are inverses for paths below the root. FindLocalFile tries, in order: the path as given, the
 * resolved placeholder, the path under the root, Maps and Routing folders, and finally a recursive
 * search by bare file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;


namespace LanraVia.Files
{
  public static class Rootfolder
  {
    /// <summary>
    /// The three folders are computed once, when the class is first used.
    /// </summary>
    static readonly string _rootFolder = PlatformDependant.AppDataRootFolder;
    static readonly string _rootFolderMap = Path.Combine(PlatformDependant.AppDataRootFolder, "Maps");
    static readonly string _rootFolderRouting = Path.Combine(PlatformDependant.AppDataRootFolder, "Routing");

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToRealPath(this string qvmpath)
    {
      if (string.IsNullOrEmpty(qvmpath)) return qvmpath;
      // Paths without the placeholder, in any letter case, are returned unchanged.
      if (!qvmpath.ContainsCaseInvariant("{qvdata}")) return qvmpath; ;

      string realpath = qvmpath.ReplaceCaseInvariant("{qvdata}", "", StringComparison.OrdinalIgnoreCase);
      if (realpath.StartsWith($"{Path.DirectorySeparatorChar}")) realpath = realpath.Substring(1);

      // Example: "{qvdata}Maps/a.map" becomes the root joined with "Maps/a.map"; backslashes are
      // then turned into the platform separator.
      return Path.Combine(_rootFolder, realpath).Replace("\\", $"{Path.DirectorySeparatorChar}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ToQvmPath(string realpath)
    {
      if (string.IsNullOrEmpty(realpath)) return realpath;
      // Paths outside the root are returned unchanged, so they stay absolute.
      if (!realpath.StartsWithCaseInvariant(_rootFolder)) return realpath;

      string path = realpath.ReplaceCaseInvariant(_rootFolder, "", StringComparison.OrdinalIgnoreCase);
      if (path.StartsWith($"{Path.DirectorySeparatorChar}")) path = path.Substring(1);

      // Example: the root followed by "/Maps/a.map" becomes "{qvdata}Maps/a.map".
      return "{qvdata}" + path;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FindLocalFile(string pathfile)
    {
      if (string.IsNullOrEmpty(pathfile)) return pathfile;

      if (File.Exists(pathfile)) return pathfile;

      pathfile = ToRealPath(pathfile);
      if (File.Exists(pathfile)) return pathfile;

      string file = Path.GetFileName(pathfile);

      // Combined with the whole relative path; an absolute path makes Path.Combine return it
      // unchanged.
      string foundfile = Path.Combine(_rootFolder, pathfile);
      if (File.Exists(foundfile)) return foundfile;

      foundfile = Path.Combine(_rootFolderMap, pathfile);
      if (File.Exists(foundfile)) return foundfile;

      foundfile = Path.Combine(_rootFolderRouting, pathfile);
      if (File.Exists(foundfile)) return foundfile;

      // Searches every subfolder of the root for the bare file name and takes the first hit.
      string[] files = Directory.GetFiles(_rootFolder, file, SearchOption.AllDirectories);
      if (!string.IsNullOrEmpty(files?.FirstOrDefault())) return files[0];

      // Null when nothing was found, unlike the empty-input case, which returns the input.
      return null;
    }

  }
}
