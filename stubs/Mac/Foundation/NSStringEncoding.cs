// Stand-in for macOS's Foundation: NSStringEncoding, the text encodings that NSString decodes.
namespace Foundation
{
    public enum NSStringEncoding
    {
        UTF8 = 4
    }
}
