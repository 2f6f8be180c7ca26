using Eto.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using LanraVia.Diagnose;
using BelviVo;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SylaNor.Maps.OTK
{
    public class GLDiagnose
    {
        static string _initError;
        static bool _messageShown = false;
        /// <summary>
        /// Returns true when there is no error, so the name reads inverted. The message box is
        /// shown at most once, and every later call just returns false.
        /// </summary>
        public static bool HasInitError()
        {
            if (!string.IsNullOrEmpty(_initError)) // this happens after building of Gl context  
            {
                if (!_messageShown) {
                    Helper.ShowMessageBox("OpenGL Error:\r\n" + _initError, MessageBoxType.Error);

                }
                _messageShown = true;
                return false;
            }
            return true;
        }


        public static Tuple<float,float>  LineWidthSupported { get; private set; }
        static public void InitOpenGl(IDiagnose diagnose)
        {
            // Runs on a worker thread with the program's offscreen context current there, and
            // any failure is caught and recorded as an init error.
            Task.Run(() =>
            {
                // Cleared at the start of each run, so HasInitError reports success until this
                // task finishes.
                _initError = string.Empty;

                // Must have useful information to debug
                var sb = new StringBuilder();
                var sbErrors = new StringBuilder();
                kG.nJi context = null;
                try
                {
                    context = new kG.nJi();
                    context.frB();
                    // Collect v, please send them to developers with your bug reports.
                    var vendor = GL.GetString(StringName.Vendor);       // The company responsible for this GL implementation. This name does not change from release to release.
                    var version = GL.GetString(StringName.Version);     // The version or release number.
                    var shadingVersion = GL.GetString(StringName.ShadingLanguageVersion); // The version or release number for the shading language.
                    var renderer = GL.GetString(StringName.Renderer);   // The name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.
                    sb.Append("Vendor: "); sb.AppendLine(vendor);
                    sb.Append("OpenGL Version: "); sb.AppendLine(version);
                    sb.Append("ShadingLanguageVersion: "); sb.AppendLine(shadingVersion);
                    sb.Append("GL_Renderer                   [GU]: "); sb.AppendLine(renderer);
                    float[] lineWidthRange = new float[2];
                    GL.GetFloat(GetPName.LineWidthRange, lineWidthRange);
                    sb.Append("Lines supported betweeen: "); sb.AppendLine(lineWidthRange[0].ToString()+" and " + lineWidthRange[1].ToString());

                    // Stays null until the task reaches this line, and stays null if an earlier GL
                    // call throws.
                    LineWidthSupported = Tuple.Create(lineWidthRange[0], lineWidthRange[1]);

                    sb.AppendLine("Samples ");
                    int samples;
                    // This queries NumExtensions, so the "Samples" value logged is the extension
                    // count.
                    GL.GetInteger(GetPName.NumExtensions, out samples);
                    sb.AppendLine("Samples " + samples);

                    // An empty shading version, or a renderer string naming the software fallback
                    // driver, means shaders cannot run. If renderer is null this throws and is
                    // logged through the catch.
                    if (string.IsNullOrEmpty(shadingVersion) || renderer.ToLower().Contains("microsoft corporation"))
                    {
                        sbErrors.AppendLine("FATAL Error - OpenGL driver cannot provide an adequate Shader Language Version. No map rendering possible. Update your OpenGL Driver or/and run on another machine");
                    }
                   // OpenGL 1.2 and ES contexts are rejected because every shader here requests
                   // version 330 core.
                   if (version.StartsWith("1.2") || version.StartsWith("OpenGL ES"))
                    {
                        sbErrors.AppendLine("FATAL Error - Mono Maps/OpenTK does not support more than this version of OpenGL (yet): " + version + ". Please update your OpenGL driver.");
                    }

                }
                catch (Exception exc)
                {
                    sbErrors.AppendLine(exc.Message);
	            }
                context?.Dispose();

                // The capability log is written even when an exception was caught, so partial
                // driver details still reach the log.
                diagnose.AddEvent("OpenGL init", EventType.Information, sb.ToString(), false);

                if (sbErrors.Length > 0)
                {
                    _initError = sbErrors.ToString();
                    diagnose.AddEvent("OpenGL init", EventType.Error, _initError, false);
                }
            });
        }



    }
}
