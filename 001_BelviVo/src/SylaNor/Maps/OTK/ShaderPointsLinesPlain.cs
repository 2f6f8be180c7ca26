/*
 * Draws points and lines in one uniform colour, optionally dashed. The vertex shader transforms
 * each position and sets the point size from thickness. It hands on its clip position, and flat,
 * that of the line's provoking vertex. The fragment shader converts both to pixels and discards
 * fragments that fall in a gap.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPointsLinesPlain : IShaders
    {
        public ShaderPointsLinesPlain()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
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

        /// <summary>
        /// Attribute name of the vertex position, matching the vertex shader's input.
        /// </summary>
        public const string a_position = "Position";

        private const string vertexShader = @"
in vec3 Position;

uniform mat4 ModelViewProjection;
uniform float thickness;

out vec4 clipPos;
flat out vec4 clipStart;

void main()
{
    gl_Position = ModelViewProjection * vec4(Position, 1.0);
    gl_PointSize = thickness;
    clipPos = gl_Position;
    // Flat: every fragment of a line gets the provoking vertex, so the distance to it is the
    // position along the line.
    clipStart = gl_Position;
}
";

        /// <summary>
        /// Both points are measured in pixels from the screen centre, so only their difference
        /// matters. With linestyle 6 and dashoffset 4, a fragment 13 px along gives 13 mod 10 = 3
        /// and is drawn, while one 18 px along gives 8 and is discarded.
        /// </summary>
        private const string fragmentShader = @"
in vec4 clipPos;
flat in vec4 clipStart;

uniform vec2 pixelsize;   // viewport size in pixels
uniform float linestyle;  // dash length in pixels, 0 draws a solid line
uniform float dashoffset; // gap between dashes in pixels
uniform vec4 color;

out vec4 fragColor;

void main()
{
    if (linestyle > 0.0)
    {
        vec2 a = clipPos.xy / clipPos.w * 0.5 * pixelsize;
        vec2 b = clipStart.xy / clipStart.w * 0.5 * pixelsize;
        if (mod(length(a - b), linestyle + dashoffset) > linestyle)
            discard;
    }
    fragColor = color;
}
";
    }
}
