// Stand-in for macOS's ObjCRuntime: Class, only whether a failed object initialisation throws.
namespace ObjCRuntime
{
    public class Class
    {
        public static bool ThrowOnInitFailure { get; set; } = true;
    }
}
