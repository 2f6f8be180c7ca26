// Stand-in for macOS's CoreGraphics: CGColorRenderingIntent, how colours are mapped when drawn.
namespace CoreGraphics
{
    public enum CGColorRenderingIntent
    {
        Default = 0
    }
}
