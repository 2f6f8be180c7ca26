// Stand-in for macOS's AppKit: NSDragOperation, what a drop does with the dragged data.
using System;

namespace AppKit
{
    [Flags]
    public enum NSDragOperation : ulong
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Move = 16
    }
}
