using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPolylineArrows : IShaders
    {
        /// <summary>
        /// Builds a vertex, geometry and fragment stage. ShaderProgram attaches them in this list
        /// order and links them into one program.
        /// </summary>
        public ShaderPolylineArrows()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadGeometryShader(),
                LoadFragmentShader()
            };
            // Only names found in the linked program are kept. A name the GLSL never uses gets no
            // location, and setting it later is silently skipped.
            Uniforms = new List<string>()
            {
                "ModelViewProjection", //model view projection 
                "thickness",    // line thickness
                "pixelsize",    // window size in pixels
                "linestyle",
                "dashoffset",
                "border",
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
