/*
 * Draws textured terrain with light from a chosen direction and linear fog in a chosen colour,
 * reusing ShaderTexture's fragment shader. The vertex shader supplies the light as a grey tint,
 * along with fogColor and fogFactor. The fragment shader mixes the tinted texel with the fog.
 */
using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTextureLightFog : IShaders
    {
        public ShaderTextureLightFog()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            Uniforms = new List<string>()
            {
                "ModelViewProjection",
                "GlobalMapTile",
                "light",
                "LinearFogDistance",
                "LinearFogColor"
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

        /// <summary>
        /// A zero light vector turns shading off with diffuse 1, so zero is never normalised. E.g.
        /// light (0, 0, 1) on a normal tilted 60° gives 0.5. GlobalMapTile tiles keep full colour
        /// and no fog, but still receive fogColor.
        /// </summary>
        private const string vertexShader = @"
in vec3 vertexPosition;
in vec3 vertexNormal;
in vec2 vertexTexture;

uniform mat4 ModelViewProjection;
uniform int GlobalMapTile;       // 1: the tile of the global map, drawn without light and fog
uniform vec3 light;              // direction the light comes from
uniform vec2 LinearFogDistance;  // fog starts at x and covers everything from y on
uniform vec4 LinearFogColor;

out vec2 uv;
out vec4 tint;
out vec4 fogColor;
out float fogFactor;

void main()
{
    gl_Position = ModelViewProjection * vec4(vertexPosition, 1.0);
    uv = vertexTexture;
    fogColor = LinearFogColor;
    if (GlobalMapTile != 0)
    {
        tint = vec4(1.0);
        fogFactor = 1.0;
    }
    else
    {
        float diffuse = length(light) > 0.0 ? max(dot(normalize(vertexNormal), normalize(light)), 0.0) : 1.0;
        tint = vec4(vec3(diffuse), 1.0);
        float range = LinearFogDistance.y - LinearFogDistance.x;
        fogFactor = range > 0.0 ? clamp((LinearFogDistance.y - gl_Position.w) / range, 0.0, 1.0) : 1.0;
    }
}
";

        /// <summary>
        /// Takes the fragment source from ShaderTexture, so changes there affect both programs.
        /// </summary>
        private const string fragmentShader3 = ShaderTexture.fragmentShader3;
    }
}
