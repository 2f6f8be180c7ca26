/*
 * Turns CSV lines into objects of type T. ImportCsv reads the whole file and runs Import on a
 * worker task. Import matches each mapping to a column and a writable property once, from the
 * header. It then builds one T per non-blank line, using Split for the fields and TryConvert for
 * each value. The separator comes from the shared Settings, and progress goes to the optional
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LanraVia;

namespace SylaNor.Maps.Source.Covid19
{
    /// <summary>
    /// Reads a CSV file with a header line into objects: each mapping names a column of the
    /// header and the property it fills, the text converted to the property's type (numbers and
    /// dates in invariant culture). Fields may be quoted, with doubled quotes inside. Values that
    /// do not convert leave the property as it is.
    /// </summary>
    public class CsvImporter
    {
        public class Settings
        {
            /// <summary>
            /// Split only treats this character as a separator outside quotes, so a separator
            /// inside a quoted field stays in the text.
            /// </summary>
            public char Separator { get; set; } = ',';
        }

        private readonly ReportProgressDelegate _reportProgress;
        private readonly Settings _settings;

        public CsvImporter(ReportProgressDelegate reportProgress, Settings settings)
        {
            _reportProgress = reportProgress;
            _settings = settings;
        }

        public Task<List<T>> ImportCsv<T>(string filename, List<Tuple<string, string>> mapping) where T : new()
        {
            // The whole file is in memory before parsing starts, and any read error surfaces
            // through the returned task.
            return Task.Run(() => Import<T>(File.ReadAllLines(filename), mapping));
        }

        private List<T> Import<T>(string[] lines, List<Tuple<string, string>> mapping) where T : new()
        {
            var result = new List<T>();
            if (lines.Length == 0)
                return result;

            // Header names are trimmed and matched exactly, case-sensitively, against each
            // mapping's first item. With duplicate headers, the first one wins.
            var header = Split(lines[0]).Select(h => h.Trim()).ToList();
            var columns = new List<Tuple<int, PropertyInfo>>();
            foreach (var m in mapping)
            {
                int index = header.IndexOf(m.Item1);
                var property = typeof(T).GetProperty(m.Item2);
                // A mapping whose column or property is missing, or whose property cannot be
                // written, is dropped without notice.
                if (index >= 0 && property != null && property.CanWrite)
                    columns.Add(Tuple.Create(index, property));
            }

            for (int l = 1; l < lines.Length; l++)
            {
                if (string.IsNullOrWhiteSpace(lines[l]))
                    continue;
                var fields = Split(lines[l]);
                var item = new T();
                foreach (var c in columns)
                {
                    // A row with fewer fields than the header leaves the properties of its missing
                    // columns at their defaults.
                    if (c.Item1 < fields.Count && TryConvert(fields[c.Item1].Trim(), c.Item2.PropertyType, out var value))
                        c.Item2.SetValue(item, value);
                }
                result.Add(item);
                if (l % 1000 == 0)
                    _reportProgress?.Invoke(l + "/" + lines.Length, eReportStatus.Progress, l * 100 / lines.Length);
            }
            return result;
        }

        private List<string> Split(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                // The line "a ""b"", c",d splits into the fields a "b", c and d. A doubled quote
                // inside quotes adds one quote, and a single quote closes the quotes.
                if (quoted)
                {
                    if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                        quoted = false;
                    else
                        field.Append(ch);
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == _settings.Separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(ch);
            }
            // The last field is always added, so an empty line gives one empty field and a
            // trailing separator gives an empty last field.
            fields.Add(field.ToString());
            return fields;
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            // A nullable property such as int? converts as its underlying type.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                value = text;
                return true;
            }
            // Empty text fails for every type but string, so a nullable property stays as it was
            // rather than becoming null.
            if (string.IsNullOrEmpty(text))
                return false;
            try
            {
                // Times without a zone are taken as UTC, and the result has Kind Utc.
                if (target == typeof(DateTime))
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                else if (target == typeof(int) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                    value = (int)Math.Round(d);
                else
                    value = Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            return value != null;
        }
    }
}
