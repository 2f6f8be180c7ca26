/*
 * Draws textured geometry with an optional tint. The vertex shader transforms positions, passes
 * texture coordinates on and chooses the tint. The fragment shader samples tex, multiplies it by
 * the tint and blends the result with a fog colour. Here the fog colour is 0 and fogFactor is 1,
 * so no fog shows.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTexture : IShaders
    {
        public ShaderTexture()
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
            return new Shader(ShaderType.FragmentShader, fragmentShader3);
        }

        private const string vertexShader = @"
in vec3 vertexPos_in;
in vec2 vertexTCoord_in;

uniform mat4 ModelViewProjection;
uniform vec4 color;

out vec2 uv;
out vec4 tint;
out vec4 fogColor;
out float fogFactor;

void main()
{
    gl_Position = ModelViewProjection * vec4(vertexPos_in, 1.0);
    uv = vertexTCoord_in;
    // A colour set as uniform tints the texture; left unset (all zero) the texture shows as is.
    tint = color.a > 0.0 ? color : vec4(1.0);
    fogColor = vec4(0.0);
    fogFactor = 1.0;
}
";

        /// <summary>
        /// Shared with ShaderTextureLightFog, whose vertex shader fills the same four outputs with
        /// real fog values. Its inputs must keep these names and types for both programs to link.
        /// </summary>
        internal const string fragmentShader3 = @"
in vec2 uv;
in vec4 tint;
in vec4 fogColor;
in float fogFactor;

uniform sampler2D tex;

out vec4 fragColor;

void main()
{
    // fogFactor 1 shows the texture, 0 only the fog colour.
    fragColor = mix(fogColor, texture(tex, uv) * tint, fogFactor);
}
";
    }
}
