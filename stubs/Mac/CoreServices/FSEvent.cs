// Stand-in for macOS's CoreServices: FSEvent, one file-system event.
namespace CoreServices
{
    public struct FSEvent
    {
        public FSEventStreamEventFlags Flags { get; internal set; }
    }
}
