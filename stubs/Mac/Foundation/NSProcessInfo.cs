// Stand-in for macOS's Foundation: NSProcessInfo, facts about the running process and its system.
using System.Runtime.InteropServices;

namespace Foundation
{
    public class NSProcessInfo : NSObject
    {
        public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();

        public string OperatingSystemVersionString
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }
}
