// Stand-in for macOS's AppKit: NSOpenGLProfile, the OpenGL versions a pixel format asks for.
namespace AppKit
{
    public enum NSOpenGLProfile
    {
        Version3_2Core = 0x3200
    }
}
