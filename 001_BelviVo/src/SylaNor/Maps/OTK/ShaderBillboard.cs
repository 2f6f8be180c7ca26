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
    }
}
