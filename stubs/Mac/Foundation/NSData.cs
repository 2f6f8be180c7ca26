// Stand-in for macOS's Foundation: NSData, a block of bytes.
namespace Foundation
{
    public class NSData : NSObject
    {
        internal NSData(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }
    }
}
