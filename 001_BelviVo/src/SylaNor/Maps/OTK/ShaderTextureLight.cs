/*
 * Draws lit, fogged textured terrain. The vertex shader transforms each vertex and computes
 * diffuse light from its normal against a fixed direction. It also computes a linear fog factor
 * from clip-space w. The fragment shader darkens the texel by the light and blends it into the fog
 * colour, which is given as color. Tiles flagged GlobalMapTile skip both light and fog.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTextureLight : IShaders
    {
        public ShaderTextureLight()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            Uniforms = new List<string>()
            {
                "ModelViewProjection",
                "color",
                "LinearFogDistance",
                "GlobalMapTile"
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
            return new Shader(ShaderType.FragmentShader, fragmentShader4);
        }

        /// <summary>
        /// Fog example: LinearFogDistance (100, 300) and w 200 give (300 - 200) / 200 = 0.5, half
        /// texture and half fog. A w below 100 clamps to 1 and one above 300 to 0. A range of 0 or
        /// less turns fog off.
        /// </summary>
        private const string vertexShader = @"
in vec3 vertexPosition;
in vec3 vertexNormal;
in vec2 vertexTexture;

uniform mat4 ModelViewProjection;
uniform int GlobalMapTile;       // 1: the tile of the global map, drawn without light and fog
uniform vec2 LinearFogDistance;  // fog starts at x and covers everything from y on

out vec2 uv;
out float diffuse;
out float fogFactor;

void main()
{
    gl_Position = ModelViewProjection * vec4(vertexPosition, 1.0);
    uv = vertexTexture;
    if (GlobalMapTile != 0)
    {
        diffuse = 1.0;
        fogFactor = 1.0;
    }
    else
    {
        // Light falls from the viewer's side onto the surface.
        diffuse = max(dot(normalize(vertexNormal), vec3(0.0, 0.0, 1.0)), 0.0);
        float range = LinearFogDistance.y - LinearFogDistance.x;
        fogFactor = range > 0.0 ? clamp((LinearFogDistance.y - gl_Position.w) / range, 0.0, 1.0) : 1.0;
    }
}
";

        private const string fragmentShader4 = @"
in vec2 uv;
in float diffuse;
in float fogFactor;

uniform sampler2D tex;
uniform vec4 color;              // fog colour

out vec4 fragColor;

void main()
{
    vec4 texel = texture(tex, uv);
    fragColor = mix(color, vec4(texel.rgb * diffuse, texel.a), fogFactor);
}
";
    }
}
