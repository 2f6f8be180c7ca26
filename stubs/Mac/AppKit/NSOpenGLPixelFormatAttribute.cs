// Stand-in for macOS's AppKit: NSOpenGLPixelFormatAttribute, the attributes of an OpenGL pixel format.
namespace AppKit
{
    public enum NSOpenGLPixelFormatAttribute
    {
        DoubleBuffer = 5,
        ColorSize = 8,
        DepthSize = 12,
        StencilSize = 13,
        SampleBuffers = 55,
        Samples = 56,
        Multisample = 59,
        NoRecovery = 72,
        Accelerated = 73,
        OpenGLProfile = 99
    }
}
