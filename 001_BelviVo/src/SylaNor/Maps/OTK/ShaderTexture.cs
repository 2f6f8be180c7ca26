using OpenTK.Graphics.OpenGL;
using System.Collections.Generic;

namespace SylaNor.Maps.OTK
{
    public sealed partial class ShaderTexture : IShaders
    {
        /// <summary>
        /// Textured program sharing fragmentShader3 with ShaderTextureLightFog. Its uniforms are
        /// only the transform and "color".
        /// </summary>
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
    }
}
