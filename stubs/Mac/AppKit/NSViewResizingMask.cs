// Stand-in for macOS's AppKit: NSViewResizingMask, how a view follows its superview's size.
using System;

namespace AppKit
{
    [Flags]
    public enum NSViewResizingMask
    {
        WidthSizable = 2,
        HeightSizable = 16
    }
}
