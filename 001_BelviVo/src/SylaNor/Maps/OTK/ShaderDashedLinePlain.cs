/*
 * Supplies a GLSL 3.30 vertex and fragment shader pair that draws geometry in one flat colour,
 * together with the uniform names that go with it.
 */
using OpenTK.Graphics.OpenGL;

namespace SylaNor.Maps.OTK {
    public sealed class ShaderDashedLinePlain : IShaders {
        public ShaderDashedLinePlain() {
            this.Shaders = new System.Collections.Generic.List<Shader> {
                this.vertexShaderSource(),
                this.fragmentShaderSource()
            };

            // These are the uniforms expected to be set on this program, given as plain name
            // strings.
            this.Uniforms = new System.Collections.Generic.List<string>
            {
                "ViewMatrix", "ProjMatrix",
                "WorldOffset", "LineWidth", "LatScale",
                "vColor", "NextPosition"
            };
        }

        public System.Collections.Generic.List<Shader> Shaders { get; private set; }
        public System.Collections.Generic.List<string> Uniforms { get; private set; }

        private Shader vertexShaderSource() {
            // No matrix is applied here: Position goes straight to gl_Position with w set to 1, so
            // incoming vertices have to be in clip-space coordinates already.
            return new Shader(ShaderType.VertexShader,
                    "#version 330 core \n" +
                    "uniform mat4 ViewMatrix; \n" +
                    "uniform mat4 ProjMatrix; \n" +
                    "in vec3 Position; \n" +
                    "   \n" +
                    "void main() { \n" +
                    "   gl_Position = vec4(Position, 1.0); \n" +
                    "}");
        }

        private Shader fragmentShaderSource() {
            // Every fragment gets the uniform colour vColor unchanged, alpha included, so any
            // transparency comes only from that uniform's fourth component.
            return new Shader(ShaderType.FragmentShader,
                "#version 330 core \n" +
                "uniform vec4 vColor; \n" +
                "out vec4 FragColor; \n" +

                "uniform mat4 ViewMatrix; \n" +
                "uniform mat4 ProjMatrix; \n" +
                "uniform vec2 WorldOffset;    //  middle point x/y \n" +
                "uniform float LineWidth;     //  line width \n" +
                "uniform float LatScale;      //  used in Vincenty server function for TransversalGrid, x-axis \n" +
                "void main() { \n" +
                "   FragColor = vColor; \n" +
                "}");
        }
    }
}
