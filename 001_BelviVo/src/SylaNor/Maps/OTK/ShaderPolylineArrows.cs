/*
 * Draws wide, optionally dashed lines in one colour. The vertex shader only transforms positions.
 * The geometry shader takes each line segment, measures it in pixels and emits a four-vertex
 * strip, widened by half the thickness plus the border on each side. It passes the pixel distance
 * along the segment to the fragment shader, which cuts the dashes.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderPolylineArrows : IShaders
    {
        public ShaderPolylineArrows()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadGeometryShader(),
                LoadFragmentShader()
            };
            // border only widens the strip in the geometry shader; no border colour is read, so
            // the widened part takes color too.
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

        private const string vertexShader = @"
in vec3 Position;

uniform mat4 ModelViewProjection;

void main()
{
    gl_Position = ModelViewProjection * vec4(Position, 1.0);
}
";

        /// <summary>
        /// E.g. a segment 100 px long with thickness 4 and border 1 becomes a 100 × 6 px rectangle.
        /// Corners are built in pixels, scaled back by 2 / pixelsize and multiplied by w, so the
        /// perspective divide restores them. A zero-length segment takes a horizontal direction
        /// instead of dividing by zero.
        /// </summary>
        private const string geometryShader = @"
layout(lines) in;
layout(triangle_strip, max_vertices = 4) out;

uniform float thickness;  // line width in pixels
uniform vec2 pixelsize;   // viewport size in pixels
uniform float border;     // outline width in pixels on each side

out float along;          // pixels along the line

void main()
{
    vec4 p0 = gl_in[0].gl_Position;
    vec4 p1 = gl_in[1].gl_Position;
    vec2 s0 = p0.xy / p0.w * 0.5 * pixelsize;
    vec2 s1 = p1.xy / p1.w * 0.5 * pixelsize;
    vec2 dir = s1 - s0;
    float len = length(dir);
    dir = len > 0.0 ? dir / len : vec2(1.0, 0.0);
    vec2 normal = vec2(-dir.y, dir.x) * (0.5 * thickness + border);
    vec2 toClip = 2.0 / pixelsize;

    gl_Position = vec4((s0 + normal) * toClip * p0.w, p0.z, p0.w);
    along = 0.0;
    EmitVertex();
    gl_Position = vec4((s0 - normal) * toClip * p0.w, p0.z, p0.w);
    along = 0.0;
    EmitVertex();
    gl_Position = vec4((s1 + normal) * toClip * p1.w, p1.z, p1.w);
    along = len;
    EmitVertex();
    gl_Position = vec4((s1 - normal) * toClip * p1.w, p1.z, p1.w);
    along = len;
    EmitVertex();
    EndPrimitive();
}
";

        /// <summary>
        /// along restarts at 0 for every segment, so the dash pattern starts over at each vertex of
        /// a polyline.
        /// </summary>
        private const string fragmentShader = @"
in float along;

uniform float linestyle;  // dash length in pixels, 0 draws a solid line
uniform float dashoffset; // gap between dashes in pixels
uniform vec4 color;

out vec4 fragColor;

void main()
{
    if (linestyle > 0.0 && mod(along, linestyle + dashoffset) > linestyle)
        discard;
    fragColor = color;
}
";
    }
}
