// Stand-in for macOS's Foundation: NSRunLoopMode, the modes a run loop runs in.
namespace Foundation
{
    public enum NSRunLoopMode
    {
        Default
    }
}
