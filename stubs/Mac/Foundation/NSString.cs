// Stand-in for macOS's Foundation: NSString, text decoded from NSData.
using System.Text;

namespace Foundation
{
    /// <summary>
    /// Wraps a .NET string decoded from NSData's bytes; null data gives null.
    /// </summary>
    public class NSString : NSObject
    {
        readonly string value;

        internal NSString(string str)
        {
            value = str;
        }

        public static NSString FromData(NSData data, NSStringEncoding encoding)
        {
            if (data == null)
            {
                return null;
            }
            Encoding enc = encoding == NSStringEncoding.UTF8 ? Encoding.UTF8 : Encoding.Default;
            return new NSString(enc.GetString(data.Bytes));
        }

        public static explicit operator string(NSString str)
        {
            return str?.value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
