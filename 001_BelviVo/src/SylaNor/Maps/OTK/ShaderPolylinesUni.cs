/*
 * Draws wide polylines in one uniform colour, with optional dashes and an outline in a second
 * colour. Positions are transformed in the vertex shader and reach the geometry shader as lines
 * with adjacency. It builds a pixel-sized quad from the middle two vertices, extended by half the
 * width past each end, and passes on the distances along and across it. The fragment shader drops
 * dash gaps and picks bordercolor or color for each fragment.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPolylinesUni : IShaders
    {
        public ShaderPolylinesUni()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadGeometryShader(),
                LoadFragmentShader()
            };
            // Each name here is declared in one of the three shaders, so each can get a location
            // after linking unless the compiler drops one as unused.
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

        /// <summary>
        /// Names for callers that set the position attribute and the uniforms; each matches a name
        /// the shaders declare.
        /// </summary>
        public const string a_position = "Position";
        public const string u_resolution = "pixelsize";
        public const string u_dash_size = "linestyle";
        public const string u_gap_size = "dashoffset";
        public const string u_color = "color";

        private const string vertexShader = @"
in vec3 Position;

uniform mat4 ModelViewProjection;

void main()
{
    gl_Position = ModelViewProjection * vec4(Position, 1.0);
}
";

        /// <summary>
        /// Corners are placed in pixels around the segment and turned back into clip space by 2 /
        /// pixelsize and the vertex's w, so the width stays the same on screen at any depth. E.g.
        /// pixelsize (800, 600) maps a 6 px offset to 0.015 × w in x and 0.02 × w in y.
        /// </summary>
        private const string geometryShader = @"
layout(lines_adjacency) in;
layout(triangle_strip, max_vertices = 4) out;

uniform float thickness;  // line width in pixels
uniform vec2 pixelsize;   // viewport size in pixels
uniform float border;     // outline width in pixels on each side

out float along;          // pixels along the segment
out float across;         // pixels from the middle of the line

void main()
{
    // Of the four vertices (previous, start, end, next) the middle two make the segment.
    vec4 p0 = gl_in[1].gl_Position;
    vec4 p1 = gl_in[2].gl_Position;
    vec2 s0 = p0.xy / p0.w * 0.5 * pixelsize;
    vec2 s1 = p1.xy / p1.w * 0.5 * pixelsize;
    vec2 dir = s1 - s0;
    float len = length(dir);
    dir = len > 0.0 ? dir / len : vec2(1.0, 0.0);
    float half_width = 0.5 * thickness + border;
    vec2 normal = vec2(-dir.y, dir.x) * half_width;
    // The ends reach half a width further, so neighbouring segments close at the joints.
    vec2 cap = dir * half_width;
    vec2 toClip = 2.0 / pixelsize;

    gl_Position = vec4((s0 - cap + normal) * toClip * p0.w, p0.z, p0.w);
    along = -half_width; across = half_width;
    EmitVertex();
    gl_Position = vec4((s0 - cap - normal) * toClip * p0.w, p0.z, p0.w);
    along = -half_width; across = -half_width;
    EmitVertex();
    gl_Position = vec4((s1 + cap + normal) * toClip * p1.w, p1.z, p1.w);
    along = len + half_width; across = half_width;
    EmitVertex();
    gl_Position = vec4((s1 + cap - normal) * toClip * p1.w, p1.z, p1.w);
    along = len + half_width; across = -half_width;
    EmitVertex();
    EndPrimitive();
}
";

        /// <summary>
        /// GLSL mod wraps negative values upward. With half_width 2, linestyle 5 and dashoffset 5,
        /// the cap before the start (along -2 to 0) maps to 8–10 and is discarded. Then 0–5 draws
        /// and 5–10 is a gap.
        /// </summary>
        private const string fragmentShader = @"
in float along;
in float across;

uniform float thickness;
uniform float linestyle;  // dash length in pixels, 0 draws a solid line
uniform float dashoffset; // gap between dashes in pixels
uniform vec4 bordercolor; // colour of the outline; left unset the outline takes the line colour
uniform vec4 color;

out vec4 fragColor;

void main()
{
    if (linestyle > 0.0 && mod(along, linestyle + dashoffset) > linestyle)
        discard;
    fragColor = (bordercolor.a > 0.0 && abs(across) > 0.5 * thickness) ? bordercolor : color;
}
";
    }
}
