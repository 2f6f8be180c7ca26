using OpenTK.Graphics.OpenGL;
using LanraVia;
using LanraVia.Diagnose;
using BelviVo;
using System;
using System.Text;

namespace SylaNor.Maps.OTK
{
    public sealed class Shader
    {
        // The shader "id"
        private readonly int _handle;
        public int Handle => _handle;


        static string ShaderVersion;
        public Shader(ShaderType type, string src)
        {
            // There is a bug on Mono that will error if a #version directive is on the first line.
            // The workaround is to put our #version directive on the second line.
            string header = src.TrimStart().StartsWith("#version", StringComparison.Ordinal) ? "\n" : "\n#version 330 core\n";

            // The header begins with a newline, so #version sits on line 2, and GLSL error line
            // numbers are one higher than in src.
            var fullSource = header + src;

            // Create and compile the shader
            _handle = GL.CreateShader(type);
            GL.ShaderSource(_handle, fullSource);
            GL.CompileShader(_handle);
            string info;
            GL.GetShaderInfoLog(_handle, out info);
            // Some drivers return "No errors." as the log on success, so that text is not treated
            // as a failure. Compile errors are only logged and the handle is still kept.
            if (!string.IsNullOrEmpty(info) && !info.ContainsCaseInvariant("No errors."))
            {
                    QvxApp.Diagnose.AddEvent("OpenGL Shader", EventType.Error, info, false);
            }
        }

        static Shader()
        {
            // Runs on first use of Shader and needs a current GL context on that thread. The
            // stripped version string is stored but never read here.
            ShaderVersion = GL.GetString(StringName.ShadingLanguageVersion).Replace(".", "");
        }
    }
}
