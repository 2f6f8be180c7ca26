/*
 * Appends text lines to a per-name log file in a folder below the home directory, holding up to a
 * set number of lines in memory before writing them out together. The file name, which includes
 * today's date, is fixed when the instance is built, so one instance keeps writing to the same
 * file.
 */
using LanraVia;
using BelviVo;
using System;
using System.Collections.Generic;
using System.IO;

namespace BelviVo
{
    /// <summary>
    /// easyQlik stores the recent logiing data o a log file
    /// in the log folder below the home directory
    /// </summary>
    public class Logging
    {
        internal string _file;
        List<string> _cache;
        int _cacheMax;

        /// <summary>
        /// A cache of 0 or less turns buffering off, and each line is then written at once.
        /// </summary>
        public Logging(string name, int cache = 20)
        {
            var log = Path.Combine(QvxApp.HomeDir, StringTable.Get(141812));
            Helper.CreateDirectory(log);
            _file = Path.Combine(log, name
                + StringTable.Get(6740)
                + HelperX.DateToString(DateTime.Today, true)
                + StringTable.Get(141824));

            _cacheMax = cache;
            if (_cacheMax > 0)
            {
                _cache = new List<string>();
            }
        }

        public void Log(string text, bool flush = false)
        {
            if (String.IsNullOrEmpty(text))
                return;
            try
            {
                if (_cacheMax > 0)
                {
                    _cache.Add(text);
                    // With the default cache of 20, the 21st line triggers a write of all 21
                    // lines; passing flush forces the write earlier.
                    if (_cache.Count > _cacheMax || flush)
                    {
                        using (FileStream _fileOut = new FileStream(_file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                        using (StreamWriter sw = new StreamWriter(_fileOut))
                        {
                            foreach (var cached in _cache)
                            {
                                sw.WriteLine(cached);
                            }
                        }
                        // Reached only when the write succeeded, so the lines of a failed write
                        // stay cached for the next attempt.
                        _cache.Clear();
                    }
                }
                else
                {
                    using (FileStream _fileOut = new FileStream(_file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (StreamWriter sw = new StreamWriter(_fileOut))
                    {
                        sw.WriteLine(text);
                    }
                }
            }
            catch (Exception)
            {
                // unimportant, go on
            }
        }
    }
}
