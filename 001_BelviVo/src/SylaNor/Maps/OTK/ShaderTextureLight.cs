using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTextureLight : IShaders
    {
        /// <summary>
        /// Uses fragmentShader4. "LinearFogDistance" and "GlobalMapTile" are included so lighting
        /// and fog can work per tile.
        /// </summary>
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
    }
}
