using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderBillboard : IShaders
    {
        /// <summary>
        /// Draws marker symbols as billboards. The rotation matrix keeps each symbol facing the
        /// viewer, and the viewport matrix lets it be scaled in screen pixels.
        /// </summary>
        public ShaderBillboard()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            // These names differ from the "ModelViewProjection" used by the other shaders. A
            // shared parameter list sending that name will not reach this program.
            Uniforms = new List<string>()
            {
                "ModelViewProjectionMatrix", // model view projection 
                "RotationMatrix",            // to know how to face symbol
                "ViewportMatrix",            // to know screen resoution for optional scaling
                "SymbolSize",                // size of of the symbol, autocalculated
                "ScalingFactor",             // optional scaling
                "AnchorPoint"                // offset on symbol where to anchor. e.g. if pin is used, the desired result
                                             // is to have the center at the bottom of the symbol at the marker. therefore
                                             // it is offset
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

        private const string vertexShader = @"
in vec3 position;
in vec2 texCoord;

uniform mat4 ModelViewProjectionMatrix;
uniform mat2 RotationMatrix;
uniform mat4 ViewportMatrix;
uniform vec2 SymbolSize;
uniform float ScalingFactor;
uniform vec2 AnchorPoint;

out vec2 uv;

void main()
{
    // The symbol's place in clip space; the quad corner is added in pixels turned into clip
    // units by the viewport matrix, so the symbol keeps its size and faces the viewer.
    vec4 center = ModelViewProjectionMatrix * vec4(0.0, 0.0, 0.0, 1.0);
    vec2 corner = RotationMatrix * ((position.xy - AnchorPoint) * SymbolSize * ScalingFactor);
    vec4 offset = ViewportMatrix * vec4(corner, 0.0, 0.0);
    gl_Position = center + vec4(offset.xy * center.w, 0.0, 0.0);
    uv = texCoord;
}
";

        private const string fragmentShader = @"
in vec2 uv;

uniform sampler2D symbol;

out vec4 fragColor;

void main()
{
    fragColor = texture(symbol, uv);
}
";
    }
}
