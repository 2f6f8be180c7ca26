using System;
using System.IO;

namespace LanraVia.Db
{
    /// <summary>
    /// One link of a mark: a web address or a local file, with an optional text.
    /// </summary>
    public class Link
    {
        public string Text { get; set; }
        public string Address { get; set; }

        public static Link Create(string text, string address)
        {
            return new Link { Text = text, Address = address };
        }

        /// <summary>
        /// A link without a scheme, or with file://, points to a local file.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                if (string.IsNullOrEmpty(Address)) return false;
                return Address.StartsWith("file:", StringComparison.InvariantCultureIgnoreCase) || !Address.Contains("://");
            }
        }

        public bool IsJpg
        {
            get
            {
                if (string.IsNullOrEmpty(Address)) return false;
                var ext = Path.GetExtension(Address);
                return ext.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase) || ext.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Text) ? Address : Text;
        }
    }
}
