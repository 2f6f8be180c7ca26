// Stand-in for macOS's AppKit: NSEventModifierMask, the modifier keys held during an event.
using System;

namespace AppKit
{
    [Flags]
    public enum NSEventModifierMask : ulong
    {
        ControlKeyMask = 1 << 18
    }
}
