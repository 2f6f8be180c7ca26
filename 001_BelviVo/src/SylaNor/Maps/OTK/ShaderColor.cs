/*
 * Draws geometry either in its per-vertex colours or in one uniform colour. The vertex shader
 * transforms each position by ModelViewProjection and passes the vertex colour on, and the
 * fragment shader picks between that colour and the uniform. Both shaders compile when the
 * constructor runs, so a GL context must be current then.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderColor : IShaders
    {
        public ShaderColor()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            Uniforms = new List<string>()
            {
                "ModelViewProjection",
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
            return new Shader(ShaderType.FragmentShader, fragmentShader2);
        }

        private const string vertexShader = @"
in vec3 vertexPosition;
in vec4 vertexColour;

uniform mat4 ModelViewProjection;

out vec4 vColour;

void main()
{
    gl_Position = ModelViewProjection * vec4(vertexPosition, 1.0);
    vColour = vertexColour;
}
";

        /// <summary>
        /// A uniform colour with alpha 0, e.g. (1, 0, 0, 0), counts as unset, so the vertex colour
        /// shows through.
        /// </summary>
        private const string fragmentShader2 = @"
in vec4 vColour;

uniform vec4 color;

out vec4 fragColor;

void main()
{
    // A colour set as uniform paints everything in it; left unset (all zero) the vertex colours
    // show.
    fragColor = color.a > 0.0 ? color : vColour;
}
";
    }
}
