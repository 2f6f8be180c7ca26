/*
 * Extension helpers for strings, byte arrays, dates, enum flags and event handlers; the class
 * holds no fields, so no state is shared between calls. A few build on each other: IsWebUrl,
 * IsSvgFile and IsJpgFile use the case-insensitive comparisons, Like turns its pattern into a
 * regular expression through WildCardToRegular, ClearEventInvocations finds its field through
 * GetEventField, and the minute-based age checks call their TimeSpan overloads. Every method is
 * marked NoInlining, so the JIT keeps each one as a separate call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace LanraVia
{
    public static class Extensions
    {
        /// <summary>
        /// Splits a sequence lazily into pieces of chunksize items, with the last piece possibly
        /// shorter. Each round calls Any, Take and Skip on the remaining sequence, so the source is
        /// enumerated again for every chunk. Each yielded chunk is itself a lazy Take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }

        /// <summary>
        /// Returns the text between the first occurrence of from and the next occurrence of to
        /// after it. With excluding false the from marker is kept but the to marker is not: for
        /// "a[b]c" with "[" and "]" it returns "b", or "[b" when excluding is false. If either
        /// marker is missing, the whole input is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SubstringEx(this string value, string @from, string to, bool excluding = true)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            int posFrom = value.IndexOf(@from);
            if (posFrom > -1)
            {
                int posTo = value.IndexOf(to, posFrom + @from.Length);
                if (posTo > -1)
                {
                    string res = value.Substring(posFrom, posTo - posFrom);
                    string res2 = value.Substring(posFrom + @from.Length, posTo - posFrom - @from.Length);
                    if (!excluding)
                    {
                        return res;
                    }
                    else
                    {
                        return res2;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the lower-cased extension including its dot, so "Photo.JPG" gives ".jpg"; null
        /// or empty input gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Extension(this string file)
        {
            if (string.IsNullOrEmpty(file))
                return string.Empty;

            return Path.GetExtension(file).ToLower();
        }

        #region event ClearEventInvocations

        /// <summary>
        /// Detaches every handler of the named event by setting its backing field to null on this
        /// instance. Any exception, including the one from a null obj, is swallowed, and an event
        /// whose field isn't found is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearEventInvocations(this object obj, string eventName)
        {
            try
            {
                var fi = GetEventField(obj.GetType(), eventName);
                if (fi == null)
                    return;

                fi.SetValue(obj, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks from the given type up through its base types and returns the first match. At each
        /// level it first looks for a non-public field with the event's own name whose type is a
        /// delegate, as declared for field-like events. Failing that, it looks for a field named
        /// "EVENT_" plus the upper-cased name, so "click" looks for "EVENT_CLICK". Returns null
        /// when no level has either field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FieldInfo GetEventField(this Type type, string eventName)
        {
            FieldInfo field = null;
            while (type != null)
            {
                /* Find events defined as field */
                field = type.GetField(eventName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null && (field.FieldType == typeof(MulticastDelegate) || field.FieldType.IsSubclassOf(typeof(MulticastDelegate))))
                    break;

                /* Find events defined as property { add; remove; } */
                field = type.GetField("EVENT_" + eventName.ToUpper(), BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    break;

                type = type.BaseType;
            }
            return field;
        }
        #endregion

        /// <summary>
        /// True while the stamp is less than the given age. It is compared with DateTime.Now, so
        /// the stamp is expected in local time. For a stamp 5 minutes ago, NotOlderThen(10) is
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NotOlderThen(this DateTime localtime, int minutes)
        {
            return localtime.NotOlderThen(TimeSpan.FromMinutes(minutes));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NotOlderThen(this DateTime localtime, TimeSpan timespan)
        {
            return DateTime.Now - localtime < timespan;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OlderThen(this DateTime localtime, int minutes)
        {
            return localtime.OlderThen(TimeSpan.FromMinutes(minutes));
        }

        /// <summary>
        /// Strictly greater than, so a stamp exactly timespan old is neither older nor not-older
        /// under these two checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OlderThen(this DateTime localtime, TimeSpan timespan)
        {
            return DateTime.Now - localtime > timespan;
        }

        /// <summary>
        /// Removes every CR and LF anywhere in the string, not only at the ends, and then trims:
        /// "a\r\nb " becomes "ab".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TrimNewline(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return value.Replace("\r", "").Replace("\n", "").Trim();
        }


        /// <summary>
        /// Builds a short one-line preview. Line breaks and tabs become spaces, tags are removed by
        /// a non-greedy regex when asked, and text longer than maxChars is cut and gets " ..."
        /// appended, so the result can be up to maxChars + 4 long. For "Hello world" with maxChars
        /// 5 it gives "Hello ...". Everything from the first " OSM " onward is then dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Ellipse(this string value, int maxChars = 40, bool remove_htmltags = false, bool oneline = true)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var res = "";

            if (oneline)
            {
                value = value.Replace("\n", " ").Replace("\r", " ").Replace("\t", " ");
                value = value.Trim();
            }

            if (remove_htmltags)
                value = System.Text.RegularExpressions.Regex.Replace(value, "<.*?>", string.Empty);


            res = value.Length <= maxChars ? value : value.Substring(0, maxChars) + " ...";

            if (res.Contains(" OSM "))
            {
                var pos = res.IndexOf(" OSM ");
                res = res.Substring(0, pos);
            }

            return res;
        }


        /// <summary>
        /// Same truncation without the cleanup steps. Unlike Ellipse, null input comes back as
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Ellipse2(this string value, int maxChars)
        {
            var return_value = value;

            if (!string.IsNullOrEmpty(value))
                return_value = value.Length <= maxChars ? value : value.Substring(0, maxChars) + " ...";
            return return_value;
        }

        /// <summary>
        /// Null, empty and all-zero arrays count as empty. A NaN element is not equal to 0, so it
        /// makes the result false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyOrZero(this double[] array)
        {
            if (array == null) return true;
            if (array.Length == 0) return true;

            foreach (var d in array)
            {
                if (d != 0)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Yields every start index where the pattern matches, overlaps included: source {1,1,1}
        /// with pattern {1,1} yields 0 and 1. Each index restarts from the beginning of source
        /// through Skip, so the cost grows with source length times pattern length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<int> PatternAt(this byte[] source, byte[] pattern)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Regex.Escape turns ? and * into \? and \*, and these are then rewritten to . and .*,
        /// with the whole pattern anchored at both ends. "*.txt" becomes "^.*\.txt$".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WildCardToRegular(string value)
        {
            return "^" + System.Text.RegularExpressions.Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        /// <summary>
        /// The match is case-sensitive, because no RegexOptions are passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Like(this string source, string pattern)
        {
            var toRegex = WildCardToRegular(pattern);

            return System.Text.RegularExpressions.Regex.IsMatch(source, toRegex);
        }


        /// <summary>
        /// Uses current-culture, case-insensitive comparison. A null source or an empty toCheck
        /// gives false rather than the true that string.Contains would give for an empty value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ContainsCaseInvariant(this string source, string toCheck)
        {
            return source != null && !string.IsNullOrEmpty(toCheck) && source.IndexOf(toCheck, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Returns -1 when toCheck is not found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int IndexOfCaseInvariant(this string source, string toCheck)
        {
            return source.IndexOf(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, ignoring case by default, by copying the text
        /// between matches into a builder. For "aXbx" with "x" and "-", it appends "a-" and then
        /// "b-". When the search index reaches the string's end it returns "a-b-" early, with no
        /// empty tail left to copy. A null or empty newValue deletes the matches. An empty str is
        /// returned as it is before oldValue is checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReplaceCaseInvariant(this string str, string oldValue, string newValue,
    StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            if (str == null)
                throw new ArgumentNullException("str");
            if (str.Length == 0)
                return str;
            if (oldValue == null)
                throw new ArgumentNullException("oldValue");
            if (oldValue.Length == 0)
                throw new ArgumentException("String cannot be of zero length.");

            System.Text.StringBuilder resultStringBuilder = new System.Text.StringBuilder(str.Length);

            bool isNewValueNullOrEmpty = string.IsNullOrEmpty(newValue);

            const int valueNotFound = -1;
            int foundAt;
            int startSearchFromIndex = 0;
            while ((foundAt = str.IndexOf(oldValue, startSearchFromIndex, comparisonType)) != valueNotFound)
            {
                int charsUntilReplacment = foundAt - startSearchFromIndex;
                bool isNothingToAppend = charsUntilReplacment == 0;
                if (!isNothingToAppend)
                    resultStringBuilder.Append(str, startSearchFromIndex, charsUntilReplacment);

                if (!isNewValueNullOrEmpty)
                    resultStringBuilder.Append(newValue);

                startSearchFromIndex = foundAt + oldValue.Length;
                bool isNoMoreMatchesFound = startSearchFromIndex == str.Length;
                if (isNoMoreMatchesFound)
                    return resultStringBuilder.ToString();
            }

            int charsUntilStringEnd = str.Length - startSearchFromIndex;
            resultStringBuilder.Append(str, startSearchFromIndex, charsUntilStringEnd);

            return resultStringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EndsWithCaseInvariant(this string source, string toCheck)
        {
            // Like the other case-insensitive checks here, an empty toCheck gives false.
            return source != null && !string.IsNullOrEmpty(toCheck) && source.EndsWith(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool StartsWithCaseInvariant(this string source, string toCheck)
        {
            return source != null && !string.IsNullOrEmpty(toCheck) && source.StartsWith(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EqualCaseInvariant(this string source, string toCheck)
        {
            // An empty toCheck gives false, so two empty strings do not count as equal here.
            return source != null && !string.IsNullOrEmpty(toCheck) && source.Equals(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Any string starting with "http" in any case passes, which covers both http and https.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWebUrl(this string source)
        {
            return source != null && source.StartsWithCaseInvariant("http");
        }

        /// <summary>
        /// If unescaping changes the string, it is taken as already escaped and returned untouched,
        /// so "a%20b" stays as it is. Only otherwise is it escaped, so "a b" becomes "a%20b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EscapeUriStringEx(this string source)
        {
            if (Uri.UnescapeDataString(source) != source)
            {
                return source;
            }
            return System.Uri.EscapeUriString(source);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSvgFile(this string source)
        {
            return source != null && source.EndsWithCaseInvariant(".svg");
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJpgFile(this string source)
        {
            return source != null && (source.EndsWithCaseInvariant(".jpg") || source.EndsWithCaseInvariant(".jpeg"));
        }

        /// <summary>
        /// A rough check: the text only has to contain '&lt;', '&gt;' and '/' somewhere, in any
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHtml(this string source)
        {
            return source != null && (source.Contains("<") && source.Contains(">") && source.Contains("/"));
        }

        /// <summary>
        /// Inserts a font tag just inside &lt;html&gt; and closes it before &lt;/html&gt;. Text
        /// without those tags is left unchanged, and so is text that already contains "&lt;font
        /// size=".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HtmlAddFontsize(this string source, int fontsize)
        {
            if (source.Contains("<font size="))
            {
                return source;
            }
            return source.Replace("<html>", String.Format("<html><font size=\"{0}\">", fontsize.ToString())).Replace("</html>", String.Format("</font></html>"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HtmlDecode(this string str)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            int cnt = 0;
            string ret = HttpUtility.HtmlDecode(str);
            // The text is decoded again until it stops changing, which undoes multiple levels of
            // encoding. For example, "&amp;lt;" becomes "<". The loop makes at most six decode
            // calls.
            while (ret != str)
            {
                str = ret;
                ret = HttpUtility.HtmlDecode(str);
                cnt++;
                if (cnt > 4)
                {
                    break;// crude recursion protection. Limit to 4 depth
                }
            }
            return str;
        }

        /// <summary>
        /// Char.IsDigit accepts any Unicode decimal digit, not only 0-9: "+1 (555)" gives "1555".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StripAllNonNumbers(this string input)
        {
            return new string(input.Where(c => Char.IsDigit(c)).ToArray());
        }

        /// <summary>
        /// Text that already passes IsHtml is returned as it is unless force is set. Otherwise the
        /// text is trimmed, each Environment.NewLine sequence becomes "&lt;br&gt;" plus a newline,
        /// and the result is wrapped in html tags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToHtml(this string source, bool force = false)
        {
            if (!force && source.IsHtml())
                return source;

            return "<html>\n" + source.Trim().Replace(Environment.NewLine, "<br>\n") + "\n</html>";
        }


        /// <summary>
        /// Removes the prefix everywhere in the text, not only at the start, and puts a single copy
        /// in front when on is true. "##a#" with "#" gives "#a", or "a" when on is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TogglePrefix(this string text, string prefix, bool on)
        {
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(text))
                return text;

            string s = text.Replace(prefix, "");
            if (on)
                s = prefix + s;

            return s;
        }

        /// <summary>
        /// Returns a new array without the trailing zero bytes. An all-zero array leaves pos at -1,
        /// so the result is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] TrimZeros(this byte[] foo)
        {
            int pos = foo.Length - 1;
            while (pos >= 0 && foo[pos] == 0) pos--;

            byte[] bar = new byte[pos + 1];
            Array.Copy(foo, bar, pos + 1);

            return bar;
        }

        /// <summary>
        /// Decodes the whole array as UTF-8, then trims NUL characters from both ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ByteArrayToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length).Trim('\0');
        }

        /// <summary>
        /// Upper-cases the first character and, by default, lower-cases the rest using the current
        /// culture: "hELLO" gives "Hello".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToProperCase(this string word, bool restlowercase = true)
        {
            if (string.IsNullOrEmpty(word))
                return word;

            return word.Substring(0, 1).ToUpper() + (restlowercase ? word.Substring(1).ToLower() : word.Substring(1));
        }


        /// <summary>
        /// Text shorter than 100 characters counts as not Base64 even when it decodes. Longer text
        /// also needs a length that is a multiple of 4 and must decode without an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBase64(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            if (text.Length % 4 != 0)
                return false;

            if (text.Length < 100)
                return false;

            try
            {
                Convert.FromBase64String(text);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Base64Encode(this string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return plainText;

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Null or empty input is returned as it is. Invalid Base64 makes Convert.FromBase64String
        /// throw a FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Base64Decode(this string base64EncodedData)
        {
            if (string.IsNullOrEmpty(base64EncodedData))
                return base64EncodedData;

            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ArrayToBase64String(this byte[] source)
        {
            if (source == null || source.Length == 0)
                return string.Empty;

            return Convert.ToBase64String(source);
        }

        /// <summary>
        /// The byte count should be a multiple of 4, because all bytes are copied into an array of
        /// Length / 4 floats. The bytes are copied raw, so they are read in the machine's native
        /// byte order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float[] ToFloatArray(this byte[] bytes)
        {
            float[] floats = new float[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, floats, 0, bytes.Length);
            return floats;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ToByteArray(this float[] floats)
        {
            byte[] bytes = new byte[floats.Length * 4];
            Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Null or empty input gives null, while ArrayToBase64String gives an empty string for null
        /// or empty arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ArrayFromBase64String(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return null;

            return Convert.FromBase64String(source);
        }

        /// <summary>
        /// Decodes UTF-8 up to checkuntilpos when it is positive, or else up to the array's end,
        /// after stepping back over trailing zero bytes: {65,66,0,0} gives "AB". If only zeros
        /// remain, the result is an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToStringByteArray(this byte[] source, int checkuntilpos = 0)
        {
            var encoding = new UTF8Encoding();

            var pos = checkuntilpos > 0 ? checkuntilpos : source.Length;
            while (pos >= 1 && source[pos - 1] == 0)
                pos--;

            if (pos == 0)
                return string.Empty;

            return encoding.GetString(source, 0, pos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ToByteArray(this string source)
        {
            if (source == null)
                return null;

            var encoding = new UTF8Encoding();
            return encoding.GetBytes(source);
        }

        /// <summary>
        /// Formats with the current culture and then turns any comma into a dot, so a culture that
        /// writes "1,5" yields "1.5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToStringDot(this double value)
        {
            return value.ToString().Replace(",", ".");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToStringDot(this float value)
        {
            return value.ToString().Replace(",", ".");
        }

        /// <summary>
        /// Going through decimal keeps the float's short decimal form: 0.1f becomes 0.1 instead of
        /// 0.100000001490116. NaN, infinity and values outside the decimal range make the decimal
        /// conversion throw an OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToDouble(this float value)
        {
            return (double)(decimal)value;
        }


        /// <summary>
        /// Both values are combined as Int32 with a bitwise OR. With Read = 1 and Write = 2,
        /// Read.SetFlag(Write) gives 3. The type check rejects flags whose type differs from the
        /// value's enum type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T SetFlag<T>(this Enum value, T flags)
        {
            if (value.GetType() != typeof(T)) throw new ArgumentException("Enum value and flags types don't match.");

            return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value) | Convert.ToInt32(flags));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ClearFlag<T>(this Enum value, T flags)
        {
            if (value.GetType() != typeof(T)) throw new ArgumentException("Enum value and flags types don't match.");

            var valNum = Convert.ToInt32(value);
            var flagNum = Convert.ToInt32(flags);

            // OR followed by XOR clears the flag bits whether or not they were set: 3 | 2 = 3,
            // then 3 ^ 2 = 1, and 1 | 2 = 3, then 3 ^ 2 = 1.
            valNum |= flagNum;
            valNum ^= flagNum;

            return (T)Enum.ToObject(typeof(T), valNum);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T SetOrClearFlag<T>(this Enum value, T flags, bool setflag)
        {
            if (value.GetType() != typeof(T)) throw new ArgumentException("Enum value and flags types don't match.");

            var valNum = Convert.ToInt32(value);
            var flagNum = Convert.ToInt32(flags);

            // The bits are always set first, so the XOR below clears them whatever their earlier
            // state was.
            valNum |= flagNum;

            if (!setflag)
                valNum ^= flagNum;

            return (T)Enum.ToObject(typeof(T), valNum);
        }
    }
}
