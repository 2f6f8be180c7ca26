// Stand-in for macOS's Foundation: NSThread, only its cancel flag.
namespace Foundation
{
    public class NSThread : NSObject
    {
        volatile bool cancelled;

        public bool IsCancelled
        {
            get { return cancelled; }
        }

        public void Cancel()
        {
            cancelled = true;
        }
    }
}
