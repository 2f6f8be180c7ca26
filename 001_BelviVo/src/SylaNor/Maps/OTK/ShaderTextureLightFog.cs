using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTextureLightFog : IShaders
    {
        /// <summary>
        /// Textured tiles with lighting and linear fog. This class uses fragment source
        /// fragmentShader3, the same one ShaderTexture uses.
        /// </summary>
        public ShaderTextureLightFog()
        {
            Shaders = new List<Shader>()
            {
                LoadVertexShader(),
                LoadFragmentShader()
            };
            // Fog distance and fog color are uniforms, so fog can change per frame without
            // rebuilding the program.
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
    }
}
