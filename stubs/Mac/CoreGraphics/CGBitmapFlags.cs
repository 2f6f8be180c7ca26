// Stand-in for macOS's CoreGraphics: CGBitmapFlags, how an image's bytes are laid out.
namespace CoreGraphics
{
    public enum CGBitmapFlags
    {
        None = 0
    }
}
