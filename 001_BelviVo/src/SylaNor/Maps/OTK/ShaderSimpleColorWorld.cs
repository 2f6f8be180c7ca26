/*
 * Draws points or other primitives in their per-vertex colours. The vertex shader transforms each
 * position, sets the point size from thickness and passes the colour on, and the fragment shader
 * writes that colour unchanged.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderSimpleColorWorld : IShaders
    {
        
        public ShaderSimpleColorWorld()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            // pixelsize is declared by neither shader, so ShaderProgram finds no location for it
            // and setting it does nothing.
            Uniforms = new List<string>()
            {
                "ModelViewProjection",
                "thickness",
                "pixelsize"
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

        /// <summary>
        /// gl_PointSize only takes effect when the program-point-size state is enabled in GL.
        /// </summary>
        private const string vertexShader = @"
in vec3 vertexPosition;
in vec4 vertexColour;

uniform mat4 ModelViewProjection;
uniform float thickness;  // point size in pixels

out vec4 vColour;

void main()
{
    gl_Position = ModelViewProjection * vec4(vertexPosition, 1.0);
    gl_PointSize = thickness;
    vColour = vertexColour;
}
";

        private const string fragmentShader = @"
in vec4 vColour;

out vec4 fragColor;

void main()
{
    fragColor = vColour;
}
";
    }
}
