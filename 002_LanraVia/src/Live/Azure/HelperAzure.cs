using System.Linq;

namespace LanraVia.Live.Azure
{
    public static class HelperAzure
    {
        /// <summary>
        /// Keys are separated by commas; each must be a non-empty word of letters, digits, '-' or
        /// '_'.
        /// </summary>
        public static bool IsProperKeyList(string keys)
        {
            if (string.IsNullOrWhiteSpace(keys)) return false;
            return SplitKeys(keys).All(k => k.Length > 0 && k.All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_'));
        }

        public static string[] SplitKeys(string keys)
        {
            return keys.Split(',').Select(k => k.Trim()).ToArray();
        }
    }
}
