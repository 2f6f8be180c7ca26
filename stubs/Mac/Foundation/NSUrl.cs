// Stand-in for macOS's Foundation: NSUrl for file URLs built from a path.
using System.IO;

namespace Foundation
{
    public class NSUrl : NSObject
    {
        readonly string path;

        /// <summary>
        /// A file URL for the path; a relative path is taken from the current directory.
        /// </summary>
        public NSUrl(string path, bool isDir)
        {
            string full = System.IO.Path.GetFullPath(path);
            if (full.Length > 1)
            {
                full = full.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            }
            this.path = full;
        }

        public static NSUrl FromFilename(string path)
        {
            return new NSUrl(path, Directory.Exists(path));
        }

        public NSUrl FilePathUrl
        {
            get { return this; }
        }

        public string Path
        {
            get { return path; }
        }
    }
}
