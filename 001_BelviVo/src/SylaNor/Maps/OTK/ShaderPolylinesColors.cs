using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPolylinesColors : IShaders
    {
        /// <summary>
        /// Three-stage line program. Its uniform list has no "color", so the line color is not set
        /// by a uniform.
        /// </summary>
        public ShaderPolylinesColors()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadGeometryShader(),
                LoadFragmentShader()
            };
            // Same names as ShaderPolylinesUni except "color", which is left out.
            Uniforms = new List<string>()
            {
                "ModelViewProjection",
                "thickness",
                "pixelsize",
                "linestyle",
                "dashoffset",
                "border",
                "bordercolor"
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
