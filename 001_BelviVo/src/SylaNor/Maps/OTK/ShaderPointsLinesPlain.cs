using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPointsLinesPlain : IShaders
    {
        /// <summary>
        /// Builds a two-stage program with no geometry stage, used for both points and lines.
        /// </summary>
        public ShaderPointsLinesPlain()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            // "pixelsize" only matters when this program draws lines. For points it may have no
            // location and is then skipped.
            Uniforms = new List<string>()
            {
                "ModelViewProjection", // model view projection 
                "thickness",           // point/line thickness
                "pixelsize",           // pixel size (when using line shader)
                "linestyle",
                "dashoffset",
                "color"
            };
        }

        public List<Shader> Shaders
        {
            get; private set;
        }

        public List<string> Uniforms
        {
            get; private set;
        }

        private Shader LoadVertexShader()
        {
            return new Shader(ShaderType.VertexShader, vertexShader);
        }

        private Shader LoadFragmentShader()
        {
            return new Shader(ShaderType.FragmentShader, fragmentShader);
        }
    }
}
