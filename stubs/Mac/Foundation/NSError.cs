// Stand-in for macOS's Foundation: NSError, an error with its domain, code and description.
namespace Foundation
{
    public class NSError : NSObject
    {
        internal NSError(string domain, long code, string description)
        {
            Domain = domain;
            Code = code;
            LocalizedDescription = description;
        }

        internal string Domain { get; }

        internal long Code { get; }

        internal string LocalizedDescription { get; }

        public override string ToString()
        {
            return LocalizedDescription;
        }
    }
}
