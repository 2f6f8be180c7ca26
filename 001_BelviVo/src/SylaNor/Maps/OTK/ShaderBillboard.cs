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
                "AnchorPoint",               // offset on symbol where to anchor. e.g. if pin is used, the desired result
                                             // is to have the center at the bottom of the symbol at the marker. therefore
                                             // it is offset
                "position", "sizePx", "offsetPx", "rotMat" // as MapmarksRendererWorld sets them for each symbol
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
in vec2 texCoord;

uniform mat4 ModelViewProjectionMatrix;
uniform vec3 position;
uniform vec2 sizePx;
uniform vec2 offsetPx;
uniform mat2 rotMat;

out vec2 uv;

void main()
{
    // The mark's place in clip space; the quad's corner (from its texture coordinate, the unit
    // quad around the mark) is turned, sized and moved in clip units, so the symbol keeps its
    // size in pixels and faces the viewer.
    vec4 center = ModelViewProjectionMatrix * vec4(position, 1.0);
    vec2 corner = rotMat * vec2(texCoord.x - 0.5, 0.5 - texCoord.y) * sizePx + offsetPx;
    gl_Position = center + vec4(corner * center.w, 0.0, 0.0);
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
