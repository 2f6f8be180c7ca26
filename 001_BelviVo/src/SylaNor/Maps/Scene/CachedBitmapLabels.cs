using System;
using System.IO;
using System.Linq;

namespace SylaNor.Maps.Scene
{
    /// <summary>
    /// What the label bitmaps are rendered with: the font file of the system.
    /// </summary>
    public static class CachedBitmapLabels
    {
        // Plain sans serif faces, in the order they are preferred; the first one the system holds
        // is taken, else any TrueType font found.
        static readonly string[] PreferredFonts = { "Helvetica.ttc", "Arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "arial.ttf" };

        static string _fontPath;

        /// <summary>
        /// Path of the font file, looked up once; null when the system has no font.
        /// </summary>
        public static string FontPath
        {
            get
            {
                if (_fontPath == null)
                    _fontPath = FindFont();
                return _fontPath;
            }
        }

        static string FindFont()
        {
            var folders = new[]
            {
                "/System/Library/Fonts",
                "/Library/Fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Fonts"),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            }.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)).ToList();

            var files = folders.SelectMany(f => Directory.EnumerateFiles(f, "*.tt?", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true })).ToList();
            foreach (var name in PreferredFonts)
            {
                var file = files.FirstOrDefault(f => Path.GetFileName(f) == name);
                if (file != null)
                    return file;
            }
            return files.FirstOrDefault();
        }
    }
}
