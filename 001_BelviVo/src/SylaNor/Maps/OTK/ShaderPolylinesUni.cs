using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPolylinesUni : IShaders
    {
        /// <summary>
        /// Three-stage program whose geometry stage expands line segments to the requested
        /// thickness.
        /// </summary>
        public ShaderPolylinesUni()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadGeometryShader(),
                LoadFragmentShader()
            };
            // Adds "bordercolor" to the arrow shader's set so a doubled line can have a border in
            // its own color.
            Uniforms = new List<string>()
            {
                "ModelViewProjection", // model view projection 
                "thickness",           // line thickness
                "pixelsize",           // pixel size for width calculation
                "linestyle",           // line style
                "dashoffset",          // style offset (dashes)
                "border",              // border color and with for drawing doubled lines
                "bordercolor",
                "color"                // line color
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

        private Shader LoadGeometryShader()
        {
            return new Shader(ShaderType.GeometryShader, geometryShader);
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
