/*
 * Provides a server entry whose local file list is built on each request from the account's
 * modules that have a download link and a matching article number prefix. Entries are deduplicated
 * by display name, keeping the first, and listed newest first by creation date.
 */
using LanraVia;
using static LanraVia.Packages.QvFiles;
using BelviVo;
using System.Collections.Generic;
using System.Linq;

namespace QvEx.QvFiles
{
    public class MyPurchasesFiles
    {
        public static Server PurchasesServer = new Server
        {
            Name = LanraVia.Localization.AppResources.QvShopMyPurchases,
            GetFilesLocal = GetFileList
        };

        private static FileList GetFileList(Server server)
        {
            var fileList = new FileList
            {
                Name = LanraVia.Localization.AppResources.QvShopMyPurchases,
                Info = LanraVia.Localization.AppResources.QvShopMyDownloadsHint,
                Files = new List<File>(),
                OriginalUrl = "https://talk.sygic.com",
            };

            var allUserModules = QvxApp.AccountManager.GetUserInformations().Modules;
            foreach (kG.W7r m in allUserModules.Where(m => !string.IsNullOrEmpty(m.DownloadLink) &&
                                                           (m.QvArticleNo.StartsWith("DE") || m.QvArticleNo.StartsWith("ChrisTest") || m.QvArticleNo.StartsWith("DEV") || m.QvArticleNo.StartsWith("DIST"))))
            {
                var f = new File
                {
                    Name = $"{m.QvArticleNo} - {m.Name}",
                    ModuleID = m.QvArticleNo,
                    SizeMB = DownloadableSizeToMb(m.DownloadInfo),
                    Url = m.DownloadLink,
                    Date = m.Created,
                    Categories = new List<string> { "Programme" }
                };

                // Names combine article number and module name, so when two modules have both
                // values equal, only the first one met is kept.
                if (!fileList.Files.Any(existing => existing.Name == f.Name)) // multiple occurances may exist
                {
                    fileList.Files.Add(f);
                }
            }

            // Sorting runs after deduplication, so which duplicate survives depends on the module
            // list order, not on date.
            fileList.Files = fileList.Files.OrderByDescending(f => f.Date).ToList();

            return fileList;
        }

        private static int DownloadableSizeToMb(string di)
        {
            if (string.IsNullOrEmpty(di)) return 0;
            var d = LanraVia.Geo.Units.StringToDouble(di.Replace(" MB", "")); //removing unit

            // Example: "700 MB" parses to 700 and returns 700; a positive value marked GB is
            // multiplied by 1024; zero, negative or unmarked values return 1, while missing input
            // returns 0.
            if (d > 0)
            {
                if (di.ContainsCaseInvariant("MB"))
                {
                    return (int)d;
                }
                else if (di.ContainsCaseInvariant("GB"))
                {
                    return (int)(d * 1024.0);
                }
            }
            return 1;
        }
    }
}
