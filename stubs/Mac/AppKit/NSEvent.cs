// Stand-in for macOS's AppKit: NSEvent, a key, mouse or gesture event; none arrives from a screen here.
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSEvent : NSObject
    {
        public string Characters { get; internal set; }

        public string CharactersIgnoringModifiers { get; internal set; }

        public ushort KeyCode { get; internal set; }

        public NSEventModifierMask ModifierFlags { get; internal set; }

        public ulong DeviceID { get; internal set; }

        public CGPoint LocationInWindow { get; internal set; }

        public NSEventPhase Phase { get; internal set; }

        public NSEventPhase MomentumPhase { get; internal set; }

        public double DeltaX { get; internal set; }

        public double DeltaY { get; internal set; }

        public double DeltaZ { get; internal set; }

        /// <summary>
        /// Seconds since the system started.
        /// </summary>
        public double Timestamp { get; internal set; }
    }
}
