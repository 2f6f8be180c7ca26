/*
 * Supplies a GLSL 3.30 program that turns each line segment into a strip and cuts it into dashes.
 * The vertex stage forwards positions. The geometry stage widens every segment sideways by
 * LineWidth and emits a triangle strip that carries a running offset. The fragment stage keeps or
 * discards each fragment by that offset, using DashDot and DashDotSize.
 */
using OpenTK.Graphics.OpenGL;

namespace SylaNor.Maps.OTK {
    public sealed class ShaderPolylineDots : IShaders {
        public ShaderPolylineDots() {
            this.Shaders = new System.Collections.Generic.List<Shader> {
                this.vertexShaderSource(),
                this.geometryShaderSource(),
                this.fragmentShaderSource()
            };

            this.Uniforms = new System.Collections.Generic.List<string>
            {
                "ViewMatrix", "ProjMatrix",
                "WorldOffset", "LineWidth",
                "latFactor", "DashDot", "DashDotSize",

                "Position", "NextPosition",
            };
        }

        public System.Collections.Generic.List<Shader> Shaders { get; private set; }
        public System.Collections.Generic.List<string> Uniforms { get; private set; }

        /// <summary>
        /// For each of the two input vertices the stage subtracts WorldOffset and takes the
        /// perpendicular of the direction to its NextPosition. It then adds or subtracts half of
        /// LineWidth divided by latFactor, giving four corners per vertex and eight in all. Only
        /// the first six are emitted, with lenOffset 0, 0.5, 1, 1.5, 2 and 2.5, each transformed by
        /// ViewMatrix times ProjMatrix in that order. Example: LineWidth 4 and latFactor 2 move
        /// each corner 1 unit off the line.
        /// </summary>
        private Shader geometryShaderSource() {
            return new Shader(ShaderType.GeometryShader,
                "#version 330 core \n" +
                "layout(lines) in;\n" +

                "uniform mat4 ViewMatrix; \n" +
                "uniform mat4 ProjMatrix; \n" +
                "uniform vec3 WorldOffset; \n" +
                "uniform float LineWidth;   \n" +
                "uniform float latFactor;   \n" +

                "in vec3 Position[2]; \n" +
                "in vec3 NextPosition[2];\n" +

                "layout(triangle_strip, max_vertices = 8) out; \n" +
                "out float lenOffset; \n" +

                "void drawLine() { \n" +
                "    vec4[8] v;  \n" +
                "    int i=0; \n" +

                "    for (int j = 0; j <= 1; j++) {  \n" +
                "       vec4 vmap = (gl_in[j].gl_Position - vec4(WorldOffset, 0.0)); \n" +
                "       vec4 next = vec4(NextPosition[j] - WorldOffset, 1.0); \n" +

                "       vec2 vec= next.xy - vmap.xy;    \n" +
                "       vec2 perpendicular = normalize(vec2(-vec.y,vec.x)); \n" +
                "       vec2 dir = perpendicular * 0.5 * LineWidth * (1.0 / latFactor);  \n" +
                "       v[i] = vmap + vec4(dir,0,0); i++; \n" +
                "       v[i] = vmap - vec4(dir,0,0); i++; \n" +
                "       v[i] = next + vec4(dir,0,0); i++; \n" +
                "       v[i] = next - vec4(dir,0,0); i++; \n" +
                "    }  \n" +

                "    float len = length(NextPosition[0] - Position[0]); \n" +
                "    for (int i=0; i<6; i++) { \n" +
                "        lenOffset = float(i*0.5); \n" +
                "        gl_Position = ViewMatrix*ProjMatrix*v[i]; \n" +
                "        EmitVertex();  \n" +
                "    } \n" +
                "}   \n" +
                "   \n" +
                "void main() { \n" +
                "    drawLine();  \n" +
                "    EndPrimitive(); \n" +
                "} \n");
        }

        private Shader fragmentShaderSource() {
            // lenOffset is interpolated across the strip, and a fragment keeps colour DashDot
            // while lenOffset modulo dash plus gap is below the dash length. Example: DashDotSize
            // (1, 1) gives a period of 2, so offsets from 0 up to 1 are drawn and those from 1 to
            // 2 are discarded.
            return new Shader(ShaderType.FragmentShader,
                  "#version 330 core \n" +
                  "uniform vec3 DashDot; \n" +
                  "uniform vec2 DashDotSize; \n" +

                  "in float lenOffset; \n" +
                  "out vec4 FragColor; \n" +
                  "void main() { \n" +
                  "    if (float(mod(lenOffset, DashDotSize.x+DashDotSize.y)) < DashDotSize.x)  \n" +
                  "        FragColor = vec4(DashDot, 1.0); \n" +
                  "    else \n" +
                  "        discard;  // drop out of this line. \n" +
                  "} \n");
        }

        private Shader vertexShaderSource() {
            // Only Position is written to gl_Position, with w set to 1; the geometry stage reads
            // it back through gl_in.
            return new Shader(ShaderType.VertexShader,
                    "#version 330 core \n" +
                    "in vec3 Position; \n" +
                    "in vec3 NextPosition; \n" +
                    "void main() { \n" +
                    "    gl_Position = vec4(Position,1.0); \n" +
                    "}");
        }

        public const string u_width = "thickness";
        public const string u_outlinewidth = "border";
        public const string u_color = "color";
    }
}
