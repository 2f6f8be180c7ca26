/*
 * Copies every picture file under a fixed source folder into an images tree sorted by year and
 * media type. It prints a count per extension first and totals at the end. SameExtension lets
 * Distinct keep one file per lowercased extension for that report. Each file's date is its
 * creation time, replaced by the EXIF date when that date is from 2013 on.
 */
using System;
using System.IO;
using System.Diagnostics;
using LanraVia;
using LanraVia.Db;
using LanraVia.Localization;
using System.Linq;
using System.Collections.Generic;
namespace QvxPhotos
{
    public class OrganizePhotos
    {
        /// <summary>
        /// Compares strings by lowercased extension only and hashes the same way, so a.JPG and
        /// b.jpg are equal; Distinct with it yields the first file seen for each extension.
        /// </summary>
        public class SameExtension : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                var ext1 = Path.GetExtension(x).ToLower();
                var ext2 = Path.GetExtension(y).ToLower();
                return ext1.EqualCaseInvariant(ext2);
            }

            public int GetHashCode(string obj)
            {
                return Path.GetExtension(obj).ToLower().GetHashCode();
            }
        }
        public static void CopyByDate()
        {
            var srcFolder = "D:\\Фотографии\\Копировать больше сюда\\";
            Console.WriteLine("Start copy folder from: " + srcFolder);
            var files = Directory.GetFiles(srcFolder, AppResources.FileFilterPicture, SearchOption.AllDirectories);
            var all = files.Length;

            //groupBy or Distinct(Of T) - returns unique elements that are based on the first element with the same key:
            var exts = (from f in files select f).Distinct(new SameExtension());
            foreach (var ext1 in exts)
            {
                var ext = Path.GetExtension(ext1).ToLower();
                // Counts files whose name ends with that extension, case ignored; e.g. '.jpg'
                // counts a.JPG and b.jpg together.
                var count1 = (files.Where(f => f.EndsWithCaseInvariant(ext))).Count();
                Console.WriteLine("  extension " + ext + " " + count1.ToString());
            }
            int count = 0, errors = 0;
            // Files whose extension is outside the switch are counted in errors and skipped
            // without copying.
            foreach (var file in files)
            {
                var dirRoot = Path.Combine(srcFolder, "images");
                var date = File.GetCreationTime(file);
                var dirImageType = "";
                var ext = Path.GetExtension(file).ToLower();
                switch (ext)
                {
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                    case ".nef":
                    case ".raw":
                        var photo = new Photo();
                        MediaDataExtractor.Tools.ExifInfos(file, photo);
                        // An EXIF year before 2013 is ignored and the file keeps its creation
                        // time.
                        if (photo.Datetime.Year >= 2013)
                            date = photo.Datetime;
                        dirImageType = "Photo";
                        break;
                    case ".mov":
                    case ".mp4":
                        dirImageType = "Video";
                        break;
                    default:
                        errors++;
                        continue;
                }
                // Example: a .nef with an EXIF date in 2019 goes to images\2019\Photo, while an
                // .mp4 created in 2010 goes to the fixed fallback folder under images, then Video.
                if (date.Year >= 2013)
                    dirRoot = Path.Combine(dirRoot, date.ToString("yyyy"));
                else
                    dirRoot = Path.Combine(dirRoot, "Другие");

                dirRoot = Path.Combine(dirRoot, dirImageType);

                if (!Directory.Exists(dirRoot))
                {
                    Console.WriteLine("CreateDirectory:");
                    Console.WriteLine(dirRoot);
                    Directory.CreateDirectory(dirRoot);
                }

                // The target name flattens the path below the source folder, so sub\day\a.jpg
                // becomes sub_day_a.jpg and same-named files from different subfolders do not
                // collide. File.Copy without overwrite throws if the target already exists, which
                // ends the run.
                var fileOnly = file.Replace(srcFolder, "").Replace("\\", "_");
                var filenew = Path.Combine(dirRoot, fileOnly);
                File.Copy(file, filenew);
                count++;
            }
            // Prints the number of files found, the number copied and the number skipped for their
            // extension.
            Console.WriteLine("Program copy " + all.ToString() + " files and copy " + count.ToString() + " files. " + errors.ToString());
            // Waits for a key only outside a debugger, so a console window stays open after the
            // run.
            if (!Debugger.IsAttached)
            {
                Console.WriteLine("Press a key...");
                Console.ReadKey();
            }
        }
    }
}
