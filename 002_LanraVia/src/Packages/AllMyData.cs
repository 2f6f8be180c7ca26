using System.IO;
using LanraVia.Db;
using LanraVia.Files;

namespace LanraVia.Packages
{
    /// <summary>
    /// Where the user's data stand: the databases, the files and the program's home folder.
    /// </summary>
    public class AllMyData
    {
        public AllMyData(IDbOperations databases, IFileOperations fileoperations, string homedir)
        {
            Databases = databases;
            FileOperations = fileoperations;
            HomeDir = homedir;
        }

        public IDbOperations Databases { get; }

        public IFileOperations FileOperations { get; }

        public string HomeDir { get; }

        /// <summary>
        /// The folder of the installed packages, one folder each, below the home folder as the
        /// program keeps it.
        /// </summary>
        public string PackageRoot => Path.Combine(HomeDir, "Packages");
    }
}
