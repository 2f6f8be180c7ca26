// Stand-in for macOS's AppKit: NSOpenGLPixelFormat, the attributes asked of an OpenGL surface,
// here an EGL config of Mesa's (OpenGL/Egl.cs) for pbuffers: the colour as 8 bits a channel with
// alpha, depth, stencil and samples as asked; where no config has the samples, one without them.
// A profile asks for that version's core context.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using OpenGL;

namespace AppKit
{
    public class NSOpenGLPixelFormat : NSObject
    {
        static readonly NSOpenGLPixelFormatAttribute[] withValue = { NSOpenGLPixelFormatAttribute.ColorSize, NSOpenGLPixelFormatAttribute.DepthSize,
            NSOpenGLPixelFormatAttribute.StencilSize, NSOpenGLPixelFormatAttribute.SampleBuffers, NSOpenGLPixelFormatAttribute.Samples, NSOpenGLPixelFormatAttribute.OpenGLProfile };

        /// <summary>
        /// Attributes, each followed by its value where it takes one.
        /// </summary>
        public NSOpenGLPixelFormat(object[] attribs)
        {
            var asked = new Dictionary<NSOpenGLPixelFormatAttribute, int>();
            for (int i = 0; i < attribs.Length; i++)
            {
                var attribute = (NSOpenGLPixelFormatAttribute)Convert.ToInt32(attribs[i]);
                asked[attribute] = withValue.Contains(attribute) ? Convert.ToInt32(attribs[++i]) : 1;
            }
            var config = new List<int> { Egl.SurfaceType, Egl.PbufferBit, Egl.RenderableType, Egl.OpenGLBit,
                Egl.RedSize, 8, Egl.GreenSize, 8, Egl.BlueSize, 8, Egl.AlphaSize, 8,
                Egl.DepthSize, asked.GetValueOrDefault(NSOpenGLPixelFormatAttribute.DepthSize), Egl.StencilSize, asked.GetValueOrDefault(NSOpenGLPixelFormatAttribute.StencilSize) };
            if (asked.GetValueOrDefault(NSOpenGLPixelFormatAttribute.SampleBuffers) > 0 && asked.GetValueOrDefault(NSOpenGLPixelFormatAttribute.Samples) > 0)
                Config = Egl.ChooseConfig(config.Concat(new[] { Egl.SampleBuffers, 1, Egl.Samples, asked[NSOpenGLPixelFormatAttribute.Samples], Egl.None }).ToArray());
            if (Config == IntPtr.Zero)
                Config = Egl.ChooseConfig(config.Append(Egl.None).ToArray());
            if (asked.TryGetValue(NSOpenGLPixelFormatAttribute.OpenGLProfile, out int profile))
                Version = new Version(profile >> 12, (profile >> 8) & 0xF);
        }

        /// <summary>
        /// The EGL config, zero where EGL has none (or is missing).
        /// </summary>
        internal IntPtr Config { get; }

        /// <summary>
        /// The core profile's version asked for, null for the legacy one.
        /// </summary>
        internal Version Version { get; }
    }
}
